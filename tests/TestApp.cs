using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using MobileBullet;
using Peltadex.Mobile;
using Xunit;

namespace Zenvotro.Tests
{
	/// <summary>
	/// The app as the client core sees it: a data directory that a later instance opens again (a
	/// restart), a main-thread queue the test pumps, a connection that is on unless forced off, and a
	/// heartbeat that never fires (the tests drive updates and sends themselves).
	/// </summary>
	class TestApp : AppBase<GlobalState>, IDisposable
	{
		readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();
		readonly string m_Dir;
		readonly SynchronizationContext m_PreviousContext = SynchronizationContext.Current;

		public TestApp(string dir = null)
		{
			m_Dir = dir ?? Path.Combine(Path.GetTempPath(), "zenvotro-test-" + Guid.NewGuid().ToString("N"));
			SynchronizationContext.SetSynchronizationContext(new QueueContext(this));
			SetInstance(this);
		}

		protected override void SingletonInitialise()
		{
			base.SingletonInitialise();
			State.Init();
		}

		/// <summary>Runs queued work on this thread until the condition holds.</summary>
		public void Pump(Func<bool> until, int timeoutMs = 20000)
		{
			var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			Action work;
			while (!until())
			{
				Assert.True(DateTime.UtcNow < end, "timed out");
				if (m_Queue.TryTake(out work, 50))
					work();
			}
		}

		/// <summary>
		/// The EULA accepted and the user's board link followed; the versions are fetched and, when
		/// the app may use the server, one update is done.
		/// </summary>
		public void LoadBoard(MobileBulletServer.Server server, string hashkey = "HK1")
		{
			var dos = GlobalState.DOS;
			dos.EulaAccepted = true;
			Dispatch(() => GlobalState.SetUser(server.BoardLink(hashkey)));
			Pump(() => dos.MobileAppRequiredVersion != 0 && !dos.UpdateInProgress());
			if (dos.MobileAppRequiredVersion > 44)
				return;
			Dispatch(() => dos.UpdateEverything());
			Pump(() => !dos.UpdateInProgress() && !dos.SendInProgress && dos.CurrentBoard != null);
		}

		/// <summary>Runs work as the main loop would, then what it queued.</summary>
		public void Dispatch(Action work)
		{
			work();
			Action queued;
			while (m_Queue.TryTake(out queued))
				queued();
		}

		public void Dispose()
		{
			State.Dispose();
			SynchronizationContext.SetSynchronizationContext(m_PreviousContext);
		}

		public override void BeginInvokeOnMainThread(Action task) { m_Queue.Add(task); }
		public override EPlatform Platform { get { return EPlatform.Android; } }
		public override string ApplicationDir { get { return m_Dir; } }
		public override string WorkingDir { get { return m_Dir; } }
		public override string IPAddress { get { return "127.0.0.1"; } }
		public override string GatewayIPAddress { get { return "127.0.0.1"; } }
		public override Peltadex.Mobile.ITimer CreateTimer(double interval, bool autoReset) { return new IdleTimer(); }
		protected override bool HasInternetConnectionInternal { get { return true; } }
		public override void CreateConnectivityMonitor() { }
		public override Xamarin.Geolocation.Geolocator CreateGeolocator(IView view) { return new Xamarin.Geolocation.Geolocator(null); }
		public override void DisplayViewStack(IView fromView, AnimationStyle animation) { throw new NotSupportedException(); }
		public override bool SupportsCloseApp { get { return false; } }
		public override void CloseApp(IView view) { throw new NotSupportedException(); }
		public override Stream StreamForUrl(string url) { throw new NotSupportedException(); }
		// The app's retry offer (GlobalState) is not shown here; the tests answer the event themselves.
		public override void ShowMessageBox(IView view, string title, string message, string positiveBtnLabel, Action positiveHandler, string neutralBtnLabel, Action neutralHandler, string negativeBtnLabel, Action negativeHandler) { }
		public override void ShowPromptBox(IView view, string title, string message, string initialPromptText, string positiveBtnLabel, Action<string> positiveHandler, string negativeBtnLabel, Action<string> negativeHandler) { throw new NotSupportedException(); }
		public override void ChooseFromList(IView view, string[] options, Action<int> selectionHandler) { throw new NotSupportedException(); }
		public override void UpgradeApp(string upgradeAppLink) { throw new NotSupportedException(); }
		public override void SetReminderInCalender(DateTimeOffset startDate, DateTimeOffset endDate, string message) { throw new NotSupportedException(); }
		public override void LaunchUrlInExternalBrowser(string url) { throw new NotSupportedException(); }
		public override IMediaPicker CreateMediaPicker(IView view) { throw new NotSupportedException(); }

		class QueueContext : SynchronizationContext
		{
			readonly TestApp m_App;
			public QueueContext(TestApp app) { m_App = app; }
			public override void Post(SendOrPostCallback d, object state) { m_App.BeginInvokeOnMainThread(() => d(state)); }
		}

		class IdleTimer : Peltadex.Mobile.ITimer
		{
			public void Start() { }
			public void Stop() { }
			public double Interval { set { } }
			public bool AutoReset { get; set; }
			public event EventHandler Elapsed { add { } remove { } }
		}
	}
}
