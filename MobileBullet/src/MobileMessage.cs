/*
 * Keeps a local copy of a board message (a post on a question, or a reply when ParentId is set),
 * along with the rules that decide what the current user may do with it. Author, Parent, Question,
 * Attachments and PollOptionResponses are looked up through GlobalState.DOS on every read.
 * IsEditable and IsReplyable depend on the store's current board participant and current project.
 * PendingType and IsPending connect the message to PendingMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Schema;
using System.Xml.Serialization;

using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;

using ZenraRix;

namespace MobileBullet {
[DataContract(Namespace="mbws", Name="MM")]
public class MobileMessage : MobileBaseData, IPending.IHasPendingType, ZenraRix.IMessage, ZenraRix.ILastUpdate, ZenraRix.IAttachTarget, ZenraRix.IEntity {
public MobileParticipant Author { get {
return GlobalState.DOS.Get<MobileParticipant>(this.AuthorId, true);
} }
IParticipant ZenraRix.IMessage.Author { get {
			return this.Author;
		} }
public MobileMessage Parent { get {
// Returns null for a top-level message, with no store lookup.
return this.ParentId.HasValue ? GlobalState.DOS.Get<MobileMessage>(this.ParentId.Value, true) : null;
} }
IMessage ZenraRix.IMessage.Parent { get {
			return this.Parent;
		} }
public MobileQuestion Question { get {
return GlobalState.DOS.Get<MobileQuestion>(this.QuestionId, true);
} }
IQuestion ZenraRix.IMessage.Question { get {
			return this.Question;
		} }
public MobileBoard Board { get {
return GlobalState.DOS.CurrentBoard;
} }
public IEnumerable<MobileAttachment> Attachments { get {
			return GlobalState.DOS.GetAttachmentsForMessage(this);
		} }
IEnumerable<IAttachment> ZenraRix.IMessage.Attachments { get {
			return this.Attachments.Cast<IAttachment>();
		} }
public IEnumerable<ZenraRix.IPollOptionResponse> PollOptionResponses { get {
			// Matches poll responses whose AttachTargetId equals this message's local Id.
			return GlobalState.DOS.GetWhere<MobilePollOptionResponse>(x => x.AttachTargetId == this.Id, true).Cast<ZenraRix.IPollOptionResponse>();
		} }
IBoard ZenraRix.IMessage.Board { get {
			return this.Board;
		} }
public MobileGeoLocation GeoLocation { get {
// Always returns null. GeoLocationId is not read here.
return null;
} }
IGeoLocation ZenraRix.IMessage.GeoLocation { get {
			return this.GeoLocation;
		} }
public bool AuthoredByUser { 
            get {
		        // Compares the author with the participant id of the store's current board
		        // participant, so the answer depends on who is signed in to the board.
		        return AuthorId == GlobalState.DOS.CurrentBoardParticipant.ParticipantId;
		    }
        }
/// <summary>
/// Checks run in order. Only the user's own messages qualify, and only on text questions or on
/// questions that require an additional text answer. After that the project's
/// EditMessageTimeInMinutes decides: null or negative means no time limit, and 0 means never. Any
/// other value sets a window from CreatedOn. With a limit of 15, a message created 10 minutes ago
/// gives 10 &lt; 15, which is editable, and one created 20 minutes ago is not.
/// </summary>
public bool IsEditable {
            get {
                if (!AuthoredByUser)
                    return false;

                if (Question.AnswerTypeId != AnswerTypes.Text && !Question.RequiresAdditionalTextAnswer)
                    return false;

                var p = GlobalState.DOS.CurrentProject;
                if (p.EditMessageTimeInMinutes == null || p.EditMessageTimeInMinutes < 0)
                    return true;
                if (p.EditMessageTimeInMinutes == 0)
                    return false;

                var now = DateTimeOffset.UtcNow;
                // If CreatedOn is later than now, the elapsed time is taken as zero and the
                // message counts as just created.
                var diff = now > CreatedOn ? now - CreatedOn : TimeSpan.Zero;
                var max = new TimeSpan(0, p.EditMessageTimeInMinutes.Value, 0);
                return diff < max;
            }
        }
/// <summary>
/// A user cannot reply to their own message. Otherwise only the Moderator and Respondent roles may
/// reply, so any other role gets false.
/// </summary>
public bool IsReplyable {
            get {
                if (this.AuthoredByUser)
                    return false;
                var r = GlobalState.DOS.CurrentBoardParticipant.RoleId;
                return r == RoleTypes.Moderator || r == RoleTypes.Respondent;
            }
        }
[DataMember(Name="AuId")]
public int AuthorId { get; set; }
[DataMember(Name="Body")]
public string Body { get; set; }
[DataMember(Name="PaId")]
public int? ParentId { get; set; }
[DataMember(Name="QId")]
public int QuestionId { get; set; }
[DataMember(Name="BId")]
public int BoardId { get; set; }
[DataMember(Name="Obsr")]
public bool IsObserverComment { get; set; }
[DataMember(Name="Cens")]
public bool Censored { get; set; }
public DateTimeOffset CreatedOn { get{ return new DateTimeOffset(CreatedOnTicks, new TimeSpan (0));} set{ CreatedOnTicks=value.UtcTicks; }}
[DataMember(Name="CtdOn")]
private long CreatedOnTicks { get; set; }
public DateTimeOffset LastEditedOn { get{ return new DateTimeOffset(LastEditedOnTicks, new TimeSpan (0));} set{ LastEditedOnTicks=value.UtcTicks; }}
[DataMember(Name="EdtOn")]
private long LastEditedOnTicks { get; set; }
[DataMember(Name="GeoId")]
public int? GeoLocationId { get; set; }
[DataMember(Name="AttCnt")]
public int AttachmentCount { get; set; }
/// <summary>
/// Virtual, so subclasses can report a different attach target than Message.
/// </summary>
public virtual AttachTarget AttachTargetType { get { return AttachTarget.Message; } }
public MobileMessage() : base (-1) {
AuthorId = default(int);
Body = string.Empty;
ParentId = default(int?);
QuestionId = default(int);
BoardId = default(int);
IsObserverComment = default(bool);
Censored = default(bool);
// Unlike the other records, which default to Constants.SqlMinTime, a new message is stamped with
// the current UTC time for both creation and last edit.
CreatedOn = DateTimeOffset.UtcNow;
LastEditedOn = DateTimeOffset.UtcNow;
GeoLocationId = default(int?);
AttachmentCount = default(int);
}
public MobileMessage (ZenraRix.IMessage message) : base (message) {
AuthorId = message.AuthorId;
// The body is passed through SanitiseHtml_RemoveInlineStyle before it is stored.
Body = message.Body.SanitiseHtml_RemoveInlineStyle();
ParentId = message.ParentId;
QuestionId = message.QuestionId;
BoardId = message.BoardId;
IsObserverComment = message.IsObserverComment;
Censored = message.Censored;
CreatedOn = message.CreatedOn;
LastEditedOn = message.LastEditedOn;
// The geolocation id is not copied from the source and is left null.
GeoLocationId = default(int?);
// The attachment count is taken once, at copy time. It does not follow later changes to the
// attachments.
AttachmentCount = message.Attachments.Count();
}
public override string CacheKey { get { return "mm" + this.Id; } }
public Type PendingType { get{ return typeof(PendingMessage); } }
public bool IsPending { get { return this is PendingMessage; }}
public override string ToString () { return string.Format("[{0}] AuthorId:{1} Body:{2}", Id, AuthorId, Body); }
}
}
