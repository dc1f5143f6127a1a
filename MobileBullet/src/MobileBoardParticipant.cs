/*
 * Keeps a local copy of a participant's membership in a board: its hash key, board and participant
 * ids, role and last-seen time. Participant is looked up through GlobalState.DOS by ParticipantId.
 * Board returns the store's current board and does not read BoardId. LastSeen is nullable and is
 * stored as nullable UTC ticks.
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
[DataContract(Namespace="mbws", Name="MBP")]
public class MobileBoardParticipant : MobileBaseData, ZenraRix.IBoardParticipant, ZenraRix.ILastUpdate, ZenraRix.IEntity {
[Ignore]
public MobileParticipant Participant { get {
return GlobalState.DOS.Get<MobileParticipant>(ParticipantId, true);
} }
[Ignore]
ZenraRix.IParticipant ZenraRix.IBoardParticipant.Participant { get { return Participant; } }
[Ignore]
public MobileBoard Board { get {
// Returns GlobalState.DOS.CurrentBoard whatever the value of BoardId.
return GlobalState.DOS.CurrentBoard;
} }
[Ignore]
ZenraRix.IBoard ZenraRix.IBoardParticipant.Board { get { return Board; } }
[DataMember(Name="HKey")]
public string Hashkey { get; set; }
[DataMember(Name="BId")]
public int BoardId { get; set; }
[DataMember(Name="PId")]
public int ParticipantId { get; set; }
[DataMember(Name="Role")]
public RoleTypes RoleId { get; set; }
/// <summary>
/// Null stays null both ways. A value that has an offset is stored as UTC ticks and read back with
/// a zero offset, so 10:00 at +02:00 comes back as 08:00 at +00:00.
/// </summary>
public DateTimeOffset? LastSeen { get { return LastSeenTicks.HasValue ? new DateTimeOffset(LastSeenTicks.Value, new TimeSpan (0)) : new DateTimeOffset?(); } set { LastSeenTicks=value.HasValue ? value.Value.UtcTicks : new long?(); }}
[DataMember(Name="LS")]
private long? LastSeenTicks { get; set; }
public MobileBoardParticipant() : base (-1) {
Hashkey = string.Empty;
BoardId = default(int);
ParticipantId = default(int);
// A new record starts as a Respondent until a role is assigned.
RoleId = RoleTypes.Respondent;
LastSeen = default(DateTimeOffset?);
}
public MobileBoardParticipant (ZenraRix.IBoardParticipant bp) : base (bp) {
Hashkey = bp.Hashkey;
BoardId = bp.BoardId;
ParticipantId = bp.ParticipantId;
RoleId = bp.RoleId;
LastSeen = bp.LastSeen;
}
public override string CacheKey { get { return "mbp" + this.Id; } }
public override string ToString () { return string.Format("[{0}] {1} ParticipantId:{2} Role:{3}", Id, Hashkey, ParticipantId, RoleId); }
}
}
