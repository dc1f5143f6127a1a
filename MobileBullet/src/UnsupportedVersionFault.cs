/*
 * A fault reporting the interface version the caller supplied, as an int, next to the required and
 * latest versions as InterfaceVersion values.
 */
using System.Runtime.Serialization;

namespace MobileBullet {
  [DataContract(Namespace = "mbws")]
  public class UnsupportedVersionFault {
    [DataMember] public int ProvidedInterfaceVersion { get; set; }
    [DataMember] public InterfaceVersion RequiredInterfaceVersion { get; set; }
    /// <summary>
    /// A public field rather than a property, but DataMember still serialises it.
    /// </summary>
    [DataMember] public InterfaceVersion LatestInterfaceVersion;
    public UnsupportedVersionFault() { }
    public UnsupportedVersionFault(int providedVersion, InterfaceVersion requiredVersion, InterfaceVersion latestInterfaceVersion) { ProvidedInterfaceVersion = providedVersion; RequiredInterfaceVersion = requiredVersion; LatestInterfaceVersion = latestInterfaceVersion; }
  }
}
