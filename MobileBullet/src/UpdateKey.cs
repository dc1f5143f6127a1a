/*
 * Invalid comes first, so an UpdateKey left at its default value of 0 is Invalid.
 */
using Peltadex.Mobile;
using System.ServiceModel;

namespace MobileBullet {
    public enum UpdateKey {
        Invalid,
        Everything,
        ApiVersionNumbers,
        SendDeviceInfo,
    }
}
