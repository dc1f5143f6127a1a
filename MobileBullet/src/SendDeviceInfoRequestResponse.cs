/*
 * The reply to a device-info send, adding nothing to SendResponseBase's fields.
 */
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using ZenraRix;

namespace MobileBullet
{
  [DataContract(Namespace = "mbws", Name = "DeviceInfoResp")]
  public class SendDeviceInfoRequestResponse : SendResponseBase { }
}
