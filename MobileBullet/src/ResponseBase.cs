/*
 * Response contracts. ResponseBase is empty, and SendResponseBase returns the server-assigned id,
 * a cancelled flag and the item Guid.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet {
  [DataContract(Namespace = "mbws", Name = "Resp")]
  public class ResponseBase { }

  [DataContract(Namespace = "mbws", Name = "SResp")]
  public class SendResponseBase : ResponseBase
  {
    [DataMember(Name = "SvrId")] public int SvrAssignedId { get; set; }
    [DataMember(Name = "Cand")] public bool WasCancelled { get; set; }
    /// <summary>
    /// Uses the same wire name "IGuid" as SendRequestBase.ItemGuid.
    /// </summary>
    [DataMember(Name = "IGuid")] public Guid ItemGuid { get; set; }

    protected SendResponseBase() { }
    protected SendResponseBase(int svrAssignedId, bool wasCancelled, Guid itemGuid)
    {
      SvrAssignedId = svrAssignedId;
      WasCancelled = wasCancelled;
      ItemGuid = itemGuid;
    }
  }
}
