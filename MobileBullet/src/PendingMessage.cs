/*
 * A MobileMessage that has not yet been uploaded, stored in its own SQLite table with an
 * auto-increment Id. It carries the pending-upload state that the IPending helpers manage: send
 * state, attempts, server-assigned and superseded ids, and creation order.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet
{
    [DataContract]
    [Peltadex.Mobile.Sqlite.Table(PrimaryKey = "Id", PKAutoInc = true)]
    internal class PendingMessage : MobileMessage, IPendingData
    {
        /// <summary>
        /// Only members marked DataMember are serialised by the data-contract serialiser; the
        /// computed BaseDomType, Superseded, AttachTargetType and CacheKey are left out.
        /// </summary>
        [DataMember]
        public IPending.PendingDataType PendingDataType { get; set; }
        [DataMember]
        public Guid PendingDataGuid { get; set; }
        [DataMember]
        public IPending.SendState SendState { get; set; }
        public Type BaseDomType { get { return typeof(MobileMessage); } }
        [DataMember]
        public int UploadAttempts { get; set; }
        [DataMember]
        public int? SvrAssignedId { get; set; }
        [DataMember]
        public int? SupersededId { get; set; }
        public MobileBaseData Superseded { get { return IPending.GetSuperseded(this); } }
        [DataMember]
        public long CreationOrderId { get; set; }

        public override ZenraRix.AttachTarget AttachTargetType
        {
            get { return ZenraRix.AttachTarget.PendingMessage; }
        }
        public override string CacheKey
        {
            get { return "pm" + Id; }
        }

        public PendingMessage()
            : this(null)
        {
        }

        public PendingMessage(MobileMessage message)
        {
            // A null message takes the new-item path and stamps CreatedOn with the current UTC
            // time; otherwise the existing message is handed to IPending.InitUpdate.
            if (message == null)
            {
                IPending.InitNew(this);
                CreatedOn = DateTimeOffset.UtcNow;
            }
            else
            {
                IPending.InitUpdate(this, message);
            }
        }

        public override string ToString()
        {
            return "[" + Id + "] " + Body;
        }
    }
}
