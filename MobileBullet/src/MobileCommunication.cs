/*
 * Base record for board communications, such as the notifications built from private messages. It
 * holds a body, an author id, a board id, a creation time in UTC ticks, the recipient ids and an
 * optional geolocation id. Both constructors are protected, so only subclasses create instances.
 * Author, Recipients and CommunicationRecipients are resolved through GlobalState.DOS on every
 * read, and Board is the store's current board.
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
[DataContract(Namespace="mbws", Name="MCom")]
public partial class MobileCommunication : MobileBaseData, ZenraRix.ICommunication, ZenraRix.ILastUpdate, ZenraRix.IEntity {
[Ignore]
public MobileParticipant Author { get {
return GlobalState.DOS.Get<MobileParticipant>(AuthorId, true);
} }
[Ignore]
ZenraRix.IParticipant ZenraRix.ICommunication.Author { get { return Author; } }
[Ignore]
public MobileBoard Board { get {
return GlobalState.DOS.CurrentBoard;
} }
[Ignore]
ZenraRix.IBoard ZenraRix.ICommunication.Board { get { return Board; } }
[Ignore]
public IEnumerable<MobileParticipant> Recipients { get {
// The query is lazy, so each enumeration looks every id up in the store again.
return RecipientIds.Select(id => GlobalState.DOS.Get<MobileParticipant>(id, true));
} }
[Ignore]
IEnumerable<ZenraRix.IParticipant> ZenraRix.ICommunication.Recipients { get { return Recipients.Cast<ZenraRix.IParticipant>(); } }
[Ignore]
public IEnumerable<MobileCommunicationRecipient> CommunicationRecipients { get {
			// Recipient rows are matched on SvrId, not on the local Id. A record that has no
			// server id yet yields an empty sequence, and no query is run.
			int? id = this.SvrId;
			if (!id.HasValue) return Enumerable.Empty<MobileCommunicationRecipient>();
			return GlobalState.DOS.GetWhere<MobileCommunicationRecipient>(x => x.CommunicationId == id.Value, true);
		} }
[Ignore]
IEnumerable<ZenraRix.ICommunicationRecipient> ZenraRix.ICommunication.CommunicationRecipients { get { return this.CommunicationRecipients.Cast<ZenraRix.ICommunicationRecipient>(); } }
[DataMember(Name="Body")]
public string Body { get; set; }
[DataMember(Name="AuthId")]
public int AuthorId { get; set; }
[DataMember(Name="BId")]
public int BoardId { get; set; }
public DateTimeOffset CreatedOn { get{ return new DateTimeOffset(CreatedOnTicks, new TimeSpan (0));} set{ CreatedOnTicks=value.UtcTicks; }}
[DataMember(Name="CtdOn")]
private long CreatedOnTicks { get; set; }
[DataMember(Name="Recip")]
public Int32[] RecipientIds { get; set; }
[DataMember(Name="GeoId")]
public int? GeoLocationId { get; set; }
protected MobileCommunication(int id) : base (id) {
Body = string.Empty;
AuthorId = default(int);
BoardId = default(int);
CreatedOn = Constants.SqlMinTime;
// An empty array, not null, lets Recipients enumerate nothing instead of throwing on a new record.
RecipientIds = new int[0];
GeoLocationId = default(int?);
}
protected MobileCommunication(ZenraRix.IPrivateMessage message) : base (message) {
Body = message.Body;
AuthorId = message.AuthorId;
BoardId = message.BoardId;
CreatedOn = message.CreatedOn;
// Only the recipients' ids are kept. The participant objects are looked up again through
// Recipients when needed.
RecipientIds = message.Recipients.Select(x => x.Id).ToArray();
// The geolocation id is not taken from the message and is left null.
GeoLocationId = default(int?);
}
public override string CacheKey { get { return "mc" + this.Id; } }
public override string ToString () { return string.Format("[{0}] AuthorId:{1} Body:{2}", Id, AuthorId, Body); }
}
}
