/*
 * A get request that adds nothing to GetRequestBase; its constructor passes the hashkey,
 * last-update time and interface version straight through.
 */
using System;
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using ZenraRix;

namespace MobileBullet {
  [DataContract(Namespace = "mbws", Name = "EvReq")]
  public class EverythingRequest : GetRequestBase {
    public EverythingRequest() { }
    public EverythingRequest(string hashkey, DateTimeOffset lastUpdate, int interfaceVersion)
      : base(hashkey, lastUpdate, interfaceVersion) { }
  }
}
