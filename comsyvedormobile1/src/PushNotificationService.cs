/*
 * Handles GCM push messaging for the app. The service records registration state in
 * DevOnly.PushNotificationRegId and hands a new registration id to GlobalState on the main thread.
 * For each incoming message it copies the intent extras into a PushNotificationReceiverModel,
 * whose callback supplies the title and body of the system notification to show. The broadcast
 * receiver below is declared with the GCM RECEIVE action and this package's category, and it is
 * typed on this service.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile.Droid;
using MobileBullet;
using Peltadex.Mobile;

namespace com.syvedor.mobile1
{
    [Service]
    public class PushNotificationService : PushNotificationServiceBase
    {
        public const string PACKAGE_NAME = "com.syvedor.mobile1";

        public static string[] SenderIds
        {
            get
            {
                return new string[] { "YOUR_GCM_SENDER_ID" };
            }
        }

        public PushNotificationService()
            : base(SenderIds)
        {
        }

        protected override void OnRegistered(Context context, string registrationId)
        {
            Log.Debug(this, "GCM Registered: {0}".Fmt(registrationId));
            var global = GlobalState.App<DroidApp>();
            DevOnly.PushNotificationRegId = registrationId;
            // GlobalState learns of the new id through BeginInvokeOnMainThread rather than
            // directly from this callback.
            global.BeginInvokeOnMainThread(() => GlobalState.ReceivedPushRegistrationFromProvider(registrationId, PushNotificationDomainModel.PushProviders.Google));
        }
        protected override void OnUnRegistered(Context context, string registrationId)
        {
            Log.Debug(this, "GCM Unregistered: {0}".Fmt(registrationId));
            DevOnly.PushNotificationRegId = string.Empty;
        }
        protected override void OnError(Context context, string errorId)
        {
            Log.Error(this, "GCM Error: {0}".Fmt(errorId));
            DevOnly.PushNotificationRegId = errorId;
        }

        protected override void OnPushNotificationReceived(Context context, Intent intent)
        {
            Log.Info(this, "GCM Message Received");
            try
            {
                // A missing intent or extras bundle goes to the catch block below like any other
                // failure, so problems handling a message are logged rather than thrown.
                if (intent == null || intent.Extras == null)
                    throw new ArgumentException("intent contained no data");

                var data = intent.Extras.KeySet().Select(key => new KeyValuePair<string, string>(key, (string)intent.Extras.Get(key)));
                var msg = new PushNotificationReceiverModel(data);
                msg.HandleNotificationReceived((title, body) =>
                {
                    var mainActivityIntent = new Intent(this, typeof(MainActivity));
                    // The original push intent is attached as the pushNotif extra, so MainActivity
                    // receives the message data when the user opens the notification.
                    mainActivityIntent.PutExtra("pushNotif", intent);

                    var noti = new Notification(Android.Resource.Drawable.SymActionEmail, title)
                    {
                        Flags = NotificationFlags.AutoCancel,
                        Defaults = NotificationDefaults.All
                    };

                    // CancelCurrent cancels any existing matching pending intent with request code
                    // 0 first, so tapping opens MainActivity with this message's extras rather
                    // than an earlier one's.
                    noti.SetLatestEventInfo(this, title, body, PendingIntent.GetActivity(this, 0, mainActivityIntent, PendingIntentFlags.CancelCurrent));

                    var n = (NotificationManager)GetSystemService(NotificationService);
                    // One fixed notification id means each new message replaces the previous
                    // notification instead of adding another.
                    n.Notify(NotificationId.ReceivedPushNotification, noti);
                    Log.Debug(this, "Created system notification for received push notification");
                });
            }
            catch (Exception e)
            {
                Log.Exception(this, "Failed to handle received push notification", e);
            }
        }
    }

    /// <summary>
    /// Must be present to receive push notifications from GCM provider
    /// </summary>
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(new string[] { ACTION_GCM_RECEIVE }, Categories = new string[] { PushNotificationService.PACKAGE_NAME })]
    public class PushNotificationBroadcastReceiver : PushNotificationBroadcastReceiverBase<PushNotificationService>
    {
        public const string ACTION_GCM_RECEIVE = "com.google.android.c2dm.intent.RECEIVE";
    }
}
