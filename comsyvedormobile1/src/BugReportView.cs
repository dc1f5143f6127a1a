/*
 * Shows an Android screen for filing a problem report by email. The static Start method runs
 * first, while the reporting activity is still on screen. It captures a screenshot, dumps the app
 * log and logcat to files, adds the two database paths and the environment text, and passes them
 * all as intent extras. OnCreate reads those extras back. For each file path it was given, it
 * builds an opt-in checkbox, and it adds a free-text description box. On send, it collects only
 * the checked files as attachments and hands the report to DroidUtil.SendEmail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Java.Net;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using Android.Support.V4.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Text;
using System.Globalization;
using System.IO;
using MobileBullet;

namespace com.syvedor.mobile1 {
	/// <summary>
	/// Registered as an activity, so it is launched through an Intent, as Start does, rather than
	/// constructed directly.
	/// </summary>
	[Activity]
	public class BugReportView : FragmentActivity {
		private const string BugReportEmailAddress = "android-bug@mobile-app.example";

		/// <summary>
		/// Gathers a screenshot of the activity, the app log, logcat, the app and board databases and the
		/// environment info (with any crash reports), then opens the report screen with them.
		/// </summary>
		public static void Start(Activity activity) {
			// All generated files go into the application directory under fixed names, so each new
			// report overwrites the previous one's files.
			var dir = DroidAppBase<GlobalState>.ApplicationDirectory;
			var intent = new Intent(activity, typeof(BugReportView));

			var ssPath = Path.Combine(dir, "bugreport.jpg");
			// The screenshot is taken from the calling activity before this screen starts, so it
			// shows what the user was looking at.
			DroidUtil.TakeScreenShot(activity, ssPath);
			intent.PutExtra(ZENVOTROTag.ScreenShotPath, ssPath);

			// The app log is dumped only when the logger is a DroidLogger. Otherwise no log path
			// extra is set, and OnCreate builds no log checkbox.
			var logger = Log.Instance as DroidLogger;
			if (logger != null) {
				var logPath = Path.Combine(dir, "bugreport.log");
				logger.DumpLog(logPath);
				intent.PutExtra(ZENVOTROTag.LogPath, logPath);
			}

			var logcatPath = Path.Combine(dir, "logcat.txt");
			DroidUtil.DumpLogcat(logcatPath);
			intent.PutExtra(ZENVOTROTag.LogcatPath, logcatPath);

			intent.PutExtra(ZENVOTROTag.AppDBPath, GlobalState.AppDbFilepath);
			intent.PutExtra(ZENVOTROTag.BoardDBPath, GlobalState.BoardDbFilepath);
			// Any crash report text is appended directly after the environment status, with no
			// separator added, so both reach the mail body as one string.
			var env = DevOnly.EnvStatus;
			if (File.Exists(CrashReporting.ReportPath))
				env += File.ReadAllText(CrashReporting.ReportPath);
			intent.PutExtra(ZENVOTROTag.EnvInfo, env);
			activity.StartActivity(intent);
		}

		/// <summary>
		/// Called when the activity is first created.
		/// </summary>
		/// <param name="bundle"></param>
		protected override void OnCreate(Bundle bundle) {
			// Any exception while building the screen is logged rather than rethrown. In that case
			// SetContentView is never reached.
			try {
				base.OnCreate(bundle);

				var envInfo = Intent.Extras.GetString("env");
				var logPath = Intent.Extras.GetString("log");
				var logcatPath = Intent.Extras.GetString("logcat");
				var screenShotPath = Intent.Extras.GetString("ss");
				var appDbPath = Intent.Extras.GetString("appDB");
				var boardDbPath = Intent.Extras.GetString("boardDB");

				// The screenshot is scaled to 64 by 64 once, up front. The thumbnail is only shown
				// when a screenshot path is present.
				var bmThumb =
					screenShotPath.IsNullOrEmpty() ? null :
					ImageTools.ScaleBitmap(screenShotPath, 64, 64);

				var topLayout = new LinearLayout(this) { LayoutParameters = ViewExtn.FillFill() };
				topLayout.Orientation = Orientation.Vertical;

				// navigation bar:
				var navBarCommonView = topLayout.AppendView(Gui.NavBar(this, Gui.NavBarParts.BackBtn | Gui.NavBarParts.TitleIcon | Gui.NavBarParts.TitleText, false, Resource.Id.elem_nav_bar, topLayout.FillWrap()));
				navBarCommonView.GetViewById<TextView>(Resource.Id.title).Text = "Report Problem";
				navBarCommonView.GetViewById<Button>(Resource.Id.btn_back).Click += (s, a) => Finish();

				var sv = topLayout.AppendView(new ScrollView(this) { LayoutParameters = topLayout.FillFill(), FillViewport = true });
				var detail = sv.AppendView(new LinearLayout(this) { LayoutParameters = sv.FillFill() });
				detail.SetBackgroundDrawable(Gui.Bkgd(this));
				detail.Orientation = Orientation.Vertical;

				// Each attachment gets a checkbox only when its path extra is non-empty. The
				// checkbox starts ticked only if the file exists. A missing file shows "?" as its
				// size and starts unticked.
				if (!logPath.IsNullOrEmpty()) {
					var fileAtt = new FileInfo(logPath);
					var logCheck = detail.AppendView(new CheckBox(this) { Id = Resource.Id.check_include_log, LayoutParameters = detail.FillWrap() });
					logCheck.Text = "Attach App Log ({0} bytes)".Fmt(fileAtt.Exists ? fileAtt.Length.ToString(CultureInfo.InvariantCulture) : "?");
					logCheck.Checked = fileAtt.Exists;
				}

				if (!logcatPath.IsNullOrEmpty()) {
					var fileAtx = new FileInfo(logcatPath);
					var logcatCheck = detail.AppendView(new CheckBox(this) { Id = Resource.Id.check_include_logcat, LayoutParameters = detail.FillWrap() });
					logcatCheck.Text = "Attach Logcat ({0} bytes)".Fmt(fileAtx.Exists ? fileAtx.Length.ToString(CultureInfo.InvariantCulture) : "?");
					logcatCheck.Checked = fileAtx.Exists;
				}

				// The screenshot row places the checkbox and its thumbnail side by side. Unlike
				// the other checkboxes, it starts ticked without checking that the file exists.
				if (!screenShotPath.IsNullOrEmpty()) {
					var rl = detail.AppendView(new LinearLayout(this) { LayoutParameters = detail.FillWrap() });
					rl.SetGravity(GravityFlags.CenterVertical);
					rl.Orientation = Orientation.Horizontal;
					var ssCheck = rl.AppendView(new CheckBox(this) { Id = Resource.Id.check_include_ss, LayoutParameters = rl.WrapWrap() });
					ssCheck.Text = "Attach ScreenShot ({0} bytes)".Fmt(new FileInfo(screenShotPath).Length);
					ssCheck.Checked = true;
					var imgThumb = rl.AppendView(new ImageView(this) { Id = Resource.Id.img_thumb, LayoutParameters = rl.WrapWrap() });
					imgThumb.SetPadding(10.dp(this));
					imgThumb.SetImageBitmap(bmThumb);
				}

				if (!appDbPath.IsNullOrEmpty()) {
					var dbFileAtt = new FileInfo(appDbPath);
					var dbCheck = detail.AppendView(new CheckBox(this) { Id = Resource.Id.check_include_appdb, LayoutParameters = detail.FillWrap() });
					dbCheck.Text = "Attach application database ({0} bytes)".Fmt(dbFileAtt.Exists ? dbFileAtt.Length.ToString(CultureInfo.InvariantCulture) : "?");
					dbCheck.Checked = dbFileAtt.Exists;
				}

				if (!boardDbPath.IsNullOrEmpty()) {
					var dbFileAtt = new FileInfo(boardDbPath);
					var dbCheck = detail.AppendView(new CheckBox(this) { Id = Resource.Id.check_include_boarddb, LayoutParameters = detail.FillWrap() });
					dbCheck.Text = "Attach board database ({0} bytes)".Fmt(dbFileAtt.Exists ? dbFileAtt.Length.ToString(CultureInfo.InvariantCulture) : "?");
					dbCheck.Checked = dbFileAtt.Exists;
				}

				var label = detail.AppendView(new TextView(this) { LayoutParameters = detail.FillWrap() });
				label.Text = "Describe what you were doing, or what happened:";

				var text = detail.AppendView(new EditText(this) { Id = Resource.Id.text, LayoutParameters = detail.FillWrap() });
				text.InputType = InputTypes.TextFlagMultiLine | InputTypes.TextFlagAutoComplete | InputTypes.TextFlagAutoCorrect | InputTypes.TextFlagCapSentences;
				// Choosing the keyboard's send action triggers the same handler as tapping the
				// Send Report button.
				text.ImeOptions = ImeAction.Send;
				text.Gravity = GravityFlags.Top | GravityFlags.Left;
				text.SetPadding(3.dp(this));
				text.SetMinLines(5);
				text.EditorAction += (s, a) => {
					if (a.ActionId == ImeAction.Send) {
						detail.GetViewById<Button>(Resource.Id.btn_send).PerformClick();
					}
				};


				var fontSize = 22f.dp(this);
				var padV = 40.dp(this);
				var padH = 4.dp(this);

				var sendBtn = detail.AppendView(Gui.RedBtn(this, fontSize, false, Resource.Id.btn_send, detail.WrapWrap()));
				// SetMargins takes left, top, right, bottom, so the button gets 40dp left and
				// right margins and 4dp top and bottom margins.
				sendBtn.LinLayoutParams().SetMargins(padV, padH, padV, padH);
				sendBtn.LinLayoutParams().Gravity = GravityFlags.Right;
				sendBtn.Text = "Send Report";
				sendBtn.Click += (s, a) => {
					// A checkbox that was never created yields null here, and "== true" turns that
					// into false, so its file is not attached.
					var includeLog = FindViewById<CheckBox>(Resource.Id.check_include_log)?.Checked == true;
					var includeLogcat = FindViewById<CheckBox>(Resource.Id.check_include_logcat)?.Checked == true;
					var includeSS = FindViewById<CheckBox>(Resource.Id.check_include_ss)?.Checked == true;
					var includeAppDB = FindViewById<CheckBox>(Resource.Id.check_include_appdb)?.Checked == true;
					var includeBoardDB = FindViewById<CheckBox>(Resource.Id.check_include_boarddb)?.Checked == true;

					// The mail body is the user's text, a blank line, then the environment and
					// crash text gathered in Start.
					var body = FindViewById<EditText>(Resource.Id.text).Text + "\n\n" + envInfo + "\n";
					var attachments = new List<string>();
					// A file is attached only when its path was supplied and its checkbox is
					// ticked. For example, with logcat unticked and the other boxes ticked, the
					// list holds the log, screenshot and both database paths.
					if (!logPath.IsNullOrEmpty()) {
						if (includeLog) attachments.Add(logPath);
					}
					if (!logcatPath.IsNullOrEmpty()) {
						if (includeLogcat) attachments.Add(logcatPath);
					}
					if (!screenShotPath.IsNullOrEmpty()) {
						if (includeSS) attachments.Add(screenShotPath);
					}
					if (!appDbPath.IsNullOrEmpty()) {
						if (includeAppDB) attachments.Add(appDbPath);
					}
					if (!boardDbPath.IsNullOrEmpty()) {
						if (includeBoardDB) attachments.Add(boardDbPath);
					}
					DroidUtil.SendEmail(
						this,
						BugReportEmailAddress,
						null,
						"[ZENVOTRO Bug Report]",
						body,
						attachments
					);
					// The report screen closes right after the mail hand-off, returning the user
					// to the previous activity.
					Finish();
				};

				SetContentView(topLayout);
			} catch (Exception ex) {
				Log.Exception(this, "Failed to create bug report view", ex);
			}
		}
	}
}
