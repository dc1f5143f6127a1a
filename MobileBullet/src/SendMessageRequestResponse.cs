/*
 * Defines the message pair for sending one MobileMessage. The request adds the message to the
 * common send fields. The response only forwards the server-assigned id, the cancellation flag and
 * the item GUID to SendResponseBase.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace MobileBullet
{
    #region Update Message Request and Response
    [DataContract(Namespace = "mbws")]
    public class SendMessageRequest : SendRequestBase
    {
        #region Request Properties
        [DataMember]
        public MobileMessage Message { get; set; }
        #endregion Request Properties

        #region Ctor
        public SendMessageRequest()
        {
        }

        /// <summary>
        /// The caller chooses isNew, which goes to the base unchanged together with the item GUID,
        /// hashkey, client GUID and interface version.
        /// </summary>
        public SendMessageRequest(MobileMessage message, Guid itemGuid, bool isNew,
            string hashkey, Guid clientGuid, int interfaceVersion)
            : base(itemGuid, isNew, hashkey, clientGuid, interfaceVersion)
        {
            Message = message;
        }
        #endregion Ctor
    }

    [DataContract(Namespace = "mbws")]
    public class SendMessageRequestResponse : SendResponseBase
    {
        #region Ctor
        public SendMessageRequestResponse()
        {
        }

        public SendMessageRequestResponse(int svrAssignedId, bool wasCancelled, Guid itemGuid)
            : base(svrAssignedId, wasCancelled, itemGuid)
        {
        }
        #endregion Ctor
    }
    #endregion Update Message Request and Response
}
