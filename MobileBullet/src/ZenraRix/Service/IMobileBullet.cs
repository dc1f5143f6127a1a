/*
 * Declares the SOAP contract that MBWSConnection's client proxies implement. It maps each request
 * type to a message action, and for most operations it declares the typed faults that the server
 * may return.
 */
using MobileBullet;
using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Xml.Serialization;

namespace ZenraRix.Service
{
    /// <summary>
    /// Namespace sets the XML namespace of the messages; ConfigurationName is the name a config
    /// file would use, although ClientFactory builds its binding in code.
    /// </summary>
    [ServiceContract(Namespace="vl.zenrarix.service.ws", ConfigurationName="ZenraRix.Service.IMobileBullet")]
    internal interface IMobileBullet
    {
        /// <summary>
        /// The action is "ServiceSaysHello" rather than a name derived from the method. Unlike the
        /// other operations, whose ReplyAction is "*", this one has a fixed ReplyAction that the
        /// reply has to match.
        /// </summary>
        [OperationContract(Action="ServiceSaysHello", ReplyAction="IMobileBullet/ServiceSaysHello")]
        InterfaceVersionRequestResponse GetInterfaceVersion(InterfaceVersionRequest request);

        /// <summary>
        /// A fault the server sends with one of these actions arrives as
        /// FaultException&lt;GeneralFault&gt; or FaultException&lt;UnsupportedVersionFault&gt;.
        /// Each fault Action is the operation action followed by the fault name and "Fault", so
        /// renaming one means changing both.
        /// </summary>
        [OperationContract(Action="EverythingRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="EverythingRequestOperationGeneralFaultFault", Name="GeneralFault")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="EverythingRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        EverythingRequestResponse GetEverything(EverythingRequest request);

        /// <summary>
        /// No fault contract is declared, so any server fault arrives as a plain FaultException
        /// without a typed detail.
        /// </summary>
        [OperationContract(Action="SendDeviceInfoRequestOperation", ReplyAction="*")]
        SendDeviceInfoRequestResponse SendDeviceInfo(SendDeviceInfoRequest request);

        /// <summary>
        /// Also has no fault contract, so faults arrive untyped, as for SendDeviceInfo.
        /// </summary>
        [OperationContract(Action="SendUserLoginRequestOperation", ReplyAction="*")]
        SendUserLoginRequestResponse SendUserLogin(SendUserLoginRequest request);

        /// <summary>
        /// Declares the same two faults as GetEverything; the order of FaultContract attributes has
        /// no effect.
        /// </summary>
        [OperationContract(Action="SendMessageRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendMessageRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendMessageRequestOperationGeneralFaultFault", Name="GeneralFault")]
        SendMessageRequestResponse SendMessage(SendMessageRequest request);

        /// <summary>
        /// Both faults are declared, following the action naming pattern.
        /// </summary>
        [OperationContract(Action="SendQuestionViewedRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendQuestionViewedRequestOperationGeneralFaultFault", Name="GeneralFault")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendQuestionViewedRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        SendQuestionViewedRequestResponse SendQuestionViewed(SendQuestionViewedRequest request);

        /// <summary>
        /// Both faults are declared, as for SendMessage.
        /// </summary>
        [OperationContract(Action="SendPrivateMessageRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendPrivateMessageRequestOperationGeneralFaultFault", Name="GeneralFault")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendPrivateMessageRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        SendPrivateMessageRequestResponse SendPrivateMessage(SendPrivateMessageRequest request);

        /// <summary>
        /// Only UnsupportedVersionFault is declared here; a GeneralFault would arrive as an untyped
        /// FaultException.
        /// </summary>
        [OperationContract(Action="SendPrivateMessageReadStatusRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendPrivateMessageReadStatusRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        SendPrivateMessageReadStatusRequestResponse SendPrivateMessageReadStatus(SendPrivateMessageReadStatusRequest request);

        /// <summary>
        /// Both faults are declared.
        /// </summary>
        [OperationContract(Action="SendProfileFieldValueRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendProfileFieldValueRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendProfileFieldValueRequestOperationGeneralFaultFault", Name="GeneralFault")]
        SendProfileFieldValueRequestResponse SendProfileFieldValue(SendProfileFieldValueRequest request);

        /// <summary>
        /// Only UnsupportedVersionFault is declared, as for SendPrivateMessageReadStatus.
        /// </summary>
        [OperationContract(Action="SendParticipantThumbnailRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendParticipantThumbnailRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        SendParticipantThumbnailRequestResponse SendParticipantThumbnail(SendParticipantThumbnailRequest request);

        /// <summary>
        /// Both faults are declared; attachment bodies rely on the streamed binding and the 2 MB
        /// reader quotas set in ClientFactory.
        /// </summary>
        [OperationContract(Action="SendAttachmentDataRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendAttachmentDataRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendAttachmentDataRequestOperationGeneralFaultFault", Name="GeneralFault")]
        SendAttachmentDataRequestResponse SendAttachmentData(SendAttachmentDataRequest request);

        /// <summary>
        /// Both faults are declared.
        /// </summary>
        [OperationContract(Action="SendAttachmentRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendAttachmentRequestOperationGeneralFaultFault", Name="GeneralFault")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendAttachmentRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        SendAttachmentRequestResponse SendAttachment(SendAttachmentRequest request);

        /// <summary>
        /// Both faults are declared.
        /// </summary>
        [OperationContract(Action="SendGeoLocationRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendGeoLocationRequestOperationGeneralFaultFault", Name="GeneralFault")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendGeoLocationRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        SendGeoLocationRequestResponse SendGeoLocation(SendGeoLocationRequest request);

        /// <summary>
        /// Both faults are declared.
        /// </summary>
        [OperationContract(Action="SendPollOptionResponseRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendPollOptionResponseRequestOperationGeneralFaultFault", Name="GeneralFault")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="SendPollOptionResponseRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        SendPollOptionResponseRequestResponse SendPollOptionResponse(SendPollOptionResponseRequest request);

        /// <summary>
        /// Both faults are declared.
        /// </summary>
        [OperationContract(Action="CancelUploadRequestOperation", ReplyAction="*")]
        [FaultContract(typeof(GeneralFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="CancelUploadRequestOperationGeneralFaultFault", Name="GeneralFault")]
        [FaultContract(typeof(UnsupportedVersionFault), Namespace="http://schemas.datacontract.org/2004/07/MobileBullet.Domain", Action="CancelUploadRequestOperationUnsupportedVersionFaultFault", Name="UnsupportedVersionFault")]
        CancelUploadRequestResponse CancelUpload(CancelUploadRequest request);
    }
}
