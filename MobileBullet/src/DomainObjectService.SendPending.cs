/*
 * Sends locally queued pending items to the web service one at a time and afterwards removes rows
 * and files that are no longer needed. BeginSendPendingData checks the queue types in a fixed
 * order and starts the oldest unsent item of the first queue that has one. SendPendingData marks
 * that item Sending and passes it to a sender for its type. The sender's callback ends in
 * SendPendingDataCB, which records the outcome, runs the handler for that type and calls
 * BeginSendPendingData again, so sending goes on until every queue is empty or a send fails. The
 * m_SendPendingInProgress flag lets only one of these chains run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;
using ZenraRix;
using System.IO;
using Exception = System.Exception;

namespace MobileBullet
{
  partial class DomainObjectService: IDisposable, IInstanceId
  {
    #region pending data
    /// <summary>
    /// Returns true when a send is already running or one was just started. Returns false when
    /// offline, when there is no service address, when every queue is empty, or when an exception
    /// escapes. OnSendQueuesEmptied relies on that false.
    /// </summary>
    public bool BeginSendPendingData()
    {
      // A chain is already running and will reach new items through its own callback, so this call
      // only reports that it is busy.
      if (m_SendPendingInProgress) return true;
      // Reading MBSAvailable can raise ConnectivityChanged and the board-state check as a side
      // effect.
      if (!this.MBSAvailable) return false;
      if (String.IsNullOrEmpty(this.WebServiceAddress)) return false;
      try
      {
        // The order of these lines sets the priority. Each call starts again from the top, so a
        // login queued while messages are being sent goes next. A later queue gets a turn only
        // when every queue above it is empty.
        if (SendPendingData<PendingUserLogin,SendResponseBase>(SendPendingUserLogin,UpdateSentPendingData)) return true;
        if (SendPendingData<PendingMessage,SendResponseBase>(SendPendingMessage,UpdateSentPendingData)) return true;
        if (SendPendingData<PendingQuestionViewed,SendResponseBase>(SendPendingQuestionViewed,UpdateSentPendingData)) return true;
        if (SendPendingData<PendingPrivateMessage,SendResponseBase>(SendPendingPrivateMessage,UpdateSentPendingData)) return true;
        if (SendPendingData<PendingProfileFieldValue,SendResponseBase>(SendPendingProfileFieldValue,UpdateSentPendingData)) return true;
        if (SendPendingData<PendingGeoLocation,SendResponseBase>(SendPendingGeoLocation,UpdateSentPendingData)) return true;
        if (SendPendingData<PendingAttachment,SendAttachmentRequestResponse>(SendPendingAttachment,UpdateSentPendingAttachment)) return true;
        if (SendPendingData<PendingPollOptionResponse,SendPollOptionResponseRequestResponse>(SendPendingPollOptionResponse,UpdateSentPendingData)) return true;
        if (SendPendingData<ZenraRix.PendingParticipantThumbnail,SendParticipantThumbnailRequestResponse>(SendParticipantThumbnail,UpdateSentParticipantThumbnail)) return true;
        if (SendPendingData<ZenraRix.PendingReadStatusUpdate,SendResponseBase>(SendReadStatusUpdate,UpdateSendReadStatusUpdate)) return true;
      }
      catch (Exception ex)
      {
        Log.Exception(this,"BeginSendPendingData failed.",ex);
      }
      return false;
    }

    /// <summary>
    /// True for an item not sent yet: Unsent, Waiting (after a failed attempt) or Sending (an
    /// attempt that never came back).
    /// </summary>
    static bool UnsentPredicate<TPending>(TPending pending) where TPending: IPendingDataCore { return pending.SendState==IPending.SendState.Waiting||pending.SendState==IPending.SendState.Sending||pending.SendState==IPending.SendState.Unsent; }
    /// <summary>
    /// Sort key for SendPendingData, so the oldest item in a queue is sent first.
    /// </summary>
    static long PendingCreationOrderId<TPending>(TPending pending) where TPending: IPendingDataCore { return pending.CreationOrderId; }

    /// <summary>
    /// Starts sending the oldest unsent item of one queue: marks it Sending and hands it to send,
    /// whose callback ends in SendPendingDataCB. False when the queue has nothing to send.
    /// </summary>
    bool SendPendingData<TPending,TResult>(Action<TPending,Action<TResult,Exception>> send,Action<TPending,TResult,Exception> callResult) where TPending: class, IPendingDataCore, new() where TResult: class
    {
      // Loads the whole table and filters it in memory. Sending counts as unsent, so a row left
      // Sending by an attempt that never returned is picked up again. Example: rows with
      // CreationOrderId 7 (Sent), 9 (Waiting) and 12 (Unsent) give row 9.
      var pending = m_db_board.Table<TPending>().AsEnumerable().Where(x=>UnsentPredicate(x)).OrderBy(x=>PendingCreationOrderId(x)).FirstOrDefault();
      if (pending == null) return false;
      // Only the id and guid go into the callback, so SendPendingDataCB reloads the row as it is
      // when the answer arrives instead of using this copy.
      int pendingId = pending.Id;
      Guid guid = pending.PendingDataGuid;
      Log.Debug(this,"{0}({1} {2}) sending, attempt {3}".Fmt(typeof(TPending).Name,pendingId,guid,pending.UploadAttempts+1));
      // The row is written as Sending before the flag is set and the call is made. If the process
      // dies mid-send, the row is still found by UnsentPredicate.
      m_db_board.Table<TPending>().Update(x=>x.SendState,IPending.SendState.Sending,pendingId);
      m_SendPendingInProgress = true;
      try
      {
        // A sender that rejects the item throws here, synchronously. Its asynchronous result comes
        // back through the lambda.
        send(pending,(result,error)=>SendPendingDataCB<TPending,TResult>(pendingId,guid,result,error,callResult));
      }
      catch (Exception ex)
      {
        // An item that cannot even be sent counts as a failed attempt, so the queue moves on.
        SendPendingDataCB<TPending,TResult>(pendingId,guid,null,ex,callResult);
      }
      // True here means an item was taken from this queue, even when the send threw at once and
      // was recorded as a failed attempt.
      return true;
    }

    /// <summary>
    /// Completes one send: logs it, clears the flag, writes the new state and attempt count, runs
    /// the handler for the type, and then either continues the chain or handles the retry limit.
    /// </summary>
    void SendPendingDataCB<TPending,TResult>(int pendingId,Guid guid,TResult result,Exception error,Action<TPending,TResult,Exception> callResult) where TPending: class, IPendingDataCore, new() where TResult: class
    {
      try
      {
        if (error != null)
        {
          Log.Debug(this,"{0}({1} {2}) send failed".Fmt(typeof(TPending).Name,pendingId,guid));
          Log.Error(this,"Sending pending data failed due to exception: {0}:{1}".Fmt(error.GetType().Name,error.Message));
        }
        else
        {
          // Only results derived from SendResponseBase carry SvrAssignedId for the log line. Any
          // other result is logged without it.
          var sendResult = result as SendResponseBase;
          if (sendResult != null)
            Log.Debug(this,"{0}({1} {2}) send completed without error. SvrAssignedId: {3}".Fmt(typeof(TPending).Name,pendingId,guid,sendResult.SvrAssignedId));
          else
            Log.Debug(this,"{0}({1} {2}) send completed without error.".Fmt(typeof(TPending).Name,pendingId,guid));
        }

        // Cleared before BeginSendPendingData is called below. If it were still set, that call
        // would return true at once and the chain would stall.
        m_SendPendingInProgress = false;

        // Reloaded by id because the row may have been deleted while the send was in flight, for
        // example by PurgePending.
        TPending pending = m_db_board.Find<TPending>(pendingId);
        if (pending == null)
        {
          Log.Warn(this,"SendPendingDataCB called for a {0} (id:{1}) that is no longer in the database".Fmt(typeof(TPending).Name,pendingId));
        }
        else
        {
          // The update is conditional: it sets Sent or Waiting and raises UploadAttempts by one,
          // but only where the state is not SendFailed. A row the user gave up on while it was in
          // flight stays given up.
          string updateSql = m_db_board.Sql(
            "update {0} set {1} = ? , {2} = ? where {3} = ? and {4} != ?".Args(m_db_board.TableMetaData<TPending>().Name,
                                                                      Util<IPendingDataCore>.MemberName<IPending.SendState>(x=>x.SendState),
                                                                      Util<IPendingDataCore>.MemberName<int>(x=>x.UploadAttempts),
                                                                      Util<IPendingDataCore>.MemberName<int>(x=>x.Id),
                                                                      Util<IPendingDataCore>.MemberName<IPending.SendState>(x=>x.SendState)
                                                                      ));
          // Attempts are counted on success as well as failure. Example: UploadAttempts 2 with an
          // error gives Waiting and 3.
          m_db_board.Execute(updateSql,new object[]{error == null ? IPending.SendState.Sent : IPending.SendState.Waiting,pending.UploadAttempts+1,pending.Id,IPending.SendState.SendFailed},1);
          // Reread so the handler and the retry-limit check see the new state and count.
          pending = m_db_board.Get<TPending>(pending.Id);
        }

        // The handler gets null when the row has vanished, so every handler checks for null first.
        if (callResult != null) callResult(pending,result,error);

        // On success, or when the row is gone, the next item is started. On a failure below the
        // limit nothing restarts here; the item stays Waiting until the next BeginSendPendingData
        // call.
        if (error == null || pending == null)
        {
          // try to send some more data
          if (!this.BeginSendPendingData())
            this.OnSendQueuesEmptied();
        }
        else if (pending.UploadAttempts >= AppConstants.MaxUploadAttempts)
        {
          // Reached on a failure once the count has hit the limit. Example: with a limit of 3, the
          // third failed attempt leaves UploadAttempts at 3 and lands here.
          Log.Info(this,"SendPending - Maximum retries reached for {0}({1} {2})".Fmt(typeof(TPending).Name,pendingId,guid));
          // put state back to waiting so it will upload later
          IPending.SendState sendState = IPending.SendState.Waiting;
          // Logins that reach the limit become SendFailed, and no confirmation is asked. Every
          // other type stays Waiting, and the event asks whether to retry; the answer arrives
          // through SendPendingDataRetryConfirmation.
          if (pending is PendingUserLogin) 
            sendState = IPending.SendState.SendFailed; // fail user login updates as we do not want to submit them in the future
          m_db_board.Table<TPending>().Update(x=>x.SendState,sendState,pendingId);
          pending = m_db_board.Get<TPending>(pendingId);
          if (sendState == IPending.SendState.Waiting)
            this.RaiseRetrySendConfirmationNeededEvent<TPending>(pending);
        }
      }
      catch (Exception ex)
      {
        // Exceptions in the callback are logged and swallowed, so they never reach the caller of
        // the send.
        Log.Exception(this,string.Format("Sending data terminated by exception: {0}:{1}",ex.GetType().Name,ex.Message),ex);
      }
    }

    /// <summary>
    /// The senders follow one pattern. Each copies the pending fields into the outgoing object and
    /// sends Id -1 for a new entity or the server's id for an update. An update with no server id
    /// throws, and SendPendingData counts that as a failed attempt.
    /// </summary>
    void SendPendingUserLogin(PendingUserLogin pul,Action<SendResponseBase,Exception> cb)
    {
      var sendData = pul.ShallowCopy(new MobileUserLogin());
      sendData.Id = -1; // will be overwritten in worker thread
      var newEntity = pul.PendingDataType == IPending.PendingDataType.NewEntity;
      if (!newEntity)
      {
        if (!pul.SvrAssignedId.HasValue)
          throw new Exception("Attempt to send an update for an object that doesn't yet have a server assigned id");
        sendData.Id = pul.SvrAssignedId.Value;
      }
      // Unlike the message and question senders, no new-entity flag is passed; the server can tell
      // only from Id.
      m_MBWSClient.SendUserLoginAsync(CurrentHashkey,ClientGuid,pul.PendingDataGuid,sendData,cb);
    }

    void SendPendingMessage(PendingMessage msg,Action<SendResponseBase,Exception> cb)
    {
      var sendData = msg.ShallowCopy(new MobileMessage());
      sendData.Id = -1;  // will be overwritten in worker thread
      var newEntity = msg.PendingDataType == IPending.PendingDataType.NewEntity;
      if (!newEntity)
      {
        if (!msg.SvrAssignedId.HasValue)
          throw new Exception("Attempt to send an update for a message that doesn't yet have a server assigned id");
        sendData.Id = msg.SvrAssignedId.Value;
      }
      m_MBWSClient.SendMessageAsync(CurrentHashkey,ClientGuid,msg.PendingDataGuid,sendData,newEntity,cb);
    }

    void SendPendingQuestionViewed(PendingQuestionViewed pqv,Action<SendResponseBase,Exception> cb)
    {
      var sendData = pqv.ShallowCopy(new MobileQuestionViewed());
      sendData.Id = -1;
      var newEntity = pqv.PendingDataType == IPending.PendingDataType.NewEntity;
      if (!newEntity)
      {
        if (!pqv.SvrAssignedId.HasValue)
          throw new Exception("Attempt to send an update for an object that doesn't yet have a server assigned id");
        sendData.Id = pqv.SvrAssignedId.Value;
      }
      m_MBWSClient.SendQuestionViewedAsync(CurrentHashkey,ClientGuid,pqv.PendingDataGuid,sendData,newEntity,cb);
    }

    /// <summary>
    /// Only new private messages are sent. Any update type throws on every attempt until the retry
    /// limit is reached.
    /// </summary>
    void SendPendingPrivateMessage(PendingPrivateMessage msg,Action<SendResponseBase,Exception> cb)
    {
      switch (msg.PendingDataType)
      {
      case IPending.PendingDataType.NewEntity:
        var sendData = msg.ShallowCopy(new MobilePrivateMessage());
        sendData.Id = -1;
        m_MBWSClient.SendPrivateMessageAsync(CurrentHashkey,ClientGuid,msg.PendingDataGuid,sendData,cb);
        break;
      case IPending.PendingDataType.UpdateToServer:
      case IPending.PendingDataType.UpdateToPending:
        throw new Exception("Edits/Updates to private messages are not supported");
      default:
        throw new Exception("Cannot send pending data of this type "+msg.PendingDataType);
      }
    }

    void SendPendingProfileFieldValue(PendingProfileFieldValue field,Action<SendResponseBase,Exception> cb)
    {
      var sendData = field.ShallowCopy(new MobileProfileFieldValue());
      sendData.Id = -1;
      if (field.PendingDataType != IPending.PendingDataType.NewEntity)
      {
        if (!field.SvrAssignedId.HasValue)
          throw new Exception("Attempt to send a profile field value update for a profile field value that doesn't have a server assigned id");
        sendData.Id = field.SvrAssignedId.Value;
      }
      // As with logins, only Id tells the server whether this is new (-1) or an update.
      m_MBWSClient.SendProfileFieldValueAsync(CurrentHashkey,ClientGuid,field.PendingDataGuid,sendData,cb);
    }

    /// <summary>
    /// Geo tags can be sent only once their message or private message has a server id.
    /// </summary>
    void SendPendingGeoLocation(PendingGeoLocation geo,Action<SendGeoLocationRequestResponse,Exception> cb)
    {
      // AttachedTo must equal Message or PrivateMessage exactly, so a target that still carries
      // PendingBit fails here. The bit picks the message: the target is still local, or the target
      // type is not supported. UpdateSentPendingData clears the bit once the target has been sent.
      if (geo.AttachedTo != AttachTarget.Message && geo.AttachedTo != AttachTarget.PrivateMessage)
        throw new Exception((geo.AttachedTo&AttachTarget.PendingBit) != 0 ? "Cannot send geo location because the associated target does not have a server assigned id" : "Only messages and private messages support geo location tags currently");
      var sendData = geo.ShallowCopy(new MobileGeoLocation());
      sendData.Id = -1;
      var newEntity = geo.PendingDataType == IPending.PendingDataType.NewEntity;
      if (!newEntity)
      {
        if (!geo.SvrAssignedId.HasValue)
          throw new Exception("Attempt to send a geo location update for a geo location that doesn't have a server assigned id");
        sendData.Id = geo.SvrAssignedId.Value;
      }
      m_MBWSClient.SendGeoLocationAsync(CurrentHashkey,ClientGuid,geo.PendingDataGuid,sendData,newEntity,cb);
    }

    /// <summary>
    /// Only message attachments are sent, and the same PendingBit rule applies as for geo tags.
    /// </summary>
    void SendPendingAttachment(PendingAttachment att,Action<SendAttachmentRequestResponse,Exception> cb)
    {
      if (att.AttachedTo != AttachTarget.Message)
        throw new Exception((att.AttachedTo&AttachTarget.PendingBit) != 0 ? "Cannot send attachment because the associated target does not have a server assigned id" : "Only message attachments are currently supported");
      var sendData = att.ShallowCopy(new MobileAttachment());
      sendData.Id = -1;
      // A Started event with the full file size, then an InProgress event for each progress report
      // from the client. UpdateSentPendingAttachment raises Finished or Aborted.
      RaiseAttachmentUploadEvent(AttachmentUploadEventArgs.SendProgress.Started,att,att.FileSize,0);
      m_MBWSClient.SendAttachmentAsync(CurrentHashkey,ClientGuid,att.PendingDataGuid,sendData,cb,
        (MobileAttachment at,long len, long sent) => 
        {
          if (!AttachmentUploadInProgress) return; // might have been set to false on another thread since inside of the main loop
          RaiseAttachmentUploadEvent(AttachmentUploadEventArgs.SendProgress.InProgress,att,len,sent);
        } 
      );
    }

    void SendPendingPollOptionResponse(PendingPollOptionResponse por,Action<SendPollOptionResponseRequestResponse,Exception> cb)
    {
      if (por.AttachedTo != AttachTarget.Message)
        throw new Exception((por.AttachedTo&AttachTarget.PendingBit) != 0 ? "Cannot send poll option response because the associated target does not have a server assigned id" : "Poll option responses can only be associated with messages currently");
      var sendData = por.ShallowCopy(new MobilePollOptionResponse());
      sendData.Id = -1;
      var newEntity = por.PendingDataType == IPending.PendingDataType.NewEntity;
      if (!newEntity)
      {
        if (!por.SvrAssignedId.HasValue)
          throw new Exception("Attempt to send a poll option response update for a poll option response that doesn't have a server assigned id");
        sendData.Id = por.SvrAssignedId.Value;
      }
      m_MBWSClient.SendPollOptionResponseAsync(CurrentHashkey,ClientGuid,por.PendingDataGuid,sendData,newEntity,cb);
    }

    /// <summary>
    /// Thumbnails and read-status updates skip the target checks and send their fields as they are.
    /// </summary>
    void SendParticipantThumbnail(ZenraRix.PendingParticipantThumbnail thm,Action<SendParticipantThumbnailRequestResponse,Exception> cb)
    {
      m_MBWSClient.SendParticipantThumbnailAsync(CurrentHashkey,ClientGuid,thm.PendingDataGuid,thm.ParticipantId,thm.Data,cb);
    }

    void SendReadStatusUpdate(ZenraRix.PendingReadStatusUpdate rsu,Action<SendResponseBase,Exception> cb) 
    {
      // Sends the participant id of the current board participant at send time; it is not stored
      // with the item.
      m_MBWSClient.SendPrivateMessageReadStatusAsync(CurrentHashkey,ClientGuid,rsu.PendingDataGuid,CurrentBoardParticipant.ParticipantId,rsu.PrivateMessageId,rsu.HasRead,cb);
    }

    /// <summary>
    /// Picks the typed update by the runtime type, after an error or a missing row has been
    /// skipped. Logins do not trigger UpdateEverything; every other listed type does. An unmatched
    /// type throws, and SendPendingDataCB's catch logs it without starting the next send.
    /// </summary>
    void UpdateSentPendingData(IPendingData pending,SendResponseBase resp,Exception error)
    {
      if (pending == null || error != null) return;
      var pul = pending as PendingUserLogin;
      if (pul != null)
      {
        UpdateSentPendingData<MobileUserLogin,PendingUserLogin>(pul,resp);
        return;
      }
      var pm = pending as PendingMessage;
      if (pm != null)
      {
        UpdateSentPendingData<MobileMessage,PendingMessage>(pm,resp);
        this.UpdateEverything();
        return;
      }
      var pqv = pending as PendingQuestionViewed;
      if (pqv != null)
      {
        UpdateSentPendingData<MobileQuestionViewed,PendingQuestionViewed>(pqv,resp);
        this.UpdateEverything();
        return;
      }
      var ppmsg = pending as PendingPrivateMessage;
      if (ppmsg != null)
      {
        UpdateSentPendingData<MobilePrivateMessage,PendingPrivateMessage>(ppmsg,resp);
        this.UpdateEverything();
        return;
      }
      var patt = pending as PendingAttachment;
      if (patt != null)
      {
        UpdateSentPendingData<MobileAttachment,PendingAttachment>(patt,resp);
        this.UpdateEverything();
        return;
      }
      var ppor = pending as PendingPollOptionResponse;
      if (ppor != null)
      {
        UpdateSentPendingData<MobilePollOptionResponse,PendingPollOptionResponse>(ppor,resp);
        this.UpdateEverything();
        return;
      }
      var ppfv = pending as PendingProfileFieldValue;
      if (ppfv != null)
      {
        UpdateSentPendingData<MobileProfileFieldValue,PendingProfileFieldValue>(ppfv,resp);
        this.UpdateEverything();
        return;
      }
      var pgeo = pending as PendingGeoLocation;
      if (pgeo != null)
      {
        UpdateSentPendingData<MobileGeoLocation,PendingGeoLocation>(pgeo,resp);
        this.UpdateEverything();
        return;
      }
      throw new Exception("UpdateSentPendingData call for unknown pending data type");
    }

    /// <summary>
    /// Records the id the server gave a sent item. Items attached to it while it was pending now
    /// point at that id, so they can be sent too.
    /// </summary>
    void UpdateSentPendingData<TDom,TPending>(TPending pending,SendResponseBase resp) where TDom: MobileBaseData where TPending: class, TDom, IPendingData
    {
      // Stores the server's id on the pending row. Later update sends for the same item use it as
      // Id.
      m_db_board.Table<TPending>().Update(x=>x.SvrAssignedId,(int?)resp.SvrAssignedId,pending.Id);
      var target = pending as IAttachTarget;
      // Only items that can be attach targets and still have PendingBit set need their dependants
      // repointed.
      if (target == null || (target.AttachTargetType & AttachTarget.PendingBit) == 0) return;
      // Runs over every attachable pending table. Example: a pending message with local Id 15,
      // sent and given server id 4021, turns every row with AttachedTo Message|PendingBit and
      // AttachTargetId 15 into Message, 4021. Those rows then pass the sender checks.
      foreach (var type in PendingTypes.Where(t=>t.Inherits(typeof(IPendingDataAttachable))))
        m_db_board.Execute(Sql("update ",m_db_board.TableMetaData(type).Name," set ",Util<IPendingDataAttachable>.MemberName(x=>x.AttachedTo)," = ?, ",Util<IPendingDataAttachable>.MemberName(x=>x.AttachTargetId)," = ? where ",
                                Util<IPendingDataAttachable>.MemberName(x=>x.AttachedTo)," = ? and ",Util<IPendingDataAttachable>.MemberName(x=>x.AttachTargetId)," = ?"),
          new object[]{target.AttachTargetType & ~AttachTarget.PendingBit,resp.SvrAssignedId,target.AttachTargetType,pending.Id});
    }

    /// <summary>
    /// The answer to RetrySendConfirmationNeeded: retry gives the item a fresh set of attempts,
    /// otherwise it is marked SendFailed and not sent again.
    /// </summary>
    void SendPendingDataRetryConfirmation<TPending>(int pendingId,bool retry) where TPending: class, IPendingDataCore, new()
    {
      // Resetting the count gives the still-Waiting item a full set of attempts before the limit
      // is hit again.
      if (retry)
      {
        m_db_board.Table<TPending>().Update(x=>x.UploadAttempts,0,pendingId);
        BeginSendPendingData();
      }
      else
        m_db_board.Table<TPending>().Update(x=>x.SendState,IPending.SendState.SendFailed,pendingId);
    }

    /// <summary>
    /// Reports Aborted on an error, on cancellation or when the row is gone. Otherwise it records
    /// the server id through the shared dispatcher and reports Finished.
    /// </summary>
    void UpdateSentPendingAttachment(PendingAttachment pending,SendAttachmentRequestResponse resp,Exception error)
    {
      if (pending == null || error != null || resp.WasCancelled)
      {
        RaiseAttachmentUploadEvent(AttachmentUploadEventArgs.SendProgress.Aborted,pending,0,0);
        return;
      }
      UpdateSentPendingData(pending,resp,null);
      RaiseAttachmentUploadEvent(AttachmentUploadEventArgs.SendProgress.Finished,pending,0,0);
    }

    /// <summary>
    /// The row is deleted straight after success, but only when the server echoes the same guid.
    /// UpdateEverything runs either way.
    /// </summary>
    void UpdateSentParticipantThumbnail(ZenraRix.PendingParticipantThumbnail pending,SendParticipantThumbnailRequestResponse res,Exception error)
    {
      if (pending == null || error != null) return;
      if (pending.PendingDataGuid == res.ItemGuid)
      {
        m_db_board.Delete(pending);
      }
      this.UpdateEverything();
    }

    /// <summary>
    /// Same rule as thumbnails: the row is deleted only when the echoed guid matches.
    /// </summary>
    void UpdateSendReadStatusUpdate(ZenraRix.PendingReadStatusUpdate pending,SendResponseBase res,Exception error) 
    {
      if (pending == null || error != null) return;
      if (pending.PendingDataGuid == res.ItemGuid)
      {
        m_db_board.Delete(pending);
      }
      this.UpdateEverything();
    }

    /// <summary>
    /// Deletes Sent and SendFailed rows in every pending table, except those that unsent rows still
    /// depend on.
    /// </summary>
    public void PurgePending()
    {
      // go through the data deleting anything that has already been sent
      foreach (var type in PendingTypes)
        PurgePending(type);
    }

    private void PurgePending(Type pendingType)
    {
      var table = m_db_board.Table(pendingType);
      // Candidates are all rows that are finished, whether Sent or given up.
      List<IPendingDataCore> sent = table.Cast<IPendingDataCore>().Where(x=>x.SendState == IPending.SendState.Sent||x.SendState==IPending.SendState.SendFailed).ToList();
      IEnumerable<IPendingDataCore> toPurge = sent;
      // Rows of IPendingData types can be linked by supersession, so they get further checks
      // before deletion.
      if (pendingType.Inherits(typeof(IPendingData)))
      {
        // eliminate anything that ultimately supercedes something that hasn't been sent off
        var nonSent = table.Cast<IPendingData>().Where(x=>x.PendingDataType == IPending.PendingDataType.UpdateToPending && (x.SendState == IPending.SendState.Waiting || x.SendState == IPending.SendState.Sending)).ToList();
        foreach (var ns in nonSent)
        {
          var nsCaptured = ns;
          sent.RemoveAll(m=>m.Id == nsCaptured.SupersededId);
        }
        var actuallySent = new List<IPendingDataCore>();
        foreach (var pending in sent.Cast<IPendingData>())
        {
          // A row whose original root is itself is kept. Of the rest, only rows for which
          // IPending.Supersedes(pending, original) is false are deleted.
          var original = IPending.GetOriginalRoot(pending);
          if ((original is IPendingDataCore) && original.Id == pending.Id) // ref equals won't work so use id comparison, but only if IPendingDataCore (since it is the only one guaranteed to have an id)
            continue; // unsent, leave it alone for now
          if (!IPending.Supersedes(pending,original))
            actuallySent.Add((IPendingDataCore)pending);
        }
        toPurge = actuallySent;
      }
      // For an attachment the client owns, the local file is deleted together with the row.
      foreach (var d in toPurge)
      {
        Log.Debug(this,"Purging pending object: {0} id:{1} guid:{2} send state:{3}".Fmt(pendingType.Name,d.Id,d.PendingDataGuid,d.SendState));
        table.Delete(d);
        var att = d as PendingAttachment;
        if (att != null && att.OwnFile && System.IO.File.Exists(att.LocalFilepath)) 
        { // only delete local files that we (the client) added
          System.IO.File.Delete(att.LocalFilepath);
        }
      }
    }

    public void PurgeCapturedAttachmentsDirectory()
    {
      // this method solves the problem that results from the app crashing (and probably not cleaning up files) when
      // doing a camera shot when low on memory (and thus killed). It goes through the captured file directory and purges
      // anything that isn't associated with an existing pending data object
      try
      {
        // Returns quietly when the device has no media store path or the directory does not exist.
        var mediaFilepath = Device.MediaStoreFullPath;
        if (mediaFilepath.IsNullOrEmpty() || !System.IO.Directory.Exists(mediaFilepath))
          return;
        var capturedFiles = System.IO.Directory.EnumerateFiles(mediaFilepath).Select(Path.GetFileName).ToList();
        var attachments = this.m_db_board.Table<PendingAttachment>().ToList();
        // Files are matched by file name only, so a captured file is kept if any attachment row's
        // path ends in the same name, even in another directory.
        var attachedFilepaths = attachments.Select(a=>Path.GetFileName(a.LocalFilepath)).ToList();
        // remove all of the linked files
        capturedFiles.RemoveAll(cf=>attachedFilepaths.Contains(cf));
        foreach (var file in capturedFiles)
        { // whatever's left over is a orphan
          var removePath = Path.Combine(mediaFilepath,file);
          Log.Debug(this,"Deleting redundant attachment file: {0}".Fmt(removePath));
          System.IO.File.Delete(removePath);
        }
      }
      catch (Exception ex)
      {
        // Any failure, such as a locked file, stops the rest of the purge and is only logged.
        Log.Exception(this,"Failed to purge attachments directory",ex);
      }
    }
    #endregion

    #region connectivity
    /// <summary>
    /// Explicit accessors over the m_ConnectivityChanged delegate field, which
    /// RaiseConnectivityChangedEvent invokes.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
    {
      add { m_ConnectivityChanged += value; }
      remove { m_ConnectivityChanged -= value; }
    }
    /// <summary>
    /// Does nothing when there are no subscribers.
    /// </summary>
    public void RaiseConnectivityChangedEvent(bool mbsReachable)
    {
      if (this.m_ConnectivityChanged == null) return;
      this.m_ConnectivityChanged(this,new ConnectivityChangedEventArgs(mbsReachable));
    }

    /// <summary>
    /// Reads the connection state on every access and compares it with the last value seen. A
    /// change is noticed only when the property is read, and then both events fire from inside the
    /// getter.
    /// </summary>
    public bool MBSAvailable
    {
      get 
      { 
        var available = GlobalState.AppBase.HasInternetConnection;
        if (m_MBSAvailable != available)
        {
          // maintain our record of whether we're connected to the MBS and raise change event
          m_MBSAvailable = available;
          this.RaiseConnectivityChangedEvent(available);
          RaiseCheckForBoardStateChanged();
        }
        return available; 
      }

    }
    #endregion

    #region support
    internal bool WebServiceCallFailed { get; set; }
    private bool DoneUpdateAfterResume { get; set; }
    private bool UserLoginSent { get; set; }
    #endregion
  }
}
