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
	/// The app as DomainObjectService sees it in the ORM tests: a data directory that a later
	/// instance opens again (a restart), a main-thread queue the test pumps, a connection that is
	/// on, and a heartbeat that never fires.
	/// </summary>
	class SqliteApp : AppBase<GlobalState>, IDisposable
	{
		readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();
		readonly string m_Dir;
		readonly SynchronizationContext m_PreviousContext = SynchronizationContext.Current;

		public SqliteApp(string dir)
		{
			m_Dir = dir;
			// Handlers of earlier tests' services stay on the data service's static event.
			typeof(DomainObjectService).GetField("kk", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			SynchronizationContext.SetSynchronizationContext(new QueueContext(this));
			SetInstance(this);
		}

		protected override void SingletonInitialise()
		{
			base.SingletonInitialise();
			State.Init();
		}

		/// <summary>Runs queued work on this thread until the condition holds.</summary>
		public void Pump(Func<bool> until)
		{
			var end = DateTime.UtcNow.AddSeconds(20);
			Action work;
			while (!until())
			{
				Assert.True(DateTime.UtcNow < end, "timed out");
				if (m_Queue.TryTake(out work, 50))
					work();
			}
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
		public override void ShowMessageBox(IView view, string title, string message, string positiveBtnLabel, Action positiveHandler, string neutralBtnLabel, Action neutralHandler, string negativeBtnLabel, Action negativeHandler) { throw new NotSupportedException(); }
		public override void ShowPromptBox(IView view, string title, string message, string initialPromptText, string positiveBtnLabel, Action<string> positiveHandler, string negativeBtnLabel, Action<string> negativeHandler) { throw new NotSupportedException(); }
		public override void ChooseFromList(IView view, string[] options, Action<int> selectionHandler) { throw new NotSupportedException(); }
		public override void UpgradeApp(string upgradeAppLink) { throw new NotSupportedException(); }
		public override void SetReminderInCalender(DateTimeOffset startDate, DateTimeOffset endDate, string message) { throw new NotSupportedException(); }
		public override void LaunchUrlInExternalBrowser(string url) { throw new NotSupportedException(); }
		public override IMediaPicker CreateMediaPicker(IView view) { throw new NotSupportedException(); }

		class QueueContext : SynchronizationContext
		{
			readonly SqliteApp m_App;
			public QueueContext(SqliteApp app) { m_App = app; }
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
