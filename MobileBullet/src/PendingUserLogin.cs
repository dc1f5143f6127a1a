/*
 * A MobileUserLogin queued for upload, stored in an auto-increment SQLite table with the
 * pending-upload fields IPending initialises; ToString marks it as pending.
 */
using System;
using MobileBullet;

namespace MobileBullet
{
    [Peltadex.Mobile.Sqlite.Table(PrimaryKey = "Id", PKAutoInc = true)]
    internal class PendingUserLogin : MobileUserLogin, IPendingData
    {
        #region pending data

        public IPending.PendingDataType PendingDataType { get; set; }
        public Guid PendingDataGuid { get; set; }
        public IPending.SendState SendState { get; set; }

        public Type BaseDomType { get { return typeof(MobileUserLogin); } }
        public int UploadAttempts { get; set; }
        public int? SvrAssignedId { get; set; }
        public int? SupersededId { get; set; }
        /// <summary>
        /// Looked up through IPending.GetSuperseded on every read; nothing is cached on the object.
        /// </summary>
        public MobileBaseData Superseded { get { return IPending.GetSuperseded(this); } }
        public long CreationOrderId { get; set; }
        #endregion

        #region not supported by pending data
        public override string CacheKey { get { return "pul" + Id; } }
        public override string ToString()
        { return base.ToString() + " (pending)"; }

        #endregion

        public PendingUserLogin()
            : this(null)
        {
        }

        public PendingUserLogin(MobileUserLogin userLogin)
        {
            // A null login, as from the parameterless constructor, becomes a new item via
            // IPending.InitNew without a CreatedOn stamp; otherwise it is passed to InitUpdate.
            if (userLogin == null)
            {
                MobileBullet.IPending.InitNew(this);
            }
            else
            {
                MobileBullet.IPending.InitUpdate(this,userLogin);
            }
        }

    }
}
