/*
 * Defines the message pair for sending one poll option response. The request adds a
 * MobilePollOptionResponse to the common send fields. The response, like the other send responses,
 * only passes the server-assigned id, the cancellation flag and the item GUID to SendResponseBase.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace MobileBullet
{
    #region Send PollOptionResponse Request and Response

    [DataContract(Namespace = "mbws")]
    public class SendPollOptionResponseRequest : SendRequestBase
    {
        #region Request Properties
        [DataMember]
        public MobilePollOptionResponse PollOptionResponse { get; set; }
        #endregion Request Properties

        #region Ctor
        public SendPollOptionResponseRequest()
        {
        }

        /// <summary>
        /// por is stored as given without a null check. isNew and the identity values pass through
        /// to the base constructor unchanged.
        /// </summary>
        public SendPollOptionResponseRequest(MobilePollOptionResponse por, Guid itemGuid, bool isNew,
            string hashkey, Guid clientGuid, int interfaceVersion)
            : base(itemGuid, isNew, hashkey, clientGuid, interfaceVersion)
        {
            PollOptionResponse = por;
        }
        #endregion Ctor
    }

    [DataContract(Namespace = "mbws")]
    public class SendPollOptionResponseRequestResponse : SendResponseBase
    {
        #region Ctor
        public SendPollOptionResponseRequestResponse()
        {
        }

        public SendPollOptionResponseRequestResponse(int svrAssignedId, bool wasCancelled, Guid itemGuid)
            : base(svrAssignedId, wasCancelled, itemGuid)
        {
        }
        #endregion Ctor
    }
    #endregion Send PollOptionResponse Request and Response
}
