/*
 * Checks the gates the app passes before home: licence acceptance, sign-in, board links, waiting
 * screens, offline retry, board dates and the app version. Each test starts the app through
 * JobHarness, often with a board link from the test server, and then waits on the host's screen
 * text. A Relay placed between the app and the server holds requests so that the short-lived
 * signing-in and loading screens can be seen before Release lets them through. Server options
 * build boards whose dates or required version trip a gate.
 */
using System;
using System.Linq;
using MobileBullet;
using MobileBulletServer;
using Xunit;

namespace Zenvotro.Tests
{
	/// <summary>
	/// Jobs from the program's start: launch, licence, sign-in, board link, the signing-in and
	/// loading screens, offline, the board-date and version gates, and going back.
	/// </summary>
	[Collection("AndroidHost")]
	public class JobsStartTests
	{
		const string Licence = "TextView #title \"Licence agreement\"";

		[Fact]
		public void J01_TheFirstScreenFollowsTheBoardState()
		{
			using(var h = new JobHarness())
			{
				// Before any sign-in, a fresh start lands on the licence.
				Assert.Contains(Licence, h.Start().Screen());
				h.SignedIn();
				string restarted = h.Start().Screen();
				Assert.Contains("#elem_home_btns", restarted);
				Assert.DoesNotContain("Licence agreement", restarted);
			}
		}

		[Fact]
		public void J02_TheLicenceGatesTheAppUntilAcceptedAndStaysAccepted()
		{
			using(var h = new JobHarness())
			{
				Assert.Contains(Licence, h.Start(h.Server.BoardLink("HK1")).Screen());
				h.Host.Back();
				// Back from the licence leaves the app, which the host reports as no activity.
				Assert.Contains("(no activity", h.Host.Screen());
				Assert.Contains(Licence, h.Start().Screen());
				h.Host.Tap("btn");
				Assert.True(h.Host.WaitFor("#btn_board"), h.Host.Screen());
				Assert.DoesNotContain("Licence agreement", h.Start().Screen());
			}
		}

