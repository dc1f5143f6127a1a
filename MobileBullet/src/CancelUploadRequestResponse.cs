/*
 * Defines the messages for cancelling an upload. The request carries only the common send fields,
 * and the response adds a single flag, WasCancelled, both under the mbws contract namespace.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace MobileBullet
{
    #region CancelUpload Request and Response
    [DataContract(Namespace = "mbws")]
    public class CancelUploadRequest : SendRequestBase
    {
        #region Ctor
        public CancelUploadRequest()
        {
        }

        /// <summary>
        /// Passes true for the flag that the other send requests supply as isNew, so callers of
        /// this constructor never choose it.
        /// </summary>
        public CancelUploadRequest(Guid itemGuid, string hashkey, Guid clientGuid, int interfaceVersion)
            : base(itemGuid, true, hashkey, clientGuid, interfaceVersion)
        {
        }
        #endregion Ctor
    }

    [DataContract(Namespace = "mbws")]
    public class CancelUploadRequestResponse : ResponseBase
    {
        #region Response Properties
        [DataMember]
        public bool WasCancelled { get; set; }
        #endregion Response Properties

        #region Ctor
        public CancelUploadRequestResponse()
        {
        }
        #endregion Ctor
    }
    #endregion CancelUpload Request and Response
}
