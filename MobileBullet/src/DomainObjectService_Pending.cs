using System;
using System.Net;
using System.Text;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;
using ZenraRix;
using Logger = Android.Util.Log;
using Exception = System.Exception;

namespace MobileBullet
{
   /// <summary>
   /// Non-protocol domain service functions.  "Client" & User response stuff stubbs
   /// </summary>
   partial class DomainObjectService : IInstanceId
   {
      #region Properties (includes some convenience functions)

      /// <summary>Number of unread notifications as of the most recent sync with the server</summary>
      public int UnreadNotificationsCount
      {
         get
         {
            if (CurrentBoard == null || CurrentParticipant == null || SystemUserParticipant == null)
               return 0;

            int participantId=CurrentParticipant.Id;
            int systemUserId=SystemUserParticipant.Id;

            var table_name = Sql (m_db_board.TableMetaData<MobilePrivateMessage>().Name);
            var cr_name = Sql(m_db_board.TableMetaData<MobileCommunicationRecipient>().Name);
            var query = Sql(
               "select pm.* from ", table_name, " as pm, ", cr_name, " as cr", 
               " where pm.", Util<MobilePrivateMessage>.MemberName (x => x.AuthorId), " == ?",
               " and pm.", Util<MobilePrivateMessage>.MemberName (x => x.DeletedOn), " is null",
               " and pm.", Util<MobilePrivateMessage>.MemberName (x => x.Id), " == cr.", Util<MobileCommunicationRecipient>.MemberName(x => x.CommunicationId),
               " and cr.", Util<MobileCommunicationRecipient>.MemberName(x => x.ParticipantId), " == ?",
               " and cr.", Util<MobileCommunicationRecipient>.MemberName (x => x.HasRead), " == 0"
            );

            var list = m_db_board.EnumRows<MobilePrivateMessage>(query, new object[] { systemUserId, participantId })
               .ToList();

            var count = 0;
            foreach (var mpm in list)
            {
               try {
                  var notification = MobileBullet.MobileNotification.FromPM (mpm);
                  if (notification != null) count++;
               } catch (KeyNotFoundException) {
               } catch (Exception ex) {
                  Log.Exception (this, "Notification ignored due to exception. {0}, body={1}".Fmt(mpm.Id, mpm.Body), ex);
               }
            }
            return count;
         }
      }

      /// <summary>
      /// Number of unread notifications tasks
      /// </summary>
      public int UnreadNotificationsAndPmsCount
      {
         get
         {
            return UnreadConversationsCount + UnreadNotificationsCount;
         }
      }
      public MobileQuestionViewed QuestionLastViewed(int questionId)
      {
         // if this is an information officer then return a dummy questionViewed
         if (CurrentParticipant.ProjectRoleId == RoleTypes.Observer)
         {
            // return dummy lastViewed
            return new MobileQuestionViewed(CurrentParticipant.Id, questionId, CurrentParticipant.ProjectRoleId) { LastAccessTime = Constants.SqlMaxTime };
         }
         else
         {
            var qv = GetWhere<MobileQuestionViewed>(x => x.QuestionId == questionId &&
               x.ParticipantId == CurrentParticipant.Id).OrderByDescending(x => x.LastAccessTime);
            return qv.FirstOrDefault() ?? new MobileQuestionViewed(CurrentParticipant.Id, questionId, CurrentParticipant.ProjectRoleId);
         }
      }

      /// <summary>
      /// Number of new messages for a given question
      /// </summary>
      public int NewMessagesCount(int questionId)
      {
         // if information officer then return 0
         if (CurrentParticipant.ProjectRoleId == RoleTypes.Observer)
            return 0;
         // get the questionViewed first
         var qv = QuestionLastViewed(questionId);
         var query = Sql(
            "select count(*) from ", m_db_board.TableMetaData<MobileMessage>().Name,
            " where ", Util<MobileMessage>.MemberName(x => x.QuestionId), " == ?", // p.id
            " and ", Util<MobileMessage>.MemberName(x => x.AuthorId), " != ?", // cur part id
          " and ", Util<MobileMessage>.MemberName(x => x.UpdatedOn), " >= ?"
         );
         var count = m_db_board.ExecuteScalar(query, new object[] { questionId, CurrentParticipant.Id, qv.LastAccessTime });
         return count;
      }

      /// <summary>
      /// Gets the total new messages count across all question that is not viewed.
      /// </summary>
      /// <value>The total new messages count.</value>
      public int TotalNewMessagesCount
      {
         get
         {
            return GetVisibleQuestions().Sum(x => NewMessagesCount(x.Id));
         }
      }

