using System;
using System.IO;
using System.Linq;
using AndroidHost;
using MobileBullet;
using Xunit;
using ZenraRix;

namespace Zenvotro.Tests
{
	/// <summary>
	/// Jobs from the program's start against the server stand-in: answering, polls, replies,
	/// editing, reporting, attachments (add, view, upload and cancel) and geo-tags. The seed's HK1 user
	/// (demo, participant 1) is a respondent; question 1 has the seed's thread, 2 is a poll, 3 is open.
	/// </summary>
	[Collection("AndroidHost")]
	public class JobsAnswerTests
	{
		/// <summary>Signs in as HK1 and opens the board's row (1 "Introduce yourself", 2 "Your morning", 5 "Favourite season").</summary>
		static AppHost Question(JobHarness h, int row, string title)
		{
			AppHost host = h.SignedIn("HK1");
			host.Tap("btn_board");
			host.Row("list", row);
			// WaitFor polls the screen, and passing the screen dump as the message shows where the
			// app stood if the title never came.
			Assert.True(host.WaitFor(title), host.Screen());
			return host;
		}

		/// <summary>Chooses an existing file and waits for its row (the picked file is handled off the main thread).</summary>
		static void Pick(AppHost host, string button, string file)
		{
			// Counts thumbnails by splitting on their marker, pieces minus one; with n rows
			// listed, the pick is done once a row indexed n appears, that is once the list grew by
			// one.
			int rows = host.Screen().Split("#img_thumb").Length - 1;
			host.Tap(button);
			host.Dialog("Choose existing");
			host.Pick(file);
			// The newline ends the label, so waiting for "row 1" cannot match "row 10".
			Assert.True(host.WaitFor("row " + rows + "\n"), host.Screen());
		}

		[Fact]
		public void J16_ATypedAnswerIsSentFromTheBottomBarAndEmptyOnesCannotBe()
		{
			using(var h = new JobHarness())
			{
				AppHost host = Question(h, 2, "Your morning");
				Assert.Contains("Button #btn_send \"Send\" [disabled]", host.Screen());
				host.Type("text_comment", "Eggs");
				// An emptied box leaves Send disabled even after text was typed, so what counts is
				// the current text.
				host.Type("text_comment", "");
				Assert.Contains("Button #btn_send \"Send\" [disabled]", host.Screen());

				host.Type("text_comment", "Eggs and toast");
				// Added on the server alone, so the app can only show it after a fresh fetch.
				h.Server.State.AddMessage(2, 3, "<p>Porridge here.</p>");
				host.Tap("btn_send");
				MobileMessage sent = h.Sent<MobileMessage>(m => m.Body == "Eggs and toast");
				// Board row 2 is question 3, the open one; author 1 is HK1's participant, and a
				// null ParentId means a top-level answer rather than a reply.
				Assert.Equal(3, sent.QuestionId);
				Assert.Equal(1, sent.AuthorId);
				Assert.Null(sent.ParentId);
				Assert.True(host.WaitFor("Response submitted"), host.Screen());
				Assert.Contains("| Eggs and toast", host.Screen());
				// The update that follows the send refreshes the thread with what others posted meanwhile.
				Assert.True(host.WaitFor("| Porridge here."), host.Screen());
			}
		}

		[Fact]
		public void J17_ChoosingAPollOptionAndSendingRecordsItThenTheResultsShow()
		{
			using(var h = new JobHarness())
			{
				AppHost host = Question(h, 5, "Favourite season");
				Assert.Contains("Button #btn_send \"Send\" [disabled]", host.Screen());
				// The chosen option shows as (x) beside its text before Send is tapped.
				host.Link("2");
				Assert.True(host.WaitFor("(x)\n      | Winter"), host.Screen());
				host.Tap("btn_send");

				MobilePollOptionResponse response = h.Sent<MobilePollOptionResponse>(r => r.PollOptionId == 2);
				// The vote is attached to a message, looked up by AttachTargetId to show it
				// belongs to an answer on question 2.
				MobileMessage answer = h.Server.State.Rows<MobileMessage>().Single(m => m.Id == response.AttachTargetId);
				Assert.Equal(AttachTarget.Message, response.AttachedTo);
				Assert.Equal(2, answer.QuestionId);
				// Results replace the radio marks: 50.0% (1) means one vote, half of two counted,
				// and no "( )" may remain.
				Assert.True(host.WaitFor("Winter\n      | 50.0% (1)"), host.Screen());
				Assert.DoesNotContain("( )", host.Screen());
			}
		}

