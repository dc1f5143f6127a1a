/*
 * Wraps a WCF client for the IMobileBullet service and runs its calls off the main thread.
 * CallAsync reads the service address, then queues the call on the thread pool. There, GetClient
 * reuses the cached MobileBulletClient, or builds one through ClientFactory when there is none,
 * the address changed, or the client is closing, closed or faulted. The result or exception is
 * posted back to the main thread for the callback. m_ConnectionId works as an issue number:
 * CloseConnection raises it, and a call that succeeds after the raise gets an empty response and a
 * WebException instead of its result. MobileBulletClient sends each operation through
 * MobileBulletClientChannel, which invokes the contract method by name on a fresh channel.
 */
using System;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using Peltadex.Mobile;
using ZenraRix.Service;

namespace MobileBullet
{
    [ProfAttribute]
    internal class MBWSConnection : IDisposable, IInstanceId
    {
        /// <summary>
        /// The one cached client, replaced by GetClient and closed by CloseConnection or Dispose;
        /// null until the first GetClient call.
        /// </summary>
        private MBWSConnection.MobileBulletClient m_CurrentClient;
        /// <summary>
        /// Address the cached client was built for; GetClient compares it with ordinal string
        /// equality to decide whether to rebuild.
        /// </summary>
        private string m_CurrentWebServiceAddress;
        /// <summary>
        /// Serialises GetClient and CloseConnection, so a client is never rebuilt while it is being
        /// closed.
        /// </summary>
        private readonly object m_CurrentClientLockObject = new object();
        /// <summary>
        /// Issue number: CallAsync captures it when a call begins and compares it on the main
        /// thread when the result arrives, and CloseConnection raises it with Interlocked.
        /// </summary>
        private int m_ConnectionId;

        /// <summary>
        /// The flag only picks the arrow shown in log lines, before the call id, as in "←7|2" for
        /// call 7 under issue 2.
        /// </summary>
        public MBWSConnection(bool down)
        {
            this.m_arrow = down ? '←' : '→';
        }

        public void Dispose()
        {
            if (this.m_CurrentClient == null)
                return;
            // A WCF client in the Faulted state throws from Close, so it has to be aborted
            // instead.
            if (this.m_CurrentClient.State == System.ServiceModel.CommunicationState.Faulted)
                this.m_CurrentClient.Abort();
            else
                this.m_CurrentClient.Close();
            this.m_CurrentClient = null;
        }

        /// <summary>
        /// Builds and opens a client with a streamed text binding and two-minute open, send,
        /// receive and close timeouts. MaxReceivedMessageSize is int.MaxValue, so a streamed body
        /// has no total size cap. MaxBufferSize (16384 bytes) limits what is buffered, and the
        /// reader quotas cap arrays and string content at 2097152 bytes (2 MB).
        /// </summary>
        private static MBWSConnection.MobileBulletClient ClientFactory(string webServiceAddress)
        {
            BasicHttpBinding httpBinding = new BasicHttpBinding();
            httpBinding.TransferMode = TransferMode.Streamed;
            httpBinding.MaxBufferSize = 16384;
            httpBinding.MaxReceivedMessageSize = int.MaxValue;
            httpBinding.MaxBufferPoolSize = 2097152L;
            httpBinding.MessageEncoding = WSMessageEncoding.Text;
            httpBinding.OpenTimeout = TimeSpan.FromMinutes(2.0);
            httpBinding.ReceiveTimeout = TimeSpan.FromMinutes(2.0);
            httpBinding.SendTimeout = TimeSpan.FromMinutes(2.0);
            httpBinding.CloseTimeout = TimeSpan.FromMinutes(2.0);
            httpBinding.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas()
            {
                MaxBytesPerRead = 16384,
                MaxArrayLength = 2097152,
                MaxStringContentLength = 2097152
            };
            
            // The binding is set up before this check, but nothing is created for an empty
            // address. The ArgumentException reaches CallAsync's general catch and is passed to
            // the callback.
            if (string.IsNullOrEmpty(webServiceAddress))
                throw new ArgumentException("Should not be trying to create a WCF client before the MBS address is known");
            MBWSConnection.MobileBulletClient mobileBulletClient = new MBWSConnection.MobileBulletClient(httpBinding, new System.ServiceModel.EndpointAddress(webServiceAddress));
            // Opening here means the first call does not pay the channel-open cost, and an
            // unreachable endpoint can fail at this point, inside CallAsync's try block. It comes
            // first because reading InnerChannel opens the channel factory.
            mobileBulletClient.Open();
            // Every per-call channel that MobileBulletClientChannel.Invoke creates copies this
            // timeout from the client's channel.
            mobileBulletClient.InnerChannel.OperationTimeout = TimeSpan.FromMinutes(2.0);
            return mobileBulletClient;
        }

