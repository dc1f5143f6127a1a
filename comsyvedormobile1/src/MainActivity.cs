using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;

using Peltadex.Mobile;
using Peltadex.Mobile.Droid;

using MobileBullet;
using PushNotificationDomainModel;

namespace com.syvedor.mobile1
{
    /// <summary>
    /// Launcher activity. It has no layout of its own: DroidAppBase puts the screens' fragments into its
    /// content container. It opens board links and tapped push notifications, tells the app when it is
    /// resumed and paused, and hands the hardware back button to the top screen.
    /// </summary>
    [Activity]
    public class MainActivity : FragmentActivity, IView
    {
        static DroidApp App { get { return GlobalState.App<DroidApp>(); } }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Open(Intent);
        }

        /// <summary>
        /// The activity is single-task, so a link or a notification tap while it runs arrives here.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Open(intent);
        }

        /// <summary>
        /// A board link sets its user first; then the screen for the board state is shown.
        /// </summary>
        void Open(Intent intent)
        {
            if (intent.Data != null)
            {
                try
                {
                    GlobalState.SetUser(intent.Data.ToString());
                }
                catch (Exception)
                {
                    // SetUser has logged why the link was rejected; the current user stays.
                }
            }
            var push = intent.HasExtra(ZENVOTROTag.PushNotification) ? intent.Extras.Get(ZENVOTROTag.PushNotification) as Intent : null;
            if (push != null)
                Log.Info(this, "Opened from a push notification");
            GlobalState.NavToHome(this);
            // A notification that names a question opens it, at the message when one is named; one
            // that names a private message opens its conversation.
            string action = push == null ? null : push.GetStringExtra(PushNotificationFields.Action);
            if (action == PushNotificationActions.ViewQuestion)
                GlobalState.NavToQuestion(this, int.Parse(push.GetStringExtra(PushNotificationFields.QuestionId)), int.Parse(push.GetStringExtra(PushNotificationFields.MessageId) ?? "-1"));
            else if (action == PushNotificationActions.ViewPrivateMessage)
                GlobalState.NavToPrivateMessage(this, int.Parse(push.GetStringExtra(PushNotificationFields.PrivateMessageId)));
        }

        protected override void OnResume()
        {
            base.OnResume();
            App.ActivityResumed();
        }

        protected override void OnPause()
        {
            base.OnPause();
            App.ActivityPaused();
        }

        public override void OnBackPressed()
        {
            // The last fragment added to the content container is the top screen.
            var top = SupportFragmentManager.FindFragmentById(Android.Resource.Id.Content) as IVLMView;
            if (top != null)
                top.HandleHWBackButtonPressed();
            else
                base.OnBackPressed();
        }
    }
}
