using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MobileBullet;
using MobileBulletServer;
using Peltadex.Mobile.Sqlite;
using Xunit;
using ZenraRix;

namespace Zenvotro.Tests
{
	/// <summary>
	/// The ORM's mapping rules as the client core's own model classes meet them, and
	/// DomainObjectService keeping its two databases with it. A DomainObjectService runs in every
	/// test: pending rows take their creation order from it when they are made or read.
	/// </summary>
	[Collection("AppBase")]
	public class SqliteTests : IDisposable
	{
		readonly string m_Dir = Path.Combine(Path.GetTempPath(), "sqlitetest-" + Guid.NewGuid().ToString("N"));
		TestApp m_App;
		Database m_Db;
		Server m_Server;

		public SqliteTests()
		{
			m_App = new TestApp(m_Dir);
		}

		public void Dispose()
		{
			if (m_Db != null)
				m_Db.Close();
			m_App.Dispose();
			// Stopped once the app's queue context is gone: the server's stop waits for continuations.
			if (m_Server != null)
				m_Server.Dispose();
		}

		Database Open(params Type[] types)
		{
			m_Db = new Database(Path.Combine(m_Dir, "orm.db"), OpenFlags.SQLITE_DEFAULT_FLAGS);
			foreach (var type in types)
				m_Db.CreateTable(type, null, OnCreateConstraint.Ignore);
			return m_Db;
		}

		static MobileMessage Message(int id, int questionId, int? parentId, string body, DateTimeOffset updatedOn)
		{
			return new MobileMessage { Id = id, QuestionId = questionId, ParentId = parentId, Body = body, UpdatedOn = updatedOn };
		}

		[Fact]
		public void ModelClassesMapToColumnsByTheirAttributes()
		{
			// Base class columns first; a private [Column(Order = 1)] last; [IgnoreColumns], [Ignore],
			// get-only properties and the private ticks twins are no columns.
			var board = Database.CreateTableString(typeof(MobileBoard), OnCreateConstraint.SqliteDefault);
			Assert.StartsWith("create table \"MobileBoard\" (\"Id\" integer primary key, \"DeletedOn\" integer, \"UpdatedOn\" integer, ", board);
			Assert.EndsWith(", \"ThemeDesc\" blob)", board);
			Assert.Contains("\"StartDate\" integer", board);
			foreach (var notColumn in new[] { "Theme\"", "Project\"", "BoardHost\"", "StartDateTicks", "CacheKey", "Readonly", "SvrId" })
				Assert.DoesNotContain("\"" + notColumn, board);

			// A derived class's [Table] wins: pending rows get their key from SQLite.
			var pending = Database.CreateTableString(typeof(PendingMessage), OnCreateConstraint.SqliteDefault);
			Assert.StartsWith("create table \"PendingMessage\" (\"Id\" integer primary key autoincrement, ", pending);
			Assert.Contains("\"PendingDataGuid\" text", pending);
			Assert.Contains("\"RecipientIds\" text", Database.CreateTableString(typeof(MobilePrivateMessage), OnCreateConstraint.SqliteDefault));

			// A key with a private setter is mapped.
			var latest = typeof(DomainObjectService).GetNestedType("LatestUpdate", BindingFlags.NonPublic);
			Assert.Equal("create table if not exists \"LatestUpdate\" (\"UpdateKey\" integer primary key, \"Newest\" integer)",
				Database.CreateTableString(latest, OnCreateConstraint.Ignore));
		}

