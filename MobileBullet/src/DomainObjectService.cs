/*
 * Central service of the mobile board app: it owns two SQLite connections and the web service
 * client, and composes them into higher level operations. The two connections are an app-wide
 * database (global.db) holding saved variables and board info, and a per-board database. Init
 * wires the app lifecycle events, a heartbeat timer that refreshes data and retries pending sends,
 * and the static board open/close event that drives culture and push registration; it then opens
 * the app database, then the board database when a hashkey is stored, and only then starts the
 * timer. SetUser reads a board URL to switch user, host and service address, and reopens the board
 * database when any of them changes. Frequently read rows are cached in fields that the Current*
 * properties fill lazily and that HandleDbDataChanged, ResetLocalDB and SetLocalizedCulture clear.
 * BoardState combines stored settings, version and connectivity flags and the board dates into the
 * state the UI shows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;
using ZenraRix;
using Exception = System.Exception;
using PN = PushNotificationDomainModel;

namespace MobileBullet
{
    // This class exists to create a division of labor between:
    // DomainObjectWebServiceClient: communicates with the mbs
    // ViewDataService: queries the local db
    // DomainObjectService: manages persistence, composes the services into higher level operations

    internal partial class DomainObjectService : IDisposable, IInstanceId
    {
        #region Constants

        private const int AppDBSchemaVersion = 1;
        private const int BoardBDSchemaVersion = 9;
        /// <summary>
        /// Name of the app database file; ResetLocalDB spares this file unless includeAppDb is set,
        /// and AppDbFilepath combines it with the application directory.
        /// </summary>
        private const string AppDBFileName = "global.db";
        private const int MaxCachedDomainObjects = 20;

        #endregion

        #region Fields

        /// <summary>
        /// Connection to the app-wide database, opened by InitAppDatabase; Dispose closes it, and
        /// ResetLocalDB closes and reopens it when includeAppDb is true.
        /// </summary>
        Database m_db_app;
        /// <summary>
        /// Connection to the current board's database; it stays null until InitBoardDatabase runs
        /// for a hashkey, and the Current* properties, EmptyCaches and SetLocalizedCulture treat
        /// null as no board.
        /// </summary>
        Database m_db_board;
        MBWSClient m_MBWSClient;
        /// <summary>
        /// Created in Init and reached through the HeartBeat event; the backgrounding handler stops
        /// it and the foregrounding handler starts it again.
        /// </summary>
        Peltadex.Mobile.ITimer m_HeartBeatTimer;
        /// <summary>
        /// Kept so that Dispose can remove exactly the handler Init added to the static
        /// BoardOpenedOrClosed event.
        /// </summary>
        EventHandler<BoardOpenedOrClosedEventArgs> m_BoardOpenedOrClosedHandler;
        bool m_SendPendingInProgress;

        // Cached frequently used objects
        // !!! All caches must be destroyed on at the end of DB initialization, since the table data
        //    may have been regenerated on the server
        // !!! Also, all must be listed in the DBDataChanged function

        MobileBoard m_CachedCurrentBoard;
        /// <summary>
        /// Each cached row is filled on first read by its Current* property and set back to null
        /// when its table changes; null means read again, not that no row exists.
        /// </summary>
        MobileBoardParticipant m_CachedCurrentBoardParticipant;
        MobileParticipant m_CachedCurrentParticipant;
        MobileProject m_CachedCurrentProject;
        MobileParticipant m_CachedSystemUserParticipant;

        private static int m_InstanceIdCounter;

        // These values are cached to allow background devices to perform
        // work without allocating lots of long-living objects and triggering GC
        long m_CachedMonotonicallyIncreasingIdMax;
        long m_CachedMonotonicallyIncreasingId;

        List<MobileQuestion> m_CachedVisibleQuestions;
        List<MobileQuestion> m_CachedAnswerableVisibleQuestions;
        /// <summary>
        /// Question id that m_CachedVisibleMessages belongs to; ResetLocalDB sets it back to 0
        /// together with the list.
        /// </summary>
        int m_CachedVisibleMessagesQuestionId;
        List<MobileMessage> m_CachedVisibleMessages;
        List<MobilePrivateMessage> m_CachedPrivateMessages;
        List<MobileNotification> m_CachedNotifications;

        bool m_MBSAvailable;

        // Backing fields of the events BoardOpenedOrClosed, ConnectivityChanged, DataUpdated and
        // DataUpdatingProgress.
        static EventHandler<BoardOpenedOrClosedEventArgs> m_BoardOpenedOrClosed;
        EventHandler<ConnectivityChangedEventArgs> m_ConnectivityChanged;
        EventHandler<DataUpdatedEventArgs> m_DataUpdated;
        EventHandler<DataUpdatingProgressEventArgs> m_DataUpdatingProgress;

        /// <summary>
        /// SQL text from its parts (see Sqlite.Sql); values still go in as parameters.
        /// </summary>
        static string Sql(params object[] parts) { return Sqlite.Sql(parts); }
        /// <summary>
        /// StringBuilder form of Sql: it passes the builder and the parts to Sqlite.SqlAppend and
        /// returns that call's result.
        /// </summary>
        static System.Text.StringBuilder SqlAppend(System.Text.StringBuilder sb, params object[] parts) { return Sqlite.SqlAppend(sb, parts); }

        #endregion

        #region Properties

        /// <summary>
        /// Subscriptions go straight to the timer's Elapsed event, so m_HeartBeatTimer must exist
        /// before anything subscribes; Init creates it on the line just before its own
        /// subscription.
        /// </summary>
        public event EventHandler HeartBeat
        { add { m_HeartBeatTimer.Elapsed += value; }
          remove { m_HeartBeatTimer.Elapsed -= value; } }

        public bool SendInProgress { get { return m_SendPendingInProgress; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Runs once at startup, and the order of its steps matters: event handlers are attached
        /// first because they only run later, the timer is created before HeartBeat is subscribed,
        /// SQLite is configured before any database is opened, and the timer starts only once the
        /// databases opened without error. On any failure it closes whichever connections were
        /// opened, logs, and rethrows to the caller.
        /// </summary>
        public void Init(MBWSClient mbwsClient)
        {
            try
            {
                m_MBWSClient = mbwsClient;

                ResetAttachmentUpload();

                // We have game-specific strings - set the App culture
                Localized.Culture = CultureInfo.CurrentCulture;

                // Manage background/foreground state
                GlobalState.AppBase.Backgrounding += (s, a) =>
                    {
                        // Closes connections while keeping sends alive, stops the heartbeat, and
                        // stores the moment of backgrounding in UTC round-trip format so the
                        // foreground handler can measure how long the app was away.
                        StopBackgroundActivity(true);
                        m_HeartBeatTimer.Stop();
                        this.m_db_app.Update(new SavedVariable(SavedVariable.PK.LastActive, DateTimeOffset.UtcNow.ToString("o")));
                        Log.Info(this, "ZENVOTRO Back-grounded");
                    };
                GlobalState.AppBase.Foregrounding += (s, a) =>
                    {
                        Log.Info(this, "ZENVOTRO Fore-grounded");

                        // If too much time has elapsed since the last time we were active
                        // (user answered a question or read messages on the board), we clear
                        // the last-answered/last-post time for unanswerable questions
                        string lastActive;
                        // A missing or unreadable LastActive row counts as empty, which skips the
                        // idle check instead of failing the resume.
                        try
                        {
                            lastActive = this.m_db_app.Get<SavedVariable>(SavedVariable.PK.LastActive).Value;
                        }
                        catch (Peltadex.Mobile.Sqlite.Exception)
                        {
                            lastActive = string.Empty;
                        }

                        if (!lastActive.IsNullOrEmpty())
                        {
                            // The round-trip format keeps the offset, so parsing restores the same
                            // instant; DateTimeOffset subtraction compares instants, so taking Now
                            // against a value stored in UTC still yields the real elapsed time.
                            var lastActiveTime = DateTimeOffset.Parse(lastActive);
                            if (DateTimeOffset.Now - lastActiveTime > AppConstants.MaxIdleTimeUnanwerableQuestionsRemainViewed)
                            {
                                ClearQuestionUnanswerableViewed();
                            }
                        }

                        // Refreshes LastActive so that the next resume measures from now; a failed
                        // write is only logged, and resuming carries on.
                        try
                        {
                            this.m_db_app.Update(new SavedVariable(SavedVariable.PK.LastActive, DateTimeOffset.UtcNow.ToString("o")));
                        }
                        catch (Exception ex)
                        {
                            Log.Exception(this, ex, "Failed to update app db with LastActive");
                        }

                        // Clearing these flags makes SendUserLogin send the login again. It also
                        // makes BoardState report BoardNotLoaded instead of BoardNotStarted or
                        // BoardHasEnded until DoneUpdateAfterResume becomes true again.
                        UserLoginSent = false;
                        DoneUpdateAfterResume = false;
                        SendUserLogin();
                        m_HeartBeatTimer.Start();
                    };
                GlobalState.AppBase.InternetConnectivityChanged += (s, a) =>
                    {
                        Log.Info(this, "Connectivity changed: {0}".Fmt(MBSAvailable ? "Connected" : "Offline"));
                    };
                // A second handler on the same event: the lambda above only logs, while this one
                // passes the change on to OnConnectivityChanged.
                GlobalState.AppBase.InternetConnectivityChanged += OnConnectivityChanged;

                // A 30 s heartbeat. The timer is created before any Start call, but it
                // is only started once database initialization has succeeded.
                m_HeartBeatTimer = GlobalState.AppBase.CreateTimer(AppConstants.HeartBeatTimerInterval, true);
                HeartBeat += (_, __) =>
                             {
                                 // Timer ticks are marshalled to the main thread, so every check
                                 // below runs there and sees the state at run time rather than at
                                 // tick time.
                                 GlobalState.AppBase.BeginInvokeOnMainThread(() =>
                                                                             {
                                                                                 if (!GlobalState.AppBase.IsForegrounded)
                                                                                 {
                                                                                     // We may have gotten the call to turn off the background timer after the
                                                                                     // event had been queued, so recheck here.
                                                                                     return;
                                                                                 }

                                                                                 // Without a service address there is nothing to
                                                                                 // contact, so the tick ends before any version or
                                                                                 // device work.
                                                                                 if (WebServiceAddress.IsNullOrEmpty())
                                                                                 {
                                                                                     return;
                                                                                 }

                                                                                 // Update may not have been called if the id was too low
                                                                                 int requiredVersion = MobileAppRequiredVersion;
                                                                                 // A required version of 0, which BoardState treats
                                                                                 // as not loaded, or one above 44, for which
                                                                                 // BoardState reports AppVersionTooOld, makes each
                                                                                 // tick ask for the version numbers again until the
                                                                                 // value changes.
                                                                                 if (requiredVersion == 0 || requiredVersion > 44)
                                                                                 {
                                                                                     UpdateMobileAppVersionNumbers();
                                                                                 }

                                                                                 if (!DeviceDetailsSent)
                                                                                 {
                                                                                     SendDeviceInfo();
                                                                                 }

                                                                                 // Without a board there is nothing to refresh, but
                                                                                 // the version and device checks above still run.
                                                                                 if (CurrentBoard == null)
                                                                                 {
                                                                                     return;
                                                                                 }

                                                                                 // Let UI know it should re-evaluate because our cache of the board state may be out of date
                                                                                 RaiseCheckForBoardStateChanged();

                                                                                 UpdateEverything();

                                                                                 // No server changes, but there could be temporary errors (MBS offline, file upload, etc)
                                                                                 // so it's worthwhile to scan the data for errors to retry.
                                                                                 BeginSendPendingData();
                                                                             });
                             };

                // The handler is stored in m_BoardOpenedOrClosedHandler in the same statement so
                // that Dispose can later unsubscribe it from the static event.
                BoardOpenedOrClosed += m_BoardOpenedOrClosedHandler = (s, a) =>
                {
                    if (a.OpenState == EOpenState.Opened || a.OpenState == EOpenState.Closed)
                    {
                        SetLocalizedCulture();
                    }

                    // On Opened, the token that was stored while no board was open gets
                    // registered. On Closing, deregistration runs; it returns early when no
                    // project or hashkey is available.
                    if (a.OpenState == EOpenState.Opened)
                    {
                        RegisterForPushNotifications(PushNotificationToken);
                    }
                    else if (a.OpenState == EOpenState.Closing)
                    {
                        DeregisterForPushNotifications();
                    }
                };

                // SQLite's serialized threading mode must be set before the library is initialized
                // or any connection is opened, which is why this call comes before
                // InitAppDatabase.
                Sqlite.Configure(Sqlite.ConfigOption.Serialized);
                Log.Info(this, "Sqlite Version {0} ({1}) - Source Id {2}".Fmt(
                    Sqlite.NativeBinding.LibVersion(), Sqlite.NativeBinding.LibVersionNumber(), Sqlite.NativeBinding.SourceId()));
                InitAppDatabase();
                // The board database is opened only when the app database holds a last hashkey;
                // otherwise m_db_board stays null until a board is chosen.
                if (this.CurrentHashkey != string.Empty)
                {
                    InitBoardDatabase(CurrentHashkey);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(this, "DomainObjectService.Init failed", ex);

                // Handle error so that we can get through the app startup without crashing
                if (m_db_app != null)
                {
                    try
                    {
                        m_db_app.Close();
                    }
                    catch (Exception dbEx)
                    {
                        Log.Exception(this, "Failed to close the app database connection", dbEx);
                    }
                }

                if (m_db_board != null)
                {
                    try
                    {
                        m_db_board.Close();
                    }
                    catch (Exception dbEx)
                    {
                        Log.Exception(this, "Failed to close the board database connection", dbEx);
                    }
                }

                // Rethrow, since we can't recover from startup
                throw;
            }

            // We don't call m_HeartBeatTimer.Start until we're sure we can write to the database
            m_HeartBeatTimer.Start();

            Log.Info(this, "Domain Object Service startup complete.");
            Log.Info(this, "Mobile bullet service address: {0}".Fmt(WebServiceAddress));
        }

        /// <summary>
        /// Each connection is closed and then set to null, so a second call to Dispose skips the
        /// ones already released.
        /// </summary>
        public void Dispose()
        {
            // The event is static: a disposed service must not go on handling the boards of the next one.
            BoardOpenedOrClosed -= m_BoardOpenedOrClosedHandler;
            if (m_db_app != null)
            {
                m_db_app.Close();
                m_db_app = null;
            }

            if (m_db_board != null)
            {
                m_db_board.Close();
                m_db_board = null;
            }

            if (m_MBWSClient != null)
            {
                m_MBWSClient.CloseConnections(true, true);
                m_MBWSClient = null;
            }
        }

        public event EventHandler CheckForBoardStateChanged;

        private void RaiseCheckForBoardStateChanged()
        {
            if (CheckForBoardStateChanged == null) return;
            CheckForBoardStateChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins: local settings, then server
        /// data, then board dates. Example: with the EULA accepted, a hashkey and service address
        /// set, a required version of 0 and the service unreachable, the result is Offline. Once
        /// online and versions are known, a board whose StartDate is tomorrow gives BoardNotLoaded
        /// until DoneUpdateAfterResume is true, and BoardNotStarted after that.
        /// </summary>
        public MBBoardState BoardState
        {
            get
            {
                // Things that don't already need the DB or MBWS to be available

                if (!this.EulaAccepted)
                {
                    return MBBoardState.EulaNotAccepted;
                }

                // A stored hashkey and a service address are both needed before any board can be
                // shown.
                if ((CurrentHashkey == string.Empty) || this.WebServiceAddress.IsNullOrEmpty())
                {
                    return MBBoardState.BoardNotChosen;
                }

                // We can't display a board without access to the mbws and data from the server

                if (MobileAppRequiredVersion == 0)
                {
                    if (this.WebServiceCallFailed || !MBSAvailable)
                    {
                        return MBBoardState.Offline;
                    }

                    return MBBoardState.BoardNotLoaded;
                }

                if (MobileAppRequiredVersion > 44)
                {
                    return MBBoardState.AppVersionTooOld;
                }

                if ((this.CurrentBoard == null) || (this.CurrentBoardParticipant == null))
                {
                    if (!this.MBSAvailable || this.WebServiceCallFailed)
                    {
                        return MBBoardState.Offline;
                    }

                    return MBBoardState.BoardNotLoaded;
                }

                // How it looks to the user now

                var utcNow = DateTimeOffset.UtcNow;
                var b = this.CurrentBoard;

                // Dates are compared against the current UTC instant. The not-started and ended
                // states only appear once an update has completed since the last resume; before
                // that the board reports BoardNotLoaded.
                if (b.StartDate > utcNow)
                {
                    return this.DoneUpdateAfterResume ? MBBoardState.BoardNotStarted : MBBoardState.BoardNotLoaded;
                }

                if (b.EndDate < utcNow)
                {
                    return this.DoneUpdateAfterResume ? MBBoardState.BoardHasEnded : MBBoardState.BoardNotLoaded;
                }

                return MBBoardState.BoardIsVisible;
            }
        }

        /// <summary>
        /// Clears the in-memory caches, closes connections, deletes the .db files in the
        /// application directory, and then reopens the databases. The app database file is kept
        /// unless includeAppDb is true; in that case it is closed first and recreated by
        /// InitAppDatabase. Background work stops without keeping sends, and listeners receive both
        /// the state-changed and the data-updated event at the end.
        /// </summary>
        public void ResetLocalDB(bool includeAppDb)
        {
            Log.Warn(this, "Resetting local database, {0} app data".Fmt(includeAppDb ? "including" : "excluding"));

            StopBackgroundActivity(keepSending: false);
            // Every cached field is cleared here, because the rows they came from are about to be
            // deleted.
            m_CachedAnswerableVisibleQuestions = null;
            m_CachedCurrentBoard = null;
            m_CachedCurrentBoardParticipant = null;
            m_CachedCurrentParticipant = null;
            m_CachedCurrentProject = null;
            m_CachedNotifications = null;
            m_CachedPrivateMessages = null;
            m_CachedSystemUserParticipant = null;
            m_CachedVisibleMessages = null;
            m_CachedVisibleMessagesQuestionId = 0;
            m_CachedVisibleQuestions = null;

            // Close our connections to the db so we can delete it and recreate it
            if (m_db_board != null)
            {
                m_db_board.Close();
                m_db_board = null;
            }
            if (includeAppDb)
            {
                this.m_db_app.Close();
            }

            // Destroy all the db files
            var dbs = Directory.EnumerateFiles(GlobalState.AppBase.ApplicationDir, "*.db", SearchOption.TopDirectoryOnly);
            foreach (var db in dbs)
            {
                // A file is deleted when its name is not global.db, or when includeAppDb is set.
                // Example: with includeAppDb false, global.db is skipped and every other .db file
                // in the directory is deleted.
                if (AppDBFileName != System.IO.Path.GetFileName(db) | includeAppDb)
                {
                    try
                    {
                        // A file that cannot be deleted is logged and left in place, and the loop
                        // moves on to the remaining files.
                        System.IO.File.Delete(db);
                    }
                    catch (IOException ex)
                    {
                        Log.Exception(this, ex, "Failed to delete a database file");
                    }
                }
                else
                {
                    Log.Info(this, "Skipping deleting appdb file");
                }
            }

            // Restore our connections to the db - setting LastHashkey to String.Empty will cause the app to 
            // think that the user has not chosen a board - user will need to scan QR code again.
            if (includeAppDb)
            {
                InitAppDatabase();
            }
            // Emptying the cached hashkey makes the CurrentHashkey getter read LastHashkey from
            // the app database again before the board database is reopened.
            this.m_CachedCurrentHashkey = string.Empty;
            InitBoardDatabase(CurrentHashkey);

            RaiseCheckForBoardStateChanged();
            RaiseDataUpdatedEvent();
        }

        /// <summary>
        /// Called on backgrounding with keepSending true and on reset with false. The flag is
        /// inverted into the second CloseConnections argument, and any updates marked as in
        /// progress are cleared.
        /// </summary>
        public void StopBackgroundActivity(bool keepSending)
        {
            m_MBWSClient.CloseConnections(true, !keepSending);
            ClearAllUpdatesInProgress();
        }

        /// <summary>
        /// Only the databases' own object and query caches are flushed; the m_Cached fields of this
        /// class keep their values. The board database is skipped when none is open.
        /// </summary>
        public void EmptyCaches()
        {
            m_db_app.FlushObjectCaches();
            m_db_app.FlushQueryCache();
            if (m_db_board != null)
            {
                m_db_board.FlushObjectCaches();
                m_db_board.FlushQueryCache();
            }
        }

        #endregion

        #region Implementation

        // This is lazily initialized to prevent creation issues
        internal string CurrentHashkey
        {
            // An empty cached value counts as not loaded, so the getter reads LastHashkey from the
            // app database, caches it and returns it. While the stored value is itself empty,
            // every read goes back to the database.
            get
            {
                return m_CachedCurrentHashkey == string.Empty
                           ? m_CachedCurrentHashkey = this.m_db_app.Get<SavedVariable>(SavedVariable.PK.LastHashkey).Value
                           : m_CachedCurrentHashkey;
            }

            // The setter writes the app database first and updates the cache only after the write
            // returns, so a failed write leaves the cached value unchanged.
            private set
            {
                Log.Debug(this, "Setting CurrentHashkey to {0}".Fmt(value));
                this.m_db_app.Update(
                    new SavedVariable(SavedVariable.PK.LastHashkey, value.ToString(CultureInfo.InvariantCulture)));
                m_CachedCurrentHashkey = value;
            }
        }

        /// <summary>
        /// Returns the first MobileBoard row of the board database and caches it, or null when no
        /// board database is open. A missing row is not cached, so the next read queries again.
        /// </summary>
        internal MobileBoard CurrentBoard { get {
            return m_CachedCurrentBoard != null ?
                m_CachedCurrentBoard : m_db_board == null ? null :
                (m_CachedCurrentBoard = m_db_board.Table<MobileBoard>().FirstOrDefault()); }}

        /// <summary>
        /// Picks the participant row whose Hashkey equals CurrentHashkey, and caches it in the same
        /// way as CurrentBoard.
        /// </summary>
        internal MobileBoardParticipant CurrentBoardParticipant { get {
            return m_CachedCurrentBoardParticipant != null ?
                m_CachedCurrentBoardParticipant : m_db_board == null ? null :
                (m_CachedCurrentBoardParticipant = m_db_board.Table<MobileBoardParticipant>().FirstOrDefault(x => x.Hashkey == CurrentHashkey)); }}

        /// <summary>
        /// Derived from CurrentBoardParticipant.Participant, so it is null whenever no board
        /// participant is found. HandleDbDataChanged clears it on MobileBoard changes and on
        /// matching MobileParticipant changes.
        /// </summary>
        internal MobileParticipant CurrentParticipant { get {
            if (m_CachedCurrentParticipant != null) return m_CachedCurrentParticipant;
            var currentBoardParticipant = CurrentBoardParticipant;
            return currentBoardParticipant == null ? null :
                (m_CachedCurrentParticipant = currentBoardParticipant.Participant); }}

        /// <summary>
        /// First MobileProject row, cached until a change to the MobileProject table clears it.
        /// </summary>
        internal MobileProject CurrentProject { get {
            return m_CachedCurrentProject != null ?
                m_CachedCurrentProject : m_db_board == null ? null :
                (m_CachedCurrentProject = m_db_board.Table<MobileProject>().FirstOrDefault()); }}

        /// <summary>
        /// First participant with the System role, cached in the same way.
        /// </summary>
        internal MobileParticipant SystemUserParticipant { get {
            return m_CachedSystemUserParticipant != null ?
                m_CachedSystemUserParticipant : m_db_board == null ? null :
                (m_CachedSystemUserParticipant = m_db_board.Table<MobileParticipant>().FirstOrDefault(x => x.ProjectRoleId == RoleTypes.System)); }}

        public void SetUser(string url)
        {
            try
            {
                UriBuilder tmplBuilder = new UriBuilder(url);
                var tmplUri = tmplBuilder.Uri;
                Dictionary<string, string> queryParams = Util.ParseQueryString(tmplUri);

                string host;
                if (!queryParams.TryGetValue("host", out host) || string.IsNullOrEmpty(host))
                    throw new ArgumentException("Board host missing or invalid");

                string mbsAddress;
                if (!queryParams.TryGetValue("mbsvr", out mbsAddress) || string.IsNullOrEmpty(mbsAddress))
                    throw new ArgumentException("Web service address missing or invalid");

                string hashkey;
                if (!queryParams.TryGetValue("hkey", out hashkey) || string.IsNullOrEmpty(hashkey))
                    throw new ArgumentException("User hashkey missing or invalid");

                mbsAddress = this.MakeCleanAddress(mbsAddress) + "MobileBulletService/mobilebullet.svc";

                // The board database is reinitialized when the app database has no BoardInfo for
                // this hashkey, or when the hashkey or host differs from the stored one; otherwise
                // the open board database is kept.
                bool reInit = (this.m_db_app.Find<BoardInfo>(hashkey) == null) ||
                              (this.CurrentHashkey != hashkey) || this.BoardHost != host;

                if (reInit)
                {
                    // Close any web sockets for the previous user - this is a safer version of StopBackgroundActivity(false),
                    // because we use the hashkey and host to identify the CometD connection, which were not changed yet
                    this.m_MBWSClient.CloseConnections(true, true);
                    this.ClearAllUpdatesInProgress();

                    InitBoardDatabase(hashkey);
                }

                // BoardHost is stored only after the old connections have been closed, as the
                // comment above requires.
                this.BoardHost = host;

                // A new service address resets the stored required and latest version numbers to 0
                // and the device-details flag to False, then requests the versions again right
                // away. Nothing is reset when the address is unchanged.
                if (this.WebServiceAddress != mbsAddress)
                {
                    this.WebServiceAddress = mbsAddress;
                    this.m_db_app.Update(new SavedVariable(SavedVariable.PK.RequiredVersion, "0"));
                    this.m_db_app.Update(new SavedVariable(SavedVariable.PK.LatestVersion, "0"));
                    this.m_db_app.Update(new SavedVariable(SavedVariable.PK.DeviceDetailsSent, "False"));

                    this.UpdateMobileAppVersionNumbers();

                    RaiseCheckForBoardStateChanged();
                }
            }
            catch (ArgumentException)
            {
                Log.Warn(this, "Invalid User URL rejected: {0}".Fmt(url));
                throw;
            }
            catch (System.UriFormatException)
            {
                Log.Warn(this, "Badly formatted User URL rejected : {0}".Fmt(url));
                throw;
            }
            catch (Exception e)
            {
                Log.Exception(this, "Failed to set user from URL: " + url, e);
                throw;
            }
        }

        private string MakeCleanAddress(string dirtyUrl)
        {
            var match = System.Text.RegularExpressions.Regex.Match(dirtyUrl, @"(\w+://)?(?<host>[\w\.]+)(:?(?<port>\d+)+)?");
            if (!match.Success)
                throw new Exception("Provided url {0} is invalid".Fmt(dirtyUrl));
           
            string host = match.Result("${host}");

            var portString = match.Result("${port}");
            int port;
            // An empty port group fails TryParse, so port 80 is used.
            port = Int32.TryParse(portString, out port) ? port : 80;

            // Since we know we're just using http for now (I think) this is fine
            // (and will simple the regex considerably)
            var mbsAddress = new UriBuilder(Uri.UriSchemeHttp, host, port).ToString();
            if(!Uri.IsWellFormedUriString(mbsAddress, UriKind.Absolute))
                throw new ArgumentException("Provided url {0} is invalid".Fmt(dirtyUrl));

            return mbsAddress;
        }

        /// <summary>
        /// Without a board database the device culture is used. Otherwise the board row is reloaded
        /// fresh and its culture applied, falling back to the device culture when no board row
        /// exists.
        /// </summary>
        private void SetLocalizedCulture()
        {
            if (m_db_board == null)
            {
                Localized.Culture = System.Globalization.CultureInfo.CurrentCulture;
            }
            else
            {
                // Clear cache since we need to look up the board row again
                m_CachedCurrentBoard = null;

                // Ensure we read the culture from the board table, not some stale copy in cache
                m_db_board.FlushObjectCaches();

                // Set language to the culture for this board.  We have game-specific strings.
                Localized.Culture = CurrentBoard == null ? CultureInfo.CurrentCulture : CurrentBoard.Culture();
            }
        }

        /// <summary>
        /// Invalidates the cached fields by table name; a table not listed leaves every cache
        /// untouched. For MobileBoardParticipant, a delete always clears the cached participant,
        /// while other changes clear it only when the changed row id is the cached one. A
        /// MobileParticipant delete clears both cached participants. The question, section and
        /// message tables drop the question and message lists together, and the private-message and
        /// recipient tables drop private messages and notifications.
        /// </summary>
        void HandleDbDataChanged(object sender, DataChangedArgs args)
        {
            // This is more neatly handled in Java with triggers that fire methods in this class,
            // or in .NET using ISQLiteChangeHook.

            if (!args.TableName.IsNullOrEmpty())
            {
                switch (args.TableName)
                {
                    case "MobileProject":
                        m_CachedCurrentProject = null;
                        break;
                    case "MobileBoard":
                        m_CachedCurrentBoard = null;
                        m_CachedCurrentBoardParticipant = null;
                        m_CachedCurrentParticipant = null;
                        m_CachedSystemUserParticipant = null;
                        break;
                    case "MobileBoardParticipant":
                        if ((m_CachedCurrentBoardParticipant != null && m_CachedCurrentBoardParticipant.Id == args.RowId) || args.ChangeType == ChangeType.Delete)
                        {
                            m_CachedCurrentBoardParticipant = null;
                        }
                        break;
                    case "MobileParticipant":
                        if (args.ChangeType == ChangeType.Delete)
                        {
                            m_CachedCurrentParticipant = null;
                            m_CachedSystemUserParticipant = null;
                        }
                        else
                        {
                            if (m_CachedCurrentParticipant != null && m_CachedCurrentParticipant.Id == args.RowId)
                            {
                                m_CachedCurrentParticipant = null;
                            }

                            if (m_CachedSystemUserParticipant != null && m_CachedSystemUserParticipant.Id == args.RowId)
                            {
                                m_CachedSystemUserParticipant = null;
                            }
                        }
                        break;
                    case "MobileSection":
                    case "MobileQuestion":
                    case "MobileMessage":
                    case "PendingMessage":
                        m_CachedVisibleQuestions = null;
                        m_CachedAnswerableVisibleQuestions = null;
                        m_CachedVisibleMessages = null;
                        break;
                    case "MobilePrivateMessage":
                    case "PendingPrivateMessage":
                    case "MobileCommunicationRecipient":
                        m_CachedPrivateMessages = null;
                        m_CachedNotifications = null;
                        break;
                }
            }
        }

        /// <param name="deviceToken">For iOS, this is the MBC-generated token, distinct from the APNS-asigned token. MBC only uses the dev token.
        /// For Android, this is the C2DM registration ID.</param>
        public void RegisterForPushNotifications(string deviceToken)
        {
            if (GlobalState.AppBase.Platform != EPlatform.iOS && GlobalState.AppBase.Platform != EPlatform.Android)
            {
                return;
            }

            if (this.CurrentBoard == null || this.CurrentProject == null)
            {
                Log.Info(null, "Stored token for future remote notification registration - DeviceToken:{0}".Fmt(deviceToken));
                this.PushNotificationToken = deviceToken;
                return;
            }

            Log.Debug(this, "PNS url {0}".Fmt(this.CurrentProject.PushNotificationServiceUrl));
            PushNotificationRegistrationClient.DoRegistration(this.CurrentProject.PushNotificationServiceUrl, 
                this.CurrentHashkey, this.PushNotificationToken, deviceToken, 
                GlobalState.AppBase.Platform == EPlatform.Android ? PN.PushProviders.Google : PN.PushProviders.Apple,
                PushNotificationDomainModel.ApplicationIdentifiers.SyveDorMobileBulletinBoard);

            Log.Info(null, "Registered for remote notifications - Hashkey:{0} DeviceToken:{1}".Fmt(CurrentHashkey, deviceToken));
            this.PushNotificationToken = deviceToken;
        }

        /// <summary>
        /// Sends the stored token with an empty replacement token. The finally block clears the
        /// stored token on every path, including the early return and a failing call, whose
        /// exception still propagates.
        /// </summary>
        public void DeregisterForPushNotifications()
        {
            try
            {
                if (this.CurrentProject == null || this.CurrentProject.PushNotificationServiceUrl.IsNullOrEmpty() || CurrentHashkey.IsNullOrEmpty())
                {
                    return;
                }

                PushNotificationRegistrationClient.DoRegistration(CurrentProject.PushNotificationServiceUrl, 
                    CurrentHashkey, PushNotificationToken, string.Empty,
                    GlobalState.AppBase.Platform == EPlatform.Android ? PN.PushProviders.Google : PN.PushProviders.Apple,
                    PushNotificationDomainModel.ApplicationIdentifiers.SyveDorMobileBulletinBoard);

                Log.Info(null, "Deregistered for remote notifications - Hashkey:{0} DeviceToken:{1}".Fmt(CurrentHashkey, PushNotificationToken));
            }
            finally
            {
                this.PushNotificationToken = string.Empty;
            }
        }


        /// <summary>
        /// Because of Conditional("DEBUG"), calls compiled without DEBUG are removed along with
        /// their argument expressions, so these checks never run there. Objects that are not
        /// MobileBaseData pass unchecked. The checks run in this order: an Id of 0 or -1, a server
        /// id of 0 or -1 on pending data, a missing original root on non-new pending data, a
        /// message parent absent from the database, and any DateTimeOffset column outside the SQL
        /// range.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateDomainObject(object obj)
        {
            var o = obj as MobileBaseData;
            if (o == null)
            {
                return;
            }

            if (!(o is IPendingDataCore))
            {
                // Not required for pending messages - id assigned by this app to refer to a row in the local database
                if (o.Id == 0 || o.Id == -1)
                {
                    throw new ArgumentOutOfRangeException("Domain object has an invalid value for Id: {0}".Fmt(o.Id));
                }
            }

            var po = o as IPendingData;
            if (po != null)
            {
                // Not required for unsent messages - svr assigns id
                if (po.SvrAssignedId == 0 || po.SvrAssignedId == -1)
                {
                    throw new ArgumentOutOfRangeException("Domain object has an invalid value for SvrAssignedId: {0}".Fmt(po.SvrAssignedId));
                }

                if (po.PendingDataType != IPending.PendingDataType.NewEntity && IPending.GetOriginalRoot(po) == null)
                {
                    throw new ArgumentException("Pending object does not have an original root object");
                }
            }

            var m = o as MobileMessage;
            if (m != null)
            {
                if (m.ParentId.HasValue && this.Find<MobileMessage>(m.ParentId.Value, true) == null)
                {
                    throw new ArgumentException("Message object {0}{1} has a parent Id {2}, but the parent is not in the db"
                        .Fmt(m.Id, m.IsPending ? " (pending)" : string.Empty, m.ParentId.Value));
                }
            }

            // The table metadata for the object's runtime type supplies the columns, and every
            // column whose CLR type is DateTimeOffset is read and range-checked.
            var meta = TableMetaData.GetMetaData(obj.GetType());

            // It's possible that we got an out of range datetime from the server (that we sent).
            // Rather than propagating this to the server as a new outgoing value, and not knowing
            // where the data came from, we throw an exception now to prevent this.
            foreach (var column in meta.Columns)
            {
                if (column.ClrType == typeof(DateTimeOffset))
                {
                    var d = (DateTimeOffset)column.Get(obj);
                    if (d < Constants.SqlMinTime || d > Constants.SqlMaxTime)
                    {
                        throw new ArgumentOutOfRangeException("obj",
                            "Domain object contains a DateTimeOffset ({0}) that is out of range (member: {1})"
                            .Fmt(d, column.Name));
                    }
                }
            }
        }

        #endregion

        #region IInstanceId implementation

        public int InstanceId { get { return this.m_Instance; } }

        #endregion

        /// <summary>
        /// Full path of global.db in the application directory. It is static, so it needs
        /// GlobalState.AppBase but no service instance.
        /// </summary>
        static internal string AppDbFilepath { get { return System.IO.Path.Combine(GlobalState.AppBase.ApplicationDir, AppDBFileName); } }
    }
}
