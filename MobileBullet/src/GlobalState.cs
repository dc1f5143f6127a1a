using System;
using Peltadex.Mobile;
using System.IO;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// Owns the process-wide DomainObjectService. It is held in a static but created and disposed
	/// by this instance, so only one GlobalState should be initialised at a time.
	/// </summary>
	public class GlobalState : IDisposable
	{
		private static DomainObjectService m_dos;

		/// <summary>
		/// Order matters: the application directory must exist before the service uses its database
		/// files, and the web service client must exist before DOS.Init receives it.
		/// </summary>
		public void Init()
		{
			if (AppBase.ApplicationDir.IsNullOrEmpty())
			{
				throw new Exception("Application directory is invalid");
			}

			if (!Directory.Exists(AppBase.ApplicationDir))
			{
				Directory.CreateDirectory(AppBase.ApplicationDir);
			}

			// Give the app the ability to monitor connectivity changes
			AppBase.CreateConnectivityMonitor();

			// First of all create the web service client
			MBWSClient client;
			try
			{
				client = new MBWSClient();
			}
			catch (Exception e)
			{
				Log.Exception(this, "Failed to create web service client", e);
				throw;
			}

			// Now the Domain Object Service
			try
			{
				m_dos = new DomainObjectService();
				m_dos.Init(client);

                m_dos.DataUpdatingProgress += SendOrUpdateStatusChangedHandler;
                m_dos.SendQueuesEmptied += SendOrUpdateStatusChangedHandler;
                m_dos.SendQueuesItemAdded += SendOrUpdateStatusChangedHandler;
                // An item that has failed its last attempt is offered to the user to try again
                // (a fresh set of attempts) or to give up on.
                m_dos.RetrySendConfirmationNeeded += (s, a) => AppBase.ShowMessageBox(null, null, Localized.SendFailedMessage,
                    Localized.TryAgainButtonLabel, () => a.Retry = true, null, null, Localized.Cancel, () => a.Retry = false);
			}
			catch (Exception e)
			{
				// m_dos is cleared on failure so DOS never exposes a half-initialised service.
				m_dos = null;
				Log.Exception(this, "Failed to create domain object service.", e);
				throw;
			}
		}

		public void Dispose()
		{
			if(m_dos != null)
			{
				m_dos.Dispose();
				m_dos = null;
			}
		}

        public static void NavToHome(IView fromView)
		{
			new Nav().DoAutoNavigation(fromView);
		}

        /// <summary>
        /// Opens a question (at a message of it when given) from outside the core, as a tapped push
        /// notification does.
        /// </summary>
        public static void NavToQuestion(IView fromView, int questionId, int targetMessageId = -1)
		{
			new Nav().GoToQuestion(fromView, questionId, targetMessageId);
		}

        /// <summary>
        /// Opens the conversation that a private message belongs to, as a tapped push notification
        /// does; nothing happens when that message is not on the device.
        /// </summary>
        public static void NavToPrivateMessage(IView fromView, int privateMessageId)
		{
			var pm = DOS.Find<MobilePrivateMessage>(privateMessageId);
			if (pm != null)
				new Nav().GoToConversation(fromView, pm.AuthoredByUser ? pm.RecipientIds[0] : pm.AuthorId);
		}

        /// <summary>
		/// This can be used to access the app easier from within the core.
		/// </summary>
		/// <exception cref="InvalidCastException">if TApp is not the type of app that was registered with AppBase</exception>
		/// <returns>The instance of TApp stored by AppBase.Instance</returns>
		public static TApp App<TApp>()
			where TApp : AppBase<GlobalState>
		{
			return (TApp)AppBase;
		}

		internal static AppBase<GlobalState> AppBase
		{
			get
			{
				return Peltadex.Mobile.AppBase<GlobalState>.Instance;
			}
		}

		internal static DomainObjectService DOS
		{
			get
			{
				return m_dos;
			}
		}

		/// <summary>
		/// Instance state, while the Began and Finished events are static, so subscribers get
		/// begin/end pairs only from this instance's handlers.
		/// </summary>
		private bool CurrentlyBackgroundProcessing
		{
			get;
			set;
		}

		public static event EventHandler FinishedBackgroundProcessing;
		private void RaiseFinishedBackgroundProcessing()
		{
			if(FinishedBackgroundProcessing != null)
			{
				FinishedBackgroundProcessing(this, EventArgs.Empty);
			}
		}
		public static event EventHandler BeganBackgroundProcessing;
		private void RaiseBeganBackgroundProcessing()
		{
			if(BeganBackgroundProcessing != null)
			{
				BeganBackgroundProcessing(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Runs on every progress, queue-emptied and item-added event and turns them into one Began
		/// and one Finished per busy period. Finished fires only when neither update nor send is in
		/// progress. Began fires for any send, but for an update only when no board is open yet.
		/// </summary>
		private void SendOrUpdateStatusChangedHandler(object sender, EventArgs args)
		{
            if ((CurrentlyBackgroundProcessing && !DOS.UpdateInProgress() && !DOS.SendInProgress))
			{
				CurrentlyBackgroundProcessing = false;

				RaiseFinishedBackgroundProcessing();

				return;
			}
            if (!CurrentlyBackgroundProcessing && ((DOS.CurrentBoard == null && DOS.UpdateInProgress()) || (DOS.SendInProgress)))
			{
				// Begin background processing update status msg
				CurrentlyBackgroundProcessing = true;

				RaiseBeganBackgroundProcessing();
			}
		}

        /// <summary>
        /// Gets a value indicating whether this instance is refreshing / there is unfinished activity.
        /// </summary>
        /// <value><c>true</c> if this instance is refreshing; otherwise, <c>false</c>.</value>
        public static bool BackgroundProcessingInProgress
        {
            get
            {
                return DOS.AttachmentUploadInProgress;
            }
        }

        public static void SetUser(string url)
		{
			DOS.SetUser(url);
		}

        public static string GetUser()
        {
            return DOS.CurrentHashkey;
        }

        public static string AppDbFilepath
        {
            get
            {
                return DomainObjectService.AppDbFilepath;
            }
        }

        public static string BoardDbFilepath
        {
            get
            {
                return DomainObjectService.BoardDbFilepath(DOS.CurrentHashkey);
            }
        }

        /// <summary>
        /// Subscriptions pass straight through to the static DomainObjectService event, so handlers
        /// live beyond this instance and must be removed explicitly.
        /// </summary>
        public static event EventHandler<BoardOpenedOrClosedEventArgs> BoardOpenedOrClosed
        {
            add
            {
                DomainObjectService.BoardOpenedOrClosed += value;
            }
            remove
            {
                DomainObjectService.BoardOpenedOrClosed -= value;
            }
        }

        public static void ResetAppAndBoardDatabases()
        {
            GlobalState.DOS.ResetLocalDB(true);
        }

        public static void EmptyCaches()
        {
            GlobalState.DOS.EmptyCaches();
        }

        public static void ReceivedPushRegistrationFromProvider(string deviceToken, PushNotificationDomainModel.PushProviders provider)
        {
            GlobalState.DOS.RegisterForPushNotifications(deviceToken);
        }

        public static int UnreadNotificationsAndPmsCount
        {
            get
            {
                return GlobalState.DOS.UnreadNotificationsAndPmsCount;
            }
        }
	}
}
