/*
 * Drives the profile screens through the Android host and checks each change on screen and in the
 * server's state rows. Profile, Conversations and DemosProfileSeenBySam each sign in and navigate
 * to a screen, then return its text dump for the test to assert on. Some tests edit the server's
 * seeded state before the app loads it, so the app sees a board flag or last-seen time that was
 * changed ahead of time. Photo tests build image files with the harness, pick them through the
 * system picker, and decode the bytes the server stored with SkiaSharp.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MobileBullet;
using SkiaSharp;
using Xunit;

namespace Zenvotro.Tests
{
	/// <summary>
	/// Jobs from the program's start: my profile, editing its fields and picture, another
	/// participant's profile summary, and private conversations.
	/// </summary>
	[Collection("AndroidHost")]
	public class JobsProfileTests
	{
		/// <summary>The number of the first link after the text on the page on screen.</summary>
		static string LinkAfter(string screen, string text)
		{
			// The search starts at the first occurrence of text and returns the digits of the
			// first [n] marker after it. If text is absent, IndexOf gives -1 and Substring throws.
			// If no marker follows, the failed match yields an empty string.
			return Regex.Match(screen.Substring(screen.IndexOf(text, StringComparison.Ordinal)), @"\[(\d+)\]").Groups[1].Value;
		}

		static string Profile(JobHarness h)
		{
			// The header row appears once the profile list has loaded, so the returned dump is
			// complete.
			h.SignedIn().Tap("btn_profile");
			Assert.True(h.Host.WaitFor("#listitem_header"), h.Host.Screen());
			return h.Host.Screen();
		}

		static void PickPhoto(JobHarness h, string file)
		{
			// On the profile page btn_profile is the Change photo button, which asks for a source
			// before the picker opens.
			h.Host.Tap("btn_profile");
			h.Host.Dialog("Choose existing");
			h.Host.Pick(file);
		}

		[Fact]
		public void J27_MyProfileShowsPhotoCompletenessAndEachFieldWithItsValueOrHint()
		{
			using(var h = new JobHarness())
			{
				string screen = Profile(h);
				Assert.Contains("TextView #title \"demo\"", screen);
				Assert.Contains("ImageView #img_profile image ic_default_profile_pic", screen);
				Assert.Contains("Button #btn_profile \"Change photo\"", screen);
				Assert.Contains("\"Your profile is 33% complete\"", screen);
				// \s+ spans the line break between the action label and the field row, so the
				// label is tied to its own field: Edit when a value is set, Add when it is empty.
				Assert.Matches("#text_btn \"Edit\"\\s+TextView #text \"City: Berlin\"", screen);
				Assert.Matches("#text_btn \"Add\"\\s+TextView #text \"Age group:\"", screen);
			}
		}

		[Fact]
		public void J28_EditedTextAndPickListFieldsAreSavedAndShownAndAnEmptyTextIsSavedAsNoValue()
		{
			using(var h = new JobHarness())
			{
				Profile(h);
				h.Host.Row("list", 1);
				Assert.Contains("TextView #title \"Edit City\"", h.Host.Screen());
				// Save starts disabled until the text changes.
				Assert.Contains("Button #btn_send \"Save\" [disabled]", h.Host.Screen());
				h.Host.Type("edit_body", "Hamburg");
				h.Host.Tap("btn_send");
				Assert.Contains("TextView #text \"City: Hamburg\"", h.Host.Screen());
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileProfileFieldValue>().Any(v => v.ParticipantId == 1 && v.ProfileFieldId == 1 && v.Value == "Hamburg")));

				// Row 2 opens the pick-list field. Choosing row 1 of its options stores option id
				// 2 on the server and raises completeness from 33 to 66 percent.
				h.Host.Row("list", 2);
				h.Host.Row("edit_body", 1);
				h.Host.Tap("btn_send");
				string screen = h.Host.Screen();
				Assert.Contains("TextView #text \"Age group: 30 and over\"", screen);
				Assert.Contains("\"Your profile is 66% complete\"", screen);
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileProfileFieldValue>().Any(v => v.ParticipantId == 1 && v.ProfileFieldId == 2 && v.ProfileFieldOptionId == 2)));

				h.Host.Row("list", 1);
				// Clearing the text and saving must store an empty string, not drop the row, and
				// puts the field back to Add with completeness back at 33 percent.
				h.Host.Type("edit_body", "");
				h.Host.Tap("btn_send");
				screen = h.Host.Screen();
				Assert.Matches("#text_btn \"Add\"\\s+TextView #text \"City:\"", screen);
				Assert.Contains("\"Your profile is 33% complete\"", screen);
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileProfileFieldValue>().Any(v => v.ParticipantId == 1 && v.ProfileFieldId == 1 && v.Value == "")));
			}
		}

		[Fact]
		public void J29_APickedPhotoIsResizedShownSentAndKeptAfterTheNextUpdate()
		{
			using(var h = new JobHarness())
			{
				Profile(h);
				PickPhoto(h, h.MediaFile("photo800.jpg", 800, 600));
				// An 800 by 600 picture is shown at 400 by 300, and the stored bytes must decode
				// to the same size, so the server gets the resized image and not the original.
				Assert.True(h.Host.WaitFor("ImageView #img_profile bitmap 400x300"), h.Host.Screen());
				Assert.Contains("\"Your profile is 66% complete\"", h.Host.Screen());
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileParticipant>().Single(p => p.Id == 1).ProfilePic != null));
				using(var sent = SKBitmap.Decode(h.Server.State.Rows<MobileParticipant>().Single(p => p.Id == 1).ProfilePic))
					Assert.Equal((400, 300), (sent.Width, sent.Height));

				// A fresh start must still show the sent picture after the app refreshes from the
				// server.
				h.Start();
				h.Host.Tap("btn_profile");
				Assert.True(h.Host.WaitFor("#img_profile bitmap 400x300"), h.Host.Screen());
			}
		}

		[Fact]
		public void J29_PhotosPickedTwiceBeforeSendingSendTheLastOne()
		{
			using(var h = new JobHarness())
			{
				Profile(h);
				// With the network off, both picks are only queued, so this tests which of two
				// unsent pictures wins once the network is back.
				h.Host.Net(false);
				PickPhoto(h, h.MediaFile("photo800.jpg", 800, 600));
				PickPhoto(h, h.MediaFile("photo640.jpg", 640, 640));
				// The host prints crash: in the dump when the app fails, so the second pick while
				// the first is still pending must not fail.
				Assert.DoesNotContain("crash:", h.Host.Screen());
				h.Host.Net(true);
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileParticipant>().Single(p => p.Id == 1).ProfilePic != null));
				using(var sent = SKBitmap.Decode(h.Server.State.Rows<MobileParticipant>().Single(p => p.Id == 1).ProfilePic))
					Assert.Equal((320, 320), (sent.Width, sent.Height));
				Assert.Contains("ImageView #img_profile bitmap 320x320", h.Host.Screen());
			}
		}

		/// <summary>sam opens demo's profile from demo's post on the first question.</summary>
		static string DemosProfileSeenBySam(JobHarness h)
		{
			// Row 1 is the first question. Its link after the post text opens the post, and the
			// link after the author name on the post page opens that author's profile.
			h.SignedIn("HK3").Tap("btn_board");
			h.Host.Row("list", 1);
			Assert.True(h.Host.WaitFor("Hi, I'm Demo"), h.Host.Screen());
			h.Host.Link(LinkAfter(h.Host.Screen(), "Hi, I'm Demo"));
			Assert.True(h.Host.WaitFor("Responded"), h.Host.Screen());
			h.Host.Link(LinkAfter(h.Host.Screen(), "| demo"));
			Assert.True(h.Host.WaitFor("Posts:"), h.Host.Screen());
			return h.Host.Screen();
		}

		[Fact]
		public void J30_AnotherParticipantsProfileFromAPostAndItsMessageButton()
		{
			using(var h = new JobHarness())
			{
				// Setting participant 1's last-seen time before the app loads fixes the text to
				// three hours ago.
				h.Server.State.Rows<MobileBoardParticipant>().Single(p => p.ParticipantId == 1).LastSeen = DateTimeOffset.UtcNow.AddHours(-3);
				string screen = DemosProfileSeenBySam(h);
				// The expected post count comes from the server rows, so seed changes don't break
				// the check.
				int posts = h.Server.State.Rows<MobileMessage>().Count(m => m.AuthorId == 1);
				Assert.Contains("| demo\n", screen);
				Assert.Contains("| Posts: " + posts + "\n", screen);
				Assert.Contains("| Last seen 3 hours ago", screen);
				Assert.Contains("| City: Berlin", screen);
				// Link returns the address that was opened, here the compose page for participant
				// 1.
				Assert.Contains("ComposePM?pid=1", h.Host.Link(LinkAfter(screen, "Send a message")));
				Assert.True(h.Host.WaitFor("#btn_send \"Send\" [disabled]"), h.Host.Screen());
				Assert.Contains("| demo\n", h.Host.Screen());
			}
		}

		[Fact]
		public void J30_WithoutRespondentToRespondentMessagesOnlyStaffProfilesOfferTheButton()
		{
			using(var h = new JobHarness())
			{
				// The project flag is cleared before sign-in so the app loads the board with
				// participant-to-participant messages off.
				h.Server.State.Rows<MobileProject>()[0].AllowRespondentToRespondentPMs = false;
				string screen = DemosProfileSeenBySam(h);
				Assert.DoesNotContain("Send a message", screen);
				Assert.Contains("| City: Berlin", screen);
				// Two Backs return from the profile and the post to the question page, where the
				// other author's post is linked.
				h.Host.Back();
				h.Host.Back();
				h.Host.Link(LinkAfter(h.Host.Screen(), "Welcome everyone!"));
				Assert.True(h.Host.WaitFor("Responded"), h.Host.Screen());
				h.Host.Link(LinkAfter(h.Host.Screen(), "| mia"));
				Assert.True(h.Host.WaitFor("Posts:"), h.Host.Screen());
				// With the flag off, this other author's profile still offers the button, unlike
				// the one checked above.
				Assert.True(h.Host.WaitFor("| Send a message"), h.Host.Screen());
			}
		}

		static string Conversations(JobHarness h)
		{
			h.SignedIn().Tap("btn_messages");
			// The conversation list is ready once a message row is drawn.
			Assert.True(h.Host.WaitFor("#listitem_message"), h.Host.Screen());
			return h.Host.Screen();
		}

		[Fact]
		public void J31_ConversationListHasOneRowPerParticipantWithTheNewestMessageAndUnreadState()
		{
			using(var h = new JobHarness())
			{
				string screen = Conversations(h);
				Assert.Contains("ButtonWithOverlay #btn_messages drew \"1\"", screen);
				// One row holds the other participant's name, the time part of the date, and the
				// newest body; the date before the time is matched loosely with \S+.
				Assert.Matches("row 0 bg #\\w+\\s+RelativeLayout #listitem_message\\s+ImageViewEx #img_profile bitmap 96x96\\s+TextView #text_author \"mia\"\\s+TextView #text_date \"\\S+ 09:45\"\\s+TextView #text_body \"Thank you, Mia!\"", screen);
				Assert.DoesNotContain("row 1", screen);
			}
		}

		[Fact]
		public void J32_OpeningAConversationShowsItInOrderAndMarksItReadOnTheServer()
		{
			using(var h = new JobHarness())
			{
				// The unread background is captured rather than hard-coded, so the test only needs
				// it to change after reading.
				string unread = Regex.Match(Conversations(h), "row 0 bg (#\\w+)").Groups[1].Value;
				h.Host.Row("list", 0);
				Assert.True(h.Host.WaitFor("Thank you, Mia!"), h.Host.Screen());
				string page = h.Host.Screen();
				Assert.True(page.IndexOf("Hello Demo, welcome to the board!", StringComparison.Ordinal) < page.IndexOf("Thank you, Mia!", StringComparison.Ordinal));
				// Opening the conversation must flag communication 1 as read on the server.
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobileCommunicationRecipient>().Single(r => r.CommunicationId == 1).HasRead));

				h.Host.Back();
				h.Host.Tap("btn_messages");
				Assert.True(h.Host.WaitFor("#listitem_message"), h.Host.Screen());
				string read = Regex.Match(h.Host.Screen(), "row 0 bg (#\\w+)").Groups[1].Value;
				Assert.NotEqual(unread, read);
				// A bare newline after the button id means the unread count is gone.
				Assert.Contains("ButtonWithOverlay #btn_messages\n", h.Host.Screen());
			}
		}

		[Fact]
		public void J33_ASentPrivateMessageAppearsInTheConversationAndOnTheServer()
		{
			using(var h = new JobHarness())
			{
				Conversations(h);
				h.Host.Row("list", 0);
				Assert.True(h.Host.WaitFor("Thank you, Mia!"), h.Host.Screen());
				Assert.Contains("#btn_send \"Send\" [disabled]", h.Host.Screen());
				h.Host.Type("text_comment", "Can I post photos?");
				h.Host.Tap("btn_send");
				string screen = h.Host.Screen();
				// After sending, the text box is cleared, so Send is disabled again.
				Assert.Contains("#btn_send \"Send\" [disabled]", screen);
				Assert.True(screen.IndexOf("Thank you, Mia!", StringComparison.Ordinal) < screen.IndexOf("| Can I post photos?", StringComparison.Ordinal), screen);
				// The server must hold a message from participant 1 with exactly this body,
				// addressed only to participant 2.
				Assert.True(JobHarness.Until(() => h.Server.State.Rows<MobilePrivateMessage>().Any(m => m.AuthorId == 1 && m.Body == "Can I post photos?" && m.RecipientIds.SequenceEqual(new[] { 2 }))));
			}
		}
	}
}
