using System;
using System.Linq;
using MobileBullet;
using MobileBulletServer;
using Peltadex.Mobile;
using Xunit;
using ZenraRix;

namespace Zenvotro.Tests
{
	/// <summary>
	/// The client core's rules the jobs rest on, run through DomainObjectService's own code with the
	/// ORM and the back-end stand-in: the pending-data rules, the send queue and the board-state
	/// gates. The app is process-wide, so tests that set AppBase&lt;GlobalState&gt; share a collection.
	/// </summary>
	[Collection("AppBase")]
	public class MobileBulletTests : IDisposable
	{
		readonly TestApp m_App = new TestApp();

		DomainObjectService Dos { get { return GlobalState.DOS; } }

		public void Dispose()
		{
			m_App.Dispose();
		}

		PendingMessage NewMessage(string body)
		{
			return new PendingMessage { Id = -1, AuthorId = 1, QuestionId = 3, Body = body, BoardId = 1 };
		}

		[Fact]
		public void PendingEditsSupersedeWhatTheyUpdate()
		{
			using (var server = Server.Start(new ServerOptions()))
			{
				m_App.LoadBoard(server);
				var original = Dos.Find<MobileMessage>(5);

				// An edit of a server message updates it under the same server id and wins while unsent.
				var edit = new PendingMessage(original) { Body = "edited" };
				Assert.Equal((IPending.PendingDataType.UpdateToServer, original.Id, original.Id, -1), (edit.PendingDataType, edit.SupersededId, edit.SvrAssignedId, edit.Id));
				Assert.Equal(IPending.SendState.Unsent, edit.SendState);
				Assert.NotEqual(Guid.Empty, edit.PendingDataGuid);
				Assert.True(edit.Supersedes(original));
				m_App.Dispatch(() => Dos.AddPendingMessage(edit, null));
				Assert.Equal("edited", Dos.Find<MobileMessage>(original.Id).Body);

				// An edit of that edit carries its server id, and only the later edit wins.
				var stored = Dos.GetWhere<PendingMessage>(x => x.Body == "edited", false).Single();
				// The edit (local id 1) shows message 5's attachments, none, not message 1's photo.
				Assert.Empty(stored.Attachments);
				var second = new PendingMessage(stored) { Body = "edited again" };
				Assert.Equal((IPending.PendingDataType.UpdateToPending, stored.Id, original.Id), (second.PendingDataType, second.SupersededId, second.SvrAssignedId));
				Assert.True(second.CreationOrderId > stored.CreationOrderId);
				Assert.True(second.Supersedes(stored));
				Assert.False(stored.Supersedes(second));
				// Copied as the pending type, the new edit still gets its own guid and a later order.
				var third = new PendingMessage();
				IPending.InitUpdate<PendingMessage>(third, stored);
				Assert.Equal((IPending.PendingDataType.UpdateToPending, stored.Id), (third.PendingDataType, third.SupersededId));
				Assert.NotEqual(stored.PendingDataGuid, third.PendingDataGuid);
				Assert.True(third.CreationOrderId > second.CreationOrderId);

				// A sent edit wins only while it is as new as the server copy; a failed one never.
				edit.SendState = IPending.SendState.Sent;
				edit.UpdatedOn = original.UpdatedOn.AddSeconds(-1);
				Assert.False(edit.Supersedes(original));
				edit.UpdatedOn = original.UpdatedOn;
				Assert.True(edit.Supersedes(original));
				edit.SendState = IPending.SendState.SendFailed;
				Assert.False(edit.Supersedes(original));
				Assert.Throws<Exception>(() => IPending.InitUpdate(edit, edit));
			}
		}

