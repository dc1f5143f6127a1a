/*
 * Recomputes derived columns in the board database after a sync response, tracks question
 * visibility and the unanswerable-viewed flag, and reacts to app lifecycle, connectivity and board
 * open/close events. UpdateCachedProperties takes an EverythingRequestResponse and runs only the
 * sections whose input arrays are non-empty. Each section builds SQL with Sql and member names and
 * runs it against m_db_board. The lifecycle handlers share state through m_db_app:
 * OnAppBackgrounded stores a LastActive timestamp that OnAppForegrounded later reads to decide
 * whether to clear viewed flags. Nested types carry retry prompts for pending sends and per-key
 * update progress, and the static arrays group the domain and pending row types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.App;
using Android.Util;
using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;
using ZenraRix;
using Exception = System.Exception;
using Log = Peltadex.Mobile.Log;

namespace MobileBullet
{
    internal partial class DomainObjectService : IDisposable, IInstanceId
    {
        private string m_CachedCurrentHashkey = string.Empty;
        /// <summary>
        /// Each instance takes the next value of the shared counter at construction; the
        /// post-increment gives the first instance the counter's starting value.
        /// </summary>
        private readonly int m_Instance = m_InstanceIdCounter++;

        /// <summary>
        /// Refreshes three groups of derived values: IsAnswered flags, attachment counts, and
        /// question dates inherited from sections. Each group is recomputed in full from local
        /// tables, not just the rows in resp, and only when the response carries data that could
        /// change it.
        /// </summary>
        private void UpdateCachedProperties(EverythingRequestResponse resp)
        {
            #region Pre-checks

            // Both are needed below: the participant Id selects the answered questions, and the
            // board's dates are the fallback for section dates.
            if (CurrentBoard == null ||
                CurrentParticipant == null)
            {
                // An early return here skips all three groups, so the derived columns stay as they
                // were until a later call finds a board and participant.
                Log.Warn(this, "Skipping updating cached properties as there is no current board or participant");
                return;
            }

            #endregion

            #region Mobile Questions - IsAnswered

            // Only new questions or messages can change which questions count as answered.
            if (resp.Questions.Length != 0 ||
                resp.Messages.Length != 0)
            {
                // Copied into a local so the filter expression captures a plain int rather than
                // reading the property.
                int participantId = CurrentParticipant.Id;
                // Collects the distinct question ids of top-level messages (ParentId null) written
                // by the current participant. For example, messages on questions 5, 5 and 9 give
                // "5,9".
                string questionIds = string.Join(",", (from m in GetWhere<MobileMessage>(x => x.AuthorId == participantId && x.ParentId == null, latest: true)
                                                       select m.QuestionId).Distinct());

                // Rewrites IsAnswered on every question row: 1 if its Id is in the list, otherwise
                // 0. With no matching messages the list is empty, and SQLite treats "in ()" as
                // false, so every question becomes unanswered.
                string sql = Sql("update ",
                                  m_db_board.TableMetaData<MobileQuestion>().Name,
                                  " set ",
                                  Util<MobileQuestion>.MemberName(x => x.IsAnswered),
                                  " = ",
                                  " case when ",
                                  Util<MobileQuestion>.MemberName(x => x.Id),
                                  " in (",
                                  questionIds,
                                  ") then 1 else 0 end");

                m_db_board.Execute(sql);
            }

            #endregion

            #region Attachment Counts

            // New attachments, or questions and messages that may hold them, can all change the
            // per-target counts.
            if (resp.Questions.Length != 0 ||
                resp.Messages.Length != 0 ||
                resp.Attachments.Length != 0)
            {
                // Pre-creates one empty count map for every AttachTarget value, so the lookup by
                // att.AttachedTo finds a map for any defined target.
                Dictionary<AttachTarget, Dictionary<int, int>> attachCounts = Enum.GetValues(typeof(AttachTarget)).Cast<AttachTarget>().ToDictionary(k => k, k => new Dictionary<int, int>());

                // Tallies attachments per target kind and target id.
                foreach (MobileAttachment att in GetAll<MobileAttachment>(latest: true))
                {
                    Dictionary<int, int> attachCountsFor = attachCounts[att.AttachedTo];
                    int attCnt;
                    // A target seen for the first time counts from 0. For example, three
                    // attachments on message 12 leave the Message map with 12 -> 3.
                    attCnt = attachCountsFor.TryGetValue(att.AttachTargetId, out attCnt) ? attCnt : 0;
                    attachCountsFor[att.AttachTargetId] = attCnt + 1;
                }

                // These three parameterised statements are built once and reused for each row. The
                // first ? is the new count and the second is the row Id.
                string questionSql = Sql("update ",
                                          m_db_board.TableMetaData<MobileQuestion>().Name,
                                          " set ",
                                          Util<MobileQuestion>.MemberName(x => x.AttachmentCount),
                                          " = ?",
                                          " where ",
                                          Util<MobileQuestion>.MemberName(x => x.Id),
                                          " = ?");

                string messageSql = Sql("update ",
                                         m_db_board.TableMetaData<MobileMessage>().Name,
                                         " set ",
                                         Util<MobileMessage>.MemberName(x => x.AttachmentCount),
                                         " = ?",
                                         " where ",
                                         Util<MobileMessage>.MemberName(x => x.Id),
                                         " = ?");

                string pendingSql = Sql("update ",
                                         m_db_board.TableMetaData<PendingMessage>().Name,
                                         " set ",
                                         Util<PendingMessage>.MemberName(x => x.AttachmentCount),
                                         " = ?",
                                         " where ",
                                         Util<PendingMessage>.MemberName(x => x.Id),
                                         " = ?");

                Dictionary<int, int> questionAttachments = attachCounts[AttachTarget.Question];
                // Only Id and AttachmentCount are read. Each stored count is compared with the
                // tally, so only rows whose value differs are written.
                foreach (var dq in m_db_board.Table<MobileQuestion>().Select(x => new { Id = x.Id, AttachmentCount = x.AttachmentCount }))
                {
                    int attachCount;
                    // A row is written only when the stored count differs from the tally. Rows
                    // with no attachments in the tally count as 0.
                    questionAttachments.TryGetValue(dq.Id, out attachCount);
                    if (attachCount != dq.AttachmentCount)
                    {
                        m_db_board.Execute(questionSql, new object[] { attachCount, dq.Id });
                    }
                }

                Dictionary<int, int> messageAttachments = attachCounts[AttachTarget.Message];
                // Same comparison for messages. A message with no attachments in the tally leaves
                // attachCount at 0, because TryGetValue sets its out value to default on a miss.
                foreach (var dm in m_db_board.Table<MobileMessage>().Select(x => new { Id = x.Id, AttachmentCount = x.AttachmentCount }))
                {
                    int attachCount;
                    messageAttachments.TryGetValue(dm.Id, out attachCount);
                    if (attachCount != dm.AttachmentCount)
                    {
                        m_db_board.Execute(messageSql, new object[] { attachCount, dm.Id });
                    }
                }

                Dictionary<int, int> pendingMessageAttachments = attachCounts[AttachTarget.PendingMessage];
                // Same comparison for pending messages, using the PendingMessage count map.
                foreach (var pm in m_db_board.Table<PendingMessage>().Select(x => new { Id = x.Id, AttachmentCount = x.AttachmentCount }))
                {
                    int attachCount;
                    pendingMessageAttachments.TryGetValue(pm.Id, out attachCount);
                    if (attachCount != pm.AttachmentCount)
                    {
                        m_db_board.Execute(pendingSql, new object[] { attachCount, pm.Id });
                    }
                }
            }

            #endregion

            #region Date Cached
            
            // A board change can move the fallback dates, and new questions need their dates
            // filled in.
            if (resp.Board != null ||
                resp.Questions.Length != 0 ||
                resp.Messages.Length != 0)
            {
                // These are the defaults for sections that set no date of their own.
                var start = CurrentBoard.StartDate;
                var end = CurrentBoard.EndDate;
                var sectionDates = new Dictionary<int, Tuple<DateTimeOffset, DateTimeOffset>>();
                // A section's effective window is its own publish and end dates, each falling back
                // to the board's. For example, a section with only an end date gets the board
                // start plus its own end.
                foreach (var section in GetAll<MobileSection>(latest: true))
                {
                    sectionDates[section.Id] = new Tuple<DateTimeOffset, DateTimeOffset>(
                        section.PublishDateSetOnSection.HasValue ? section.PublishDateSetOnSection.Value : start,
                        section.EndDateSetOnSection.HasValue ? section.EndDateSetOnSection.Value : end);
                }

                // Copies the section's start into the questions of that section whose publish date
                // is null or was cached earlier (StartDateCached = 1), and marks it as cached. A
                // date the question set itself, non-null and not flagged, is left alone. The flag
                // lets a later change to the section overwrite the inherited value.
                string setCachedStartSql = Sql("update ",
                                                m_db_board.TableMetaData<MobileQuestion>().Name,
                                                " set ",
                                                Util<MobileQuestion>.MemberName(x => x.PublishDateSetOnQuestion),
                                                " = ?",
                                                " , ",
                                                Util<MobileQuestion>.MemberName(x => x.StartDateCached),
                                                " = 1",
                                                " where ",
                                                Util<MobileQuestion>.MemberName(x => x.SectionId),
                                                " = ?",
                                                " and (",
                                                Util<MobileQuestion>.MemberName(x => x.PublishDateSetOnQuestion),
                                                " is null",
                                                " or ",
                                                Util<MobileQuestion>.MemberName(x => x.StartDateCached),
                                                " = 1)");

                // Mirror of the start statement for the end date, using EndDateCached to tell
                // inherited values from ones the question set.
                string setCachedEndSql = Sql("update ",
                                              m_db_board.TableMetaData<MobileQuestion>().Name,
                                              " set ",
                                              Util<MobileQuestion>.MemberName(x => x.EndDateSetOnQuestion),
                                              " = ?",
                                              " , ",
                                              Util<MobileQuestion>.MemberName(x => x.EndDateCached),
                                              " = 1",
                                              " where ",
                                              Util<MobileQuestion>.MemberName(x => x.SectionId),
                                              " = ?",
                                              " and (",
                                              Util<MobileQuestion>.MemberName(x => x.EndDateSetOnQuestion),
                                              " is null",
                                              " or ",
                                              Util<MobileQuestion>.MemberName(x => x.EndDateCached),
                                              " = 1)");

                // Two statements per section, start then end. Questions whose SectionId matches no
                // section in the local table are not touched.
                foreach (var kvp in sectionDates)
                {
                    m_db_board.Execute(setCachedStartSql, new object[] { kvp.Value.Item1, kvp.Key });
                    m_db_board.Execute(setCachedEndSql, new object[] { kvp.Value.Item2, kvp.Key });
                }
            }

            #endregion
        }

        /// <summary>
        /// Sets Visible to 1 for the listed ids and to 0 for all other questions, and returns true
        /// if any row changed.
        /// </summary>
        private bool UpdateQuestionVisibility(int[] visibleQuestionIds)
        {
            // With an empty list nothing is updated, so every question keeps its current
            // visibility instead of being hidden.
            if (visibleQuestionIds.Length == 0)
            {
                //bail out ASAP
                return false;
            }

            string questionIds = string.Join(",", visibleQuestionIds);
            // The where clause repeats the case expression so only rows whose value would actually
            // change are written. The affected-row count then measures real changes. For example,
            // with ids 3 and 7, a hidden question 3 is shown and counted, while an already-visible
            // question 7 is skipped.
            string sql = Sql("update ",
                              m_db_board.TableMetaData<MobileQuestion>().Name,
                              " set ",
                              Util<MobileQuestion>.MemberName(x => x.Visible),
                              "  = case when ",
                              Util<MobileQuestion>.MemberName(x => x.Id),
                              " in (",
                              questionIds,
                              ") then 1 else 0 end",
                              " where ",
                              Util<MobileQuestion>.MemberName(x => x.Visible),
                              " != case when ",
                              Util<MobileQuestion>.MemberName(x => x.Id),
                              " in (",
                              questionIds,
                              ") then 1 else 0 end");

            // Execute returns the number of rows changed; any non-zero value means at least one
            // question's visibility flipped.
            int updated = m_db_board.Execute(sql);
            return updated != 0;
        }

        /// <summary>
        /// Resets the viewed flag on every question that has it set. With no board database open,
        /// the call does nothing.
        /// </summary>
        public void ClearQuestionUnanswerableViewed()
        {
            if (m_db_board != null)
            {
                //'using' here was too expensive, causing UI thread to be locked while waiting
                string sql = Sql("update ",
                                  m_db_board.TableMetaData<MobileQuestion>().Name,
                                  " set ",
                                  Util<MobileQuestion>.MemberName(x => x.UnanswerableViewed),
                                  "  = 0",
                                  " where ",
                                  Util<MobileQuestion>.MemberName(x => x.UnanswerableViewed),
                                  " == 1");

                m_db_board.Execute(sql);
            }
        }

        /// <summary>
        /// Writes the single column for the row with question.Id as its key. Unlike the clear
        /// method, it does not check m_db_board for null.
        /// </summary>
        public void SetQuestionUnanswerableViewed(MobileQuestion question)
        {
            m_db_board.Table<MobileQuestion>().Update(Util<MobileQuestion>.MemberName(x => x.UnanswerableViewed),
                                                       true,
                                                       question.Id);
        }

        /// <summary>
        /// Does nothing if the current participant has already read the message. Otherwise it
        /// queues a PendingReadStatusUpdate for the pending-data sender and does not change local
        /// rows here.
        /// </summary>
        public void SetPrivateMessageAsRead(MobileCommunication msg)
        {
            if (msg.HasRead(CurrentParticipant))
            {
                return;
            }
            AddPendingReadStatusUpdate(new PendingReadStatusUpdate(msg.Id, true));
        }

        #region Board Info Class

        /// <summary>
        /// Row type keyed by Hashkey. The constructor fills every column with an empty string, so a
        /// new row has no null values.
        /// </summary>
        [Table(PrimaryKey = "Hashkey")]
        class BoardInfo
        {
            public string Hashkey { get; set; }
            public string BoardHost { get; set; }
            public string WebServiceAddress { get; set; }

            public BoardInfo()
            {
                Hashkey = string.Empty;
                BoardHost = string.Empty;
                WebServiceAddress = string.Empty;
            }
        }

        #endregion

        #region Send State Update

        /// <summary>
        /// Event data that exposes a pending item awaiting a resend decision. Retry is write-only:
        /// setting it passes the decision back to the service that created the args.
        /// </summary>
        public abstract class RetrySendEventArgs : EventArgs
        {
            protected readonly DomainObjectService m_dos;

            protected RetrySendEventArgs(DomainObjectService dos, IPendingDataCore pending)
            {
                m_dos = dos;
                PendingData = pending;
            }

            public IPendingDataCore PendingData { get; private set; }
            public abstract bool Retry { set; }
        }

        /// <summary>
        /// Binds the pending row type so the Retry setter can call the generic confirmation method.
        /// Only the item's Id is kept for that call.
        /// </summary>
        private class RetrySendEventArgs<TPending> : RetrySendEventArgs
            where TPending : class, IPendingDataCore, new()
        {
            private readonly int m_PendingId;

            public RetrySendEventArgs(DomainObjectService dos, IPendingDataCore pending)
                : base(dos, pending)
            {
                m_PendingId = pending.Id;
            }

            /// <summary>
            /// Each assignment sends a confirmation, so setting Retry twice reports twice.
            /// </summary>
            public override bool Retry
            {
                set
                {
                    m_dos.SendPendingDataRetryConfirmation<TPending>(m_PendingId, value);
                }
            }
        }

        #endregion
        #region LOCAL DB - UPDATE ID SYNCHRONIZATION STATE

        /// <summary>
        /// Tracks whether an update is running and when it started.
        /// </summary>
        private class UpdatingState
        {
            private bool m_InProgress;
            private long m_StartTime;

            public bool Updating
            {
                get
                {
                    return m_InProgress;
                }

                set
                {
                    // The start time is recorded only on a change from idle to updating. Setting
                    // true again while already updating keeps the first start, so Duration is
                    // measured from it.
                    if (value != m_InProgress)
                    {
                        m_InProgress = value;
                        if (value)
                        {
                            m_StartTime = DateTimeOffset.UtcNow.Ticks;
                        }
                    }
                }
            }

            /// <summary>
            /// Returns zero when idle. Otherwise it returns the time elapsed since the start in
            /// ticks. For example, a start 30,000,000 ticks ago gives three seconds.
            /// </summary>
            public TimeSpan Duration
            {
                get
                {
                    if (!Updating)
                    {
                        return TimeSpan.Zero;
                    }
                    return new TimeSpan(DateTimeOffset.UtcNow.Ticks - m_StartTime);
                }
            }

            public override string ToString()
            {
                return Updating ? "Updating" : "Idle";
            }
        }

        /// <summary>
        /// Row type keyed by UpdateKey that stores the newest timestamp seen for that key. Both
        /// public constructors default Newest to NeverUpdatedDate. The parameterless one also uses
        /// UpdateKey.Invalid as the key.
        /// </summary>
        [Table(PrimaryKey = "UpdateKey")]
        private class LatestUpdate
        {
            public UpdateKey UpdateKey { get; private set; }
            public DateTimeOffset Newest { get; set; }

            public LatestUpdate() : this(UpdateKey.Invalid, NeverUpdatedDate) { }
            public LatestUpdate(UpdateKey key) : this(key, NeverUpdatedDate) { }
            private LatestUpdate(UpdateKey key, DateTimeOffset newest)
            {
                UpdateKey = key;
                Newest = newest;
            }
        }

        /// <summary>
        /// One progress record per update key, shared by this service instance.
        /// </summary>
        private readonly Dictionary<UpdateKey, UpdatingState> m_UpdatesInProgress =
                new Dictionary<UpdateKey, UpdatingState>();

        #endregion
        #region LOCAL DB - UPDATE SYNC

        /// <summary>
        /// Counts rows inserted or updated and rows deleted in one pass. Changed is true as soon as
        /// either count is non-zero.
        /// </summary>
        private class UpdateStats
        {
            public int Upserts { get; set; }
            public int Deletes { get; set; }

            public bool Changed
            {
                get { return Upserts != 0 || Deletes != 0; }
            }
        }


        #endregion
        #region CONNECTIVITY & USER WEB ACTIVITY

        /// <summary>
        /// Stops background work and the heartbeat timer. It stores the current UTC time in
        /// round-trip "o" format so OnAppForegrounded can parse it back exactly.
        /// </summary>
        private void OnAppBackgrounded(object s, EventArgs a)
        {
            // pause the heartbeat updater - we will be back soon
            StopBackgroundActivity(true);
            m_HeartBeatTimer.Stop();

            // record when the app went background
            m_db_app.Update(new SavedVariable(SavedVariable.PK.LastActive, DateTimeOffset.UtcNow.ToString("o")));
            Log.Info(this, "ZENVOTRO Back-grounded");
        }

        /// <summary>
        /// Clears viewed flags after a long absence, records the new LastActive time, resends the
        /// login notice and restarts the heartbeat timer.
        /// </summary>
        private void OnAppForegrounded(object s, EventArgs a)
        {
            Log.Info(this, "ZENVOTRO Fore-grounded");

            string lastActiveString;
            // The app database may already be disposed, which throws the SQLite exception. That
            // case is treated as having no stored time.
            try
            {
                lastActiveString = m_db_app.Get<SavedVariable>(SavedVariable.PK.LastActive).Value;
            }
            catch (Peltadex.Mobile.Sqlite.Exception) //App db is disposed
            {
                lastActiveString = string.Empty;
            }
            if (!lastActiveString.IsNullOrEmpty())
            {
                // Subtracting two DateTimeOffset values compares instants, so a local Now against
                // the stored UTC value still gives the true idle time.
                DateTimeOffset lastActive = DateTimeOffset.Parse(lastActiveString);
                // After an idle time longer than this limit, every question's unanswerable-viewed
                // flag is reset.
                if (DateTimeOffset.Now - lastActive > AppConstants.MaxIdleTimeUnanwerableQuestionsRemainViewed)
                {
                    ClearQuestionUnanswerableViewed();
                }
            }

            // always record when the app came foreground, 
            // because even if we didn't succeed last time in 
            // notifying MBS, we may succeed this time
            try
            {
                m_db_app.Update(new SavedVariable(SavedVariable.PK.LastActive, DateTimeOffset.UtcNow.ToString("o")));
            }
            catch (Exception x)
            {
                Log.Exception(this, x, "Failed to update app db with LastActive");
            }

            // send the UserCameToForeground notification to MBS
            UserLoginSent = false;
            DoneUpdateAfterResume = false;
            SendUserLogin();

            // start the periodic updater back up, and let it update us right away
            m_HeartBeatTimer.Start();
        }

        private void LogConnectivityChanged(object s, EventArgs a)
        {
            Log.Info(this, "Connectivity changed: {0}".Fmt(MBSAvailable ? "Connected" : "Offline"));
        }

        /// <summary>
        /// The work is queued and runs later. Foreground state and the service address are checked
        /// again when it runs, not when the event fires.
        /// </summary>
        private void OnConnectivityChanged(object s, EventArgs a)
        {
            // respond to connectivity state change asynchronously, off the main thread,
            // because when going offline, we don't want the UI experience to lag
            GlobalState.AppBase.BeginInvokeOnMainThread(() =>
            {
                if (!GlobalState.AppBase.IsForegrounded)
                {
                    //in case the state changes while we're queued up, don't do anything if we are backgrounded
                    return;
                }

                if (WebServiceAddress.IsNullOrEmpty())
                {
                    // nothing to do if we haven't yet reached out to find the url of MBS
                    return;
                }

                // check the version of the mobile app (if we haven't yet)
                // we'll continue to check hourly in case that happens while the app is running 
                int ver = MobileAppRequiredVersion;
                // The version check runs when the required version is still unknown (0) or is
                // above 44.
                if (ver == 0 || 44 < ver)
                {
                    UpdateMobileAppVersionNumbers();
                }

                if (!DeviceDetailsSent)
                {
                    SendDeviceInfo();
                }

                // Device info and version checks need no board. Everything after this point needs
                // an open board.
                if (CurrentBoard == null)
                {
                    // nothing to do if we're at the home page
                    return;
                }

                // The board state is checked first, then server updates are pulled, then queued
                // local data is sent.
                RaiseCheckForBoardStateChanged();

                UpdateEverything();
                BeginSendPendingData();
            });
        }

        /// <summary>
        /// Other open states leave culture and push registration unchanged.
        /// </summary>
        private void OnBoardOpenedOrClosed(object s, BoardOpenedOrClosedEventArgs a)
        {
            // restore to defaults on close
            if (a.OpenState == EOpenState.Opened || a.OpenState == EOpenState.Closed)
            {
                // The culture is reset on both Opened and Closed, so the board's language applies
                // while open and defaults return after close.
                SetLocalizedCulture();
            }

            if (a.OpenState == EOpenState.Opened)
            {
                // re-register for push notifications on re-open
                RegisterForPushNotifications(PushNotificationToken);
            }
            else if (a.OpenState == EOpenState.Closing)
            {
                // de-register for push notifications on close
                DeregisterForPushNotifications();
            }
        }

        #endregion

        #region STATIC UTILITIES

        /// <summary>
        /// A fixed UTC date used as the Newest value for update keys that have never been updated.
        /// </summary>
        public static readonly DateTimeOffset NeverUpdatedDate = new DateTimeOffset(1997, 1, 1, 0, 0, 0, TimeSpan.Zero);
        /// <summary>
        /// Domain row types stored in the local database.
        /// </summary>
        public static readonly Type[] DomTypes = new[]
                                                 {
                                                     typeof (MobileAttachment),
                                                     typeof (MobileBoard),
                                                     typeof (MobileBoardParticipant),
                                                     typeof (MobileCommunicationRecipient),
                                                     typeof (MobileGeoLocation),
                                                     typeof (MobileLanguage),
                                                     typeof (MobileMessage),
                                                     typeof (MobileQuestionViewed),
                                                     typeof (MobileParticipant),
                                                     typeof (MobilePollOption),
                                                     typeof (MobilePollOptionResponse),
                                                     typeof (MobilePrivateMessage),
                                                     typeof (MobileProfileField),
                                                     typeof (MobileProfileFieldName),
                                                     typeof (MobileProfileFieldValue),
                                                     typeof (MobileProfileFieldOption),
                                                     typeof (MobileProfileFieldOptionName),
                                                     typeof (MobileProject),
                                                     typeof (MobileQuestion),
                                                     typeof (MobileSection),
                                                     typeof (MobileUserLogin),
                                                 };

        /// <summary>
        /// Row types for local items queued to be sent.
        /// </summary>
        public static readonly Type[] PendingTypes = new[]
                                                     {
                                                         typeof(PendingAttachment),
                                                         typeof(PendingGeoLocation),
                                                         typeof(PendingMessage),
                                                         typeof(PendingParticipantThumbnail),
                                                         typeof(PendingPrivateMessage),
                                                         typeof(PendingProfileFieldValue),
                                                         typeof(PendingPollOptionResponse),
                                                         typeof(PendingQuestionViewed),
                                                         typeof(PendingReadStatusUpdate),
                                                         typeof(PendingUserLogin),
                                                     };

        /// <summary>
        /// A subset of PendingTypes that leaves out geolocations, question views, read-status
        /// updates and user logins.
        /// </summary>
        public static readonly Type[] PendingUserCreatedDataTypes = new[]
                                                                    {
                                                                         typeof (PendingAttachment),
                                                                         typeof (PendingMessage),
                                                                         typeof (PendingParticipantThumbnail),
                                                                         typeof (PendingPrivateMessage),
                                                                         typeof (PendingProfileFieldValue),
                                                                         typeof (PendingPollOptionResponse),
                                                                    };

        #endregion
    }
}
