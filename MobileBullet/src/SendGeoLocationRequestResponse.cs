/*
 * Defines the message pair for sending one geolocation record. The request wraps a
 * MobileGeoLocation together with the common send fields. The response adds nothing to
 * SendResponseBase, whose constructor receives the server-assigned id, the cancellation flag and
 * the item GUID.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace MobileBullet
{
    #region SendGeoLocation Request and Response
    [DataContract(Namespace = "mbws")]
    public class SendGeoLocationRequest : SendRequestBase
    {
        #region Request Properties
        [DataMember]
        public MobileGeoLocation GeoLocation { get; set; }
        #endregion Request Properties

        #region Ctor
        public SendGeoLocationRequest()
        {
        }

        /// <summary>
        /// Unlike the cancel and attachment requests, this request lets the caller choose isNew and
        /// passes it straight to the base constructor.
        /// </summary>
        public SendGeoLocationRequest(MobileGeoLocation geo, Guid itemGuid, bool isNew, string hashkey, Guid clientGuid, int interfaceVersion)
            : base(itemGuid, isNew, hashkey, clientGuid, interfaceVersion)
        {
            GeoLocation = geo;
        }
        #endregion Ctor
    }

    [DataContract(Namespace = "mbws")]
    public class SendGeoLocationRequestResponse : SendResponseBase
    {
        #region Ctor
        public SendGeoLocationRequestResponse()
        {
        }

        public SendGeoLocationRequestResponse(int svrAssignedId, bool wasCancelled, Guid itemGuid)
            : base(svrAssignedId, wasCancelled, itemGuid)
        {
        }
        #endregion Ctor
    }
    #endregion SendGeoLocation Request and Response
}