      #endregion


      #region Attachment upload and send queue events

      /// <summary>True while an attachment upload is starting or in progress</summary>
      public bool AttachmentUploadInProgress
      {
         get
         {
            return CurrentAttachmentUpload.State == AttachmentUploadEventArgs.SendProgress.Started ||
               CurrentAttachmentUpload.State == AttachmentUploadEventArgs.SendProgress.InProgress;
         }
      }

      public event EventHandler<AttachmentUploadEventArgs> AttachmentUpload;

      public AttachmentUploadEventArgs CurrentAttachmentUpload { get; set; }

      void RaiseAttachmentUploadEvent (AttachmentUploadEventArgs.SendProgress state, PendingAttachment attachment, long length = 0, long bytesSent = 0)
      {
         Log.Info (this, "Attachment upload event. State:{0} Progress:{1} of {2} bytes. ClientGuid: {3} AttachmentGuid: {4}".Fmt (
            state, bytesSent, length, ClientGuid, attachment != null ? attachment.PendingDataGuid : Guid.Empty));
         CurrentAttachmentUpload = new AttachmentUploadEventArgs (state, length, bytesSent, attachment);
         if (AttachmentUpload != null)
            AttachmentUpload (this, CurrentAttachmentUpload);
      }

      public event EventHandler SendQueuesEmptied;

      void OnSendQueuesEmptied ()
      {
         if (SendQueuesEmptied != null)
            SendQueuesEmptied (this, EventArgs.Empty);
      }

      public event EventHandler SendQueuesItemAdded;

      void OnSendQueuesItemAdded ()
      {
         if (SendQueuesItemAdded != null)
            SendQueuesItemAdded (this, EventArgs.Empty);
      }

      public event EventHandler<RetrySendEventArgs> RetrySendConfirmationNeeded;

      void RaiseRetrySendConfirmationNeededEvent<TPending> (TPending pending)
         where TPending : class, IPendingDataCore, new()
      {
         if (RetrySendConfirmationNeeded != null)
            RetrySendConfirmationNeeded (this, new RetrySendEventArgs<TPending> (this, pending));
      }

      #endregion


      #region Pending data counts

      /// <summary>Returns the total count, across all pending data types defined in <see cref="PendingUserCreatedDataTypes"/></summary>
      public int PendingUserCreatedDataCount ()
      {
         if (m_db_board == null)
            return 0;

         var sql = new StringBuilder ();
         sql.Append ("select sum(amount) from (\n");
         foreach (var type in PendingUserCreatedDataTypes) {

            SqlAppend (sql,
               "select count(*) amount from ", m_db_board.TableMetaData (type).Name,
               " where SendState == ", 0,
               "    or SendState == ", 1,
               "    or SendState == ", 4, " union all\n");
         }

         sql.Length -= " union all\n".Length;
         sql.Append (")");

         int count = m_db_board.ExecuteScalar (sql.ToString ());
         return count;
      }

      /// <summary>Returns the total number of pending data items of a specified type that haven't been sent yet.</summary>
      public int PendingCount<TPending> (bool include_sent = false)
         where TPending : IPendingDataCore
      {
         return m_db_board.Table<TPending> ().Count (
            p =>
               (((IPendingDataCore) p).SendState == IPending.SendState.Unsent ||
               ((IPendingDataCore) p).SendState == IPending.SendState.SendFailed ||
               ((IPendingDataCore) p).SendState == IPending.SendState.Waiting) ||
               (include_sent && ((IPendingDataCore) p).SendState == IPending.SendState.Sent));
      }

      #endregion


      #region MBS availability and data send control

      /// <summary>Invokes a web service method to send the device details to the MB Server.</summary>
      void SendDeviceInfo ()
      {
         if (m_db_board == null) return;
         if (!MBSAvailable || UpdateInProgress (UpdateKey.SendDeviceInfo)) return;

         RaiseDataUpdatingProgressEvent (UpdateKey.SendDeviceInfo, true);
         m_MBWSClient.SendDeviceInfo (CurrentHashkey, ClientGuid, GlobalState.AppBase.DeviceManufacturer,
            GlobalState.AppBase.DeviceModel, GlobalState.AppBase.Platform.ToString (), GlobalState.AppBase.OSVersionString, delegate (SendDeviceInfoRequestResponse resp, Exception error) {
               try {
                  if (error == null) {
                     Log.Info (this, "Sent Device Info to server.");
                     m_db_app.Update (new SavedVariable (SavedVariable.PK.DeviceDetailsSent, bool.TrueString));

                  } else if (error is TimeoutException) {
                     Log.Warn (this, "Sending Device Info to server timed out.");
                  } else {
                     Log.Exception (this, "Failed to send Device Info to server.", error);
                  }
               } finally {
                  RaiseDataUpdatingProgressEvent (UpdateKey.SendDeviceInfo, false);
               }
            });
      }

