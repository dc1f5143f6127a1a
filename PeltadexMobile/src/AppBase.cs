using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Peltadex.Mobile
{
	/// <summary>
	/// The app singleton: platform services for the shared code, the navigation stack, the map from
	/// view ids to view types, and the app's foreground and connectivity state. A platform app
	/// derives from it and is made the instance once with SetInstance.
	/// </summary>
	public abstract class AppBase<TGlobalState> : IMobileApp where TGlobalState : new()
	{
		/// <summary>
		/// What a view id is shown as: the view's type (made with its parameterless constructor)
		/// and whether it replaces the screen or lies over it.
		/// </summary>
		public class View
		{
			public string ViewId { get; private set; }
			public Type Type { get; private set; }
			public ViewKind Kind { get; private set; }

			public View(string viewId, Type type, ViewKind kind)
			{
				ViewId = viewId;
				Type = type;
				Kind = kind;
			}

			public View(View other) : this(other.ViewId, other.Type, other.Kind)
			{
			}
		}

		private static AppBase<TGlobalState> s_Instance;

		private readonly int m_MainThreadId;
		private readonly NavigationStack m_NavStack = new NavigationStack();
		private readonly Dictionary<string, View> m_ViewMap = new Dictionary<string, View>();
		private readonly ManualResetEvent m_Foregrounded = new ManualResetEvent(false);
		private TGlobalState m_State;
		private bool m_ForceOffline;

		/// <summary>
		/// The thread that makes the app is taken to be the main thread.
		/// </summary>
		protected AppBase()
		{
			m_MainThreadId = Thread.CurrentThread.ManagedThreadId;
		}

		public static AppBase<TGlobalState> Instance { get { return s_Instance; } }

		/// <summary>
		/// Instance is set before SingletonInitialise runs, so the initialisation can already
		/// reach the app through it.
		/// </summary>
		public static void SetInstance(AppBase<TGlobalState> app)
		{
			s_Instance = app;
			app.SingletonInitialise();
		}

		/// <summary>
		/// Makes State; overrides call this first, then initialise State and map their views.
		/// </summary>
		protected virtual void SingletonInitialise()
		{
			m_State = new TGlobalState();
		}

		public TGlobalState State { get { return m_State; } }

		#region Device

		public string OSName { get; protected set; }
		public string OSVersionString { get; protected set; }
		public string AppVersionString { get; protected set; }
		public string DeviceManufacturer { get; protected set; }
		public string DeviceModel { get; protected set; }

		public abstract EPlatform Platform { get; }
		public abstract string ApplicationDir { get; }
		public abstract string WorkingDir { get; }
		public abstract string IPAddress { get; }
		public abstract string GatewayIPAddress { get; }

		#endregion

		#region Threading

		public bool IsMainThread { get { return Thread.CurrentThread.ManagedThreadId == m_MainThreadId; } }

		public abstract void BeginInvokeOnMainThread(Action task);

		public abstract ITimer CreateTimer(double interval, bool autoReset);

		#endregion

		#region Navigation

		public NavigationStack NavStack { get { return m_NavStack; } }

		/// <summary>
		/// Shows the views for the top of NavStack, starting from the view the user is on.
		/// </summary>
		public abstract void DisplayViewStack(IView fromView, AnimationStyle animation);

		/// <summary>
		/// Pops the top entry and shows what is left; popping the last entry closes the app where
		/// the platform allows it.
		/// </summary>
		public virtual void NavigateBack(IView fromView, AnimationStyle animation)
		{
			if (m_NavStack.Count != 0)
				m_NavStack.Pop();
			if (m_NavStack.Count == 0)
			{
				if (SupportsCloseApp)
					CloseApp(fromView);
				return;
			}
			DisplayViewStack(fromView, animation);
		}

		/// <summary>
		/// A later mapping of the same id replaces the earlier one.
		/// </summary>
		public void MapViewType(string viewId, Type viewType, ViewKind kind = ViewKind.Default)
		{
			m_ViewMap[viewId] = new View(viewId, viewType, kind);
		}

		public bool HasViewTypeMap(NavTarget target)
		{
			return m_ViewMap.ContainsKey(target.ViewId);
		}

		/// <summary>
		/// Throws KeyNotFoundException for a view id that was never mapped.
		/// </summary>
		public View GetViewInfo(NavTarget target)
		{
			return m_ViewMap[target.ViewId];
		}

		/// <summary>
		/// The topmost NavStack entry whose view id is mapped to the view's type, or null. It works
		/// while the view is still being constructed, before it is given its target.
		/// </summary>
		public NavTarget FindNavTarget(IView view)
		{
			Type type = view.GetType();
			foreach (NavTarget nt in m_NavStack.Reverse())
			{
				View info;
				if (m_ViewMap.TryGetValue(nt.ViewId, out info) && info.Type == type)
					return nt;
			}
			return null;
		}

		public abstract bool SupportsCloseApp { get; }
		public abstract void CloseApp(IView view);

		#endregion

		#region Dialogs and platform services

		public abstract Stream StreamForUrl(string url);
		public abstract void ShowMessageBox(IView view, string title, string message, string positiveBtnLabel, Action positiveHandler, string neutralBtnLabel, Action neutralHandler, string negativeBtnLabel, Action negativeHandler);
		public abstract void ShowPromptBox(IView view, string title, string message, string initialPromptText, string positiveBtnLabel, Action<string> positiveHandler, string negativeBtnLabel, Action<string> negativeHandler);
		public abstract void ChooseFromList(IView view, string[] options, Action<int> selectionHandler);
		public abstract void UpgradeApp(string upgradeAppLink);
		public abstract void SetReminderInCalender(DateTimeOffset startDate, DateTimeOffset endDate, string message);
		public abstract void LaunchUrlInExternalBrowser(string url);
		public abstract Xamarin.Geolocation.Geolocator CreateGeolocator(IView view);
		public abstract IMediaPicker CreateMediaPicker(IView view);

		#endregion

		#region Foreground and connectivity

		public bool IsForegrounded { get; private set; }

		/// <summary>
		/// Blocks the calling thread until the app is in the foreground; returns at once when it
		/// already is.
		/// </summary>
		public void WaitTillForegrounded()
		{
			m_Foregrounded.WaitOne();
		}

		public event EventHandler Foregrounding;
		public event EventHandler Backgrounding;
		public event EventHandler InternetConnectivityChanged;

		protected void RaiseForegroundingEvent()
		{
			IsForegrounded = true;
			m_Foregrounded.Set();
			if (Foregrounding != null)
				Foregrounding(this, EventArgs.Empty);
		}

		protected void RaiseBackgroundingEvent()
		{
			IsForegrounded = false;
			m_Foregrounded.Reset();
			if (Backgrounding != null)
				Backgrounding(this, EventArgs.Empty);
		}

		protected void RaiseConnectivityChangedEvent()
		{
			if (InternetConnectivityChanged != null)
				InternetConnectivityChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Starts watching the platform's connectivity; changes raise InternetConnectivityChanged.
		/// </summary>
		public abstract void CreateConnectivityMonitor();

		protected abstract bool HasInternetConnectionInternal { get; }

		public bool HasInternetConnection { get { return !m_ForceOffline && HasInternetConnectionInternal; } }

		/// <summary>
		/// While set, the app reports no internet connection; a change raises
		/// InternetConnectivityChanged.
		/// </summary>
		public bool ForceOffline
		{
			get { return m_ForceOffline; }
			set
			{
				if (m_ForceOffline == value)
					return;
				m_ForceOffline = value;
				RaiseConnectivityChangedEvent();
			}
		}

		#endregion
	}
}