        /// <summary>
        /// Four cases, in order: no client yet builds one; a different address builds one for the
        /// new address; a Closing, Closed or Faulted client is rebuilt for the same address;
        /// otherwise the cached client is returned. For example, with a client cached for address
        /// A, a call for B stores B and returns a new client.
        /// </summary>
        public MBWSConnection.MobileBulletClient GetClient(string webServiceAddress)
        {
            lock (this.m_CurrentClientLockObject)
            {
                if (this.m_CurrentClient == null)
                {
                    this.m_CurrentWebServiceAddress = webServiceAddress;
                    return this.m_CurrentClient = MBWSConnection.ClientFactory(this.m_CurrentWebServiceAddress);
                }
                if (this.m_CurrentWebServiceAddress != webServiceAddress)
                {
                    this.m_CurrentWebServiceAddress = webServiceAddress;
                    return this.m_CurrentClient = MBWSConnection.ClientFactory(this.m_CurrentWebServiceAddress);
                }
                // Created, Opening and Opened clients fall through and are reused.
                if (this.m_CurrentClient.State == System.ServiceModel.CommunicationState.Closed || this.m_CurrentClient.State == System.ServiceModel.CommunicationState.Closing || this.m_CurrentClient.State == System.ServiceModel.CommunicationState.Faulted)
                    return this.m_CurrentClient = MBWSConnection.ClientFactory(this.m_CurrentWebServiceAddress);
                return this.m_CurrentClient;
            }
        }

        /// <summary>
        /// The issue number is raised before the lock is taken, so results that land while the lock
        /// is awaited are already treated as stale. m_CurrentClient is left in place; after Close
        /// or Abort it is in the Closed state, so the next GetClient builds a new one. Exceptions
        /// from Close or Abort are logged and not rethrown.
        /// </summary>
        public void CloseConnection()
        {
            Interlocked.Increment(ref this.m_ConnectionId);
            lock (this.m_CurrentClientLockObject)
            {
                try
                {
                    if (this.m_CurrentClient == null)
                        return;
                    if (this.m_CurrentClient.State != System.ServiceModel.CommunicationState.Faulted)
                    {
                        Log.Info(this, "Closing the WebService Client");
                        this.m_CurrentClient.Close();
                    }
                    else
                    {
                        Log.Info(this, "Aborting the WebService Client because its in the Faulted state");
                        this.m_CurrentClient.Abort();
                    }
                }
                catch (Exception ex)
                {
                    // Close can throw, for example on a timeout; Abort then tears the client down
                    // without a handshake.
                    Log.Exception(this, "Exception Closing web service connection.", ex);
                    try
                    {
                        Log.Info(this, "Aborting the WebService Client due to exception");
                        if (this.m_CurrentClient != null)
                            this.m_CurrentClient.Abort();
                    }
                    catch (Exception ex2)
                    {
                        Log.Exception(this, "Exception Aborting web service connection.", ex2);
                    }
                }
            }
        }

