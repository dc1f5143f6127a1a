/*
 * A MobilePrivateMessage waiting to be uploaded, stored in an auto-increment SQLite table and
 * carrying the pending-upload state used by IPending.
 */
using System;

namespace MobileBullet
{
    [Peltadex.Mobile.Sqlite.Table(PrimaryKey = "Id", PKAutoInc = true)]
    internal class PendingPrivateMessage : MobilePrivateMessage, IPendingData
    {
        #region pending data
        public IPending.PendingDataType PendingDataType { get; set; }
        public Guid PendingDataGuid { get; set; }
        public IPending.SendState SendState { get; set; }

        public Type BaseDomType { get { return typeof(MobilePrivateMessage); } }
        public int UploadAttempts { get; set; }
        public int? SvrAssignedId { get; set; }
        public int? SupersededId { get; set; }
        /// <summary>
        /// Resolved through IPending.GetSuperseded on each read rather than stored.
        /// </summary>
        public MobileBaseData Superseded { get { return IPending.GetSuperseded(this); } }
        public long CreationOrderId { get; set; }

        #endregion

        #region not supported by pending data
        public override string CacheKey { get { return "ppm" + Id; } }
        #endregion

        public PendingPrivateMessage()
            : this(null)
        {
        }

        public PendingPrivateMessage(MobilePrivateMessage message)
        {
            // The parameterless constructor lands here with null: a new pending message gets
            // IPending.InitNew and a CreatedOn of the current UTC time; otherwise the given
            // message goes to InitUpdate.
            if (message == null)
            {
                MobileBullet.IPending.InitNew(this);
                CreatedOn = DateTimeOffset.UtcNow;
            }
            else
            {
                MobileBullet.IPending.InitUpdate(this,message);
            }
        }

        public override string ToString()
        {
            return "[" + Id + "] " + Body;
        }
    }
}
