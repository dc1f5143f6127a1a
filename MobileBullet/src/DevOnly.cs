/*
 * Developer-only static helpers for inspecting and driving the running app. Most members forward
 * to GlobalState.DOS and GlobalState.AppBase, so they only work after GlobalState.Init has created
 * the domain object service. The status, reset, offline and server-address actions open message or
 * prompt boxes. Their callbacks change service or app state, then navigate or begin a model
 * update. Switching user sends a board link, picked from a fixed list or built from a typed key,
 * to GlobalState.SetUser and then goes to logging in. Reflection helpers list the handlers
 * attached to the delegate fields of the service, app, view and model, and write them to the debug
 * log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.IO;
using System.Text;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	public static class DevOnly
	{
        public static AppBase<GlobalState> AppBase { get { return GlobalState.AppBase; } }

        public static bool EnableDevMenu = false;

        public static string AppDbFilepath { get { return DomainObjectService.AppDbFilepath; } }
        /// <summary>
        /// The path is built from CurrentHashkey, so it points at a different file once the user is
        /// switched.
        /// </summary>
        public static string BoardDbFilepath { get { return DomainObjectService.BoardDbFilepath(CurrentHashkey); } }

        public static string CurrentHashkey { get { return GlobalState.DOS.CurrentHashkey; } }
        public static MobileBoard CurrentBoard { get { return GlobalState.DOS.CurrentBoard; } }
        public static MobileBoardParticipant CurrentBoardParticipant { get { return GlobalState.DOS.CurrentBoardParticipant; } }
        /// <summary>
        /// Returns null when there is no current board participant, so callers such as EnvStatus
        /// can test for null instead of catching an exception.
        /// </summary>
        public static MobileParticipant CurrentParticipant
        {
            get
            {
                var bp = GlobalState.DOS.CurrentBoardParticipant;
                if (bp == null) return null;
                return bp.Participant;
            }
        }
        public static MBBoardState BoardState { get { return GlobalState.DOS.BoardState; } }

        public static string WebServiceAddress
        {
            get { return GlobalState.DOS.WebServiceAddress; }
            set { GlobalState.DOS.WebServiceAddress = value; }
        }

        public static string PushNotificationRegId { get; set; }

        #region Test Links
        /// <summary>
        /// Each entry pairs a menu label with a board link. ChangeUser builds two arrays from this
        /// list in the same order and matches them by index, so a label and its link must stay in
        /// the same tuple.
        /// </summary>
        private static readonly List<Tuple<string, string>> m_UserLinks = new List<Tuple<string, string>>(new[]{
                new Tuple<string, string>("DemoUser on Non-Seq Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_01")

                ,new Tuple<string, string>("DemoUser2 on Non-Seq Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_02")

				,new Tuple<string, string>("Alex (mod) on Non-Seq Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_03")

                ,new Tuple<string, string>("Kim Lane (observer) on Non-Seq Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_04")

                ,new Tuple<string, string>("DemoUser on French Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_05")

                ,new Tuple<string, string>("DemoUser on German Board (SyveDor)", "intent://www.boardlink.example/x?host=bb2.live.example&mbsvr=wsmobile.live.example&hkey=HKEY_PLACEHOLDER_06")

                ,new Tuple<string, string>("DemoUser on Hebrew Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_07")

                ,new Tuple<string, string>("DemoUser on Turkish Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_08")

                ,new Tuple<string, string>("DemoUser on Chinese Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_09")

                ,new Tuple<string, string>("DemoUser2 on Chinese Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_10")

                ,new Tuple<string, string>("DemoUser on Non-Seq Board (192.168.100.156)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=192.168.100.156&hkey=HKEY_PLACEHOLDER_01")

                ,new Tuple<string, string>("DemoUser on Hebrew Board (192.168.100.156)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=192.168.100.156&hkey=HKEY_PLACEHOLDER_07")

                ,new Tuple<string, string>("Alex on Regression Test Board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_11")

                ,new Tuple<string, string>("Robin's board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_12")

                ,new Tuple<string, string>("Robin's Other board (Torvitec)", "intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey=HKEY_PLACEHOLDER_13")

                ,new Tuple<string, string>("Alex T on DorleVex (DorleVex)", "intent://www.boardlink.example/x?host=bb2.beta.example&mbsvr=wsmobile.beta.example&hkey=HKEY_PLACEHOLDER_14")

                ,new Tuple<string, string>("User (SyveDor)", "intent://www.boardlink.example/x?host=bb2.live.example&mbsvr=wsmobile.live.example&hkey=HKEY_PLACEHOLDER_15")
        });
        #endregion end test links

		public static string EnvStatus
		{
			get
			{
				// The user hash is only compared with string.Empty, so a null hashkey is printed
				// as an empty line rather than "no user".
				string user = CurrentHashkey;
				MobileBoard curBoard = CurrentBoard;
				MobileParticipant curParticipant = CurrentParticipant;

				// Arguments map by position to placeholders {0} to {14}, so a new line needs the
				// next index and a matching argument. The API version is the fixed value 44, and
				// the board line falls back to BoardState when no board is open.
				return string.Format(
@"== Environment Info ==
 User Hash:
{0}

 User Name:
{1}

 Device:
{2}

 OS:
{3}

 App Version:
{4}

 Web Service:
{5}

 API Version:
{6}

 Board:
{7}

 BoardId:
{8}

 ParticipantId:
{9}

 ViewStack: {10}

 Connected:
{11}

 IP Address:
{12}

 Gateway address:
{13}

 Push Notification Id:
{14}

",
					user != string.Empty ? user : "no user",
					curParticipant != null ? curParticipant.DisplayName(curBoard) : "no user",
					AppBase.DeviceModel + " " + AppBase.DeviceManufacturer,
					AppBase.OSVersionString,
					AppBase.AppVersionString,
					WebServiceAddress,
					44,
					curBoard != null ? curBoard.PublicName : BoardState.ToString(),
					curBoard != null ? curBoard.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) : "unknown",
					curParticipant != null ? curParticipant.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) : "unknown",
                    AppBase.NavStack,
					GlobalState.DOS.MBSAvailable,
                    AppBase.IPAddress,
                    AppBase.GatewayIPAddress,
                    PushNotificationRegId ?? string.Empty
				);
			}
		}

		public static void ShowStatus(IView view)
		{
			// Only the first button has a label and a no-op action; nulls are passed for the other
			// two label and action pairs.
			GlobalState.AppBase.ShowMessageBox(view,
				"Status",
				EnvStatus,
				"OK", () => { },
				null, null,
				null, null);
		}

		public static NavigationStack NavStack
		{
			get
			{
				return GlobalState.AppBase.NavStack;
			}
		}

		/// <summary>
		/// When resetAppData is null, the user picks Yes (reset with true), No (reset with false)
		/// or Cancel (nothing happens). When it is given, the reset runs at once with that value.
		/// Either way, auto-navigation from fromView runs after the reset.
		/// </summary>
		public static void ResetLocalDB(IView fromView, bool? resetAppData = null)
		{
			Action<bool> reset = ud =>
			{
				GlobalState.DOS.ResetLocalDB(ud);
				new Nav().DoAutoNavigation(fromView);
			};
			if (resetAppData == null)
			{
				AppBase.ShowMessageBox(fromView,
					"Full Reset?",
					"Reset app data as well as board data?",
					"Yes", () => reset(true),
					"No", () => reset(false),
					"Cancel", () => { });
			}
			else
			{
				reset.Invoke(resetAppData.Value);
			}
		}

		public static void Refresh(ModelBase model)
		{
			// Stop any automatic background processes
			GlobalState.DOS.StopBackgroundActivity(false);

			model.BeginUpdate();

			// Background activity is stopped and the model update begins even with no user. The
			// version check, full update and queue restart run only when a hashkey is set.
			// Restarting the send queues comes last so sending resumes after the update has been
			// started.
			if (GlobalState.DOS.CurrentHashkey != string.Empty)
			{
				// Update mobile app version numbers (will find newly available updates for installation)
				GlobalState.DOS.UpdateMobileAppVersionNumbers();

				// Update everything
                GlobalState.DOS.UpdateEverything();

				// Ensure the queues are re-enabled (part of startup)
				GlobalState.DOS.BeginSendPendingData();
			}
		}

		public static void ToggleOffline(IView view)
		{
			// The message shows the current forced state. The Online and Offline buttons set
			// ForceOffline directly, and Cancel passes a null action.
			GlobalState.AppBase.ShowMessageBox(view,
				"Override Connectivity",
				"Currently " + (GlobalState.AppBase.ForceOffline ? "Offline" : "Online"),
				"Online", () => GlobalState.AppBase.ForceOffline = false,
				"Offline", () => GlobalState.AppBase.ForceOffline = true,
				"Cancel", null);
		}

		public static void SetServerAddress(IView view, ModelBase model)
		{
			var cur = string.Empty;
			if (WebServiceAddress != string.Empty)
			{
				var uri = new System.UriBuilder(WebServiceAddress);
				cur = uri.Host + ":" + uri.Port;
			}

			GlobalState.AppBase.ShowPromptBox(view,
				"Set MobileBullet Server Address",
				"Set the address of the mobile bullet server",
				cur,
				"OK",
				s =>
				{
					// Blank or whitespace input keeps the old address. Anything else is stored
					// exactly as typed, and the model update then begins.
					if (!s.IsNullOrWhitespace())
					{
						WebServiceAddress = s;
						model.BeginUpdate();
					}
				},
				"Cancel", s => { });
		}

		public static void ChangeUser(IView fromView)
		{
			// Data members must be arrays otherwise ChooseFromList can't be called
			var items = m_UserLinks.Select(x => x.Item1).ToArray();
			var links = m_UserLinks.Select(x => x.Item2).ToArray();
			// The callback gets the index of the chosen label and uses it to look up the link at
			// the same position. Exceptions from SetUser or navigation are swallowed, so a failed
			// switch shows no message.
			GlobalState.AppBase.ChooseFromList(fromView, items, idx =>
			{
				try
				{
					GlobalState.SetUser(links[idx]);
					new Nav().GoToLoggingIn(fromView);
				}
				catch
				{
				}
			});
		}

		public static void SetHKey(IView fromView)
		{
			AppBase.ShowPromptBox(fromView,
				"Set the hkey to use",
				null,
				null,
				"Ok", hkey =>
				{
					try
					{
						// The typed key is inserted into one fixed link template through Fmt. The
						// input is not checked, so empty text is passed on as it is.
						GlobalState.SetUser("intent://www.boardlink.example/x?host=bb2.staging.example&mbsvr=wsmobile.staging.example&hkey={0}".Fmt(hkey));
						new Nav().GoToLoggingIn(fromView);
					}
					catch
					{
					}
				},
				"Cancel", khey => { });
		}
		/// <summary>
		/// Does nothing for models without a web view. Otherwise it writes the current HtmlPage to
		/// view.html in the application directory, replacing any earlier dump.
		/// </summary>
		public static void DumpViewHtml(ModelBase model)
		{
			var webViewModel = model as ModelBaseWithWebView;
			if (webViewModel == null) return;

			File.WriteAllText(Path.Combine(AppBase.ApplicationDir, "view.html"), webViewModel.HtmlPage);
		}

		/// <summary>
		/// Returns one text block per field whose type derives directly from MulticastDelegate,
		/// instance or static, of any visibility. A null field still gets a block reading "0
		/// handlers". For example, a field Changed with two handlers on a model gives
		/// "Model.Changed - 2 handlers" followed by two indented, alphabetically sorted
		/// "Type.Method" lines.
		/// </summary>
		public static List<string> CheckEvents(object thing)
		{
			var result = new List<string>();
			var sb = new StringBuilder();
			var names = new List<string>();

			Type thingType = thing.GetType();
			var fields = Util.AllFields(thingType, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).ToList();

			foreach (var fld in fields.Where(x => x.FieldType.BaseType == typeof(MulticastDelegate)))
			{
				// names and sb are reused across fields, so both are cleared for each field;
				// otherwise earlier handlers would repeat in later blocks.
				names.Clear();
				var del = (MulticastDelegate)fld.GetValue(thing);
				if (del != null)
				{
					var t = del.GetType();
					// An expression x => x.GetInvocationList() is built only so that Util
					// MemberName can take the method name from it. That name is then looked up on
					// the runtime delegate type and invoked by reflection.
					var x = Expression.Parameter(typeof(MulticastDelegate), "x");
					var c = Expression.Call(x, typeof(Delegate).GetMethod("GetInvocationList", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[] { }, null));
					var lambda = Expression.Lambda<Func<MulticastDelegate, Delegate[]>>(c, x);
					var mi = t.GetMethod(Util<MulticastDelegate>.MemberName(lambda));
					var res = (Delegate[])mi.Invoke(del, null);
					names.AddRange(res.Select(x1 => string.Format("{0}.{1}", x1.Method.ReflectedType.FullName, x1.Method.Name)).OrderBy(x1 => x1));
				}

				// The prefix is the runtime type name of the inspected object, not the type that
				// declares the field.
				sb.Append(thingType.Name).Append(".").Append(fld.Name).Append(" - ").Append(names.Count).Append(" handlers").AppendLine();
				names.ForEach(x => sb.Append("   ").Append(x).AppendLine());
				result.Add(sb.ToString());
				sb.Clear();
			}

			return result;
		}

		/// <summary>
		/// Logs the handler blocks for the service, app, view and model in that order. The
		/// navigation bar model is checked only when it exists, and its header is logged without
		/// the leading blank line the other headers have.
		/// </summary>
		public static void DumpEventHandlers(IView view, ModelBase model)
		{
			Log.Debug(null, Environment.NewLine + "DOS events:");
			CheckEvents(GlobalState.DOS).ForEach(x => Log.Debug(null, x));

			Log.Debug(null, Environment.NewLine + "App events:");
			CheckEvents(GlobalState.AppBase).ForEach(x => Log.Debug(null, x));

			Log.Debug(null, Environment.NewLine + "View events:");
			CheckEvents(view).ForEach(x => Log.Debug(null, x));

			Log.Debug(null, Environment.NewLine + "Model events:");
			CheckEvents(model).ForEach(x => Log.Debug(null, x));

			if (model.NavBarModel != null)
			{
				Log.Debug(null, "NavBar Model events:");
				CheckEvents(model.NavBarModel).ForEach(x => Log.Debug(null, x));
			}
		}
	}
}
