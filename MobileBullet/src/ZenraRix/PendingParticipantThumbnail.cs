using System;

namespace ZenraRix
{
    [Peltadex.Mobile.Sqlite.Table(PrimaryKey = "Id")]
    internal class PendingParticipantThumbnail : MobileBullet.IPendingDataCore, IEntity
    {
        public int Id
        {
            get { return ParticipantId; }
            set { ParticipantId = value; }
        }
        public Guid PendingDataGuid { get; set; }
        public MobileBullet.IPending.SendState SendState { get; set; }
        public int UploadAttempts { get; set; }
        public long CreationOrderId { get; set; }

        public int ParticipantId { get; set; }
        public byte[] Data { get; set; }
		
		#if !IPHONE
        public string CacheKey { get { return "ppt" + Id; } }
		#endif

        public PendingParticipantThumbnail()
            : this(-1, new byte[0])
        {
        }

        public PendingParticipantThumbnail(int participantId, byte[] thumbnailData)
        {
            MobileBullet.IPending.InitNew(this);
            ParticipantId = participantId;
            Data = thumbnailData;
            PendingDataGuid = Guid.NewGuid();
            SendState = MobileBullet.IPending.SendState.Unsent;
        }
    }
}
