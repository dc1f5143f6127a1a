/*
 * Holds shared constants for the app: one fixed integer id for a received push notification, and
 * short string tags that name diagnostic items such as screenshots, logcat and app logs, two
 * databases, environment info and notifications.
 */
using System.Xml.Serialization;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;

namespace com.syvedor.mobile1
{
    public static class NotificationId
    {
        public const int ReceivedPushNotification = 412731;
    }

    public static class ZENVOTROTag
    {
        public const string ScreenShotPath = "ss";
        public const string LogcatPath     = "logcat";
        public const string LogPath        = "log";
        public const string AppDBPath      = "appDB";
        public const string BoardDBPath    = "boardDB";
        public const string EnvInfo        = "env";
        public const string UploadNotification = "uploadNotification";
        public const string PushNotification = "pushNotif";
    }
}
