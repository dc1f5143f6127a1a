/*
 * Holds fixed app-wide values: date bounds, image size limits, a command host name, timing figures
 * and message and question display limits.
 */
namespace MobileBullet
{
	using System;
	using Peltadex.Mobile;
	using _System = System;
	
	public static class AppConstants
	{
		/// <summary>
		/// Both bounds use a zero offset, so they are UTC instants; they are static readonly
		/// because DateTimeOffset cannot be const.
		/// </summary>
		public static readonly _System.DateTimeOffset MinTime = new _System.DateTimeOffset(2000, 1, 1, 0, 0, 0, _System.TimeSpan.Zero);
		public static readonly _System.DateTimeOffset MaxTime = new _System.DateTimeOffset(3000, 1, 1, 0, 0, 0, _System.TimeSpan.Zero);
		
		public static readonly Vector2 UploadImageMaxSize = new Vector2(1024, 1024);
		public static readonly Vector2 ProfileImageMaxSize = new Vector2(324, 324);
		public static readonly Vector2 ThumbnailSize = new Vector2(48, 48);
		public static readonly Vector2 ProfilePicThumbnailSize = new Vector2(54, 54);

		public const string CommandHost = "com.syvedor.appcommand";

		/// <summary>
		/// 30.0e3 equals 30000, the same figure as AcquireLocationTimeout but typed as double.
		/// </summary>
		public const double HeartBeatTimerInterval = 30.0e3;

		public const string HtmlMimeType = "text/html";

		public const int MessageIndentSize = 20;
		public const int MaxMessageIndentSteps = 5;
		public const int UnansweredQuestionsToDisplay = 3;
		/// <summary>
		/// The float 30f widens to double, giving exactly 30 minutes.
		/// </summary>
		public static readonly _System.TimeSpan MaxIdleTimeUnanwerableQuestionsRemainViewed = _System.TimeSpan.FromMinutes(30f);
		public const int MaxUploadAttempts = 4;
		public const int AcquireLocationTimeout = 30000;
	}
}
