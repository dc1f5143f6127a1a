/*
 * Sends the device's manufacturer, model, operating system and OS version as a send request.
 */
using System;
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using ZenraRix;

namespace MobileBullet
{
  [DataContract(Namespace = "mbws", Name = "DeviceInfoReq")]
  public class SendDeviceInfoRequest : SendRequestBase
  {
    [DataMember(Name = "Manu")] public string Manufacturer { get; set; }
    [DataMember(Name = "Modl")] public string Model { get; set; }
    [DataMember(Name = "OS")] public string OperatingSystem { get; set; }
    [DataMember(Name = "Vers")] public string OSVersion { get; set; }

    public SendDeviceInfoRequest() { }
    /// <summary>
    /// The item Guid is always Guid.Empty and IsNew is always true, so every device-info send is
    /// tagged as a new item with no item identity.
    /// </summary>
    public SendDeviceInfoRequest(string manufacturer, string model, string operatingSystem, string osVersion, string hashkey, Guid clientGuid, int interfaceVersion) :
      base(Guid.Empty, true, hashkey, clientGuid, interfaceVersion)
    {
      Manufacturer = manufacturer;
      Model = model;
      OperatingSystem = operatingSystem;
      OSVersion = osVersion;
    }
  }
}
