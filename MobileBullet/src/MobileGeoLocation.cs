/*
 * Keeps a position fix (coordinates, altitude, accuracies, heading, speed and time) that is
 * attached to another entity through MobileAttachableData. The copy constructor passes the
 * source's AttachedTo and AttachTargetId to the base so the link is kept. PendingType names
 * PendingGeoLocation as the type for a pending copy, and IsPending is true only for instances of
 * that type.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Schema;
using System.Xml.Serialization;

using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;

using ZenraRix;

namespace MobileBullet {
[DataContract(Namespace="mbws")]
public class MobileGeoLocation : MobileAttachableData, IPending.IHasPendingType, ZenraRix.IGeoLocation, ZenraRix.IAttachable, ZenraRix.IEntity {
[DataMember(Name="Acc")]
public double Accuracy { get; set; }
[DataMember(Name="Alt")]
public double Altitude { get; set; }
[DataMember(Name="AAcc")]
public double AltitudeAccuracy { get; set; }
[DataMember(Name="Hd")]
public double Heading { get; set; }
[DataMember(Name="Lat")]
public double Latitude { get; set; }
[DataMember(Name="Long")]
public double Longitude { get; set; }
[DataMember(Name="Spd")]
public double Speed { get; set; }
/// <summary>
/// Stored as UTC ticks, so the offset is dropped and the value is read back at +00:00.
/// </summary>
public DateTimeOffset Timestamp { get{ return new DateTimeOffset(TimestampTicks, new TimeSpan (0));} set{ TimestampTicks=value.UtcTicks; }}
[DataMember(Name="TS")]
private long TimestampTicks { get; set; }
/// <summary>
/// A new fix has every number at zero and Constants.SqlMinTime as its time.
/// </summary>
public MobileGeoLocation() : this(0, 0, 0, 0, 0, 0, 0, Constants.SqlMinTime) {}
/// <summary>
/// Passes -1 to the base, the same value the parameterless constructors of the other records use.
/// </summary>
public MobileGeoLocation (double accuracy, double altitude, double altitudeAccuracy, double heading, double latitude, double longitude, double speed, DateTimeOffset timestamp) : base(-1) {
this.Accuracy = accuracy;
this.Altitude = altitude;
this.AltitudeAccuracy = altitudeAccuracy;
this.Heading = heading;
this.Latitude = latitude;
this.Longitude = longitude;
this.Speed = speed;
this.Timestamp = timestamp;
}
public MobileGeoLocation (ZenraRix.IGeoLocation geo) : base (geo.AttachedTo, geo.AttachTargetId, geo) {
Accuracy = geo.Accuracy;
Altitude = geo.Altitude;
AltitudeAccuracy = geo.AltitudeAccuracy;
Heading = geo.Heading;
Latitude = geo.Latitude;
Longitude = geo.Longitude;
Speed = geo.Speed;
Timestamp = geo.Timestamp;
}
public override string CacheKey { get { return "mgl" + this.Id; } }
public Type PendingType { get{ return typeof(PendingGeoLocation); } }
/// <summary>
/// Checks the runtime type, so it is true for PendingGeoLocation and any subclass of it.
/// </summary>
public bool IsPending { get { return this is PendingGeoLocation; }}
public override string ToString () { return string.Format("[{0}] Long:{1} Lat:{2}", Id, Longitude, Latitude); }
}
}
