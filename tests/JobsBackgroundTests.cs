using System;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Linq;
using MobileBullet;
using MobileBulletServer;
using Xunit;
using ZenraRix;

namespace Zenvotro.Tests
{
    /// <summary>
    /// Jobs from the program's start: sending in the background, sync, push registration
    /// and receipt, the bug report and the developer menu.
    /// </summary>
    [Collection("AndroidHost")]
    public class JobsBackgroundTests
    {
        /// <summary>The tutorial from home, tapped in the developer sequence (J44).</summary>
        static void UnlockDevMenu(JobHarness h)
        {
            if (!h.Host.WaitFor("#btn_next", 1000))
                h.Host.Tap("btn_tutorial");
            foreach (char c in "NBNNBNNNNNBN")
                h.Host.Tap(c == 'N' ? "btn_next" : "btn_prev");
            h.Host.Tap("btn_done");
        }

        /// <summary>
        /// J41: a post made offline waits and goes when the network returns; a send that fails its
        /// attempts (the server down) is offered for retry and goes once retried.
        /// </summary>
        [Fact]
        public void OfflinePostIsSentWhenOnlineAndAFailedSendIsOfferedForRetry()
        {
            using (var h = new JobHarness())
            {
                var server = Server.Start(new ServerOptions());
                try
                {
                    h.Start(server.BoardLink("HK1"));
                    h.Host.Tap("btn");
                    Assert.True(h.Host.WaitFor("#btn_board"), h.Host.Screen());
                    h.Host.Tap("btn_board");
                    h.Host.Row("list", 2);
                    Assert.True(h.Host.WaitFor("What did you have for breakfast"), h.Host.Screen());

                    h.Host.Net(false);
                    h.Host.Type("text_comment", "Toast, offline");
                    h.Host.Tap("btn_send");
                    Assert.True(h.Host.WaitFor("Toast, offline"), h.Host.Screen());
                    Assert.DoesNotContain(server.State.Rows<MobileMessage>(), m => m.Body == "Toast, offline");
                    h.Host.Net(true);
                    Assert.True(JobHarness.Until(() => server.State.Rows<MobileMessage>().Any(m => m.Body == "Toast, offline")));

                    string address = server.BaseUrl;
                    server.Dispose();
                    h.Host.Back();
                    h.Host.Row("list", 3);
                    for (int i = 0; i < 6 && !h.Host.WaitFor("could not be sent", 500); i++)
                    {
                        h.Host.Net(false);
                        h.Host.Net(true);
                    }
                    Assert.Contains("dialog: Something could not be sent to the board. Try again?\n  [Cancel] [Try again]", h.Host.Screen());

                    server = Server.Start(new ServerOptions { Urls = address });
                    h.Host.Dialog("Try again");
                    Assert.True(JobHarness.Until(() => server.State.Rows<MobileQuestionViewed>().Any(v => v.QuestionId == 4)));
                }
                finally
                {
                    server.Dispose();
                }
            }
        }

