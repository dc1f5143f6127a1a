/*
 * Drives the app through the Android host from first run to the home screen, the board list,
 * question pages and the three pop-overs. Assertions read the text dump that Screen() returns, and
 * changes that must reach the back end are checked by polling the server's state rows with
 * JobHarness.Until. Each test builds its own JobHarness and signs in with a hashkey, which picks
 * the participant and their role. Home and PopOver are shared steps, and Home also dismisses the
 * first-run tutorial so that later taps land on the home screen. The collection attribute groups
 * these tests so xUnit never runs them in parallel with each other.
 */
using System;
using System.Linq;
using MobileBullet;
using Xunit;

namespace Zenvotro.Tests
{
	/// <summary>
	/// Jobs from the program's start: home, the overflow menu, board navigation, reading a
	/// question, Next, the to-do, activity and notification pop-overs, and the tutorial.
	/// </summary>
	[Collection("AndroidHost")]
	public class JobsBoardTests
	{
		/// <summary>
		/// Only the start of the tutorial's first page is kept, since every check is a substring
		/// match: waiting for it, finding it again, and proving it gone.
		/// </summary>
		const string Welcome = "Welcome! This short tutorial";

		/// <summary>Signed in to the seeded board, the first-run tutorial closed.</summary>
		static void Home(JobHarness h, string hashkey)
		{
			h.SignedIn(hashkey);
			// WaitFor returns false on timeout, and passing the screen dump as the assertion
			// message puts what was actually shown into the failure.
			Assert.True(h.Host.WaitFor(Welcome), h.Host.Screen());
			// On the tutorial, Back only closes it; the next line proves it is gone before any
			// test taps home buttons.
			h.Host.Back();
			Assert.DoesNotContain(Welcome, h.Host.Screen());
		}

		/// <summary>What the open pop-over shows.</summary>
		static string PopOver(JobHarness h)
		{
			string screen = h.Host.Screen();
			// The search is ordinal so the marker matches byte for byte; a missing marker fails
			// the next line with the dump instead of throwing in Substring.
			int at = screen.IndexOf("CalloutBox #elem_callout", StringComparison.Ordinal);
			Assert.True(at >= 0, screen);
			// Keeping only the text from the callout onward means home-screen text above it cannot
			// satisfy a pop-over assertion, though anything drawn after the callout is still
			// included.
			return screen.Substring(at);
		}

		[Fact]
		public void J11_HomeShowsTheBoardsBannerProfileAndItsButtons()
		{
			using(var h = new JobHarness())
			{
				Home(h, "HK1");
				string home = h.Host.Screen();
				// HK1 is a participant with a to-do badge and no activity button; J36 shows the
				// reverse for the HK2 moderator.
				Assert.Contains("ImageView bitmap 480x120", home);
				Assert.Contains("TextView #bar_graph_text \"Your profile is 33% complete\"", home);
				Assert.Contains("ButtonWithOverlay #btn_todos drew \"3\"", home);
				Assert.DoesNotContain("#btn_activity", home);
				// Each button is checked by the page it opens, with Back returning home between
				// taps so the next button is on screen.
				h.Host.Tap("btn_profile");
				Assert.Contains("TextView #text \"City: Berlin\"", h.Host.Screen());
				h.Host.Back();
				h.Host.Tap("btn_board");
				Assert.Contains("TextView #text \"House rules\"", h.Host.Screen());
				h.Host.Back();
				h.Host.Tap("btn_tutorial");
				Assert.Contains(Welcome, h.Host.Screen());
			}
		}

