#define BUG_REPORTING

using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using Peltadex.Mobile.Sqlite;
using MobileBullet;

namespace com.syvedor.mobile1 {
		public class AppGlobal : Android.App.Application {
				public AppGlobal() {

				}
				/// <summary>
				/// The runtime uses this constructor when it wraps an existing Java-side instance
				/// of the application.
				/// </summary>
				public AppGlobal(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) {

			}

				public override void OnCreate() {
						base.OnCreate();

						// Crash reporting.
			CrashReporting.Setup(this.ApplicationContext);



			// Doing the logging. If the "Enable developer menu" config value is true then turn on echoes to
			// logcat; this makes it easier to watch the log from the command line while testing.
			var myLog = DroidAppBase<GlobalState>.ApplicationDirectory + "/zenvotro.log";
						var log = new DroidLogger(myLog);
						Log.SetInstance(log, "ZENVOTRO");
						if (DevOnly.EnableDevMenu)
								log.EchoToLogcat = true;
						Sqlite.Log = new SqliteLogger();
						Log.Debug(this, " ");
						Log.Debug(this, "       *** ZENVOTRO Started ***");
						Log.Debug(this, " ");

						// Runs after the logger is installed, so anything logged while building
						// the shared state reaches the file.
						AppBase<GlobalState>.SetInstance(new DroidApp(this.ApplicationContext));
				}

		    public override sealed void OnTerminate () {
		        // Flushes pending crash reports before the base class shuts down.
		        CrashReporting.Flush (this.ApplicationContext);
		        // The shared state made in OnCreate (databases, web-service client) ends with the process.
		        AppBase<GlobalState>.Instance.State.Dispose ();
		        base.OnTerminate ();
		    }

		}
}
