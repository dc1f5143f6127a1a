/*
 * Client for the mobile web service that keeps two connections: m_Down for fetching interface
 * versions and the full data set, and m_Up for sending pending changes, device info and attachment
 * operations. Most methods just build a request object carrying the hash key, client GUID,
 * pending-data GUID and ApiVersion, and pass it to the connection's CallAsync with the caller's
 * callback. SendAttachmentAsync works differently. It runs on a thread-pool thread, uploads the
 * file in chunks through a client obtained from m_Up, then sends a final SendAttachmentRequest,
 * and posts progress and the result back to the main thread.
 */
using ZenraRix;
using ZenraRix.Service;
using System;
using System.IO;
using System.Threading;
using Peltadex.Mobile;

namespace MobileBullet
{
    [Prof]
    class MBWSClient
    {
        /// <summary>
        /// Either connection can be closed on its own; a false flag leaves that connection
        /// untouched.
        /// </summary>
        public void CloseConnections(bool download, bool upload)
        {
            if (download) m_Down.CloseConnection();
            if (upload) m_Up.CloseConnection();
        }

        private readonly MBWSConnection m_Down = new MBWSConnection(true);
        private readonly MBWSConnection m_Up = new MBWSConnection(false);

        public void GetInterfaceVersionsAsync(Action<InterfaceVersionRequestResponse, Exception> callBack)
        {
            m_Down.CallAsync<InterfaceVersionRequest, InterfaceVersionRequestResponse>(svc => svc.GetInterfaceVersion(new InterfaceVersionRequest()), callBack);
        }

        /// <summary>
        /// Sent in every request built here except the interface-version query, which takes no
        /// arguments.
        /// </summary>
        static int ApiVersion { get { return 44; } }

        public void GetEverythingAsync(string hashkey, DateTimeOffset lastUpdate, Action<EverythingRequestResponse, Exception> callBack)
        {
            m_Down.CallAsync<EverythingRequest, EverythingRequestResponse>(svc => svc.GetEverything(new EverythingRequest(hashkey, lastUpdate, ApiVersion)), callBack);
        }

        public void SendDeviceInfo(string hashkey, Guid clientGuid, string manufacturer, string model, string operatingSystem, string osVersion, Action<SendDeviceInfoRequestResponse, Exception> callBack)
        {
            m_Up.CallAsync<SendDeviceInfoRequest, SendDeviceInfoRequestResponse>(svc => svc.SendDeviceInfo(new SendDeviceInfoRequest(manufacturer, model, operatingSystem, osVersion, hashkey, clientGuid, ApiVersion)), callBack);
        }

        public void SendUserLoginAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, MobileUserLogin mul,
            Action<SendUserLoginRequestResponse, Exception> callBack)
        {
            m_Up.CallAsync<SendUserLoginRequest, SendUserLoginRequestResponse>(svc => svc.SendUserLogin(new SendUserLoginRequest(mul, pendingDataGuid, hashkey, clientGuid, ApiVersion)), callBack);
        }