        /// <summary>
        /// TRequest is used only for its type name in logs. TResponse needs a parameterless
        /// constructor because failure paths hand the callback a new, empty TResponse next to the
        /// exception. Every path delivers the callback through BeginInvokeOnMainThread, never on
        /// the pool thread.
        /// </summary>
        public void CallAsync<TRequest, TResponse>(Func<IMobileBullet, TResponse> call, Action<TResponse, Exception> callback) where TRequest : class where TResponse : class, new()
        {
            // Read on the caller's thread, so a change to the global address after this point does
            // not redirect this call.
            string webServiceAddress = GlobalState.DOS.WebServiceAddress;
            int issue = this.m_ConnectionId;
            // The call id only labels log lines, so the begin and end entries of one call can be
            // matched.
            int callId = this.m_CallId++;
            Log.Debug(this, Extensions.Fmt("Web service call '{0}' begun ({1}{2}|{3})", typeof (TRequest).Name, this.m_arrow, callId, issue));
            ThreadPool.QueueUserWorkItem(x =>
            {
                // Elapsed time is the TickCount difference in milliseconds; for example, a start
                // of 1000 and an end of 2500 gives 1500 ms.
                int tickCount = Environment.TickCount;
                try
                {
                    // The client call blocks this pool thread until the reply arrives or the
                    // two-minute operation timeout expires.
                    TResponse result = call(this.GetClient(webServiceAddress));

                    int ticks = Environment.TickCount - tickCount;
                    GlobalState.AppBase.BeginInvokeOnMainThread(() =>
                    {
                        // Compared with the current value on the main thread. For example, with
                        // issue 3 captured, a CloseConnection that raised the number to 4 makes
                        // this result stale, and the callback gets an empty TResponse with a
                        // WebException that names 4.
                        if (issue == this.m_ConnectionId)
                        {
                            Log.Debug(this, Extensions.Fmt("Web service call '{0}' complete ({1}{2}|{3})(took {4})", new object[] {
                  typeof (TRequest).Name,
                  this.m_arrow,
                  callId,
                  issue,
                  TimeSpan.FromMilliseconds(ticks)}));

                            callback(result, null);
                        }
                        else
                        {
                            Log.Debug(this, Extensions.Fmt("Web service call '{0}' ignored as out of date ({1}{2}|{3})(took {4})", new object[] {
                  typeof (TRequest).Name,
                  this.m_arrow,
                  callId,
                  issue,
                  TimeSpan.FromMilliseconds(ticks)}));

                            callback(Activator.CreateInstance<TResponse>(), new System.Net.WebException(Extensions.Fmt("Connection reset locally. Issue number now {0}", this.m_ConnectionId)));
                        }
                    });
                }
                catch (TimeoutException ex)
                {
                    // The failure paths skip the issue check, so an exception reaches the callback
                    // even after CloseConnection. Invoke rethrows the inner exception of
                    // reflection, which lets these typed catches match.
                    int ticks = Environment.TickCount - tickCount;
                    GlobalState.AppBase.BeginInvokeOnMainThread(() =>
                    {
                        Log.Warn(this, Extensions.Fmt("Web service call '{0}' timed out ({1}{2}|{3})(took {4})", new object[] {
              typeof (TRequest).Name,
              this.m_arrow,
              callId,
              issue,
              TimeSpan.FromMilliseconds(ticks)}));

                        callback(Activator.CreateInstance<TResponse>(), ex);
                    });
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    // Logged as a warning without the exception, like the timeout case.
                    int ticks = Environment.TickCount - tickCount;
                    GlobalState.AppBase.BeginInvokeOnMainThread(() =>
                    {
                        Log.Warn(this, Extensions.Fmt("Web service call '{0}' failed ({1}{2}|{3})(took {4}). End point not found", new object[] {
              typeof (TRequest).Name,
              this.m_arrow,
              callId,
              issue,
              TimeSpan.FromMilliseconds(ticks)}));

                        callback(Activator.CreateInstance<TResponse>(), ex);
                    });
                }
                catch (Exception ex)
                {
                    // All other failures land here, including the ArgumentException for an empty
                    // address and typed FaultException instances declared on the contract; these
                    // are logged with the full exception.
                    int ticks = Environment.TickCount - tickCount;
                    GlobalState.AppBase.BeginInvokeOnMainThread(() =>
                    {
                        Log.Exception(this, Extensions.Fmt("Web service call '{0}' failed ({1}{2}|{3})(took {4})", new object[] {
              typeof (TRequest).Name,
              this.m_arrow,
              callId,
              issue,
              TimeSpan.FromMilliseconds(ticks)}), ex);

                        callback(Activator.CreateInstance<TResponse>(), ex);
                    });
                }
            });
        }

        /// <summary>
        /// Constructs and discards two FaultException&lt;GeneralFault&gt; instances, one for each
        /// constructor overload, so that a linker that strips unreferenced members keeps them, as
        /// the FaultCode text says.
        /// </summary>
        private static void HackForPreservingTypesThroughLinking()
        {
            new System.ServiceModel.FaultException<GeneralFault>(new GeneralFault(), new System.ServiceModel.FaultReason("no reason"), new System.ServiceModel.FaultCode("Just don't want the linker to ignore this constructor"), "no action");
            new System.ServiceModel.FaultException<GeneralFault>(new GeneralFault(), new System.ServiceModel.FaultReason("no reason"), new System.ServiceModel.FaultCode("Just don't want the linker to ignore this constructor"));
        }

        /// <summary>
        /// Fixed at construction from a static counter, so the first instance is 0, the next 1, and
        /// so on.
        /// </summary>
        public int InstanceId
        {
            get
            {
                return this.m_Instance;
            }
        }

        /// <summary>
        /// ClientBase subclass whose CreateChannel override returns MobileBulletClientChannel, so
        /// every Channel call below goes through that class's Invoke.
        /// </summary>
        public class MobileBulletClient : System.ServiceModel.ClientBase<IMobileBullet>, IMobileBullet
        {
            protected override IMobileBullet CreateChannel()
            {
                return new MBWSConnection.MobileBulletClient.MobileBulletClientChannel(this);
            }

