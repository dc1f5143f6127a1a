/*
 * Sets up the Android application singleton. After the base initialisation it initialises the
 * shared global state, then maps each view type id to the view class that renders it. Finally it
 * registers for push notifications with the push service's sender ids. Only the view types given
 * ViewKind.PopOver are mapped with an explicit kind; the others use the two-argument MapViewType
 * call.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

using Peltadex.Mobile;
using Peltadex.Mobile.Droid;

using MobileBullet;
using MobileAppViewNames = MobileBullet.MBViewTypeId;

namespace com.syvedor.mobile1
{
    /// <summary>
    /// Android-specific implementation of app
    /// </summary>
    public class DroidApp : DroidAppBase<GlobalState>
    {
        public  DroidApp(Context context)
            : base(context)
        {
        }

        protected override void SingletonInitialise()
        {
            // The base setup runs before this app's own state and view registrations.
            base.SingletonInitialise();

            State.Init();

            // UI Views
            MapViewType(MobileAppViewNames.Eula, typeof(EulaView));
            MapViewType(MobileAppViewNames.NoUser, typeof(NoUserView));
            MapViewType(MobileAppViewNames.LoggingIn, typeof(LoggingInView));
            MapViewType(MobileAppViewNames.BoardLoading, typeof(BoardLoadingView));
            MapViewType(MobileAppViewNames.Offline, typeof(OfflineView));
            MapViewType(MobileAppViewNames.BoardClosed, typeof(BoardClosedView));
            MapViewType(MobileAppViewNames.BoardNotStarted, typeof(BoardNotStartedView));
            MapViewType(MobileAppViewNames.UpdateApp, typeof(UpdateAppView));
            MapViewType(MobileAppViewNames.Home, typeof(HomeView));
            MapViewType(MobileAppViewNames.Profile, typeof(ProfileView));
            MapViewType(MobileAppViewNames.ProfileSummary, typeof(ProfileSummaryView));
            MapViewType(MobileAppViewNames.BoardNavigation, typeof(BoardNavView));
            MapViewType(MobileAppViewNames.Tutorial, typeof(TutorialView), ViewKind.PopOver);
            MapViewType(MobileAppViewNames.Question, typeof(QuestionView));
            MapViewType(MobileAppViewNames.CommentReply, typeof(CommentReplyView));
            MapViewType(MobileAppViewNames.ToDo, typeof(ToDoView), ViewKind.PopOver);
            MapViewType(MobileAppViewNames.Activity, typeof(ActivityView), ViewKind.PopOver);
            MapViewType(MobileAppViewNames.PrivateMessages, typeof(PrivateMessagesView), ViewKind.PopOver);
            MapViewType(MobileAppViewNames.Notifications, typeof(NotificationsView), ViewKind.PopOver);
            MapViewType(MobileAppViewNames.EditAttachments, typeof(EditAttachmentsView));
            MapViewType(MobileAppViewNames.ViewAttachment, typeof(ViewAttachmentsView));
            MapViewType(MobileAppViewNames.Conversation, typeof(ConversationView));
            MapViewType(MobileAppViewNames.EditProfileField, typeof(EditProfileFieldView));

            // Uses the same sender id list that PushNotificationService passes to its base
            // constructor.
            RegisterForPushNotifications(PushNotificationService.SenderIds);
        }
    }
}