		[Fact]
		public void J19_J20_AMessagesLinkOpensItsPageAndAReplyIsPostedUnderIt()
		{
			using(var h = new JobHarness())
			{
				AppHost host = Question(h, 1, "Hello, I'm Sam.");
				host.Link("2");
				Assert.True(host.WaitFor("Report"), host.Screen());
				Assert.Contains("| Hello, I'm Sam.", host.Screen());
				host.Type("text_comment", "Welcome, Sam");
				host.Tap("btn_send");

				MobileMessage reply = h.Sent<MobileMessage>(m => m.Body == "Welcome, Sam");
				// ParentId 5 is the seed message whose page is open, so the reply is threaded
				// under it within question 1.
				Assert.Equal(5, reply.ParentId);
				Assert.Equal(1, reply.QuestionId);
				Assert.True(host.WaitFor("| Welcome, Sam"), host.Screen());
			}
		}

		[Fact]
		public void J21_MyCommentCanBeEditedWithinTheEditTimeAndNotAfter()
		{
			using(var h = new JobHarness())
			{
				AppHost host = Question(h, 2, "Your morning");
				host.Type("text_comment", "Eggs");
				host.Tap("btn_send");
				int id = h.Sent<MobileMessage>(m => m.Body == "Eggs").Id;
				Assert.True(host.WaitFor("| Edit"), host.Screen());
				// Following the Edit link puts the message's text back into the same comment box.
				host.Link("1");
				Assert.True(host.WaitFor("EditTextEx #text_comment \"Eggs\""), host.Screen());
				host.Type("text_comment", "Eggs and tea");
				host.Tap("btn_send");
				// Matching the same Id with the new body proves the edit changed the existing
				// message instead of posting another.
				h.Sent<MobileMessage>(m => m.Id == id && m.Body == "Eggs and tea");
				Assert.True(host.WaitFor("| Eggs and tea"), host.Screen());

				// The seed's own post of a year ago is past the project's 60 minutes: no Edit, no bar.
				host.Back();
				host.Row("list", 1);
				// The bracketed [3] is the link marker on the seed's own post, which is followed
				// next.
				Assert.True(host.WaitFor("Hi, I'm Demo and I live in Berlin.\n      | [3]"), host.Screen());
				host.Link("3");
				Assert.True(host.WaitFor("Responded"), host.Screen());
				Assert.Contains("| Hi, I'm Demo and I live in Berlin.", host.Screen());
				Assert.DoesNotContain("text_comment", host.Screen());
			}
		}

		[Fact]
		public void J22_AReportGoesToTheModeratorsOnlyWhenConfirmed()
		{
			using(var h = new JobHarness())
			{
				AppHost host = Question(h, 1, "Hello, I'm Sam.");
				host.Link("2");
				Assert.True(host.WaitFor("Report [2]"), host.Screen());
				// The first tap on Report only asks; Cancel must send nothing, so a report exists
				// only after the dialog's Report button.
				host.Link("2");
				Assert.Contains("Report this post to the moderators as offensive?", host.Screen());
				host.Dialog("Cancel");
				host.Link("2");
				host.Dialog("Report");
				Assert.True(host.WaitFor("The moderators have been told about this post."), host.Screen());

				MobilePrivateMessage report = h.Sent<MobilePrivateMessage>(pm => pm.AuthorId == 1 && pm.Body.Contains("reported a post"));
				Assert.Single(h.Server.State.Rows<MobilePrivateMessage>(), pm => pm.AuthorId == 1 && pm.Body.Contains("reported a post"));
				Assert.Equal(new[] { 2 }, h.Server.State.Rows<MobileCommunicationRecipient>().Where(r => r.CommunicationId == report.Id).Select(r => r.ParticipantId));
			}
		}