      /// <summary>Queues a log-in call to the MB Server.</summary>
      void SendUserLogin ()
      {
         if (m_db_board == null || CurrentBoardParticipant == null) return;
         // Because the log-in is both a one-time deal, and a constant issue as users come to the app while it's offline
         // I thought we should wait until we've a moment to breathe between sending other things to the server.

         // Since we generally add a lot of data when the app resumes (from, say, switching to external GPS, or embedding a picture)
         // a good waiting point is until the pending data queue is emptied.
         var record_count = PendingCount<PendingUserLogin> ();
         if (record_count != 0) return;


         // Note the login
         var login = new PendingUserLogin {
            BoardParticipantId = CurrentBoardParticipant.Id,
            LoginDate = DateTimeOffset.UtcNow,
            UserAgent = UserAgentString (),
            Browser = "ZENVOTRO",
            BrowserVersion = GlobalState.AppBase.AppVersionString,
            IPAddress = string.Empty,
         };
         m_db_board.Insert (login);

         RaiseDataUpdatedEvent (typeof (MobileUserLogin));
         RaiseDataUpdatedEvent (typeof (PendingUserLogin));
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
         UserLoginSent = true;
         Log.Debug (this, "User Login record added. BoardParticipant: {0} Guid: {1}".Fmt (login.BoardParticipantId, login.PendingDataGuid));
      }

      #endregion


      #region PendingAttachment, PendingProfileFieldValue, PendingGeoLocation

      void CreateGeoLocation (IView view, IAttachTarget target)
      {
         var geo = GlobalState.AppBase.CreateGeolocator (view);
         if (!geo.IsGeolocationAvailable) {
            return;
         }

         var targetType = target.GetType ();
         var targetId = target.Id;
         Peltadex.Mobile.Log.Debug (this, "Task started to acquire the geo location for {0} id:{1}".Fmt (targetType.Name, targetId));
         var task = geo.GetPositionAsync (AppConstants.AcquireLocationTimeout);
         task.ContinueWith (delegate (Task<Xamarin.Geolocation.Position> task_result) {
            Peltadex.Mobile.Log.Info (this, "CREATE GEOLOCATION TASKRESULT");
            try {
               if (task_result.IsCanceled) {
                  Log.Debug (this, "Task cancelled - to acquire the geo loc for {0} id:{1}".Fmt (targetType.Name, targetId));
               } else if (task_result.IsFaulted) {
                  Log.Debug (this, "Task faulted. " + task_result.ExceptionMessage ());
               } else {
                  Log.Debug (this, "Task succeeded. Creating location record for {0} id:{1}".Fmt (targetType.Name, targetId));
                  var pos = task_result.Result;
                  var pendingLocation = new PendingGeoLocation {
                     Latitude = pos.Latitude,
                     Longitude = pos.Longitude,
                     Timestamp = DateTimeOffset.UtcNow
                  };
                  if (targetType == typeof (PendingMessage)) {
                     // The post may have been sent while the position was awaited: then it goes to the server's id.
                     var post = m_db_board.Find<PendingMessage> (targetId) ?? (PendingMessage)target;
                     pendingLocation.AttachedTo = post.SvrAssignedId == null ? target.AttachTargetType : AttachTarget.Message;
                     pendingLocation.AttachTargetId = post.SvrAssignedId ?? targetId;
                     AddPendingGeoLocation (pendingLocation);

                  } else {
                     Log.Warn (this, "IGNORED Creating geolocation because target type '{0}' is not implemented".Fmt (targetType.Name));
                  }
               }

            } catch (Exception ex) {
               Log.Exception (this, "Failed to CreateGeoLocation", ex);
            }
         }, TaskScheduler.FromCurrentSynchronizationContext ());
      }

