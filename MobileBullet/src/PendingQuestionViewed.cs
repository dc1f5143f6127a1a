/*
 * A MobileQuestionViewed record queued for upload, stored in an auto-increment SQLite table with
 * the pending-upload fields IPending manages.
 */
using System;

namespace MobileBullet
{
    [Peltadex.Mobile.Sqlite.Table(PrimaryKey = "Id", PKAutoInc = true)]
    internal class PendingQuestionViewed : MobileQuestionViewed, IPendingData
    {
        #region pending data
        public IPending.PendingDataType PendingDataType { get; set; }
        public Guid PendingDataGuid { get; set; }
        public IPending.SendState SendState { get; set; }

        public Type BaseDomType { get { return typeof(MobileQuestionViewed); } }
        public int UploadAttempts { get; set; }
        public int? SvrAssignedId { get; set; }
        public int? SupersededId { get; set; }
        public MobileBaseData Superseded { get { return IPending.GetSuperseded(this); } }
        public long CreationOrderId { get; set; }
        #endregion


        /// <summary>
        /// The pqv prefix separates these cache keys from those of other types whose Id values may
        /// coincide.
        /// </summary>
        public override string CacheKey { get { return "pqv" + Id; } }
        public override string ToString()
        { return base.ToString() + " (pending)" ;}
			
        public PendingQuestionViewed()
            : this(null)
        {
        }

        public PendingQuestionViewed(MobileQuestionViewed questionViewed)
        {
            // Null means a new record initialised by IPending.InitNew, with no CreatedOn set here;
            // otherwise the given record is passed to InitUpdate.
            if (questionViewed == null)
            {
                MobileBullet.IPending.InitNew(this);
            }
            else
            {
                MobileBullet.IPending.InitUpdate(this,questionViewed);
            }
        }

    }
}