		[Fact]
		public void RowsComeBackAsStoredAndKeysDecideConflicts()
		{
			var db = Open(typeof(MobileBoard), typeof(MobilePrivateMessage), typeof(PendingMessage), typeof(SavedVariable));

			var start = new DateTimeOffset(2024, 3, 1, 9, 30, 0, TimeSpan.Zero);
			var board = new MobileBoard { Id = 7, PublicName = "B", StartDate = start, EndDate = start.AddDays(30) };
			board.Theme.Red = new RGB(1, 2, 3);
			db.Insert(board);
			var storedBoard = db.Get<MobileBoard>(7);
			Assert.Equal((start, start.AddDays(30), (byte)2), (storedBoard.StartDate, storedBoard.EndDate, storedBoard.Theme.Red.G));
			Assert.Null(storedBoard.DeletedOn);

			db.Insert(new MobilePrivateMessage { Id = 3, RecipientIds = new[] { 4, 9 }, DeletedOn = start });
			var pm = db.Get<MobilePrivateMessage>(3);
			Assert.Equal(new[] { 4, 9 }, pm.RecipientIds);
			Assert.Equal(start, pm.DeletedOn);

			// Auto-increment keys are assigned by SQLite and written back; Guid and enums round-trip.
			var first = new PendingMessage { Body = "a" };
			var second = new PendingMessage { Body = "b", ParentId = 1 };
			Assert.Equal(-1, first.Id);
			db.Insert(first, OnInsertConstraint.OR_IGNORE);
			db.Insert(second, OnInsertConstraint.OR_IGNORE);
			Assert.Equal((1, 2), (first.Id, second.Id));
			var stored = db.Find<PendingMessage>(2);
			Assert.Equal((second.PendingDataGuid, IPending.SendState.Unsent, IPending.PendingDataType.NewEntity, (int?)1, (int?)null),
				(stored.PendingDataGuid, stored.SendState, stored.PendingDataType, stored.ParentId, stored.SvrAssignedId));

			// Enum keys: Ignore keeps the row, Replace overwrites it, a plain insert fails.
			db.Insert(new SavedVariable(SavedVariable.PK.EulaAccepted, "False"));
			Assert.Equal(0, db.Insert(new SavedVariable(SavedVariable.PK.EulaAccepted, "True"), OnInsertConstraint.Ignore));
			Assert.Equal("False", db.Get<SavedVariable>(SavedVariable.PK.EulaAccepted).Value);
			db.Insert(new SavedVariable(SavedVariable.PK.EulaAccepted, "True"), OnInsertConstraint.Replace);
			Assert.Equal("True", db.Get<SavedVariable>(SavedVariable.PK.EulaAccepted).Value);
			Assert.Throws<Peltadex.Mobile.Sqlite.Exception>(() => db.Insert(new SavedVariable(SavedVariable.PK.EulaAccepted, "x")));
			Assert.Equal(1, db.Update(new SavedVariable(SavedVariable.PK.EulaAccepted, "False")));
			Assert.Equal(0, db.Update(new SavedVariable(SavedVariable.PK.LastActive, "now")));

			// Find answers null for a missing key, Get throws, as does anything on a closed database.
			Assert.Null(db.Find<SavedVariable>(SavedVariable.PK.LastActive));
			Assert.Throws<Peltadex.Mobile.Sqlite.Exception>(() => db.Get<SavedVariable>(SavedVariable.PK.LastActive));
			db.Close();
			Assert.Throws<Peltadex.Mobile.Sqlite.Exception>(() => db.Get<SavedVariable>(SavedVariable.PK.EulaAccepted));
		}

		[Fact]
		public void WhereLambdasAndGivenSqlRunWithTheirValuesAsArguments()
		{
			var db = Open(typeof(MobileMessage), typeof(PendingMessage));
			var noon = new DateTimeOffset(2024, 1, 1, 12, 0, 0, TimeSpan.Zero);
			db.Insert(Message(1, 3, null, "it's", noon));
			db.Insert(Message(2, 3, 1, "reply", noon.AddHours(-1)));
			db.Insert(Message(3, 4, null, "other", noon.AddHours(-2)));
			var unsent = new PendingMessage { QuestionId = 3 };
			var failed = new PendingMessage { QuestionId = 3, SendState = IPending.SendState.SendFailed };
			db.Insert(unsent);
			db.Insert(failed);

			int questionId = 3;
			Func<IEnumerable<MobileMessage>, int[]> ids = rows => rows.Select(m => m.Id).OrderBy(id => id).ToArray();
			Assert.Equal(new[] { 1 }, ids(db.Table<MobileMessage>().Where(x => x.QuestionId == questionId && x.ParentId == null)));
			Assert.Equal(new[] { 2 }, ids(db.Table<MobileMessage>().Where(x => x.ParentId != null)));
			Assert.Equal(new[] { 1 }, ids(db.Table<MobileMessage>().Where(x => x.Body == "it's")));
			var wanted = new List<int> { 2, 3 };
			Assert.Equal(new[] { 2, 3 }, ids(db.Table<MobileMessage>().Where(x => wanted.Contains(x.Id))));
			Assert.Empty(db.Table<MobileMessage>().Where(x => new HashSet<int>().Contains(x.Id)));

			// As GetWhere queries a pending table: a predicate on the base class, then one on an interface.
			var pending = db.Table(typeof(PendingMessage)).Where<MobileMessage>(x => x.QuestionId == questionId)
				.Where<IPendingDataCore>(x => x.SendState != IPending.SendState.SendFailed).Cast<PendingMessage>();
			Assert.Equal(unsent.Id, pending.Single().Id);

			// Single columns by key, and deletes by predicate.
			db.Table<PendingMessage>().Update(x => x.SendState, IPending.SendState.Sent, unsent.Id);
			db.Table<MobileMessage>().Update("Censored", true, 2);
			Assert.Equal((IPending.SendState.Sent, true), (db.Get<PendingMessage>(unsent.Id).SendState, db.Get<MobileMessage>(2).Censored));
			var doomed = new List<int> { failed.Id };
			Assert.Equal(1, db.Table(typeof(PendingMessage)).Delete<IPendingData>(p => doomed.Contains(p.Id)));
			Assert.Equal(unsent.Id, db.Table<PendingMessage>().Single().Id);

			// Given SQL: stored times compare in time order with an argument in another offset
			// (13:30+02:00 is 11:30Z), a NULL sum counts as 0, rows map by column name.
			Assert.Equal(1, db.ExecuteScalar("select count(*) from MobileMessage where UpdatedOn >= ?", new object[] { new DateTimeOffset(2024, 1, 1, 13, 30, 0, TimeSpan.FromHours(2)) }));
			Assert.Equal(0, db.ExecuteScalar("select sum(Id) from MobileMessage where Id > ?", new object[] { 10 }));
			Assert.Equal(new[] { 1, 3 }, ids(db.EnumRows<MobileMessage>("select m.* from MobileMessage as m where m.ParentId is null", null)));
		}