        /// <summary>J42: coming back to the foreground fetches a message added on the server.</summary>
        [Fact]
        public void ForegroundFetchesWhatChangedOnTheServer()
        {
            using (var h = new JobHarness())
            {
                h.SignedIn();
                h.Host.Tap("btn_board");
                h.Server.State.AddMessage(3, 3, "Porridge for me");
                int logins = h.Server.State.Rows<MobileUserLogin>().Length;

                h.Host.Start("Peltadex.Template.DemoView");
                h.Host.Wait(1500);
                h.Host.Back();
                Assert.True(h.Host.WaitFor("TextView #text_count \"1\"\n            TextView #text \"Your morning\""), h.Host.Screen());
                Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileUserLogin>().Length > logins));
            }
        }

        /// <summary>J39: the push service's registration id reaches the server's registration address, also when it comes from a retry.</summary>
        [Fact]
        public void PushRegistrationIdIsSentToTheServer()
        {
            using (var h = new JobHarness())
            {
                // Google's service is unavailable at the start: the retry that the app schedules (1.5 to 4.5 s later) registers.
                Android.Host.Device.GcmError = "SERVICE_NOT_AVAILABLE";
                try
                {
                    h.Start(h.Server.BoardLink("HK1"));
                    h.Host.Wait(500);
                }
                finally
                {
                    Android.Host.Device.GcmError = null;
                }
                h.Host.Tap("btn");
                Assert.True(h.Host.WaitFor("#btn_board"), h.Host.Screen());
                Assert.True(JobHarness.Until(() => h.Server.State.Registrations.Any(r => r.Contains("\"Hashkey\":\"HK1\"") && r.Contains("\"NewRegistrationId\":\"" + Android.Host.Device.GcmRegistrationId + "\""))),
                            string.Join("\n", h.Server.State.Registrations));
            }
        }

        /// <summary>J40: a push for this user shows a notification that opens its question or conversation; one for another user is ignored.</summary>
        [Fact]
        public void PushForThisUserOpensItsTargetAndOneForAnotherIsIgnored()
        {
            using (var h = new JobHarness())
            {
                h.SignedIn();
                h.Host.Push("{\"alert\":\"Sam replied to your post\",\"hkey\":\"HK1\",\"action\":\"ViewQuestion\",\"qid\":\"1\",\"mid\":\"5\"}");
                Assert.True(h.Host.WaitFor("notification 412731: Demo board - Sam replied to your post"), h.Host.Screen());
                // One for another user would replace it (same notification id) if it were shown.
                h.Host.Push("{\"alert\":\"For Mia\",\"hkey\":\"HK2\",\"action\":\"ViewQuestion\",\"qid\":\"2\"}");
                h.Host.Wait(500);
                Assert.DoesNotContain("For Mia", h.Host.Screen());
                h.Host.Tap("Demo board");
                Assert.True(h.Host.WaitFor("Hello, I'm Sam."), h.Host.Screen());
                Assert.Contains("Welcome: Introduce yourself", h.Host.Screen());
                // One for a private message opens its conversation.
                h.Host.Push("{\"alert\":\"Mia sent you a message\",\"hkey\":\"HK1\",\"action\":\"ViewPrivateMessage\",\"pmid\":\"1\"}");
                Assert.True(h.Host.WaitFor("Mia sent you a message"), h.Host.Screen());
                h.Host.Tap("Demo board");
                Assert.True(h.Host.WaitFor("Hello Demo, welcome to the board!"), h.Host.Screen());
            }
        }

        /// <summary>J38: the report gathers its files and hands an e-mail with them attached to the system.</summary>
        [Fact]
        public void BugReportHandsAnEmailWithItsFilesAttached()
        {
            using (var h = new JobHarness())
            {
                h.SignedIn();
                UnlockDevMenu(h);
                h.Host.Tap("btn_menu");
                h.Host.Dialog("Report Problem");
                string report = h.Host.Screen();
                foreach (string check in new[] { "Attach App Log", "Attach Logcat", "Attach ScreenShot", "Attach application database", "Attach board database" })
                    Assert.Matches(check + @" \(\d+ bytes\)"" \[x\]", report);

                h.Host.Type("text", "The list froze");
                h.Host.Tap("btn_send");
                string mail = h.Host.Screen();
                Assert.Contains("act=android.intent.action.SEND_MULTIPLE", mail);
                Assert.Contains("SUBJECT=[ZENVOTRO Bug Report], android.intent.extra.TEXT=The list froze\n\n== Environment Info ==", mail);
                string docs = Path.Combine(h.DataDir, "Documents");
                Assert.Contains("STREAM=[" + string.Join(", ", new[] { "bugreport.log", "logcat.txt", "bugreport.jpg", "global.db", "HK1.db" }.Select(f => "file://" + Path.Combine(docs, f))) + "]", mail);
            }
        }

        /// <summary>
        /// J44-J48, J50: only the tutorial's sequence unlocks the menu; status, a blank server address
        /// ignored, refresh, the connectivity override, and a full reset back to the licence.
        /// </summary>
        [Fact]
        public void DevMenuStatusServerAddressRefreshConnectivityAndReset()
        {
            using (var h = new JobHarness())
            {
                DevOnly.EnableDevMenu = false; // as a new process starts
                h.SignedIn();
                h.Host.Tap("btn_menu");
                Assert.DoesNotContain("dialog", h.Host.Screen());
                UnlockDevMenu(h);

                h.Host.Tap("btn_menu");
                h.Host.Dialog("Server Address");
                h.Host.Type("android:text1", " ");
                h.Host.Dialog("OK");
                h.Host.Tap("btn_menu");
                h.Host.Dialog("Status");
                Assert.Contains("Web Service:\n" + h.Server.BaseUrl + "/MobileBulletService/mobilebullet.svc", h.Host.Screen());
                h.Host.Dialog("OK");

                h.Host.Tap("btn_board");
                h.Server.State.AddMessage(3, 3, "Porridge for me");
                h.Host.Tap("btn_menu");
                h.Host.Dialog("Refresh");
                Assert.True(h.Host.WaitFor("TextView #text_count \"1\"\n            TextView #text \"Your morning\""), h.Host.Screen());

                h.Host.Tap("btn_menu");
                h.Host.Dialog("Connectivity");
                h.Host.Dialog("Offline");
                Assert.True(h.Host.WaitFor("#btn_status \"Offline"), h.Host.Screen());
                h.Host.Tap("btn_menu");
                h.Host.Dialog("Connectivity");
                h.Host.Dialog("Online");
                Assert.True(JobHarness.Until(() => !h.Host.Screen().Contains("#btn_status")), h.Host.Screen());

                h.Host.Tap("btn_menu");
                h.Host.Dialog("Reset Local DB");
                h.Host.Dialog("Yes");
                Assert.True(h.Host.WaitFor("\"Licence agreement\""), h.Host.Screen());
            }
        }

        /// <summary>
        /// J49, J51, J52: the first test user opens its board through the proxy setting, handlers and
        /// the page are dumped, the log echoes to logcat, and a receiver address without a port shows
        /// the toast.
        /// </summary>
        [Fact]
        public void DevMenuUserListDumpsAndLogEchoes()
        {
            using (var h = new JobHarness())
            {
                h.SignedIn();
                UnlockDevMenu(h);
                h.Host.Tap("btn_menu");
                h.Host.Dialog("Set User");
                Assert.Contains("[DemoUser on Non-Seq Board (Torvitec)]", h.Host.Screen());
                h.Host.Back();

                h.Host.Tap("btn_menu");
                h.Host.Dialog("Echo to Logcat");
                h.Host.Tap("btn_menu");
                h.Host.Dialog("Dump Event Handlers");
                h.Host.Tap("btn_menu");
                Assert.Contains("[Don't Echo to Logcat]", h.Host.Screen());
                h.Host.Dialog("Echo to Network");
                h.Host.Type("android:text1", "127.0.0.1");
                h.Host.Dialog("Ok");
                Assert.Contains("toast: Failed to connect to receiver", h.Host.Screen());
                Assert.True(JobHarness.Until(() => File.ReadAllText(Path.Combine(h.DataDir, "logcat")).Contains("DomainObjectService.RetrySendConfirmationNeeded - 1 handlers")));

                h.Host.Tap("btn_board");
                h.Host.Row("list", 1);
                Assert.True(h.Host.WaitFor("Tell us about yourself"), h.Host.Screen());
                h.Host.Tap("btn_menu");
                h.Host.Dialog("Dump html");
                Assert.Contains("Tell us about yourself", File.ReadAllText(Path.Combine(h.DataDir, "Documents", "view.html")));

                // The first test link's hosts reach this machine through the proxy setting (what HTTP_PROXY fills).
                IWebProxy proxy = HttpClient.DefaultProxy;
                HttpClient.DefaultProxy = new WebProxy(h.Server.BaseUrl);
                try
                {
                    h.Host.Tap("btn_menu");
                    h.Host.Dialog("Set User");
                    h.Host.Dialog("DemoUser on Non-Seq Board (Torvitec)");
                    Assert.True(h.Host.WaitFor("Button #btn_board \"Board\""), h.Host.Screen());
                }
                finally
                {
                    HttpClient.DefaultProxy = proxy;
                }
            }
        }
    }
}
