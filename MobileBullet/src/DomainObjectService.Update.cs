/*
 * Keeps the local board and app databases in step with the web service and tells listeners what
 * changed. A public update call returns early if the service is unavailable or the same update key
 * is already running. Otherwise it marks the key as in progress and starts an asynchronous web
 * service call. The callback writes the results into the db, then in a finally block clears the
 * in-progress flag and raises DataUpdated with the set of changed types and any error. Per-key
 * progress lives in m_UpdatesInProgress, which both the progress event and the UpdateInProgress
 * queries share. Deleting a record also removes pending objects that reference it.
 */
#pragma warning disable 109
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;
using ZenraRix;
using Exception = System.Exception;

namespace MobileBullet
{
    partial class DomainObjectService : IDisposable, Peltadex.Mobile.IInstanceId
    {
        /// <summary>
        /// Subscriptions go to the m_DataUpdated backing delegate, which the raise methods invoke
        /// directly.
        /// </summary>
        public event EventHandler<DataUpdatedEventArgs> DataUpdated
        {
            add { m_DataUpdated += value; }
            remove { m_DataUpdated -= value; }
        }
        public event EventHandler<DataUpdatingProgressEventArgs> DataUpdatingProgress
        {
            add { m_DataUpdatingProgress += value; }
            remove { m_DataUpdatingProgress -= value; }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed; otherwise the handlers run synchronously on
        /// the calling thread.
        /// </summary>
        void RaiseDataUpdatedEvent(HashSet<Type> updated, Exception error)
        {
            if (null == m_DataUpdated)
                return;
            m_DataUpdated(this, new DataUpdatedEventArgs(updated, error));
        }
        void RaiseDataUpdatedEvent(Type changedType)
        {
            RaiseDataUpdatedEvent(new HashSet<Type>(new Type[]{changedType}), null);
        }
        void RaiseDataUpdatedEvent()
        {
            // Announces every domain type plus QuestionVisibility, so listeners can treat it as a
            // full refresh.
            RaiseDataUpdatedEvent(new HashSet<Type>(DomTypes.Concat(new Type[]{typeof(QuestionVisibility)})), null);
        }
        /// <summary>
        /// Creates the state entry for key on first use. The Updating flag flips and logs only on a
        /// real transition, so a repeated true or false call logs nothing but still raises the
        /// progress event.
        /// </summary>
        void RaiseDataUpdatingProgressEvent(UpdateKey key, bool inProgress)
        {
            var updateState = Util.GetOrAdd(m_UpdatesInProgress, key);
            if (inProgress && !updateState.Updating) {
                Log.Debug(this, $"Data update starting for {key}");
                updateState.Updating = true;
            }
            else if (!inProgress && updateState.Updating) {
                Log.Debug(this, $"Data update ended for {key} (took {updateState.Duration.ToString()})");
                updateState.Updating = false;
            }

            if (null != m_DataUpdatingProgress)
                m_DataUpdatingProgress(this, new DataUpdatingProgressEventArgs(key, inProgress));
        }
        /// <summary>
        /// True if any update is in progress
        /// </summary>
        public bool UpdateInProgress()
        {
            // Entries created only by queries stay non-updating, so they never count here.
            return m_UpdatesInProgress.Any(x => x.Value.Updating);
        }
        /// <summary>
        /// True if the update identified by the given key is in progress
        /// </summary>
        public bool UpdateInProgress(UpdateKey key)
        {
            // Asking about an unseen key adds a non-updating entry to m_UpdatesInProgress rather
            // than just returning false.
            return Util.GetOrAdd(m_UpdatesInProgress, key).Updating;
        }
        private void ClearAllUpdatesInProgress()
        {
            // Iterates a snapshot so that dictionary changes made while events are raised,
            // including by handlers, do not break the loop. Every key gets a false event, but only
            // keys still updating are reset and logged.
            var updatesInProgress = new Dictionary<UpdateKey, UpdatingState>(m_UpdatesInProgress);
            foreach (var update in updatesInProgress) {
                RaiseDataUpdatingProgressEvent(update.Key, false);
            }
        }

        /// <summary>
        /// Fetch the LatestUpdate entry for <paramref name="key"/> from the db, or create a new entry if it has none.
        /// </summary>
        LatestUpdate LatestUpdateFor(UpdateKey key)
        {
            // The new entry is not stored here; GetEverythingComplete persists it after its
            // transaction.
            return m_db_board.Find<LatestUpdate>(key) ?? new LatestUpdate(key);
        }
        /// <summary>
        /// Insert <paramref name="item"/> into the db, resolving conflicts by overwriting rows.
        /// </summary>
        void DBUpsertItem(object item)
        {
            try {
                // Failures are logged and swallowed, so one bad row does not abort a batch update.
                m_db_board.Insert(item, OnInsertConstraint.Replace);
            }
            catch (Exception ex) {
                Log.Exception(this, $"Upserting {item.GetType().Name} ('{item.ToString()}') into the db failed", ex);
            }
        }
        /// <summary>
        /// Delete the database row corresponding to <paramref name="item"/> from the db, silently ignoring any errors.
        /// </summary>
        void DBDeleteItem(object item)
        {
            try {
                // Dependents are removed before the item itself. Both steps share one try, so a
                // failure during dependent cleanup also skips deleting the item.
                DeleteDependentPendingObjects(item);
                m_db_board.Delete(item);
            }
            catch (Exception ex) {
                Log.Exception(this, $"Deleting {item.GetType().Name} ('{item.ToString()}') from the db failed", ex);
            }
        }
        /// <summary>
        /// Returns at once unless item is MobileBaseData and IPending maps its type to a pending
        /// table. It scans that table for rows with a non-null reference property of exactly the
        /// item's runtime type and the same Id, then deletes them in one call. For example,
        /// deleting a record with Id 7 removes a pending row whose reference holds Id 7 but keeps
        /// one holding Id 8.
        /// </summary>
        void DeleteDependentPendingObjects(object item)
        {
            var dom = item as MobileBaseData;
            var pend =IPending.GetPendingType(item.GetType());
            if (dom == null || pend == null) 
                return;
            
            var dependents 
                = (from p in m_db_board.Table(pend).Cast<IPendingData>().ToList()
                   where p.NonNullReferenceProperties().Any(x => x.PropertyType == dom.GetType() &&  ((MobileBaseData)x.GetValue(p, null)).Id == dom.Id)
                   select p.Id).ToList();

            if (dependents.Count == 0)
                return;
            
            foreach (int objectId in dependents)
                Log.Info(this, $"Deleting pending object {pend.Name}(id:{objectId}) as it depends on deleted object: {dom.GetType().Name}(id:{dom.Id})");

            m_db_board.Table(pend).Delete<IPendingData>(p => dependents.Contains(p.Id));
        }
        public void UpdateMobileAppVersionNumbers()
        {
            // Returns without raising any event when the service is unavailable or this update is
            // already running.
            if (!MBSAvailable || UpdateInProgress(UpdateKey.ApiVersionNumbers))
                return;
            // Reset before each call, so only this call's outcome sets the flag.
            WebServiceCallFailed = false;
            RaiseDataUpdatingProgressEvent(UpdateKey.ApiVersionNumbers, true);
            m_MBWSClient.GetInterfaceVersionsAsync((resp, error) => {
                var updated = new HashSet<Type>();
                try {
                    if (null != error) {
                        Log.Warn(this, $"Updating version numbers did not complete successfully due to an exception during the web service call\nException: {error.GetType().Name}:{error.Message}");
                        WebServiceCallFailed = true;
                        // On failure the board-state check is marshalled to the main thread; on
                        // success it is called directly from the callback.
                        GlobalState.AppBase.BeginInvokeOnMainThread(RaiseCheckForBoardStateChanged);
                        return;
                    }
                    Log.Debug(this, $"Updated interface version numbers: latest={resp.LatestInterfaceVersion}, required={resp.MinimumRequiredVersion}, upgrade link={resp.UpgradeLink}");
                    // The saved variables are written only when one of the three values differs.
                    // The version numbers are stored with invariant culture formatting,
                    // independent of the device locale.
                    var somethingChanged = (MobileAppLatestVersion   != resp.LatestInterfaceVersion
                                          || MobileAppRequiredVersion!= resp.MinimumRequiredVersion
                                          || UpgradeAppLink         != resp.UpgradeLink);
                    if (somethingChanged) {
                        m_db_app.Update(new SavedVariable(SavedVariable.PK.LatestVersion, resp.LatestInterfaceVersion.ToString(CultureInfo.InvariantCulture)));
                        m_db_app.Update(new SavedVariable(SavedVariable.PK.RequiredVersion, resp.MinimumRequiredVersion.ToString(CultureInfo.InvariantCulture)));
                        m_db_app.Update(new SavedVariable(SavedVariable.PK.UpgradeAppLink, resp.UpgradeLink));
                        RaiseCheckForBoardStateChanged();
                        updated.Add(typeof(InterfaceVersion));
                    }
                }
                finally {
                    // Runs on both the error return and success; on error, updated is empty and
                    // the error is passed to listeners.
                    RaiseDataUpdatingProgressEvent(UpdateKey.ApiVersionNumbers, false);
                    RaiseDataUpdatedEvent(updated, error);
                }
            });
        }

        public void UpdateEverything()
        {
            if (!MBSAvailable || UpdateInProgress(UpdateKey.Everything))
                return;
            WebServiceCallFailed = false;

            // The request carries the current hashkey and the Newest timestamp of the stored
            // LatestUpdate, so the service is asked only for changes since the last successful
            // update.
            string currentHashkey = CurrentHashkey;
            var lastUpdate = LatestUpdateFor(UpdateKey.Everything);
            Log.Debug(this,$"Updating everything since: {lastUpdate.Newest}");
            RaiseDataUpdatingProgressEvent(UpdateKey.Everything, true);
            m_MBWSClient.GetEverythingAsync(currentHashkey, lastUpdate.Newest, GetEverythingComplete);
        }

        /// <summary>
        /// The outer try/finally ensures the progress end and DataUpdated always fire. The inner
        /// catch turns db errors into updateException so listeners still see them.
        /// </summary>
        void GetEverythingComplete(EverythingRequestResponse resp, Exception error)
        {
            var updateException = error;
            var updated = new HashSet<Type>();
            try {
                if (null != error) {
                    Log.Warn(this, $"Board data update failed due to an exception during the web service call\nException: {error.GetType().Name}:{error.Message}");

                    // An unsupported-version fault also triggers a refresh of the stored version
                    // numbers.
                    if (error is System.ServiceModel.FaultException<UnsupportedVersionFault>)
                        UpdateMobileAppVersionNumbers();
                    WebServiceCallFailed = true;
                    GlobalState.AppBase.BeginInvokeOnMainThread(RaiseCheckForBoardStateChanged);
                    return;
                }
                //--- update the database
                try { 
                    int updateStartedTimestamp = Environment.TickCount;
                    Log.Debug(this,"Beginning updating data in local db");
                    bool setUpLocalizedCulture = false;

                    // Keeps one counter per type in ResultTypes. A result whose type is missing
                    // from that list throws at the indexer below, and the catch reports it as the
                    // update error.
                    var upsertsDeletes 
                        = EverythingRequestResponse.ResultTypes
                            .ToDictionary(k=>k, v=> new UpdateStats());
                    
                    // Reloaded here rather than carried over from UpdateEverything.
                    var latestUpdate = LatestUpdateFor(UpdateKey.Everything);
                    // All writes share one transaction. Because DBUpsertItem and DBDeleteItem
                    // swallow their own errors, a failed row neither rolls back nor stops the
                    // others.
                    using (var transaction = m_db_board.NewTransaction()) {
                        foreach (MobileBaseData data in resp.Results) {
                            updated.Add(data.GetType());
                            var stats = upsertsDeletes[data.GetType()];
                            if (data.Deleted()) {
                                DBDeleteItem(data);
                                stats.Deletes += 1;
                            }
                            else {
                                DBUpsertItem(data);
                                stats.Upserts += 1;
                            }
                            // Newest becomes the maximum LastUpdated over all results, deletions
                            // included. For example, with a stored T0 and results at T1 < T2, both
                            // later than T0, Newest ends at T2.
                            if (latestUpdate.Newest < data.LastUpdated())
                                latestUpdate.Newest = data.LastUpdated();
                            setUpLocalizedCulture |= (data is MobileBoard); 
                        }
                        transaction.Commit();
                    }
                    // Saved after the commit and outside the transaction; the next
                    // UpdateEverything asks only for changes after this value.
                    m_db_board.Insert(latestUpdate, OnInsertConstraint.Replace);

                    Log.Debug(this,$"Completed upserting/deleting data in local db. (took {TimeSpan.FromMilliseconds(Environment.TickCount - updateStartedTimestamp)})");

                    //--- update the cached properties
                    Log.Debug(this, "Beginning updating cached properties");
                    {
                        int updateCachedPropertiesStartedTimestamp = Environment.TickCount;

                        // Runs only after the db writes are committed.
                        UpdateCachedProperties(resp);

                        {
                            // Only a real visibility change adds QuestionVisibility to the
                            // reported types.
                            bool questionVisibilityChanged = UpdateQuestionVisibility(resp.VisibleQuestionIds);
                            if (questionVisibilityChanged)
                                updated.Add(typeof(QuestionVisibility));

                            Log.Debug(this, $"Completed updating cached properties. (took {TimeSpan.FromMilliseconds(Environment.TickCount - updateCachedPropertiesStartedTimestamp)})");
                            // Any MobileBoard in the results queues the culture setup and then the
                            // board-state check on the main thread, in that order.
                            if (setUpLocalizedCulture) {
                                GlobalState.AppBase.BeginInvokeOnMainThread(SetLocalizedCulture);
                                GlobalState.AppBase.BeginInvokeOnMainThread(RaiseCheckForBoardStateChanged);
                            }

                            // Sends at most one insert and one delete notification per type, not
                            // one per row, and only for kinds whose count is non-zero.
                            foreach (KeyValuePair<Type, UpdateStats> u in upsertsDeletes) {
                                if (u.Value.Upserts != 0) 
                                    HandleDbDataChanged(this, new DataChangedArgs(ChangeType.INSERT, u.Key.Name, -1));
                                if (u.Value.Deletes != 0) 
                                    HandleDbDataChanged(this, new DataChangedArgs(ChangeType.DELETE, u.Key.Name, -1));
                            }

                            Log.Debug(this, $"Data update complete. (newest: {latestUpdate.Newest}) (took: {TimeSpan.FromMilliseconds(Environment.TickCount - updateStartedTimestamp)})");
                            foreach (var kv in upsertsDeletes.Where(x=>x.Value.Changed))
                                Log.Debug(this, $"     {kv.Key.Name,-32}: {kv.Value.Upserts,3} updated {kv.Value.Deletes,3} deleted");
                            if (questionVisibilityChanged)
                                Log.Debug(this, $"     Question visibility changed");
                        }
                    }
                }
                catch (Exception updateError) {
                    Log.Exception(this, "Error while updating local db with web service call result", updateError);
                    updateException = updateError;
                }
            }
            finally {
                // The first completed update after resume, whether or not it succeeded, triggers
                // one board-state check.
                if (!DoneUpdateAfterResume) {
                    DoneUpdateAfterResume = true;
                    RaiseCheckForBoardStateChanged();
                }
                // The user login is sent after an update attempt only if it has not been sent yet.
                if (!UserLoginSent) {
                    SendUserLogin();
                }
                RaiseDataUpdatingProgressEvent(UpdateKey.Everything, false);
                // updateException holds either the web service error or the local db error,
                // whichever occurred.
                RaiseDataUpdatedEvent(updated, updateException);                
            }
        }
    }
}
