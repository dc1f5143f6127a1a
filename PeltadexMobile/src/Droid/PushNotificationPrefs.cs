/*
 * Reads and writes push registration state in a private shared-preferences file. It holds a retry
 * back-off in milliseconds and the registration ID, which is stored with the app's version code.
 * Each setter commits at once; a missing back-off reads as 3000 and a missing ID as empty.
 */
using System.Linq;
using System.Text;
using Android.Content;

namespace Peltadex.Mobile.Droid
{
	public class PushNotificationPrefs
	{
		public const int DefaultBackoffMS = 3000;
		public const int MaxBackoffMS = 3600000;

		private readonly Context m_Context;

		public int Backoff
		{
			get
			{
				return GCMPreferences.GetInt(Key.Backoff, DefaultBackoffMS);
			}
			set
			{
				// Clamps to 0..3600000. For example, doubling 2400000 gives 4800000, which is
				// stored as 3600000, and a negative value is stored as 0.
				value = System.Math.Max(0, System.Math.Min(value, MaxBackoffMS));

				Log.Debug(this, Extensions.Fmt("Push notification back-off period set to {0} for {1}", value, m_Context.PackageName));
				ISharedPreferencesEditor editor = GCMPreferences.Edit();
				editor.PutInt(Key.Backoff, value);
				editor.Commit();
			}
		}

		public string RegistrationId
		{
			get
			{
				return GCMPreferences.GetString(Key.RegId, string.Empty);
			}
			set
			{
				Log.Debug(this, Extensions.Fmt("Saving RegistrationId for {0}, AppVersion={1} ", m_Context.PackageName, AppVersion));

				ISharedPreferencesEditor editor = GCMPreferences.Edit();
				editor.PutString(Key.RegId, value);
				editor.PutInt(Key.AppVers, AppVersion);
				editor.Commit();
			}
		}

		private int AppVersion
		{
			get
			{
				// Version code of the installed package, looked up again on each read.
				return m_Context.PackageManager.GetPackageInfo(m_Context.PackageName, 0).VersionCode;
			}
		}

		internal PushNotificationPrefs(Context context)
		{
			m_Context = context;
		}

		private static class Key
		{
			public const string Backoff = "backoff_ms";
			public const string RegId = "regId";
			public const string AppVers = "appVersion";
		}

		private ISharedPreferences GCMPreferences
		{
			get
			{
				// Use the same preferences as Google
				return m_Context.GetSharedPreferences("com.google.android.gcm", FileCreationMode.Private);
			}
		}
	}
}
