/*
 * Defines the two exchanges used to upload an attachment. The first is a data-contract request
 * carrying the attachment record, answered by a send response built from a server-assigned id. The
 * second is a message contract that streams the file bytes. In the streamed message every
 * descriptive value travels as a header, because WCF streaming needs the stream to be the only
 * body member. The header names are short wire names, so changing them changes the contract.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.IO;
using ZenraRix;

namespace MobileBullet
{
    #region DTOs
    #region SendAttachmentRequest and SendAttachmentRequestResponse
    [DataContract(Namespace = "mbws", Name = "SAttReq")]
    public class SendAttachmentRequest : SendRequestBase
    {
        [DataMember(Name = "Att")]
        public MobileAttachment Attachment { get; set; }
        #region Ctor
        public SendAttachmentRequest()
        {
        }

        /// <summary>
        /// Passes true for the flag that other send requests supply as isNew, so callers of this
        /// constructor cannot set it.
        /// </summary>
        public SendAttachmentRequest(MobileAttachment attachment, Guid itemGuid, string hashkey, Guid clientGuid, int interfaceVersion)
            : base(itemGuid, true, hashkey, clientGuid, interfaceVersion)
        {
            Attachment = attachment;
        }
        #endregion Ctor
    }

    [DataContract(Namespace = "mbws", Name = "SAttResp")]
    public class SendAttachmentRequestResponse : SendResponseBase
    {
        #region Ctor
        public SendAttachmentRequestResponse()
        {
        }

        public SendAttachmentRequestResponse(int svrAssignedId, bool wasCancelled, Guid itemGuid)
            : base(svrAssignedId, wasCancelled, itemGuid)
        {
        }
        #endregion Ctor
    }
    #endregion SendAttachmentRequest and SendAttachmentRequestResponse

    #region SendAttachmentDataRequest and SendAttachmentDataRequestResponse
    [MessageContract(WrapperNamespace = "mbws", WrapperName = "SAttDReq")]
    public class SendAttachmentDataRequest
    {
        [MessageHeader(Name = "API")]
        public int InterfaceVersion { get; set; }

        [MessageHeader(Name = "CGuid")]
        public Guid ClientGuid { get; set; }

        [MessageHeader(Name = "Hkey")]
        public string Hashkey { get; set; }

        [MessageHeader(Name = "IGuid")]
        public Guid ItemGuid { get; set; }

        [MessageHeader(Name = "AtTo")]
        public AttachTarget AttachedTo { get; set; }  
        
        [MessageHeader(Name = "TarId")]
        public int AttachTargetId { get; set; }
        
        [MessageHeader(Name = "Extn")]
        public string FileExtension { get; set; }
        
        [MessageHeader(Name = "Ofs")]
        public long ByteOffset { get; set; }

        [MessageHeader(Name = "Sz")]
        public long TotalBytes { get; set; }

        /// <summary>
        /// This is the only body member and holds the raw bytes. The constructor stores the given
        /// stream reference without reading, rewinding or disposing it.
        /// </summary>
        [MessageBodyMember(Name = "Data", Order = 0)]
        public System.IO.Stream DataStream { get; set; }

        #region Ctor
        public SendAttachmentDataRequest()
        {
        }

        /// <summary>
        /// att must not be null, because its AttachedTo and AttachTargetId are read directly. Only
        /// those two values and the derived extension are sent, not the whole record. byteOffset
        /// and totalBytes are copied as given, with no check that the offset lies within the total.
        /// </summary>
        public SendAttachmentDataRequest(MobileAttachment att, System.IO.Stream stream, long byteOffset, long totalBytes, Guid itemGuid, string hashkey, Guid clientGuid, int interfaceVersion)
        {
            InterfaceVersion = interfaceVersion;
            ClientGuid = clientGuid;
            Hashkey = hashkey;
            ItemGuid = itemGuid;    
            AttachedTo = att.AttachedTo;
            AttachTargetId = att.AttachTargetId;
            FileExtension = IAttachmentExtns.FileExtension(att);
            ByteOffset = byteOffset;
            TotalBytes = totalBytes;
            DataStream = stream;
        }
        #endregion Ctor
    }

    /// <summary>
    /// The response has no body members. Its two values come back as the Cand and Recvd headers.
    /// </summary>
    [MessageContract(WrapperNamespace = "mbws", WrapperName = "SAttDResp")]
    public class SendAttachmentDataRequestResponse
    {
        [MessageHeader(Name = "Cand")]
        public bool Cancelled { get; set; }

        [MessageHeader(Name = "Recvd")]
        public long BytesReceived { get; set; }

        #region Ctor
        public SendAttachmentDataRequestResponse()
        {
        }
        #endregion Ctor
    }
    #endregion SendAttachmentDataRequest and SendAttachmentDataRequestResponse
    #endregion DTOs
}
