using System;

namespace ZenraRix
{
    [Peltadex.Mobile.Sqlite.Table(PrimaryKey = "Id")]
    internal class PendingReadStatusUpdate : MobileBullet.IPendingDataCore, IEntity
    {
        public int Id
        {
            get { return PrivateMessageId; }
            set { PrivateMessageId = value; }
        }
        public Guid PendingDataGuid { get; set; }
        public MobileBullet.IPending.SendState SendState { get; set; }
        public int UploadAttempts { get; set; }
        public long CreationOrderId { get; set; }

        public int PrivateMessageId { get; set; }
        public bool HasRead { get; set; }

		#if !IPHONE
        public string CacheKey { get { return "prsu" + Id; } }
		#endif

        public PendingReadStatusUpdate()
            : this(-1, true)
        {
        }

        public PendingReadStatusUpdate(int privateMessageId, bool hasRead)
        {
            MobileBullet.IPending.InitNew(this);
            PrivateMessageId = privateMessageId;
            HasRead = hasRead;
            PendingDataGuid = Guid.NewGuid();
            SendState = MobileBullet.IPending.SendState.Unsent;
        }
    }
}
