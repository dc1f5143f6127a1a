/*
 * A MobilePollOptionResponse queued for upload, kept in its own auto-increment SQLite table with
 * the pending-upload bookkeeping fields; it implements IPendingDataAttachable rather than
 * IPendingData.
 */
using System;
using MobileBullet;

namespace MobileBullet
{
    [Peltadex.Mobile.Sqlite.Table(PrimaryKey = "Id", PKAutoInc = true)]
    internal class PendingPollOptionResponse : MobilePollOptionResponse, IPendingDataAttachable
    {
        #region pending data

        public IPending.PendingDataType PendingDataType { get; set; }
        public Guid PendingDataGuid { get; set; }
        public IPending.SendState SendState { get; set; }

        public Type BaseDomType { get { return typeof(MobilePollOptionResponse); } }
        public int UploadAttempts { get; set; }
        public int? SvrAssignedId { get; set; }
        public int? SupersededId { get; set; }
        public MobileBaseData Superseded { get { return IPending.GetSuperseded(this); } }
        public long CreationOrderId { get; set; }
        #endregion

        #region not supported by pending data
        /// <summary>
        /// The ppor prefix keeps its cache keys apart from those of other pending types that share
        /// an Id value.
        /// </summary>
        public override string CacheKey { get { return "ppor" + Id; } }
        public override string ToString()
        { return base.ToString() + " (pending)"; }

        #endregion

        public PendingPollOptionResponse()
            : this(null)
        {
        }

        public PendingPollOptionResponse(MobilePollOptionResponse pollOptionResponse)
        {
            // The new-item path does not set CreatedOn here; a non-null response is passed to
            // IPending.InitUpdate.
            if (pollOptionResponse == null)
            {
                MobileBullet.IPending.InitNew(this);
            }
            else
            {
                MobileBullet.IPending.InitUpdate(this,pollOptionResponse);
            }
        }

    }
}
