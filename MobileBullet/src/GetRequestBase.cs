/*
 * Adds a hashkey and a since-time to RequestBase. LastUpdate is stored as UTC ticks under "Since",
 * so only the instant survives, and unset ticks read back as tick zero.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet {
  [DataContract(Namespace = "mbws", Name = "GReq")]
  public class GetRequestBase : RequestBase {
    [DataMember(Name = "HKey")] public string Hashkey { get; set; }
    public DateTimeOffset LastUpdate { get { return new DateTimeOffset(LastUpdateTicks, TimeSpan.Zero); } set { LastUpdateTicks = value.UtcTicks; } }
    [DataMember(Name = "Since")] long LastUpdateTicks { get; set; }

    protected GetRequestBase() { }
    protected GetRequestBase(string hashkey, DateTimeOffset lastUpdate, int interfaceVersion) : base(interfaceVersion) { Hashkey = hashkey; LastUpdate = lastUpdate; }
  }
}
