using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// Base of every view model. While active it listens to the DomainObjectService, passes on the
	/// changes its view cares about (IsTypeOfInterest) as ModelChanged on the main thread, and
	/// moves to another screen when the board state no longer matches ImplicitBoardState.
	/// </summary>
	public abstract class ModelBase
	{
		bool m_Active;
		bool m_SuspendModelChangedEvents;
		ModelChangedEventArgs m_SuspendedChanges;

		protected ModelBase(IView ownerView)
		{
			View = ownerView;
			Nav = new Nav();
			// The view is still being constructed, so its own nav target is not set yet; the app
			// finds the stack entry that is being shown with this view.
			NavTarget = GlobalState.AppBase.FindNavTarget(ownerView) as MBNavTarget;
		}

		public IView View { get; private set; }

		internal Nav Nav { get; private set; }

		internal MBNavTarget NavTarget { get; private set; }

		public NavBarSubModel NavBarModel { get; protected set; }

		/// <summary>
		/// Whether the board's language runs right to left; false while no board is loaded.
		/// </summary>
		public bool RTL
		{
			get
			{
				var board = GlobalState.DOS.CurrentBoard;
				var language = board == null ? null : GlobalState.DOS.Find<MobileLanguage>(board.LanguageId);
				return language != null && language.RightToLeft;
			}
		}

		public virtual string ViewDescription
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// The board state this model's view belongs to; any other state navigates away.
		/// </summary>
		protected abstract MBBoardState ImplicitBoardState { get; }

		/// <summary>
		/// Whether the data the view needs is there; by default a loaded board and participant.
		/// </summary>
		protected virtual bool CheckPrerequisites()
		{
			return GlobalState.DOS.CurrentBoard != null && GlobalState.DOS.CurrentParticipant != null;
		}

		/// <summary>
		/// Asks the server for fresh board data; called each time the model is activated.
		/// </summary>
		public virtual void BeginUpdate()
		{
			GlobalState.DOS.UpdateEverything();
		}

		/// <summary>
		/// Called on the main thread for each type the DomainObjectService reports as changed.
		/// </summary>
		public abstract bool IsTypeOfInterest(Type type);

		public bool UpdateInProgress
		{
			get { return GlobalState.DOS.UpdateInProgress(); }
		}

		/// <summary>
		/// Runs a user action; a failure is logged and reported as a FireActionFailed change.
		/// </summary>
		public void FireAction(Action action)
		{
			try
			{
				action();
			}
			catch(Exception e)
			{
				Log.Exception(this, "Action failed in {0}".Fmt(ViewDescription), e);
				RaiseModelChangedEvent(EModelChangedEventSource.FireActionFailed);
			}
		}

		#region Activation

		/// <summary>
		/// Starts listening to the data service. Returns false when the view should not be shown:
		/// the board state belongs to another view, or the data the view needs is missing; the
		/// model has then already navigated away.
		/// </summary>
		public bool ActivateModel()
		{
			if(!m_Active)
			{
				m_Active = true;
				var dos = GlobalState.DOS;
				dos.DataUpdated += HandleDataUpdated;
				dos.DataUpdatingProgress += HandleDataUpdatingProgress;
				dos.AttachmentUpload += HandleAttachmentUpload;
				dos.ConnectivityChanged += HandleConnectivityChanged;
				dos.CheckForBoardStateChanged += HandleCheckForBoardStateChanged;
				RaiseModelActivationChanged(true);
			}

			if(!CheckBoardState())
				return false;
			if(!CheckPrerequisites())
			{
				NavBackOnFailure(View);
				return false;
			}
			BeginUpdate();
			return true;
		}

		public void DeactivateModel()
		{
			if(!m_Active)
				return;
			m_Active = false;
			var dos = GlobalState.DOS;
			dos.DataUpdated -= HandleDataUpdated;
			dos.DataUpdatingProgress -= HandleDataUpdatingProgress;
			dos.AttachmentUpload -= HandleAttachmentUpload;
			dos.ConnectivityChanged -= HandleConnectivityChanged;
			dos.CheckForBoardStateChanged -= HandleCheckForBoardStateChanged;
			RaiseModelActivationChanged(false);
		}

		public event EventHandler<ModelActivationChangedEventArgs> ModelActivationChanged;

		void RaiseModelActivationChanged(bool activated)
		{
			if(ModelActivationChanged != null)
				ModelActivationChanged(this, new ModelActivationChangedEventArgs(activated));
		}

		/// <summary>
		/// Auto-navigates when the board state is not the one this view belongs to.
		/// </summary>
		bool CheckBoardState()
		{
			var state = GlobalState.DOS.BoardState;
			if(state == ImplicitBoardState)
				return true;
			Log.Info(this, "{0} belongs to board state {1}, now {2}".Fmt(ViewDescription, ImplicitBoardState, state));
			Nav.DoAutoNavigation(View);
			return false;
		}

		void HandleCheckForBoardStateChanged(object sender, EventArgs args)
		{
			OnMainThread(() =>
			{
				if(m_Active)
					CheckBoardState();
			});
		}

		void HandleDataUpdated(object sender, DataUpdatedEventArgs args)
		{
			OnMainThread(() =>
			{
				if(!m_Active)
					return;
				var changed = args.Updated.Where(t => IsTypeOfInterest(t) || (NavBarModel != null && NavBarModel.IsTypeOfInterest(t))).ToList();
				if(changed.Count == 0 || !CheckBoardState())
					return;
				RaiseModelChangedEvent(EModelChangedEventSource.DOSDataUpdated, changed);
			});
		}

		void HandleDataUpdatingProgress(object sender, DataUpdatingProgressEventArgs args)
		{
			OnMainThread(() =>
			{
				if(DataUpdatingProgress != null)
					DataUpdatingProgress(this, args);
			});
		}

		void HandleAttachmentUpload(object sender, AttachmentUploadEventArgs args)
		{
			OnMainThread(() =>
			{
				if(AttachmentUploadProgress != null)
					AttachmentUploadProgress(this, args);
			});
		}

		void HandleConnectivityChanged(object sender, ConnectivityChangedEventArgs args)
		{
			OnMainThread(() =>
			{
				if(ConnectivityStateChanged != null)
					ConnectivityStateChanged(this, args);
			});
		}

		#endregion Activation

		#region Events

		public event EventHandler<ModelChangedEventArgs> ModelChanged;
		public event EventHandler<DataUpdatingProgressEventArgs> DataUpdatingProgress;
		public event EventHandler<AttachmentUploadEventArgs> AttachmentUploadProgress;
		public event EventHandler<ConnectivityChangedEventArgs> ConnectivityStateChanged;

		/// <summary>
		/// While set, changes are collected; clearing it raises them as one merged event.
		/// </summary>
		public bool SuspendModelChangedEvents
		{
			get { return m_SuspendModelChangedEvents; }
			set
			{
				m_SuspendModelChangedEvents = value;
				if(value || m_SuspendedChanges == null)
					return;
				var changes = m_SuspendedChanges;
				m_SuspendedChanges = null;
				RaiseModelChangedEvent(changes);
			}
		}

		public void RaiseModelChangedEvent(EModelChangedEventSource source, IEnumerable<Type> changed = null)
		{
			RaiseModelChangedEvent(new ModelChangedEventArgs(source, changed));
		}

		void RaiseModelChangedEvent(ModelChangedEventArgs args)
		{
			OnMainThread(() =>
			{
				if(m_SuspendModelChangedEvents)
				{
					if(m_SuspendedChanges == null)
						m_SuspendedChanges = new ModelChangedEventArgs();
					m_SuspendedChanges.Append(args);
					return;
				}
				if(ModelChanged != null)
					ModelChanged(this, args);
			});
		}

		static void OnMainThread(Action action)
		{
			if(GlobalState.AppBase.IsMainThread)
				action();
			else
				GlobalState.AppBase.BeginInvokeOnMainThread(action);
		}

		#endregion Events

		#region Navigation

		/// <summary>
		/// Lets the model navigate again after it has been shown anew.
		/// </summary>
		public void ResetNavigation()
		{
			Nav.HasNavigated = false;
		}

		public virtual void ActionBackButton()
		{
			Nav.NavBack(View);
		}

		/// <summary>
		/// Leaves a view that cannot be shown: back to the previous screen, or to the screen of
		/// the board state when there is none. Posted, as it is called while a view is built.
		/// </summary>
		public static void NavBackOnFailure(IView view)
		{
			GlobalState.AppBase.BeginInvokeOnMainThread(() =>
			{
				if(GlobalState.AppBase.NavStack.Count > 1)
					new Nav().NavBack(view);
				else
					new Nav().DoAutoNavigation(view);
			});
		}

		#endregion Navigation
	}
}
