/*
 * Records when a participant, in a given role, last opened a question. The record is built from
 * ids directly or copied from a ZenraRix.IQuestionViewed. Participant and Question are looked up
 * through GlobalState.DOS on every read. LastAccessTime is stored as UTC ticks. PendingType and
 * IsPending connect the record to PendingQuestionViewed.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Schema;
using System.Xml.Serialization;

using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;

using ZenraRix;

namespace MobileBullet {
[DataContract(Namespace="mbws", Name="MQV")]
public class MobileQuestionViewed : MobileBaseData, ZenraRix.IQuestionViewed, ZenraRix.ILastUpdate, ZenraRix.IEntity, IPending.IHasPendingType {
public MobileParticipant Participant { get {
return GlobalState.DOS.Get<MobileParticipant>(this.ParticipantId, true);
} }
IParticipant ZenraRix.IQuestionViewed.Participant { get {
			return this.Participant;
		} }
public MobileQuestion Question { get {
return GlobalState.DOS.Get<MobileQuestion>(this.QuestionId, true);
} }
IQuestion ZenraRix.IQuestionViewed.Question { get {
			return this.Question;
		} }
[DataMember(Name="PId")]
public int ParticipantId { get; set; }
[DataMember(Name="Role")]
public RoleTypes RoleId { get; set; }
[DataMember(Name="QId")]
public int QuestionId { get; set; }
/// <summary>
/// Stored as UTC ticks, so any offset on the assigned value is dropped and the value is read back
/// at +00:00.
/// </summary>
public DateTimeOffset LastAccessTime { get{ return new DateTimeOffset(LastAccessTimeTicks, new TimeSpan (0));} set{ LastAccessTimeTicks=value.UtcTicks; }}
[DataMember(Name="Acs")]
private long LastAccessTimeTicks { get; set; }
/// <summary>
/// The default record has participant 0, question 0 and the Respondent role.
/// </summary>
public MobileQuestionViewed() : this(0, 0, RoleTypes.Respondent) {}
public MobileQuestionViewed (int participantId, int questionId, RoleTypes role) : base(-1) {
this.ParticipantId = participantId;
this.QuestionId = questionId;
this.RoleId = role;
// Starts at Constants.SqlMinTime, so a new record counts as never accessed until a time is set.
this.LastAccessTime = Constants.SqlMinTime;
}
public MobileQuestionViewed (ZenraRix.IQuestionViewed viewing) : base (viewing) {
ParticipantId = viewing.ParticipantId;
RoleId = viewing.RoleId;
QuestionId = viewing.QuestionId;
LastAccessTime = viewing.LastAccessTime;
}
public override string CacheKey { get { return "mqv" + this.Id; } }
public Type PendingType { get{ return typeof(PendingQuestionViewed); } }
/// <summary>
/// Checks the runtime type, so it is true for PendingQuestionViewed and any subclass of it.
/// </summary>
public bool IsPending { get { return this is PendingQuestionViewed; }}
        public override string ToString () { return string.Format("[{0}] Pid:{1} Qid:{2} (Role:{3})", Id, ParticipantId, QuestionId, RoleId); }
    }
}
