// Stand-in for Xamarin.Mobile's Xamarin.Geolocation: the device's GPS answers with the position the host
// sets (Device.SetPosition). A request made before any fix waits for one until its timeout.
using System.Threading.Tasks;
using Android.Content;
using Android.Host;

namespace Xamarin.Geolocation
{
   public class Position
   {
      public Position() {}

      public double Latitude { get; set; }
      public double Longitude { get; set; }
      public double Accuracy { get; set; }
      public System.DateTimeOffset Timestamp { get; set; }
   }

   public class Geolocator
   {
      public Geolocator(Context context) {}

      /// <summary>Metres.</summary>
      public double DesiredAccuracy { get; set; } = 100;
      public bool IsGeolocationAvailable { get { return Device.GeolocationAvailable; } }
      /// <summary>The location provider answering (the device's built-in "gps").</summary>
      public string Provider { get { return Device.GeolocationProvider; } }

      /// <summary>The current fix; cancelled when none comes within timeout milliseconds.</summary>
      public Task<Position> GetPositionAsync(int timeout) { return Device.RequestPosition(timeout); }
   }
}
