/*
 * Base request contracts. Every request carries InterfaceVersion as "API", and send requests add
 * the item's Guid, whether the item is new, a hashkey and the client's Guid.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet
{
  [DataContract(Namespace = "mbws", Name = "Req")]
  public class RequestBase
  {
    [DataMember(Name = "API")] public int InterfaceVersion { get; set; }
    protected RequestBase() { }
    protected RequestBase(int interfaceVersion) { InterfaceVersion = interfaceVersion; }
  }

  [DataContract(Namespace = "mbws", Name = "SReq")]
  public class SendRequestBase : RequestBase
  {
    [DataMember(Name = "IGuid")] public Guid ItemGuid { get; set; }
    [DataMember(Name = "IsNew")] public bool IsNew { get; set; }
    [DataMember(Name = "HKey")] public string Hashkey { get; set; }
    [DataMember(Name = "CGuid")] public Guid ClientGuid { get; set; }

    protected SendRequestBase() { }
    /// <summary>
    /// Sets all four send fields and passes the version on to RequestBase; the protected
    /// parameterless constructors leave these fields at their defaults.
    /// </summary>
    protected SendRequestBase(Guid itemGuid, bool isNew, string hashkey, Guid clientGuid, int interfaceVersion) : base(interfaceVersion)
    {
      Hashkey = hashkey;
      ClientGuid = clientGuid;
      ItemGuid = itemGuid;
      IsNew = isNew;
    }
  }
}