            /// <summary>
            /// Parameterless constructor; ClientFactory uses the binding-and-address overload
            /// instead.
            /// </summary>
            public MobileBulletClient()
            {
            }

            public MobileBulletClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress address)
              : base(binding, address)
            {
            }

            /// <summary>
            /// Each operation here forwards unchanged to Channel; the work happens in
            /// MobileBulletClientChannel.
            /// </summary>
            public InterfaceVersionRequestResponse GetInterfaceVersion(InterfaceVersionRequest request)
            {
                return this.Channel.GetInterfaceVersion(request);
            }

            public EverythingRequestResponse GetEverything(EverythingRequest request)
            {
                return this.Channel.GetEverything(request);
            }

            public SendDeviceInfoRequestResponse SendDeviceInfo(SendDeviceInfoRequest request)
            {
                return this.Channel.SendDeviceInfo(request);
            }

            public SendUserLoginRequestResponse SendUserLogin(SendUserLoginRequest request)
            {
                return this.Channel.SendUserLogin(request);
            }

            public SendMessageRequestResponse SendMessage(SendMessageRequest request)
            {
                return this.Channel.SendMessage(request);
            }

            public SendQuestionViewedRequestResponse SendQuestionViewed(SendQuestionViewedRequest request)
            {
                return this.Channel.SendQuestionViewed(request);
            }

            public SendPrivateMessageRequestResponse SendPrivateMessage(SendPrivateMessageRequest request)
            {
                return this.Channel.SendPrivateMessage(request);
            }

            public SendPrivateMessageReadStatusRequestResponse SendPrivateMessageReadStatus(SendPrivateMessageReadStatusRequest request)
            {
                return this.Channel.SendPrivateMessageReadStatus(request);
            }

            public SendProfileFieldValueRequestResponse SendProfileFieldValue(SendProfileFieldValueRequest request)
            {
                return this.Channel.SendProfileFieldValue(request);
            }

            public SendParticipantThumbnailRequestResponse SendParticipantThumbnail(SendParticipantThumbnailRequest request)
            {
                return this.Channel.SendParticipantThumbnail(request);
            }

            public SendAttachmentDataRequestResponse SendAttachmentData(SendAttachmentDataRequest request)
            {
                return this.Channel.SendAttachmentData(request);
            }

            public SendAttachmentRequestResponse SendAttachment(SendAttachmentRequest request)
            {
                return this.Channel.SendAttachment(request);
            }

            public SendPollOptionResponseRequestResponse SendPollOptionResponse(SendPollOptionResponseRequest request)
            {
                return this.Channel.SendPollOptionResponse(request);
            }

            public SendGeoLocationRequestResponse SendGeoLocation(SendGeoLocationRequest request)
            {
                return this.Channel.SendGeoLocation(request);
            }

            public CancelUploadRequestResponse CancelUpload(CancelUploadRequest request)
            {
                return this.Channel.CancelUpload(request);
            }

            /// <summary>
            /// Channel that turns each typed IMobileBullet method into a by-name Invoke on a new
            /// factory channel.
            /// </summary>
            private class MobileBulletClientChannel : System.ServiceModel.ClientBase<IMobileBullet>.ChannelBase<IMobileBullet>, IMobileBullet
            {
                /// <summary>
                /// Kept so that Invoke can reach the client's ChannelFactory for each call.
                /// </summary>
                private readonly System.ServiceModel.ClientBase<IMobileBullet> m_Client;

                public MobileBulletClientChannel(System.ServiceModel.ClientBase<IMobileBullet> client)
                  : base(client)
                {
                    m_Client = client;
                }

                /// <summary>
                /// Calls the named operation and waits for its result. ChannelBase on .NET offers only
                /// BeginInvoke/EndInvoke, so the call goes through a channel of the client's factory,
                /// with this channel's operation timeout.
                /// </summary>
                private object Invoke(string methodName, object[] args)
                {
                    // A new channel is made for every call; it is closed on success and aborted
                    // when the call throws.
                    var channel = (IClientChannel)m_Client.ChannelFactory.CreateChannel();
                    channel.OperationTimeout = ((IContextChannel)this).OperationTimeout;
                    try
                    {
                        // The name has to match an IMobileBullet method exactly. Method exceptions
                        // arrive wrapped in TargetInvocationException.
                        var result = typeof(IMobileBullet).GetMethod(methodName).Invoke(channel, args);
                        channel.Close();
                        return result;
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        channel.Abort();
                        // Rethrows the real exception with its original stack, so callers see, for
                        // example, TimeoutException rather than the reflection wrapper.
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        // Throw() never returns; this line only satisfies C#'s rule that every
                        // path returns or throws.
                        throw;
                    }
                }