        public void SendMessageAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, MobileMessage message, bool isNew, Action<SendMessageRequestResponse, Exception> callBack)
        {
            m_Up.CallAsync<SendMessageRequest, SendMessageRequestResponse>(svc => svc.SendMessage(new SendMessageRequest(message, pendingDataGuid, isNew, hashkey, clientGuid, ApiVersion)), callBack);
        }

        public void SendQuestionViewedAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, MobileQuestionViewed mqv, bool isNew, Action<SendQuestionViewedRequestResponse, Exception> callBack)
        {
            m_Up.CallAsync<SendQuestionViewedRequest, SendQuestionViewedRequestResponse>(svc => svc.SendQuestionViewed(new SendQuestionViewedRequest(mqv, pendingDataGuid, isNew, hashkey, clientGuid, ApiVersion)), callBack);
        }

        public void SendPrivateMessageAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, MobilePrivateMessage message, Action<SendPrivateMessageRequestResponse, Exception> callBack)
        {
            m_Up.CallAsync<SendPrivateMessageRequest, SendPrivateMessageRequestResponse>(svc => svc.SendPrivateMessage(new SendPrivateMessageRequest(message, pendingDataGuid, hashkey, clientGuid, ApiVersion)), callBack);
        }

        public void SendPrivateMessageReadStatusAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, int recipientId, int privateMessageId, bool hasRead, Action<SendPrivateMessageReadStatusRequestResponse, Exception> callBack)
        {
            m_Up.CallAsync<SendPrivateMessageReadStatusRequest, SendPrivateMessageReadStatusRequestResponse>(svc => svc.SendPrivateMessageReadStatus(new SendPrivateMessageReadStatusRequest(recipientId, privateMessageId, hasRead, pendingDataGuid, hashkey, clientGuid, ApiVersion)), callBack);
        }

        public void SendProfileFieldValueAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, MobileProfileFieldValue fieldValue, Action<SendProfileFieldValueRequestResponse, Exception> callBack)
        {
            m_Up.CallAsync<SendProfileFieldValueRequest, SendProfileFieldValueRequestResponse>(svc => svc.SendProfileFieldValue(new SendProfileFieldValueRequest(fieldValue, pendingDataGuid, hashkey, clientGuid, ApiVersion)), callBack);
        }

        public void SendParticipantThumbnailAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, int participantId, byte[] thumbnailData, Action<SendParticipantThumbnailRequestResponse, Exception> callBack)
        {
            m_Up.CallAsync<SendParticipantThumbnailRequest, SendParticipantThumbnailRequestResponse>(svc => svc.SendParticipantThumbnail(new SendParticipantThumbnailRequest(participantId, thumbnailData, pendingDataGuid, hashkey, clientGuid, ApiVersion)), callBack);
        }

        public void SendPollOptionResponseAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, MobilePollOptionResponse por, bool isNew, Action<SendPollOptionResponseRequestResponse, Exception> callBack)
        { m_Up.CallAsync<SendPollOptionResponseRequest, SendPollOptionResponseRequestResponse>(svc => svc.SendPollOptionResponse(new SendPollOptionResponseRequest(por, pendingDataGuid, isNew, hashkey, clientGuid, ApiVersion)), callBack); }

        public void SendGeoLocationAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, MobileGeoLocation geo, bool isNew, Action<SendGeoLocationRequestResponse, Exception> callBack)
        { m_Up.CallAsync<SendGeoLocationRequest, SendGeoLocationRequestResponse>(svc => svc.SendGeoLocation(new SendGeoLocationRequest(geo, pendingDataGuid, isNew, hashkey, clientGuid, ApiVersion)), callBack); }

        /// <summary>
        /// Both callbacks run on the main thread. uploadProgressCallback receives the attachment,
        /// the total length (0 when the stream cannot seek) and the byte count the server last
        /// acknowledged. callBack receives the final response, or null and the exception when any
        /// step fails.
        /// </summary>
        public void SendAttachmentAsync(string hashkey, Guid clientGuid, Guid pendingDataGuid, MobileAttachment attachment, Action<SendAttachmentRequestResponse, Exception> callBack, Action<MobileAttachment, long, long> uploadProgressCallback)
        {
            // A deletion has nothing to upload; it is reported as cancelled so the send queue moves on.
            if (attachment.Deleted()) { GlobalState.AppBase.BeginInvokeOnMainThread(() => callBack(new SendAttachmentRequestResponse { WasCancelled = true }, null)); return; }
            Log.Debug(this, "Web service call: Sending file " + attachment.FileUrl);
            // The service address is read on the calling thread before the work is queued, so the
            // upload uses the address current at call time.
            var webServiceAddress = GlobalState.DOS.WebServiceAddress;
            ThreadPool.QueueUserWorkItem(x =>
            {
                try
                {
                    var client = m_Up.GetClient(webServiceAddress);

                    bool isCancelled = false;
                    using(var stream = GlobalState.AppBase.StreamForUrl(attachment.FileUrl))
                    {
                        // A non-seekable stream reports a total of 0 and can never skip ahead to
                        // the server's count.
                        var totalBytes = stream.CanSeek ? stream.Length : 0;
                        long bytesSent = 0;
                        // The progress lambda reads element 0 when it runs on the main thread, so
                        // it may show a later value than the one current when it was queued.
                        var bytesReceived = new[] { 0L };
                        var buffer = new byte[SharedConstants.AttachmentUploadChunkSize];
                        int bytesRead;
                        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            // Progress is posted before each chunk is sent, so it shows the
                            // server's count from the previous reply; the first report is 0.
                            GlobalState.AppBase.BeginInvokeOnMainThread(()=> uploadProgressCallback(attachment, totalBytes, bytesReceived[0]));

                            using (var data = new MemoryStream(buffer, 0, bytesRead))
                            {
                                // bytesSent is the offset of this chunk within the file; with
                                // 131072-byte chunks the second chunk goes out at offset 131072
                                // unless the server's count moved it.
                                var dataSent = new SendAttachmentDataRequest(attachment, data, bytesSent, totalBytes, pendingDataGuid,
                                                                                    hashkey, clientGuid, ApiVersion);

                                var dataResp = client.SendAttachmentData(dataSent);
                                isCancelled = dataResp.Cancelled;
                                // On cancellation the loop stops without counting this chunk, and
                                // the final SendAttachment call is skipped.
                                if (isCancelled) break;
                                bytesSent += bytesRead;
                                bytesReceived[0] = dataResp.BytesReceived;
                                // Resume: after chunk one, bytesSent is 131072; if the server
                                // replies 400000, the stream seeks to 400000 and the next chunk
                                // starts there. A server count at or below bytesSent changes
                                // nothing.
                                if (stream.CanSeek && bytesReceived[0] > bytesSent)
                                {
                                    stream.Seek(bytesReceived[0], SeekOrigin.Begin);
                                    bytesSent = stream.Position;
                                    Log.Info(this, "Server reports file partially uploaded already. Restarting at byte {0}".Fmt(bytesSent));
                                }
                            }
                        }

                        // The final request carries the attachment with its thumbnail URL and
                        // thumbnail cleared; these fields stay cleared on the passed-in object
                        // afterwards.
                        attachment.ThumbnailUrl = string.Empty;
                        attachment.Thumbnail = null;

                        // A cancelled upload is reported as a response with WasCancelled set, the
                        // same form used for deleted attachments.
                        var attResp = !isCancelled ? client.SendAttachment(new SendAttachmentRequest(attachment,
                                                    pendingDataGuid, hashkey, clientGuid, ApiVersion)) 
                                                    : new SendAttachmentRequestResponse { WasCancelled = true };

                        GlobalState.AppBase.BeginInvokeOnMainThread(()=> callBack(attResp, null));
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(this, "SendAttachment failed", ex);
                    // Covers failures in opening the stream, sending any chunk or sending the
                    // final request.
                    GlobalState.AppBase.BeginInvokeOnMainThread(() => callBack(null, ex));
                }
            });
        }

        public void CancelSendingAttachment(string hashkey, Guid clientGuid, Guid attachmentGuid, Action<CancelUploadRequestResponse, Exception> callBack)
        {
            // Goes over m_Up like the other sends, identifying the upload by attachmentGuid alone.
            m_Up.CallAsync<CancelUploadRequest, CancelUploadRequestResponse>(svc => svc.CancelUpload(new CancelUploadRequest(attachmentGuid, hashkey, clientGuid, ApiVersion)), callBack);
        }

    }
}