		[Fact]
		public void TransactionsRollBackUnlessCommittedAndEveryChangedRowIsReported()
		{
			var db = Open(typeof(MobileMessage));
			var changes = new List<(ChangeType, string, long)>();
			db.DataChanged += (s, e) => changes.Add((e.ChangeType, e.TableName, e.RowId));

			using (db.NewTransaction())
				db.Insert(Message(5, 1, null, "dropped", DateTimeOffset.UtcNow));
			Assert.Null(db.Find<MobileMessage>(5));
			using (var tx = db.NewTransaction())
			{
				db.Insert(Message(5, 1, null, "kept", DateTimeOffset.UtcNow));
				tx.Commit();
			}
			Assert.Equal("kept", db.Get<MobileMessage>(5).Body);

			// Cached items are dropped when their table changes, also through given SQL.
			db.SetObjectCacheCapacity(typeof(MobileMessage), 20);
			Assert.Same(db.Find<MobileMessage>(5), db.Find<MobileMessage>(5));
			db.Execute("update MobileMessage set Body = ? where Id = ?", new object[] { "edited", 5 });
			Assert.Equal("edited", db.Find<MobileMessage>(5).Body);
			db.Delete(db.Get<MobileMessage>(5));

			Assert.Equal(new[] { (ChangeType.INSERT, "MobileMessage", 5L), (ChangeType.INSERT, "MobileMessage", 5L), (ChangeType.UPDATE, "MobileMessage", 5L), (ChangeType.Delete, "MobileMessage", 5L) }, changes);
		}

		[Fact]
		public void DomainObjectServiceKeepsItsDatabasesAcrossRestartsUntilTheirSchemaChanges()
		{
			m_Server = Server.Start(new ServerOptions());
			m_App.LoadBoard(m_Server);
			var dos = GlobalState.DOS;

			// The server's rows went in through the upserts and come back through the queries,
			// marked read-only by the board database's read hook.
			Assert.True(File.Exists(Path.Combine(m_Dir, "global.db")) && File.Exists(Path.Combine(m_Dir, "HK1.db")));
			Assert.Equal("Demo board", dos.CurrentBoard.PublicName);
			Assert.True(dos.CurrentBoard.Readonly);
			var questions = dos.GetVisibleQuestions();
			Assert.NotEmpty(questions);
			Assert.NotEmpty(dos.GetMessages(questions[0].Id));
			Assert.Equal(0, dos.PendingUserCreatedDataCount());

			// Restarted with the same table definitions, both databases are kept.
			Restart();
			Assert.True(GlobalState.DOS.EulaAccepted);
			Assert.Equal("Demo board", GlobalState.DOS.CurrentBoard.PublicName);

			// A different board schema drops the board databases; a different app schema the app
			// database as well.
			SetSavedVariable(SavedVariable.PK.BoardDbSchema, "old");
			Assert.True(GlobalState.DOS.EulaAccepted);
			Assert.Null(GlobalState.DOS.CurrentBoard);
			SetSavedVariable(SavedVariable.PK.AppDbSchema, "old");
			Assert.False(GlobalState.DOS.EulaAccepted);
			Assert.Equal(MBBoardState.EulaNotAccepted, GlobalState.DOS.BoardState);
		}

		void Restart()
		{
			m_App.Dispose();
			m_App = new TestApp(m_Dir);
		}

		/// <summary>
		/// Stores a value in the app database while the app is stopped, then starts it again.
		/// </summary>
		void SetSavedVariable(SavedVariable.PK key, string value)
		{
			m_App.Dispose();
			var db = new Database(Path.Combine(m_Dir, "global.db"), OpenFlags.SQLITE_DEFAULT_FLAGS);
			db.Update(new SavedVariable(key, value));
			db.Close();
			m_App = new TestApp(m_Dir);
		}
	}
}
