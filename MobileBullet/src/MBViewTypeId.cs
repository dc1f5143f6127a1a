/*
 * Gives each app view a string id equal to its member name, so Home is "Home" and EditProfileField
 * is "EditProfileField".
 */
namespace MobileBullet 
{
	public static class MBViewTypeId
	{
        public const string Home = "Home";
        /// <summary>
        /// Several ids parallel MBBoardState members, but not one to one. For example, the state
        /// BoardHasEnded sits beside the view BoardClosed, and the state AppVersionTooOld sits
        /// beside the view UpdateApp.
        /// </summary>
        public const string BoardNotStarted = "BoardNotStarted";
        public const string Eula = "Eula";
        public const string Offline = "Offline";
        public const string BoardLoading = "BoardLoading";
        public const string LoggingIn = "LoggingIn";
        public const string NoUser = "NoUser";
        public const string BoardClosed = "BoardClosed";
        public const string UpdateApp = "UpdateApp";
        public const string Tutorial = "Tutorial";
        public const string BoardNavigation = "BoardNavigation";
        public const string Question = "Question";
        /// <summary>
        /// The same "CommentReply" string is also HttpPathSegments.CommentReply; the two constants
        /// are separate, so changing one does not change the other.
        /// </summary>
        public const string CommentReply = "CommentReply";
        public const string EditAttachments = "EditAttachments";
        public const string ViewAttachment = "ViewAttachment";
		public const string Profile = "Profile";
        /// <summary>
        /// ProfileSummary and Profile are distinct ids with distinct strings, so neither matches
        /// the other.
        /// </summary>
        public const string ProfileSummary = "ProfileSummary";
        public const string ToDo = "ToDo";
        public const string Activity = "Activity";
        public const string PrivateMessages = "PrivateMessages";
        public const string Notifications = "Notifications";
        public const string Conversation = "Conversation";
        public const string EditProfileField = "EditProfileField";
	}
}