		[Fact]
		public void J13_TheMenuShowsTheDeveloperItemsOnceUnlockedAndCancelCloses()
		{
			using(var h = new JobHarness())
			{
				try
				{
					h.SignedIn("HK2"); // a moderator: no To-do button, so no To-do page
					Assert.True(h.Host.WaitFor(Welcome), h.Host.Screen());
					// N taps Next and B taps Prev: nine forward and three back leave the tutorial
					// six pages on, at its last page with btn_done. The check on each step shows
					// no to-do page ever appears for this role.
					foreach(char c in "NBNNBNNNNNBN")
					{
						Assert.DoesNotContain("to-do list", h.Host.Screen());
						h.Host.Tap(c == 'N' ? "btn_next" : "btn_prev");
					}
					h.Host.Tap("btn_done");
					h.Host.Tap("btn_menu");
					Assert.Contains("[Refresh] [Status] [Server Address] [Reset Local DB] [Set User] [Set HKey] [Connectivity] [Dump Event Handlers]", h.Host.Screen());
					h.Host.Dialog("Cancel");
					Assert.DoesNotContain("[Cancel]", h.Host.Screen());
				}
				finally
				{
					// EnableDevMenu is a static flag that the unlock sets; clearing it in finally
					// keeps the developer items from showing in later tests even if an assertion
					// here fails.
					DevOnly.EnableDevMenu = false;
				}
			}
		}

		[Fact]
		public void J14_BoardNavigationListsSectionsAndQuestionsAndOpensOne()
		{
			using(var h = new JobHarness())
			{
				Home(h, "HK1");
				h.Host.Tap("btn_board");
				string list = h.Host.Screen();
				// Headers are disabled rows, so section Welcome sits at row 0 and Polls at row 4,
				// and the first question under Polls is row 5, the row the test opens below.
				Assert.Contains("row 0 [disabled]\n        RelativeLayout #listitem_header\n          TextView #text \"Welcome\"", list);
				Assert.Contains("row 4 [disabled]\n        RelativeLayout #listitem_header\n          TextView #text \"Polls\"", list);
				// The tints and counts are pinned as drawn: the question with two posts shows both
				// icons in one tint, and the next question differs in both tints and has no count.
				Assert.Contains("ImageView #img_check bitmap 8x8 tint #FFFFFFFF\n            ImageView #divider1\n            ImageView #img_arrow bitmap 8x8 tint #FFFFFFFF\n            TextView #text_count \"2\"\n            TextView #text \"Introduce yourself\"", list);
				Assert.Contains("ImageView #img_check bitmap 8x8 tint #FFDDE2E8\n            ImageView #divider1\n            ImageView #img_arrow bitmap 8x8 tint #FF145AA0\n            TextView #text \"Your morning\"", list);
				Assert.Contains("TextView #text_count \"1\"\n            TextView #text \"Favourite season\"", list);
				h.Host.Row("list", 5);
				Assert.True(h.Host.WaitFor("| Polls: Favourite season"), h.Host.Screen());
			}
		}

