// Stand-in for the app's real back end: the SOAP 1.1 endpoint of the MobileBullet service
// (POST /MobileBulletService/mobilebullet.svc). It reads and writes the envelopes with
// System.ServiceModel's text encoder, DataContractSerializer and TypedMessageConverter over the
// client's own request and response classes, so the wire format is the client's.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using MobileBullet;

namespace MobileBulletServer
{
    /// <summary>
    /// Dispatches on the SOAPAction header to the 15 operations of IMobileBullet and answers
    /// with the wrapped result, or with a fault whose detail is the client's fault type.
    /// </summary>
    public static class SoapEndpoint
    {
        public const string ContractNamespace = "vl.zenrarix.service.ws";
        private const string FaultNamespace = "http://schemas.datacontract.org/2004/07/MobileBullet.Domain";

        private static readonly MessageEncoder s_Encoder = new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8).CreateMessageEncoderFactory().Encoder;
        private static readonly TypedMessageConverter s_DataRequest = TypedMessageConverter.Create(typeof(SendAttachmentDataRequest), "SendAttachmentDataRequestOperation", ContractNamespace);
        private static readonly TypedMessageConverter s_DataResponse = TypedMessageConverter.Create(typeof(SendAttachmentDataRequestResponse), null, ContractNamespace);

        public static async Task Handle(HttpContext context, BoardState state, bool logCalls)
        {
            var body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body);
            Message request = s_Encoder.ReadMessage(new ArraySegment<byte>(body.GetBuffer(), 0, (int)body.Length), BufferManager.CreateBufferManager(0, 0), context.Request.ContentType);
            string action = context.Request.Headers["SOAPAction"].ToString().Trim('"');
            if (logCalls)
                Console.WriteLine("SOAP " + action);

            Message reply;
            int status = 500;
            try
            {
                reply = Dispatch(action, request, state);
                status = 200;
            }
            catch (FaultException<UnsupportedVersionFault> fault)
            {
                reply = Fault(fault.Message, fault.Detail, "UnsupportedVersionFault");
            }
            catch (FaultException<GeneralFault> fault)
            {
                reply = Fault(fault.Message, fault.Detail, "GeneralFault");
            }
            catch (Exception ex)
            {
                // A request the stand-in can't read gets a fault without detail, which the client
                // raises as a plain FaultException.
                reply = Fault(ex.Message, null, null);
            }

            byte[] bytes = s_Encoder.WriteMessage(reply, int.MaxValue, BufferManager.CreateBufferManager(0, 0)).ToArray();
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            await context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        private static Message Dispatch(string action, Message request, BoardState state)
        {
            switch (action)
            {
                case "ServiceSaysHello":                             return Reply("GetInterfaceVersion", state.GetInterfaceVersion());
                case "EverythingRequestOperation":                   return Reply("GetEverything", state.GetEverything(Read<EverythingRequest>(request, "GetEverything")));
                case "SendDeviceInfoRequestOperation":               return Reply("SendDeviceInfo", state.SendDeviceInfo(Read<SendDeviceInfoRequest>(request, "SendDeviceInfo")));
                case "SendUserLoginRequestOperation":                return Reply("SendUserLogin", state.SendUserLogin(Read<SendUserLoginRequest>(request, "SendUserLogin")));
                case "SendMessageRequestOperation":                  return Reply("SendMessage", state.SendMessage(Read<SendMessageRequest>(request, "SendMessage")));
                case "SendQuestionViewedRequestOperation":           return Reply("SendQuestionViewed", state.SendQuestionViewed(Read<SendQuestionViewedRequest>(request, "SendQuestionViewed")));
                case "SendPrivateMessageRequestOperation":           return Reply("SendPrivateMessage", state.SendPrivateMessage(Read<SendPrivateMessageRequest>(request, "SendPrivateMessage")));
                case "SendPrivateMessageReadStatusRequestOperation": return Reply("SendPrivateMessageReadStatus", state.SendPrivateMessageReadStatus(Read<SendPrivateMessageReadStatusRequest>(request, "SendPrivateMessageReadStatus")));
                case "SendProfileFieldValueRequestOperation":        return Reply("SendProfileFieldValue", state.SendProfileFieldValue(Read<SendProfileFieldValueRequest>(request, "SendProfileFieldValue")));
                case "SendParticipantThumbnailRequestOperation":     return Reply("SendParticipantThumbnail", state.SendParticipantThumbnail(Read<SendParticipantThumbnailRequest>(request, "SendParticipantThumbnail")));
                case "SendAttachmentRequestOperation":               return Reply("SendAttachment", state.SendAttachment(Read<SendAttachmentRequest>(request, "SendAttachment")));
                case "SendGeoLocationRequestOperation":              return Reply("SendGeoLocation", state.SendGeoLocation(Read<SendGeoLocationRequest>(request, "SendGeoLocation")));
                case "SendPollOptionResponseRequestOperation":       return Reply("SendPollOptionResponse", state.SendPollOptionResponse(Read<SendPollOptionResponseRequest>(request, "SendPollOptionResponse")));
                case "CancelUploadRequestOperation":                 return Reply("CancelUpload", state.CancelUpload(Read<CancelUploadRequest>(request, "CancelUpload")));
                case "SendAttachmentDataRequestOperation":
                    var data = state.SendAttachmentData((SendAttachmentDataRequest)s_DataRequest.FromMessage(request));
                    return s_DataResponse.ToMessage(data, MessageVersion.Soap11);
                default:
                    throw new InvalidOperationException("Unknown SOAP action " + action);
            }
        }

        /// <summary>
        /// Reads the document/literal wrapped request: &lt;Op xmlns=NS&gt;&lt;request&gt;...
        /// </summary>
        private static T Read<T>(Message request, string operation)
        {
            var reader = request.GetReaderAtBodyContents();
            reader.ReadStartElement(operation, ContractNamespace);
            return (T)new DataContractSerializer(typeof(T), "request", ContractNamespace).ReadObject(reader);
        }

        /// <summary>
        /// The reply carries no Action header: GetInterfaceVersion's client accepts none or its own
        /// ReplyAction only.
        /// </summary>
        private static Message Reply(string operation, object result)
        {
            return Message.CreateMessage(MessageVersion.Soap11, (string)null, new SoapBodyWriter(w =>
            {
                w.WriteStartElement(operation + "Response", ContractNamespace);
                new DataContractSerializer(result.GetType(), operation + "Result", ContractNamespace).WriteObject(w, result);
                w.WriteEndElement();
            }));
        }

        /// <summary>
        /// A SOAP 1.1 fault; with a detail the client raises FaultException&lt;T&gt; for it.
        /// </summary>
        private static Message Fault(string reason, object detail, string detailName)
        {
            return Message.CreateMessage(MessageVersion.Soap11, (string)null, new SoapBodyWriter(w =>
            {
                w.WriteStartElement("s", "Fault", "http://schemas.xmlsoap.org/soap/envelope/");
                w.WriteElementString("faultcode", "", "s:Client");
                w.WriteElementString("faultstring", "", reason);
                if (detail != null)
                {
                    w.WriteStartElement("detail", "");
                    new DataContractSerializer(detail.GetType(), detailName, FaultNamespace).WriteObject(w, detail);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }));
        }
    }
}