		[Fact]
		public void J23_J24_APickedPhotoIsResizedAndListedRemoveTakesOneOffAndDoneReturns()
		{
			using(var h = new JobHarness())
			{
				AppHost host = Question(h, 2, "Your morning");
				host.Tap("btn_attach");
				Assert.True(host.WaitFor("Button #btn_photo"), host.Screen());
				Assert.DoesNotContain("btn_video", host.Screen());
				Pick(host, "btn_photo", h.MediaFile("big.jpg", 2000, 1500));
				Pick(host, "btn_photo", h.MediaFile("small.jpg", 300, 200));
				// Newest first; the thumbnails are sampled down towards 80x80 (by 4, and by 8 after the resize below).
				Assert.Contains("row 0\n        RelativeLayout #listitem\n          ImageView #img_thumb bitmap 75x50", host.Screen());
				Assert.Contains("row 1\n        RelativeLayout #listitem\n          ImageView #img_thumb bitmap 125x93", host.Screen());
				// Remove took off row 0, the newest (small) photo, leaving the big one as row 0.
				host.Tap("btn_remove");
				Assert.True(host.WaitFor("row 0\n        RelativeLayout #listitem\n          ImageView #img_thumb bitmap 125x93"), host.Screen());
				Assert.DoesNotContain("row 1", host.Screen());
				host.Tap("btn_done");
				Assert.True(host.WaitFor("ButtonWithOverlay #btn_attach drew \"1\""), host.Screen());

				host.Type("text_comment", "Breakfast");
				host.Tap("btn_send");
				int id = h.Sent<MobileMessage>(m => m.Body == "Breakfast").Id;
				// The photo is matched through the id of the message it belongs to, not by file
				// name.
				MobileAttachment photo = h.Sent<MobileAttachment>(a => a.AttachTargetId == id && a.AttachedTo == AttachTarget.Message);
				// 2000x1500 is sampled by 2 to fit 1024x1024.
				Assert.Equal((1000, 750), (photo.Width, photo.Height));
			}
		}

		[Fact]
		public void J25_AnImageOpensInTheWebViewAudioAndVideoInThePlayer()
		{
			using(var h = new JobHarness())
			{
				AppHost host = Question(h, 1, "Hello, I'm Sam.");
				host.Link("1");
				// Link 1 on question 1's thread is a seed image; its page, titled Attachment,
				// shows its address, type and size.
				Assert.True(host.WaitFor("/files/a1.jpg\n      | [image/jpeg, 5923 bytes]"), host.Screen());
				Assert.Contains("TextView #elem_title_bar \"Attachment\"", host.Screen());

				host.Back();
				host.Link("2");
				host.Tap("btn_attach");
				// Width and height 0 with a byte count make MediaFile write random bytes instead
				// of a JPEG.
				Pick(host, "btn_audio", h.MediaFile("voice.mp3", 0, 0, 20000));
				Pick(host, "btn_video", h.MediaFile("clip.mp4", 0, 0, 30000));
				host.Tap("btn_done");
				host.Type("text_comment", "Listen and watch");
				host.Tap("btn_send");
				int id = h.Sent<MobileMessage>(m => m.Body == "Listen and watch").Id;
				h.Sent<MobileAttachment>(a => a.AttachTargetId == id && a.MediaType == MediaFileTypes.Video);
				Assert.True(host.WaitFor("| Listen and watch"), host.Screen());
				// Link 3 opens the new message's page; there, link 3 is its audio, which plays in
				// the media controls, and link 4 its video, which plays in a VideoView.
				host.Link("3");
				Assert.True(host.WaitFor("Responded"), host.Screen());
				host.Link("3");
				Assert.True(host.WaitFor("media controls: playing"), host.Screen());
				Assert.Contains("ImageView #img_icon image ic_audio", host.Screen());
				host.Back();
				host.Link("4");
				Assert.True(host.WaitFor("VideoView #video playing"), host.Screen());
			}
		}

