
/*
 * Maps readable C# names to the short query-string keys that are actually sent, such as Hashkey to
 * "hkey" and MobileBulletSvr to "mbsvr"; only the string values matter on the wire.
 */
namespace MobileBullet
{
    public static class HttpQueryString
    {
        /// <summary>
        /// The keys "hkey", "qid" and "mid" are the same strings as PushNotificationFields.Hashkey,
        /// QuestionId and MessageId, so renaming one here breaks that match.
        /// </summary>
        public const string Hashkey = "hkey";
        public const string MobileBulletSvr = "mbsvr";
        public const string Host = "host";
        public const string QuestionId = "qid";
        public const string MessageId = "mid";
        public const string MessageIsPending = "msgpending";
        public const string ParticipantId = "pid";
        public const string AttachmentType = "atttype";
        public const string IsLocal = "islocal";
        public const string PollOptionId = "polloptionid";
        public const string State = "state";
        public const string NotificationText = "notificationtext";
    }
}
