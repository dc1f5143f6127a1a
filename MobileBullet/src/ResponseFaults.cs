/*
 * Two empty fault contracts that carry no data, only their type.
 */
using System.Runtime.Serialization;

namespace MobileBullet {
  [DataContract(Namespace = "mbws")]
  public class GeneralFault { }

  [DataContract(Namespace = "mbws")]
  public class ExplainedFault { }
}
