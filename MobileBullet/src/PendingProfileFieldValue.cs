/*
 * A MobileProfileFieldValue queued for upload in its own auto-increment SQLite table, with the
 * pending-upload bookkeeping that IPending initialises and reads.
 */
using System;

namespace MobileBullet
{
    [Peltadex.Mobile.Sqlite.Table(PrimaryKey = "Id", PKAutoInc = true)]
    internal class PendingProfileFieldValue : MobileProfileFieldValue, IPendingData
    {
        #region pending data

        public IPending.PendingDataType PendingDataType { get; set; }
        public Guid PendingDataGuid { get; set; }
        public IPending.SendState SendState { get; set; }

        /// <summary>
        /// Names the plain type this pending item is built on, MobileProfileFieldValue.
        /// </summary>
        public Type BaseDomType { get { return typeof(MobileProfileFieldValue); } }
        public int UploadAttempts { get; set; }
        public int? SvrAssignedId { get; set; }
        public int? SupersededId { get; set; }
        public MobileBaseData Superseded { get { return IPending.GetSuperseded(this); } }
        public long CreationOrderId { get; set; }
        #endregion

        #region not supported by pending data
        public override string CacheKey { get { return "ppfv" + Id; } }
        public override string ToString()
        { return base.ToString() + " (pending)"; }

        #endregion

        public PendingProfileFieldValue()
            : this(null)
        {
        }

        public PendingProfileFieldValue(MobileProfileFieldValue profileFieldValue)
        {
            // A new value (null argument, as from the parameterless constructor) gets
            // IPending.InitNew and CreatedOn set to the current UTC time; an existing value is
            // passed to InitUpdate instead.
            if (profileFieldValue == null) {
                MobileBullet.IPending.InitNew(this);
                CreatedOn = DateTimeOffset.UtcNow;
            } else {
                MobileBullet.IPending.InitUpdate(this,profileFieldValue);
            }
        }

    }
}