                /// <summary>
                /// Each wrapper passes its own method name; a mismatched string would call a
                /// different operation or none.
                /// </summary>
                public InterfaceVersionRequestResponse GetInterfaceVersion(InterfaceVersionRequest request)
                {
                    return (InterfaceVersionRequestResponse)this.Invoke("GetInterfaceVersion", new object[1]
                    {
             request
                    });
                }

                public EverythingRequestResponse GetEverything(EverythingRequest request)
                {
                    return (EverythingRequestResponse)this.Invoke("GetEverything", new object[1]
                    {
             request
                    });
                }

                public SendDeviceInfoRequestResponse SendDeviceInfo(SendDeviceInfoRequest request)
                {
                    return (SendDeviceInfoRequestResponse)this.Invoke("SendDeviceInfo", new object[1]
                    {
             request
                    });
                }

                public SendUserLoginRequestResponse SendUserLogin(SendUserLoginRequest request)
                {
                    return (SendUserLoginRequestResponse)this.Invoke("SendUserLogin", new object[1]
                    {
             request
                    });
                }

                public SendMessageRequestResponse SendMessage(SendMessageRequest request)
                {
                    return (SendMessageRequestResponse)this.Invoke("SendMessage", new object[1]
                    {
             request
                    });
                }

                public SendQuestionViewedRequestResponse SendQuestionViewed(SendQuestionViewedRequest request)
                {
                    return (SendQuestionViewedRequestResponse)this.Invoke("SendQuestionViewed", new object[1]
                    {
             request
                    });
                }

                public SendPrivateMessageRequestResponse SendPrivateMessage(SendPrivateMessageRequest request)
                {
                    return (SendPrivateMessageRequestResponse)this.Invoke("SendPrivateMessage", new object[1]
                    {
             request
                    });
                }

                public SendProfileFieldValueRequestResponse SendProfileFieldValue(SendProfileFieldValueRequest request)
                {
                    return (SendProfileFieldValueRequestResponse)this.Invoke("SendProfileFieldValue", new object[1]
                    {
             request
                    });
                }

                public SendParticipantThumbnailRequestResponse SendParticipantThumbnail(SendParticipantThumbnailRequest request)
                {
                    return (SendParticipantThumbnailRequestResponse)this.Invoke("SendParticipantThumbnail", new object[1]
                    {
             request
                    });
                }

                public SendAttachmentDataRequestResponse SendAttachmentData(SendAttachmentDataRequest request)
                {
                    return (SendAttachmentDataRequestResponse)this.Invoke("SendAttachmentData", new object[1]
                    {
             request
                    });
                }

                public SendAttachmentRequestResponse SendAttachment(SendAttachmentRequest request)
                {
                    return (SendAttachmentRequestResponse)this.Invoke("SendAttachment", new object[1]
                    {
             request
                    });
                }

                public SendPollOptionResponseRequestResponse SendPollOptionResponse(SendPollOptionResponseRequest request)
                {
                    return (SendPollOptionResponseRequestResponse)this.Invoke("SendPollOptionResponse", new object[1]
                    {
             request
                    });
                }

                public SendGeoLocationRequestResponse SendGeoLocation(SendGeoLocationRequest request)
                {
                    return (SendGeoLocationRequestResponse)this.Invoke("SendGeoLocation", new object[1]
                    {
             request
                    });
                }

                public SendPrivateMessageReadStatusRequestResponse SendPrivateMessageReadStatus(SendPrivateMessageReadStatusRequest request)
                {
                    return (SendPrivateMessageReadStatusRequestResponse)this.Invoke("SendPrivateMessageReadStatus", new object[1]
                    {
             request
                    });
                }

                public CancelUploadRequestResponse CancelUpload(CancelUploadRequest request)
                {
                    return (CancelUploadRequestResponse)this.Invoke("CancelUpload", new object[1]
                    {
             request
                    });
                }
            }
        }

        /// <summary>
        /// Taken from the static counter as each instance is constructed; read through InstanceId.
        /// </summary>
        private readonly int m_Instance = MBWSConnection.m_InstanceIdCounter++;
        private readonly char m_arrow;
        private static int m_InstanceIdCounter;
        /// <summary>
        /// Raised once per CallAsync call; used only in log lines.
        /// </summary>
        private int m_CallId;
    }
}
