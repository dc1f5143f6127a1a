// Stand-in for Mono.Android's Android.Net and Android.Net.Wifi: URIs, and the device's network state
// (a Wi-Fi connection the host turns on and off with Device.NetworkConnected; no mobile data). Wi-Fi
// addresses are this machine's.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Android.Content;
using Android.Host;

namespace Android.Net
{
   /// <summary>
   /// URIs are parsed from their text alone and never parcelled (WriteToParcel throws, where
   /// Android writes the URI), and the network state has no connecting stage.
   /// </summary>
   public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
   {
      public abstract string Scheme { get; }
      /// <summary>The decoded path ("/a b" for "file:///a%20b"); null for an opaque URI such as "mailto:x".</summary>
      public abstract string Path { get; }

      public static Uri Parse(string uriString) { return new StringUri(uriString); }

      public static Uri FromFile(Java.IO.File file) { return new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri); }

      public int DescribeContents() { return 0; }
      public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags) { throw new NotSupportedException(); }

      private sealed class StringUri : Uri
      {
         private readonly string m_text;
         public StringUri(string text) { m_text = text; }

         public override string Scheme
         {
            get
            {
               int colon = m_text.IndexOf(':');
               return colon > 0 && m_text.Take(colon).All(c => char.IsLetterOrDigit(c) || c == '+' || c == '-' || c == '.') ? m_text.Substring(0, colon) : null;
            }
         }

         public override string Path
         {
            get
            {
               string rest = Scheme == null ? m_text : m_text.Substring(Scheme.Length + 1);
               if(Scheme != null && !rest.StartsWith("/"))
                  return null;
               if(rest.StartsWith("//"))
               {
                  int slash = rest.IndexOf('/', 2);
                  rest = slash < 0 ? "" : rest.Substring(slash);
               }
               int end = rest.IndexOfAny(new[] { '?', '#' });
               return System.Uri.UnescapeDataString(end < 0 ? rest : rest.Substring(0, end));
            }
         }

         public override string ToString() { return m_text; }
      }
   }

   public enum ConnectivityType
   {
      Mobile = 0,
      Wifi = 1,
   }

   public class NetworkInfo : Java.Lang.Object
   {
      internal NetworkInfo(ConnectivityType type, bool connected) { Type = type; IsConnected = connected; }

      public ConnectivityType Type { get; private set; }
      public bool IsConnected { get; private set; }
      public bool IsConnectedOrConnecting { get { return IsConnected; } }
   }

   public class ConnectivityManager : Java.Lang.Object
   {
      public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

      internal ConnectivityManager() {}

      public static ConnectivityManager FromContext(Context context) { return (ConnectivityManager)context.GetSystemService(Context.ConnectivityService); }

      public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
      {
         return new NetworkInfo(networkType, networkType == ConnectivityType.Wifi && Device.NetworkConnected);
      }

      /// <summary>The Wi-Fi network while connected, else null.</summary>
      public NetworkInfo ActiveNetworkInfo { get { return Device.NetworkConnected ? GetNetworkInfo(ConnectivityType.Wifi) : null; } }
   }

   public class DhcpInfo : Java.Lang.Object
   {
      internal DhcpInfo() {}

      /// <summary>Addresses with the first byte lowest, as Android keeps them; 0 while Wi-Fi is off.</summary>
      public int IpAddress { get; internal set; }
      public int Gateway { get; internal set; }
   }
}

namespace Android.Net.Wifi
{
   public class WifiManager : Java.Lang.Object
   {
      internal WifiManager() {}

      public static WifiManager FromContext(Context context) { return (WifiManager)context.GetSystemService(Context.WifiService); }

      /// <summary>This machine's first active IPv4 interface (not loopback) and its gateway.</summary>
      public DhcpInfo DhcpInfo
      {
         get
         {
            var info = new DhcpInfo();
            if(!Device.NetworkConnected)
               return info;
            foreach(NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
               // Interfaces of any type count, not only wireless ones, so a wired adapter can
               // supply the Wi-Fi address.
               if(ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                  continue;
               IPInterfaceProperties p = ni.GetIPProperties();
               var addr = p.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
               if(addr == null)
                  continue;
               // BitConverter reads the bytes in host order, so the first address byte lands in
               // the lowest bits, as the summary says, only on a little-endian host.
               info.IpAddress = BitConverter.ToInt32(addr.Address.GetAddressBytes(), 0);
               var gw = p.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork);
               info.Gateway = gw == null ? 0 : BitConverter.ToInt32(gw.Address.GetAddressBytes(), 0);
               break;
            }
            return info;
         }
      }
   }
}