		[Fact]
		public void J03_SignInWithEmailAndPassword()
		{
			using(var h = new JobHarness())
			{
				h.Start().Tap("btn");
				h.Host.Type("edit_email", "demo@example.com");
				// Sign in stays disabled until both fields have text.
				Assert.Contains("Button #btn_done \"Sign in\" [disabled]", h.Host.Screen());
				h.Host.Type("edit_password", "wrong");
				h.Host.Tap("btn_done");
				Assert.True(h.Host.WaitFor("Sign-in failed"), h.Host.Screen());
				// A failed sign-in keeps the email so only the password needs retyping.
				Assert.Contains("EditText #edit_email \"demo@example.com\"", h.Host.Screen());
				h.Host.Type("edit_password", "demo123");
				h.Host.Tap("btn_done");
				Assert.True(h.Host.WaitFor("#btn_board"), h.Host.Screen());
				// Success must record a server login for board participant 1.
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileUserLogin>().Any(l => l.BoardParticipantId == 1)));
			}
		}

		[Fact]
		public void J04_ABoardLinkLeadsToLoadingThenHome()
		{
			using(var h = new JobHarness())
			using(var relay = new Relay(h.Server.Address, held: true))
			{
				h.Start().Tap("btn");
				// The link is pointed at the held relay, so the loading screen stays up until
				// Release lets the server's answer through.
				Assert.Contains("\"Loading your board\"", h.Start(h.Server.BoardLink("HK3").Replace(h.Server.Address, relay.Address)).Screen());
				relay.Release(1000);
				Assert.True(h.Host.WaitFor("#btn_board"), h.Host.Screen());
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileUserLogin>().Any(l => l.BoardParticipantId == 3)));
			}
		}

		[Fact]
		public void J05_J06_SigningInAndLoadingShowWhileTheServerAnswersThenMoveOn()
		{
			using(var h = new JobHarness())
			using(var relay = new Relay(h.Server.Address, held: true))
			{
				// The login address comes from this environment variable; pointing it at the relay
				// holds the sign-in request so Signing in can be seen.
				Environment.SetEnvironmentVariable("ZENVOTRO_LOGIN_URL", h.Server.LoginUrlFormat.Replace(h.Server.Address, relay.Address));
				h.Start().Tap("btn");
				h.Host.Type("edit_email", "demo@example.com");
				h.Host.Type("edit_password", "demo123");
				h.Host.Tap("btn_done");
				Assert.Contains("\"Signing in\"", h.Host.Screen());
				relay.Release(1000);
				Assert.True(h.Host.WaitFor("#btn_board"), h.Host.Screen());
			}
		}

		[Fact]
		public void J07_OfflineThenTryAgainWithTheServerBack()
		{
			string address, link;
			// Starting and disposing a server yields a board link to an address where nothing
			// answers, so the app must report Offline.
			using(var gone = Server.Start(new ServerOptions()))
			{
				address = gone.BaseUrl;
				link = gone.BoardLink("HK1");
			}
			using(var h = new JobHarness())
			{
				h.Start(link).Tap("btn");
				Assert.True(h.Host.WaitFor("TextView #title \"Offline\""), h.Host.Screen());
				// A new server at the same address lets Try again succeed without a new link.
				using(Server.Start(new ServerOptions { Urls = address }))
				{
					h.Host.Tap("Try again");
					Assert.True(h.Host.WaitFor("#btn_board"), h.Host.Screen());
				}
			}
		}

		[Fact]
		public void J08_J09_BoardNotStartedAndClosedShowTheBannerAndDatesAndHold()
		{
			var notStarted = new ServerOptions { BoardStart = new DateTimeOffset(2030, 1, 1, 12, 0, 0, TimeSpan.Zero) };
			var closed = new ServerOptions { BoardEnd = new DateTimeOffset(2020, 1, 1, 12, 0, 0, TimeSpan.Zero) };
			// Both board-date gates run the same steps, each with its own server options and
			// expected banner text.
			foreach(var (options, text) in new[] { (notStarted, "Demo board opens on Tuesday, 01 January 2030."), (closed, "Demo board closed on Wednesday, 01 January 2020.") })
				using(var h = new JobHarness(options))
				{
					h.Start(h.Server.BoardLink("HK1")).Tap("btn");
					Assert.True(h.Host.WaitFor(text), h.Host.Screen());
					Assert.Contains("ImageView #banner", h.Host.Screen());
					// A restart must stop at the same gate rather than reach home.
					h.Start();
					Assert.True(h.Host.WaitFor(text), h.Host.Screen());
					Assert.DoesNotContain("#btn_board", h.Host.Screen());
				}
		}

		[Fact]
		public void J10_UpdateHandsTheUpgradeLinkToTheSystem()
		{
			// The server demands a newer app version, which puts the app on the Update required
			// screen.
			using(var h = new JobHarness(new ServerOptions { RequiredVersion = 45 }))
			{
				h.Start(h.Server.BoardLink("HK1")).Tap("btn");
				Assert.True(h.Host.WaitFor("\"Update required\""), h.Host.Screen());
				h.Host.Tap("btn");
				// The update button hands a VIEW intent for the server's address to another app;
				// Back returns to the update screen, not home.
				Assert.Contains("other app: Intent { act=android.intent.action.VIEW dat=" + h.Server.BaseUrl + "/", h.Host.Screen());
				h.Host.Back();
				Assert.Contains("\"Update required\"", h.Host.Screen());
			}
		}

		[Fact]
		public void J12_NavBarAndHardwareBackReturnToThePreviousScreen()
		{
			using(var h = new JobHarness())
			{
				h.SignedIn();
				h.Host.Tap("btn_board");
				Assert.Contains("#listitem_question", h.Host.Screen());
				h.Host.Back();
				Assert.Contains("#elem_home_btns", h.Host.Screen());
				h.Host.Tap("btn_profile");
				Assert.DoesNotContain("#elem_home_btns", h.Host.Screen());
				// The navigation bar's back button and the hardware Back both return home; a
				// second hardware Back then leaves the app.
				h.Host.Tap("btn_back");
				Assert.Contains("#elem_home_btns", h.Host.Screen());
				h.Host.Back();
				Assert.Contains("(no activity", h.Host.Screen());
			}
		}
	}
}
