/*
 * Turns a private message that refers to a post into a readable notification. The constructor
 * pulls a question id and a message id out of the message's link markup. It checks that both
 * records exist in GlobalState.DOS, then replaces the body with a localized line naming the post's
 * author and the question title on the next line. Every failure surfaces as an exception from the
 * constructor. FromPM only wraps the constructor.
 */
using System;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet {
    public class MobileNotification : MobileCommunication {
        public override string CacheKey {
            get { return "mn" + this.Id; }
        }

        public int QuestionId { get; set; }
        public int MessageId { get; set; }

        public MobileNotification() : base(-1) {
            // -1 marks a notification that was not built from a message.
            QuestionId = -1;
            MessageId = -1;
        }

        public MobileNotification(IPrivateMessage pm)
            : base(pm) {
            // Needs an "<a" followed by "qid=" with digits and then "mid=" with digits or minus
            // signs. A link ending "?qid=12&mid=-3>" gives question 12 and message -3. The greedy
            // ".*" means that when several "qid=" appear, the last one that still lets the rest
            // match is used.
            var m = System.Text.RegularExpressions.Regex.Match(pm.Body, "<a.*qid=(?<qid>\\d+).*mid=(?<mid>[-\\d]+).*>");
            if( !m.Success ) throw new ArgumentException("Notification message body did not match the expected format");
            this.QuestionId = int.Parse(m.Result("${qid}"));
            this.MessageId = int.Parse(m.Result("${mid}"));
            // Find returns null for a missing record, and that is turned into a
            // KeyNotFoundException, so a notification is never built for a deleted question or
            // post.
            var q = GlobalState.DOS.Find<MobileQuestion>(this.QuestionId, true);
            if( q==null ) throw new System.Collections.Generic.KeyNotFoundException("The question referred to by this notification no longer exists");
            var post =  GlobalState.DOS.Find<MobileMessage>(this.MessageId, true);
            if( post==null ) throw new System.Collections.Generic.KeyNotFoundException("The message referred to by this notification no longer exists");
            var b = GlobalState.DOS.CurrentBoard;
            // The original HTML body is discarded. The author, board and recipients copied by the
            // base constructor are kept.
            this.Body = Localized.HasRepliedToYourPostFormat.Fmt(post.Author.DisplayName(b)) + Environment.NewLine + q.Title;
        }

        /// <summary>
        /// Lets callers use the conversion as a method group, for example in a Select over private
        /// messages.
        /// </summary>
        public static MobileNotification FromPM(IPrivateMessage pm) {
            return new MobileNotification(pm);
        }
    }
}
