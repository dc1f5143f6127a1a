/*
 * An empty version-query request, not derived from RequestBase, and its reply carrying the minimum
 * required version, the latest version and an upgrade link.
 */
using System.Runtime.Serialization;

namespace MobileBullet {
  [DataContract(Namespace = "mbws")]
  public class InterfaceVersionRequest { }

  [DataContract(Namespace = "mbws")]
  public class InterfaceVersionRequestResponse {
    [DataMember] public int MinimumRequiredVersion { get; set; }
    [DataMember] public int LatestInterfaceVersion { get; set; }
    [DataMember] public string UpgradeLink { get; set; }
  }
}
