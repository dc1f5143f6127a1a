/*
 * Ties the shared push receiver to ExamplePushNotificationService; nothing more.
 */
using Android.App;
using Android.Content;

namespace Peltadex.Mobile.Droid
{
	public class ExamplePushNotificationBroadcastReceiver : PushNotificationBroadcastReceiverBase<ExamplePushNotificationService>
	{
	}
}
