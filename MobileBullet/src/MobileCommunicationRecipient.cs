/*
 * Keeps one recipient's link to a communication: which participant it went to and whether that
 * participant has read it. Participant is looked up through GlobalState.DOS by ParticipantId. The
 * reverse link to the communication is not available from this type.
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
[DataContract(Namespace="mbws", Name="MCR")]
public class MobileCommunicationRecipient : MobileBaseData, ZenraRix.ICommunicationRecipient, ZenraRix.ILastUpdate, ZenraRix.IEntity {
public IParticipant Participant { get {
			return GlobalState.DOS.Get<MobileParticipant>(this.ParticipantId, true);
		} }
[DataMember(Name="ComId")]
public int CommunicationId { get; set; }
[DataMember(Name="PId")]
public int ParticipantId { get; set; }
/// <summary>
/// Any read throws NotSupportedException. Use CommunicationId to find the communication.
/// </summary>
public ICommunication Communication { get {
			throw new NotSupportedException();
		} }
[DataMember(Name="Read")]
public bool HasRead { get; set; }
public MobileCommunicationRecipient() : base (-1) {
CommunicationId = default(int);
ParticipantId = default(int);
HasRead = default(bool);
}
/// <summary>
/// Copies the ids and the read flag. The base constructor receives the source entity.
/// </summary>
public MobileCommunicationRecipient (ZenraRix.ICommunicationRecipient recip) : base (recip) {
CommunicationId = recip.CommunicationId;
ParticipantId = recip.ParticipantId;
HasRead = recip.HasRead;
}
public override string CacheKey { get { return "mcr" + this.Id; } }
public override string ToString () { return string.Format("[{0}] ParticipantId:{1} CommunicationId:{2} HasRead:{3}", Id, ParticipantId, CommunicationId, HasRead); }
}
}
