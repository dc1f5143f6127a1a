using Android.App;
using Android.Content;
using Android.OS;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Base service that registers, unregisters and retries, then hands results and messages to the
	/// derived class.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)] // implicitly binds.
	public abstract class PushNotificationServiceBase : IntentService
	{
		#region static fields

		/// <summary>
		/// Incremented for each construction, so every service gets a distinct worker name: the
		/// first is "GCMIntentService-1".
		/// </summary>
		private static int m_ServiceId = 0;

		/// <summary>
		/// One partial wake lock shared by the whole process. It is created lazily under m_lock,
		/// acquired in RunIntentInService and released after each handled intent.
		/// </summary>
		private static Android.OS.PowerManager.WakeLock m_WakeLock;

		private static readonly object m_lock = new object();

		#endregion

		#region fields

		private readonly System.Random m_BackoffDelta = new System.Random();

		private readonly string[] m_SenderIds;

		private static string m_RetryToken;

		private PushNotificationPrefs m_prefs;

		#endregion

		#region abstract methods

		// Derived classes should make sure these are public:

		protected abstract void OnRegistered(Context context, string registrationId);

		protected abstract void OnUnRegistered(Context context, string registrationId);

		protected abstract void OnError(Context context, string errorId);

		protected abstract void OnPushNotificationReceived(Context context, Intent intent);

		#endregion

		#region static methods

		/// <summary>
		/// Make sure to do this from the app process (i.e. an Activity), or you need a wake lock.
		/// </summary>
		public static void RegisterForPushNotifications(
			Context context, 
			string[] senderIds, 
			bool resetBackoff)
		{
			// An empty array throws ArgumentException; a null array throws NullReferenceException
			// here.
			if (senderIds.Length == 0) throw new System.ArgumentException("No SenderIds");

			if(resetBackoff)
				new PushNotificationPrefs(context).Backoff = PushNotificationPrefs.DefaultBackoffMS; // Reset the backoff

			// Sender ids are joined with commas, so {"a","b"} is sent as "a,b".
			string senders = string.Join(",", senderIds);

			Log.Debug(null, Extensions.Fmt("Push notifications, registering app {0} with senders: {1}", context.PackageName, senders));

			Intent r = new Intent("com.google.android.c2dm.intent.REGISTER");
			r.SetPackage("com.google.android.gsf");

			// The PendingIntent identifies this package to the registration service.
			r.PutExtra("app", PendingIntent.GetBroadcast(context, 0, new Intent(), 0));
			r.PutExtra("sender", senders);

			context.StartService(r);
		}

		public static void UnregisterForPushNotifications(Context context, bool resetBackoff)
		{
			if(resetBackoff)
				new PushNotificationPrefs(context).Backoff = PushNotificationPrefs.DefaultBackoffMS; // Reset the backoff

			Log.Debug(null, Extensions.Fmt("Push notifications, unregistering app {0}", context.PackageName));

			Intent r = new Intent("com.google.android.c2dm.intent.UNREGISTER");
			r.SetPackage("com.google.android.gsf");
			r.PutExtra("app", PendingIntent.GetBroadcast(context, 0, new Intent(), 0));
			context.StartService(r);
		}

		internal static void RunIntentInService(Context context, Intent intent, System.Type classType)
		{
			lock (m_lock)
			{
				if (m_WakeLock == null)
				{
					PowerManager pm = PowerManager.FromContext(context);
					m_WakeLock = pm.NewWakeLock(WakeLockFlags.Partial, classType.Name);
				}
			}

			Log.Debug(null, "Push notifications service handling an intent (and acquiring a wake lock)");
			// Acquired before the service starts, so the device stays awake until the finally
			// block in OnHandleIntent releases it. Each Acquire is paired with one Release.
			m_WakeLock.Acquire();
			intent.SetClass(context, classType);
			context.StartService(intent);
		}



		#endregion

		#region private methods

		private PushNotificationServiceBase()
		{
		}

		/// <summary>
		/// Construct this with your own routine that will handle incoming notifications
		/// </summary>
		protected PushNotificationServiceBase(string[] senderIds)
			: base("GCMIntentService-" + (++m_ServiceId))
		{
			m_SenderIds = senderIds;
		}

		private PushNotificationPrefs Prefs
		{
			get { return m_prefs ?? (m_prefs = new PushNotificationPrefs(base.ApplicationContext)); }
		}

		/// <summary>
		/// Override in your derived class if you need to do anything when the service
		/// has a problem. Returning true schedules a registration retry with exponential back-off.
		/// </summary>
		protected virtual bool OnServiceUnavailable(Context context)
		{
			return true;
		}

		protected virtual void OnDeletedMessages(Context context, int total)
		{
		}

		protected override void OnHandleIntent(Android.Content.Intent intent)
		{
			try
			{
				switch (intent.Action)
				{
					case "com.google.android.c2dm.intent.REGISTRATION":
						HandleRegistration(intent);
						break;

					case "com.google.android.c2dm.intent.RECEIVE":
						// Push notification recieved: the payload is in the extras
						// and the derived class needs to deal with it. It might be a good idea to start an Activity from this with FLAG_ACTIVITY_NEW_TASK 
						// The activity can then extract and deal with the payload as appropriate.

						string msgType = intent.GetStringExtra("message_type");
						if(msgType == null)
							OnPushNotificationReceived(ApplicationContext, intent);
						else if(msgType == "deleted_messages")
						{
							int total;
							if(int.TryParse(intent.GetStringExtra("total_deleted") ?? string.Empty, out total))
							{
								Log.Debug(this, Extensions.Fmt("Push notification of deleted messages: {0} deleted", total));
								this.OnDeletedMessages(ApplicationContext, total);
							}
							else
							{
								Log.Error(this, "Push notification of deleted messages: failed to parse number of deleted messages");
							}
						}
						else
						{
							Log.Error(this, Extensions.Fmt("Push notifications received an unknown special message: {0}", msgType));
						}

						break;

					case "com.google.android.gcm.intent.RETRY":
						string token = intent.GetStringExtra("token");
						// Only the retry most recently scheduled in this process is acted on; any
						// other token is logged and ignored.
						if(token != m_RetryToken)
						{
							Log.Warn(this, Extensions.Fmt("Push notifications, retry token mismatch. Got {0}, expected {1}", token, m_RetryToken));
						}
						else
						{
							// Register / unregister as required
							if (string.IsNullOrEmpty(Prefs.RegistrationId))
								PushNotificationServiceBase.RegisterForPushNotifications(ApplicationContext, m_SenderIds, false);
							else
								PushNotificationServiceBase.UnregisterForPushNotifications(ApplicationContext, false);
						}
						break;
				}

			}
			finally
			{
				lock (m_lock) 
				{
					// Release the wake lock to bookend the acquiring in RunIntentInService
					if (m_WakeLock != null)
						m_WakeLock.Release();
				}
			}
		}

		void HandleRegistration(Intent intent)
		{
			string error = intent.GetStringExtra("error");
			if (error != null)
			{
				// Only SERVICE_NOT_AVAILABLE is retried; every other error goes to OnError.
				if(error != "SERVICE_NOT_AVAILABLE")
				{
					Log.Debug(this, Extensions.Fmt("Push notification registration error: {0}. Not retrying.", error));
					OnError(ApplicationContext, error);
				}
				else
				{
					if (!OnServiceUnavailable(ApplicationContext))
					{
						Log.Debug(this, Extensions.Fmt("Push notification registration error: {0}. Not retrying.", error));
						return;
					}
				
					// Exponential back-off with cutoff 
					// http://developer.android.com/guide/google/gcm/gs.html recommends backoff with cutoff to simul-induced spikes
					int backoff = Prefs.Backoff;
					// The delay falls in [backoff/2, 3*backoff/2). With the 3000 ms default that
					// is 1500 to 4499 ms.
					int backoffWithJitter = (backoff / 2) + m_BackoffDelta.Next(backoff);

					m_RetryToken = System.Guid.NewGuid().ToString();
					Intent retryIntent = new Intent("com.google.android.gcm.intent.RETRY").PutExtra("token", m_RetryToken);
					// OneShot broadcast carrying the token that OnHandleIntent checks.
					PendingIntent retryPendingIntent = PendingIntent.GetBroadcast(ApplicationContext, 0, retryIntent, PendingIntentFlags.OneShot);
					AlarmManager manager = AlarmManager.FromContext(ApplicationContext);

					manager.Set(AlarmType.ElapsedRealtime, SystemClock.ElapsedRealtime() + backoffWithJitter, retryPendingIntent);
					Log.Debug(this, Extensions.Fmt("Push notification scheduling registration retry, in {0}ms (back-off time: {1}ms)", backoffWithJitter, backoff));

					// Doubling is capped by Prefs: 3000, 6000, 12000 and so on, up to 3600000 ms.
					Prefs.Backoff = backoff * 2;
				}
			}
			else
			{
				string registrationID = intent.GetStringExtra("registration_id");
				if (registrationID != null)
				{
					Log.Debug(this, Extensions.Fmt("Push notification registration success. RegistrationId='{0}'", registrationID));
					Prefs.Backoff = PushNotificationPrefs.DefaultBackoffMS; // Reset the exponential backoff
					Prefs.RegistrationId = registrationID;
					OnRegistered(ApplicationContext, registrationID);
				} 
				else
				{
					string unregistered = intent.GetStringExtra("unregistered");

					if (unregistered != null)
					{
						Log.Debug(this, Extensions.Fmt("Push notification unregistration success. Unregistered='{0}'", unregistered));
						string oldRegistrationId = Prefs.RegistrationId;
						// The id is cleared before the callback, and the old value is passed to
						// it.
						Prefs.RegistrationId = string.Empty;
						Prefs.Backoff = PushNotificationPrefs.DefaultBackoffMS; // Reset the exponential backoff
						OnUnRegistered(ApplicationContext, oldRegistrationId);
					}
					else
					{
						// A response without error, registration_id or unregistered throws; the
						// finally block still releases the wake lock.
						throw new System.Exception("Unexpected response intent in HandleRegistration");
					}
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Forwards every broadcast to the given service type while holding the wake lock. SetResult
	/// reports Ok to the sender of an ordered broadcast.
	/// </summary>
	public abstract class PushNotificationBroadcastReceiverBase<PushNotificationService> : BroadcastReceiver
		where PushNotificationService : PushNotificationServiceBase
	{
		public override void OnReceive(Context context, Intent intent)
		{
			PushNotificationServiceBase.RunIntentInService(context, intent, typeof(PushNotificationService));
			SetResult(Result.Ok, null, null);
		}
	}
}
