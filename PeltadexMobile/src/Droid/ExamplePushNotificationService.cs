/*
 * Concrete push service that gives its sender ID to the base service and handles each base
 * callback. Registration, unregistration and incoming messages are logged and shown as a
 * status-bar notification, while errors are only logged.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Peltadex.Mobile.Droid
{
	public class ExamplePushNotificationService : PushNotificationServiceBase
	{
		/// <summary>
		/// Returns a new one-element array on each read, which the constructor passes to the base
		/// class.
		/// </summary>
		public static string[] SenderIds
		{
			get { return new string[] { "YOUR_SENDER_ID" }; }
		}

		public ExamplePushNotificationService()
			: base(SenderIds)
		{
		}

		/// <summary>
		/// Gets the ID that the base service has just stored in preferences.
		/// </summary>
		protected override void OnRegistered(Context context, string registrationId)
		{
			Log.Debug(this, Extensions.Fmt("GCM Registered: {0}", registrationId));
			CreateNotification("PushSharp-GCM Registered...", "The device has been Registered, Tap to View!");
		}

		protected override void OnUnRegistered(Context context, string registrationId)
		{
			Log.Debug(this, Extensions.Fmt("GCM Unregistered: {0}", registrationId));
			CreateNotification("PushSharp-GCM Unregistered...", "The device has been unregistered, Tap to View!");
		}

		protected override void OnPushNotificationReceived(Context context, Intent intent)
		{
			Log.Info(this, "GCM Message Received!");
			CreateNotification("PushSharp-GCM Msg Rec'd", "Message Received for C2DM-Sharp... Tap to View!");
		}

		protected override void OnError(Context context, string errorId)
		{
			Log.Error(this, Extensions.Fmt("GCM Error: {0}", errorId));
		}

		/// <summary>
		/// Builds a notification that opens a view intent when tapped and is removed after the tap.
		/// </summary>
		private void CreateNotification(string title, string desc)
		{
			//Create the intent the notification opens
			Intent notificationIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://www.google.com/"));

			//Create notification, with a pending intent for the intent created above
			Notification notification = new Notification(Android.Resource.Drawable.SymActionEmail, title);
			notification.Flags = NotificationFlags.AutoCancel;
			notification.SetLatestEventInfo(this, title, desc, PendingIntent.GetActivity(this, 0, notificationIntent, 0));

			//Get the notification manager
			NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);

			//Publish the notification
			const int notificationId = 1;
			// The fixed ID 1 makes each new notification replace the previous one instead of
			// adding another.
			notificationManager.Notify(notificationId, notification);
		}
	}
}
