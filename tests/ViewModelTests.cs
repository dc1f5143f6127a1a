using System;
using System.IO;
using System.Linq;
using MobileBullet;
using MobileBulletServer;
using Peltadex.Mobile;
using Xunit;
using ZenraRix;

namespace Zenvotro.Tests
{
	/// <summary>
	/// Rules inside the view models, on a board loaded from the back-end stand-in into a real board
	/// database: which questions have activity, how private messages make conversations and when
	/// they are unread, and how complete the profile is.
	/// </summary>
	[Collection("AppBase")]
	public class ViewModelTests : IDisposable
	{
		readonly TestApp m_App = new TestApp(Path.Combine(Path.GetTempPath(), "vmtest-" + Guid.NewGuid()));
		readonly IView m_View = new TestView();

		DomainObjectService Dos { get { return GlobalState.DOS; } }

		public void Dispose()
		{
			m_App.Dispose();
		}

		/// <summary>A screen the models belong to; the conversation screen is mapped to it.</summary>
		class TestView : IView
		{
		}

		[Fact]
		public void QuestionsHaveActivityWhileOthersPostedSinceTheyWereViewed()
		{
			using (var server = Server.Start(new ServerOptions()))
			{
				m_App.LoadBoard(server);
				Func<string[]> active = () => new ActivityViewModel(m_View).Rows.Cast<IActivityQuestionRow>().Select(r => r.QuestionTitle).ToArray();

				// Sam's poll answer is new to a participant who never opened the poll.
				Assert.Equal(new[] { "Introduce yourself", "Favourite season" }, active());
				Assert.Equal(new[] { 2, 1 }, new ActivityViewModel(m_View).Rows.Cast<IActivityQuestionRow>().Select(r => r.NewMessagesCount));
				Assert.Equal(3, Dos.TotalNewMessagesCount);
				// The board navigation shows a count on the same questions only.
				var badges = new BoardNavViewModel(m_View).Rows.OfType<IBoardNavQuestionRow>().Where(r => r.NewMessagesCountText != string.Empty);
				Assert.Equal(active(), badges.Select(r => r.QuestionTitle));

				// Viewing the poll clears it; the participant's own post makes no activity. (Offline,
				// so the local rows decide.)
				m_App.ForceOffline = true;
				Dos.AddPendingQuestionViewed(new PendingQuestionViewed { ParticipantId = 1, QuestionId = 2, RoleId = RoleTypes.Respondent, LastAccessTime = DateTimeOffset.UtcNow });
				Dos.AddPendingMessage(new PendingMessage { Id = -1, AuthorId = 1, QuestionId = 3, Body = "Toast", BoardId = 1 }, null);
				Assert.Equal(new[] { "Introduce yourself" }, active());
			}
		}

		[Fact]
		public void PrivateMessagesMakeOneConversationPerOtherParticipantUnreadUntilOpened()
		{
			using (var server = Server.Start(new ServerOptions()))
			{
				m_App.LoadBoard(server);
				Func<IPrivateMessagesRow[]> conversations = () => new PrivateMessagesViewModel(m_View).Rows.Cast<IPrivateMessagesRow>().ToArray();

				// Mia's message and the reply to her are one conversation, shown by the reply and
				// unread for Mia's message; the system's notice is no conversation.
				var mia = Assert.Single(conversations());
				Assert.Equal((2, "Thank you, Mia!", true), (mia.OtherParticipantId, mia.BodySummary, mia.ContainsUnreadMessage));
				Assert.Equal(1, Dos.UnreadConversationsCount);

				// Writing to Sam starts a second conversation, newest first, with nothing unread.
				// (Offline, so the local rows decide.)
				m_App.ForceOffline = true;
				new EditablePrivateMessage(new[] { 3 }) { Body = "Hi Sam" }.Post(m_View);
				Assert.Equal(new[] { (3, false), (2, true) }, conversations().Select(c => (c.OtherParticipantId, c.ContainsUnreadMessage)));

				// Opening Mia's conversation shows only the messages between the two, oldest first,
				// and reads it.
				m_App.MapViewType("Conversation", typeof(TestView));
				m_App.NavStack.Push(MBNavTarget.ConversationView(2));
				var conversation = new ConversationViewModel(m_View);
				var page = conversation.HtmlPage;
				Assert.True(page.IndexOf("Hello Demo") < page.IndexOf("Thank you, Mia!"));
				Assert.DoesNotContain("Hi Sam", page);
				conversation.MarkConversationAsRead();
				Assert.All(conversations(), c => Assert.False(c.ContainsUnreadMessage));
				Assert.Equal(0, Dos.UnreadConversationsCount);
			}
		}

		[Fact]
		public void ProfileCompletenessCountsAnsweredFieldsAndThePhoto()
		{
			using (var server = Server.Start(new ServerOptions()))
			{
				m_App.LoadBoard(server);
				Func<ProfileViewModel> profile = () => new ProfileViewModel(m_View);
				Func<ProfileViewModel, object[]> fields = p => p.Rows.Skip(1).Cast<IProfileFieldRow>().Select(f => (object)(f.FieldName, f.FieldValue, f.Completed)).ToArray();

				// Of the city, the age group and the photo, only the city is given.
				var before = profile();
				var header = (IProfileHeaderRow)before[0];
				Assert.Equal((33, true, 0), (header.ProfileCompleteness, header.EditPhotoButtonVisible, header.Thumbnail.Length));
				Assert.Equal(new object[] { ("City", "Berlin", true), ("Age group", "", false) }, fields(before));

				// Offline, a chosen option completes its field under the option's name, and a new
				// photo the rest, shown at once.
				m_App.ForceOffline = true;
				Dos.AddPendingProfileFieldValue(new PendingProfileFieldValue { ProfileFieldId = 2, ParticipantId = 1, ProfileFieldOptionId = 1 });
				Assert.Equal(("Age group", "Under 30", true), fields(profile())[1]);
				Assert.Equal(66, ((IProfileHeaderRow)profile()[0]).ProfileCompleteness);
				Dos.AddParticipantThumbnail(new PendingParticipantThumbnail(1, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }));
				header = (IProfileHeaderRow)profile()[0];
				Assert.Equal((100, 4), (header.ProfileCompleteness, header.Thumbnail.Length));

				// Once sent, the picture the server published keeps it complete.
				m_App.ForceOffline = false;
				Dos.BeginSendPendingData();
				m_App.Pump(() => !Dos.SendInProgress && Dos.PendingCount<PendingProfileFieldValue>() == 0 && Dos.PendingCount<PendingParticipantThumbnail>() == 0 && !Dos.UpdateInProgress());
				Assert.Equal(100, ((IProfileHeaderRow)profile()[0]).ProfileCompleteness);
			}
		}
	}
}
