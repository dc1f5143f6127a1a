/*
 * Describes a comment or reply as a list row, with flags for reply, highlighting, newness since
 * last view and non-respondent posts. Unlike ICommentReply it carries only the first attachment's
 * URL plus the count. Its single default action appears both as a method and as a label and link
 * pair.
 */
using ZenraRix;
using Peltadex.Mobile;

namespace MobileBullet {
    public interface ICommentReplyRow : IRowBase {
        int Id { get; }
        string AuthorDisplayName { get; }
        string Body { get; }
        string LastEditedOnDateString { get; }
        int AttachmentCount { get; }
        string FirstAttachmentFileUrl { get; }
        bool IsReply { get; }
        bool Highlighted { get; }
        bool NewSinceLastViewed { get; }
        bool NonRespondentPost { get; }
        string ProfilePicHtmlImgSrc { get; }
        string DefaultActionLabel { get; }
        string DefaultActionLink { get; }
        void DefaultAction();
    }
}