		[Fact]
		public void J15_AQuestionPageRendersAndTheViewingReachesTheServer()
		{
			using(var h = new JobHarness())
			{
				Home(h, "HK1");
				h.Host.Tap("btn_board");
				// Row 1 is the first question under the Welcome header at row 0.
				h.Host.Row("list", 1);
				Assert.True(h.Host.WaitFor("| Welcome: Introduce yourself"), h.Host.Screen());
				string page = h.Host.Screen();
				Assert.Contains("| Tell us about yourself and share a photo.\n      | [1]", page);
				Assert.Contains("| Hello, I'm Sam.", page);
				// The seeded posts must render oldest first, so the first post's index is smaller
				// than the reply's.
				Assert.True(page.IndexOf("Hi, I'm Demo", StringComparison.Ordinal) < page.IndexOf("Nice to meet you, Demo!", StringComparison.Ordinal), page);
				// Opening the page must send a viewing for participant 1 and question 1. The year
				// check fails on an unset or seeded old time, so only a time written by this visit
				// passes.
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileQuestionViewed>()
					.Any(v => v.ParticipantId == 1 && v.QuestionId == 1 && v.LastAccessTime.Year > 2025)));
				h.Host.Back();
				h.Host.Row("list", 5);
				Assert.True(h.Host.WaitFor("| Polls: Favourite season"), h.Host.Screen());
				// The poll question shows its options with empty radio marks, proving a second
				// question type renders after coming back to the list.
				Assert.Contains("| ( )\n      | Winter", h.Host.Screen());
			}
		}

		[Fact]
		public void J18_NextGoesToTheNextAnswerableQuestionUntilTheToDosAreDone()
		{
			using(var h = new JobHarness())
			{
				Home(h, "HK3");
				h.Host.Tap("btn_board");
				h.Host.Row("list", 1);
				// Next appears only once the page has loaded, so waiting for the button also waits
				// for the question.
				Assert.True(h.Host.WaitFor("Button #btn_next \"Next\""), h.Host.Screen());
				h.Host.Tap("btn_next");
				Assert.True(h.Host.WaitFor("| Welcome: Your morning"), h.Host.Screen());
				// Posting to the open question is what lets the following Next skip past it.
				h.Host.Type("text_comment", "Toast and coffee.");
				h.Host.Tap("btn_send");
				Assert.True(h.Host.WaitFor("Button #btn_next \"Next\""), h.Host.Screen());
				h.Host.Tap("btn_next");
				// Once nothing is left to answer, Next leads to the status page shown on House
				// rules and the Next button goes away.
				Assert.True(h.Host.WaitFor("TextView #text_status \"All questions answered\""), h.Host.Screen());
				Assert.Contains("| Welcome: House rules", h.Host.Screen());
				Assert.DoesNotContain("#btn_next", h.Host.Screen());
				// Until waits for exactly two posts by participant 3 on the two questions this
				// walk passed through, so a doubled send would also fail.
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileMessage>().Count(m => m.AuthorId == 3 && (m.QuestionId == 3 || m.QuestionId == 4)) == 2));
			}
		}

		[Fact]
		public void J35_ToDosListTheUnansweredQuestionsAndTheProfileAndOpenOne()
		{
			using(var h = new JobHarness())
			{
				Home(h, "HK1");
				h.Host.Tap("btn_todos");
				string todos = PopOver(h);
				Assert.Contains("TextView #title \"To do\"", todos);
				// Rows are matched with \s+ across lines and [^\n]* for the arrow's attributes, so
				// indentation and icon details don't matter, only the row number and title.
				Assert.Matches("row 0\\s+RelativeLayout #listitem_question\\s+RelativeLayout #group_pad\\s+ImageView #img_arrow[^\\n]*\\s+TextView #text \"Your morning\"", todos);
				Assert.Matches("row 2\\s+RelativeLayout #listitem_question\\s+RelativeLayout #group_pad\\s+ImageView #img_arrow[^\\n]*\\s+TextView #text \"Favourite season\"", todos);
				// Introduce yourself already has an answer from this participant, so it is left
				// out of the to-do list.
				Assert.DoesNotContain("Introduce yourself", todos);
				Assert.Contains("RelativeLayout #listitem_profile", todos);
				h.Host.Row("list", 0);
				Assert.True(h.Host.WaitFor("| Welcome: Your morning"), h.Host.Screen());
			}
		}

		/// <summary>
		/// The first question's two new posts put it in the activity list; once it is read it must
		/// drop out.
		/// </summary>
		[Fact]
		public void J36_ActivityListsQuestionsWithNewPostsUntilRead()
		{
			using(var h = new JobHarness())
			{
				Home(h, "HK2");
				Assert.DoesNotContain("#btn_todos", h.Host.Screen());
				h.Host.Tap("btn_activity");
				string activity = PopOver(h);
				Assert.Contains("TextView #title \"Activity\"", activity);
				Assert.Contains("TextView #text_count \"2\"\n              TextView #text \"Introduce yourself\"", activity);
				Assert.DoesNotContain("Your morning", activity);
				// Row 0 is the only question listed, so tapping it opens Introduce yourself.
				h.Host.Row("list", 0);
				Assert.True(h.Host.WaitFor("| Welcome: Introduce yourself"), h.Host.Screen());
				h.Host.Back();
				h.Host.Tap("btn_activity");
				// Reopening the pop-over after a visit proves the unread state was cleared
				// locally.
				Assert.DoesNotContain("Introduce yourself", PopOver(h));
			}
		}

		[Fact]
		public void J34_ANotificationIsMarkedReadAndOpensItsQuestion()
		{
			using(var h = new JobHarness())
			{
				Home(h, "HK1");
				Assert.Contains("ButtonWithOverlay #btn_notifications drew \"1\"", h.Host.Screen());
				// A {0} placeholder in the format string stands for the row background, so the
				// same row text can be checked before and after reading.
				const string Row = "row 0 bg {0}\n          RelativeLayout #listitem_message\n            ImageViewEx #img_profile bitmap 96x96\n            TextView #text_author \"mia replied to your post\\nIntroduce yourself\"";
				h.Host.Tap("btn_notifications");
				Assert.Contains(string.Format(Row, "#FF3CAA5A"), PopOver(h));
				h.Host.Row("list", 0);
				Assert.True(h.Host.WaitFor("| Welcome: Introduce yourself"), h.Host.Screen());
				// A bare newline after the button id means no badge count is drawn any more.
				Assert.Contains("ButtonWithOverlay #btn_notifications\n", h.Host.Screen());
				h.Host.Tap("btn_notifications");
				Assert.Contains(string.Format(Row, "#FFDDE2E8"), PopOver(h));
				// Until polls until the server's recipient row 3 is flagged read, which the tap on
				// the notification must cause.
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileCommunicationRecipient>().Single(r => r.Id == 3).HasRead));

				// demo replies to sam's post: sam is told of it.
				h.Host.Back();
				// Link 2 on the question page opens the post whose page shows Report and the post
				// text checked next.
				h.Host.Link("2");
				Assert.True(h.Host.WaitFor("Report"), h.Host.Screen());
				Assert.Contains("| Hello, I'm Sam.", h.Host.Screen());
				h.Host.Type("text_comment", "Welcome, Sam");
				h.Host.Tap("btn_send");
				// The reply must produce a private message addressed only to participant 3, the
				// post's author.
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobilePrivateMessage>().Any(pm => pm.RecipientIds.SequenceEqual(new[] { 3 }))));
				// Starting again with HK3's board link switches the app to participant 3, who must
				// now see one notification about the reply.
				h.Start(h.Server.BoardLink("HK3"));
				Assert.True(h.Host.WaitFor("ButtonWithOverlay #btn_notifications drew \"1\""), h.Host.Screen());
				h.Host.Tap("btn_notifications");
				Assert.Contains("TextView #text_author \"demo replied to your post\\nIntroduce yourself\"", PopOver(h));
				h.Host.Row("list", 0);
				Assert.True(h.Host.WaitFor("| Welcome: Introduce yourself"), h.Host.Screen());
			}
		}

		[Fact]
		public void J37_TheTutorialShowsOnFirstRunAndPagesThroughThisRolesControls()
		{
			using(var h = new JobHarness())
			{
				// SignedIn is called without Home so the tutorial stays open to be paged through.
				h.SignedIn("HK1");
				Assert.True(h.Host.WaitFor(Welcome), h.Host.Screen());
				// The first page has no Prev button.
				Assert.DoesNotContain("#btn_prev", h.Host.Screen());
				h.Host.Tap("btn_next");
				Assert.Contains("TextView #text \"This is your to-do list", h.Host.Screen());
				// Pages two to six each get one Next tap, leaving the tutorial on its last page.
				// The activity page never appears for HK1, which has no activity button.
				for(int page = 2; page < 7; page++)
				{
					Assert.DoesNotContain("activity view", h.Host.Screen());
					h.Host.Tap("btn_next");
				}
				string last = h.Host.Screen();
				Assert.Contains("Button #btn_done \"Get started!\"", last);
				Assert.DoesNotContain("#btn_next", last);
				// Going back from the last page brings Next back, so the button swap depends on
				// the page and not on having reached the end once.
				h.Host.Tap("btn_prev");
				Assert.Contains("Button #btn_next \"Next\"", h.Host.Screen());
				h.Host.Tap("btn_next");
				h.Host.Tap("btn_done");
				Assert.DoesNotContain("#elem_callout", h.Host.Screen());
				h.Start();
				Assert.True(h.Host.WaitFor("#btn_board"), h.Host.Screen());
				// The half-second wait gives a tutorial that might reopen on a normal start time
				// to appear before the check.
				h.Host.Wait(500);
				Assert.DoesNotContain("#elem_callout", h.Host.Screen());
			}
		}
	}
}
