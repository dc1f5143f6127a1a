using System;
using ZenraRix;
using System.ServiceModel;

namespace MobileBullet {
    /// <summary>
    /// Locally created data waiting for upload, stored as an entity of its own.
    /// </summary>
    internal interface IPendingData : IPendingDataCore, IEntity {
        // Type of the "super" domtype e.g. Attachment vs. PendingAttachment
        Type BaseDomType { get; }

        IPending.PendingDataType PendingDataType { get; set; }
        /// <summary>
        /// Null until the server has accepted the item and given it an id.
        /// </summary>
        int? SvrAssignedId { get; set; }
        /// <summary>
        /// Id of the earlier record this pending item replaces, if any; Superseded exposes that
        /// record.
        /// </summary>
        int? SupersededId { get; set; }
        MobileBaseData Superseded { get; }
    }
}
