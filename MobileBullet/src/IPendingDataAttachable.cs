/*
 * Extends pending data with the AttachTarget it belongs to and that target's id, both settable.
 */
using ZenraRix;
using System.ServiceModel;

namespace MobileBullet {
    internal interface IPendingDataAttachable : IPendingData {
        AttachTarget AttachedTo { get; set; }
        int AttachTargetId { get; set; }
    }
}