		[Fact]
		public void J26_AnUploadShowsItsProgressAndStoppingItDropsItOnTheServer()
		{
			using(var h = new JobHarness())
			using(var slow = new Relay(h.Server.Address, bytesPerSecond: 256 * 1024))
			{
				// The link sends both host and mbsvr through the relay at 256 KiB per second, so
				// the 1 MiB video needs about 4 s, long enough to catch progress and stop it.
				AppHost host = h.Start("intent://www.boardlink.example/x?host=" + slow.Address + "&mbsvr=" + slow.Address + "&hkey=HK1");
				host.Tap("btn");
				Assert.True(host.WaitFor("#btn_board", 30000), host.Screen());
				host.Tap("btn_board");
				host.Row("list", 1);
				Assert.True(host.WaitFor("Hello, I'm Sam."), host.Screen());
				host.Link("2");
				host.Tap("btn_attach");
				Pick(host, "btn_video", h.MediaFile("clip.mp4", 0, 0, 1024 * 1024));
				host.Tap("btn_done");
				host.Type("text_comment", "A clip");
				host.Tap("btn_send");

				Assert.True(host.WaitFor("Button #btn_status \"Uploading attachment: ", 30000), host.Screen());
				var progress = System.Text.RegularExpressions.Regex.Match(host.Screen(), "Uploading attachment: (\\d+)% of");
				// A value from 0 to 99 shows the upload was caught before it finished.
				Assert.InRange(int.Parse(progress.Groups[1].Value), 0, 99);
				host.Tap("btn_status");
				Assert.Contains("Stop upload? / An attachment is still uploading.", host.Screen());
				host.Dialog("Stop upload");
				Assert.True(host.WaitFor("Button #btn_status \"Upload stopped\"", 30000), host.Screen());
				// The message still arrives; stopping drops only its attachment.
				int id = h.Sent<MobileMessage>(m => m.Body == "A clip").Id;
				Assert.DoesNotContain(h.Server.State.Rows<MobileAttachment>(), a => a.AttachTargetId == id && a.AttachedTo == AttachTarget.Message);
			}
		}

		[Fact]
		public void J43_WithAPositionANewPostCarriesItsLocationToTheServer()
		{
			using(var h = new JobHarness())
			{
				// A position that comes only after the post (here a reply) was sent goes with it too.
				AppHost host = Question(h, 1, "Hello, I'm Sam.");
				host.Link("2");
				Assert.True(host.WaitFor("Report"), host.Screen());
				host.Type("text_comment", "Tea");
				host.Tap("btn_send");
				int late = h.Sent<MobileMessage>(m => m.Body == "Tea").Id;
				host.Geo(48.85, 2.35);
				Assert.Equal(AttachTarget.Message, h.Sent<MobileGeoLocation>(g => g.AttachTargetId == late).AttachedTo);

				host.Back(); // to the board's list
				host.Row("list", 2);
				Assert.True(host.WaitFor("Your morning"), host.Screen());
				host.Geo(52.52, 13.405);
				host.Type("text_comment", "Coffee");
				host.Tap("btn_send");
				int id = h.Sent<MobileMessage>(m => m.Body == "Coffee").Id;
				MobileGeoLocation where = h.Sent<MobileGeoLocation>(g => g.AttachTargetId == id);
				Assert.Equal(AttachTarget.Message, where.AttachedTo);
				Assert.Equal((52.52, 13.405), (where.Latitude, where.Longitude));
			}
		}
	}
}