      /// <summary>Adds a pending profile picture to the internal SQLite DB and then triggers
      /// pending data to be sent to the server.</summary>
      /// <param name="thumbnail">Profile picture PendingDataCore object that has been created, but not
      /// been inserted in the database yet.</param>
      public void AddParticipantThumbnail (PendingParticipantThumbnail thumbnail)
      {
         Log.Debug (this, "Profile thumbnail added. Participant: {0} Guid: {1}".Fmt (thumbnail.ParticipantId, thumbnail.PendingDataGuid));
         m_db_board.Insert (thumbnail, OnInsertConstraint.Replace);
         m_db_board.Table<MobileParticipant> ().Update (Util<MobileParticipant>.MemberName (x => x.ProfilePic),
            thumbnail.Data, thumbnail.ParticipantId);
         RaiseDataUpdatedEvent (typeof (MobileParticipant));

         RaiseDataUpdatedEvent (typeof (PendingParticipantThumbnail));
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      /// <summary>Adds a pending private message read status update to the internal SQLite database
      /// and then triggers pending data to be sent to the server.</summary>
      /// <param name="readUpdate">ReadStatus update PendingDataCore object that has been created, but not
      /// been inserted in the database yet.</param>
      public void AddPendingReadStatusUpdate(PendingReadStatusUpdate readUpdate)
      {
         Log.Debug(this, "Private message 'has read' status update added. MessageId: {0} Guid: {1}".Fmt(readUpdate.PrivateMessageId, readUpdate.PendingDataGuid));

         m_db_board.Insert(readUpdate);

         var sql = Sql(
             "update ", m_db_board.TableMetaData<MobileCommunicationRecipient>().Name,
             " set ", Util<MobileCommunicationRecipient>.MemberName(x => x.HasRead), " == ", readUpdate.HasRead ? "1" : "0",
             " where ", Util<MobileCommunicationRecipient>.MemberName(x => x.CommunicationId), " == ?", // Message ID
             " and ", Util<MobileCommunicationRecipient>.MemberName(x => x.ParticipantId), " == ?",   // Current participant ID
             " and ", Util<MobileCommunicationRecipient>.MemberName(x => x.HasRead), " == ", readUpdate.HasRead ? "0" : "1", // (Don't overwrite existing state)
          "");

         if ( m_db_board.Execute (sql, new object[] { readUpdate.PrivateMessageId, CurrentParticipant.Id }) != 1) {
            Log.Warn (this, "Failed to mark private message {0} as {1}".Fmt (readUpdate.PrivateMessageId, readUpdate.HasRead ? "read" : "unread"));
         }

         RaiseDataUpdatedEvent (typeof (MobilePrivateMessage));
         RaiseDataUpdatedEvent (typeof (PendingReadStatusUpdate));
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      /// <summary>Adds a pending message to the internal SQLite database and then
      /// triggers pending data to be sent to the server.</summary>
      /// <param name="message">PendingMessage object that has been created, but not
      /// been inserted in the database yet.</param>
      public void AddPendingMessage (PendingMessage message, IView view)
      {
         Log.Debug (this, "PendingMessage added: {0} '{1}' {2}".Fmt (
            message.Id, message.Body.Summary (50), message.PendingDataGuid));

         // The ID we allocate locally is used just to reference a pending item
         // and will be replaced by the server with a genuine MB data item ID.
         // Hence, we must use "ignore" mode and never allow SQLite to allocate its own ID.

         message.CreatedOn = DateTimeOffset.UtcNow;
         m_db_board.Insert (message, OnInsertConstraint.OR_IGNORE);

         m_CachedVisibleMessages = null;
         if (!message.IsReplyToMessage()) {
            // to be consistent with MB.Web we set this field only to true (when a post is made)
            m_db_board.Table<MobileQuestion> ().Update (Util<MobileQuestion>.MemberName (x => x.IsAnswered),
               true, message.QuestionId);
         }

         if (message.PendingDataType == IPending.PendingDataType.NewEntity &&
             CurrentProject.EnableGeolocation) {
            // now we send the GPS coordinates as message properties
            CreateGeoLocation (view, message);
         }

         RaiseDataUpdatedEvent (message.BaseDomType);
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      public void AddPendingPrivateMessage (PendingPrivateMessage message)
      {
         Log.Debug (this, "PendingPrivateMessage added: {0} '{1}' {2}".Fmt (
           message.Id, message.Body.Summary (50), message.PendingDataGuid));

         message.CreatedOn = DateTimeOffset.UtcNow;
         m_db_board.Insert (message, OnInsertConstraint.OR_IGNORE);

         m_CachedPrivateMessages = null;

         RaiseDataUpdatedEvent (message.BaseDomType);
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      /// <summary>Adds a pending profile field value to the internal SQLite DB and then
      /// triggers pending data to be sent to the server.</summary>
      public void AddPendingProfileFieldValue (PendingProfileFieldValue field)
      {
         m_db_board.Insert (field, OnInsertConstraint.OR_IGNORE);
         RaiseDataUpdatedEvent (field.BaseDomType);
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      /// <summary>Adds a pending meta-attachment to the internal SQLite DB and then
      /// triggers pending data to be sent to the server.</summary>
      public void AddPendingAttachment (PendingAttachment attachment)
      {
         m_db_board.Insert (attachment, OnInsertConstraint.OR_IGNORE);
         RaiseDataUpdatedEvent (attachment.BaseDomType);
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      public void AddPendingPollOptionResponse (PendingPollOptionResponse pollOptionResp)
      {
         m_db_board.Insert (pollOptionResp, OnInsertConstraint.OR_IGNORE);
         RaiseDataUpdatedEvent (pollOptionResp.BaseDomType);
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      public void AddPendingGeoLocation (PendingGeoLocation geoLocation)
      {
         m_db_board.Insert (geoLocation, OnInsertConstraint.OR_IGNORE);
         RaiseDataUpdatedEvent (geoLocation.BaseDomType);
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      public void AddPendingQuestionViewed (PendingQuestionViewed questionViewed)
      {
         m_db_board.Insert (questionViewed, OnInsertConstraint.OR_IGNORE);
         RaiseDataUpdatedEvent (questionViewed.BaseDomType);
         BeginSendPendingData ();
         OnSendQueuesItemAdded ();
      }

      #endregion


      #region Attachments: PendingAttachment, (Upload...)


      /// <summary>
      /// Deletes an attachment.  Pending attachments that are still being sent
      /// are cancelled through a WS method.
      /// </summary>
      /// <param name="attachment"></param>
      public void DeleteAttachment (MobileAttachment attachment)
      {
         Action<MobileAttachment> AddAttachmentDeletion = delegate (MobileAttachment att) {
            var pending_deletion = new PendingAttachment (att) { DeletedOn = DateTimeOffset.UtcNow };
            m_db_board.Insert (pending_deletion, OnInsertConstraint.OR_IGNORE);
            BeginSendPendingData ();
         };
         if (!(attachment is PendingAttachment)) {
            AddAttachmentDeletion.Invoke (attachment);
            return;
         }

         var pendingId = attachment.Id;
         var pending = m_db_board.Find<PendingAttachment> (pendingId);
         if (pending == null) {
            throw new ArgumentException ("Attempt to delete a pending attachment that doesn't exist");
         }

         switch (pending.SendState) {
            case IPending.SendState.Unsent:
            case IPending.SendState.SendFailed:
            case IPending.SendState.Waiting:
               m_db_board.Delete (pending);
               break;
            case IPending.SendState.Sending:
               // send the cancel request to the server
               m_MBWSClient.CancelSendingAttachment (CurrentHashkey, ClientGuid, pending.PendingDataGuid,
                  (resp, err) => {
                     if (err != null) {
                        Log.Exception (this, "Cancel sending attachment request failed", err);
                        return;
                     }
                     var check = m_db_board.Find<PendingAttachment> (pendingId);
                     if (check == null) return;

                     // if the file has been uploaded before we were able to cancel it then send the request again
                     if (resp.WasCancelled) {
                        // file not uploaded, delete pending record from Android DB
                        m_db_board.Delete (check);
                     } else {
                        AddAttachmentDeletion.Invoke (check);
                     }
                  });
               break;
            case IPending.SendState.Sent:
               AddAttachmentDeletion.Invoke (pending);
               break;
            default:
               break;
         }
      }

      /// <summary>Cancels a pending attachment that's being sent.  Does nothing if no upload is in progress.</summary>
      public void CancelAttachmentUpload ()
      {
         if (!AttachmentUploadInProgress) return;
         var arg = CurrentAttachmentUpload;
         var file = arg.Attachment;
         Log.Info (this, "Cancelling attachment upload: {0} ({1} bytes)".Fmt (file.FileUrl, file.FileSize));

         CurrentAttachmentUpload = new AttachmentUploadEventArgs (AttachmentUploadEventArgs.SendProgress.Cancelling,
            arg.Length, arg.BytesSent, arg.Attachment);
         DeleteAttachment (file);
      }


      public void ResetAttachmentUpload ()
      {
         if (CurrentAttachmentUpload == null ||
            CurrentAttachmentUpload.State == AttachmentUploadEventArgs.SendProgress.Finished ||
            CurrentAttachmentUpload.State == AttachmentUploadEventArgs.SendProgress.Aborted)
            CurrentAttachmentUpload = new AttachmentUploadEventArgs (AttachmentUploadEventArgs.SendProgress.Invalid, 0, 0, null);
      }
      #endregion
   }
}
