/*
 * Data-contract enum in the "mbws" namespace giving the minimum and latest app interface versions.
 * Both equal 44, so a value of 44 matches either name.
 */
using System.Runtime.Serialization;

namespace MobileBullet
{
    [DataContract(Namespace = "mbws")]
    public enum InterfaceVersion
    {
        [EnumMember]
        MinimumRequiredMobileAppInterfaceVersion = 44,
        [EnumMember]
        LatestMobileAppInterfaceVersion = 44
    };
}