		[Fact]
		public void TheQueueSendsOldestFirstOneAtATimeAndPointsAttachedItemsAtTheServerId()
		{
			using (var server = Server.Start(new ServerOptions()))
			{
				m_App.LoadBoard(server);
				m_App.ForceOffline = true;
				var first = NewMessage("first");
				var second = NewMessage("second");
				m_App.Dispatch(() =>
				{
					Dos.AddPendingMessage(first, null);
					Dos.AddPendingMessage(second, null);
					var firstId = Dos.GetWhere<PendingMessage>(x => x.Body == "first", false).Single().Id;
					Dos.AddPendingPollOptionResponse(new PendingPollOptionResponse { AttachedTo = AttachTarget.PendingMessage, AttachTargetId = firstId, PollOptionId = 1 });
				});
				var before = server.State.Rows<MobileMessage>().Length;

				m_App.ForceOffline = false;
				m_App.Dispatch(() => Assert.True(Dos.BeginSendPendingData()));
				// One item in flight: asking again starts nothing more.
				Assert.True(Dos.SendInProgress);
				m_App.Dispatch(() => Assert.True(Dos.BeginSendPendingData()));
				m_App.Pump(() => !Dos.SendInProgress && Dos.PendingCount<PendingPollOptionResponse>() == 0 && Dos.PendingCount<PendingMessage>() == 0);

				var sent = server.State.Rows<MobileMessage>().Skip(before).ToArray();
				Assert.Equal(new[] { "first", "second" }, sent.Select(m => m.Body));
				var rows = Dos.GetWhere<PendingMessage>(x => true, false).OrderBy(x => x.CreationOrderId).ToArray();
				Assert.Equal(sent.Select(m => (int?)m.Id), rows.Select(r => r.SvrAssignedId));
				Assert.All(rows, r => Assert.Equal(IPending.SendState.Sent, r.SendState));
				var response = Assert.Single(server.State.Rows<MobilePollOptionResponse>(), r => r.PollOptionId == 1 && r.AttachTargetId == sent[0].Id);
				Assert.Equal(AttachTarget.Message, response.AttachedTo);
			}
		}

		[Fact]
		public void AfterFourFailedAttemptsTheUserIsAskedWhetherToRetry()
		{
			using (var server = Server.Start(new ServerOptions()))
				m_App.LoadBoard(server);
			DomainObjectService.RetrySendEventArgs asked = null;
			Dos.RetrySendConfirmationNeeded += (s, a) => asked = a;
			m_App.Dispatch(() => Dos.AddPendingMessage(NewMessage("lost"), null));
			var id = Dos.GetWhere<PendingMessage>(x => x.Body == "lost", false).Single().Id;

			for (int attempt = 1; attempt <= 4; attempt++)
			{
				Assert.Null(asked);
				m_App.Dispatch(() => Dos.BeginSendPendingData());
				m_App.Pump(() => !Dos.SendInProgress);
				Assert.Equal(attempt, Dos.Find<PendingMessage>(id, false).UploadAttempts);
			}
			Assert.Equal(id, asked.PendingData.Id);
			Assert.Equal(IPending.SendState.Waiting, Dos.Find<PendingMessage>(id, false).SendState);

			// Declined, it is not sent again; the queue is empty.
			asked.Retry = false;
			Assert.Equal(IPending.SendState.SendFailed, Dos.Find<PendingMessage>(id, false).SendState);
			m_App.Dispatch(() => Assert.False(Dos.BeginSendPendingData()));
		}

		[Fact]
		public void BoardStateGatesComeInOrder()
		{
			using (var tooOld = Server.Start(new ServerOptions { RequiredVersion = 45, BoardStart = DateTimeOffset.UtcNow.AddDays(1), BoardEnd = DateTimeOffset.UtcNow.AddDays(-1) }))
			using (var notStarted = Server.Start(new ServerOptions { BoardStart = DateTimeOffset.UtcNow.AddDays(1), BoardEnd = DateTimeOffset.UtcNow.AddDays(-1) }))
			using (var closed = Server.Start(new ServerOptions { BoardEnd = DateTimeOffset.UtcNow.AddDays(-1) }))
			{
				Assert.Equal(MBBoardState.EulaNotAccepted, Dos.BoardState);
				Dos.EulaAccepted = true;
				Assert.Equal(MBBoardState.BoardNotChosen, Dos.BoardState);
				m_App.LoadBoard(tooOld);
				Assert.Equal(MBBoardState.AppVersionTooOld, Dos.BoardState);
				m_App.LoadBoard(notStarted, "HK2");
				Assert.Equal(MBBoardState.BoardNotStarted, Dos.BoardState);
				m_App.LoadBoard(closed, "HK3");
				Assert.Equal(MBBoardState.BoardHasEnded, Dos.BoardState);
				Dos.EulaAccepted = false;
				Assert.Equal(MBBoardState.EulaNotAccepted, Dos.BoardState);
			}
		}
	}
}
