// Stand-in for Mono.Android's Android.OS (handler on the main loop, bundles, parcels, build info, storage
// state, wake locks, clocks), Android.Util (logcat, display metrics), Android.Text, Android.Provider's
// media store names and Android.Database's cursor, as far as the app calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Host;

namespace Android.OS
{
   /// <summary>
   /// Imitates the listed Android classes with fixed or host-backed values: parcels hold values in
   /// a queue rather than bytes, handlers always post to the main loop, and wake locks keep nothing
   /// awake.
   /// </summary>
   public interface IBinder : Android.Runtime.IJavaObject
   {
   }

   [Flags]
   public enum ParcelableWriteFlags
   {
      None = 0,
      ReturnValue = 1,
   }

   public interface IParcelable : Android.Runtime.IJavaObject
   {
      int DescribeContents();
      void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
   }

   public interface IParcelableCreator : Android.Runtime.IJavaObject
   {
      Java.Lang.Object CreateFromParcel(Parcel source);
      Java.Lang.Object[] NewArray(int size);
   }

   /// <summary>Values written are read back in the same order.</summary>
   public sealed class Parcel : Java.Lang.Object
   {
      /// <summary>
      /// A queue reads values back without rewinding, whereas an Android Parcel needs
      /// setDataPosition(0) before it reads what was written.
      /// </summary>
      private readonly Queue<object> m_values = new Queue<object>();

      private Parcel() {}

      public static Parcel Obtain() { return new Parcel(); }
      public void WriteInt(int val) { m_values.Enqueue(val); }
      public int ReadInt() { return m_values.Count == 0 ? 0 : (int)m_values.Dequeue(); }
   }

   public sealed class Bundle : Java.Lang.Object, IParcelable
   {
      internal readonly Dictionary<string, object> m_map = new Dictionary<string, object>();

      public ICollection<string> KeySet() { return m_map.Keys.ToList(); }

      /// <summary>The value as a Java object: a string comes back as a Java string, a number as its boxed value.</summary>
      public Java.Lang.Object Get(string key)
      {
         object v;
         if(!m_map.TryGetValue(key, out v) || v == null)
            return null;
         return v as Java.Lang.Object ?? (v is string s ? (Java.Lang.Object)s : new Java.Lang.Boxed(v));
      }

      public string GetString(string key) { return m_map.TryGetValue(key, out var v) ? v as string : null; }
      public Java.Lang.Object GetParcelable(string key) { return m_map.TryGetValue(key, out var v) ? v as Java.Lang.Object : null; }
      public void PutString(string key, string value) { m_map[key] = value; }
      public void PutParcelable(string key, IParcelable value) { m_map[key] = value; }

      public override string ToString() { return "Bundle[{" + string.Join(", ", m_map.Select(kv => kv.Key + "=" + kv.Value)) + "}]"; }

      public int DescribeContents() { return 0; }
      /// <summary>
      /// Throws, whereas an Android Bundle writes its map to the parcel.
      /// </summary>
      public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { throw new NotSupportedException(); }
   }

   /// <summary>Runs work on the main thread's loop.</summary>
   public class Handler : Java.Lang.Object
   {
      /// <summary>
      /// Posts to the main loop whichever thread created the handler, whereas an Android Handler
      /// uses the looper of the thread that created it.
      /// </summary>
      public bool Post(Action action)
      {
         MainLoop.Post(action, 0);
         return true;
      }

      public bool PostDelayed(Action action, long delayMillis)
      {
         MainLoop.Post(action, delayMillis);
         return true;
      }
   }

   public enum BuildVersionCodes
   {
      Froyo = 8,
      Gingerbread = 9,
      GingerbreadMr1 = 10,
      Honeycomb = 11,
   }

   /// <summary>The device's build: a Gingerbread (2.3.3) handset, as the app was written for.</summary>
   public sealed class Build : Java.Lang.Object
   {
      public static string Manufacturer { get { return "generic"; } }
      public static string Model { get { return "Android stand-in"; } }

      public sealed class VERSION : Java.Lang.Object
      {
         public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.GingerbreadMr1; } }
         public static string Release { get { return "2.3.3"; } }
      }
   }

   /// <summary>Method tracing and allocation counting need the Dalvik VM; here they do nothing.</summary>
   public sealed class Debug : Java.Lang.Object
   {
      public static void StartAllocCounting() {}
      public static void StopAllocCounting() {}
      public static void StartMethodTracing(string traceName) {}
      public static void StopMethodTracing() {}
   }

   public sealed class Environment : Java.Lang.Object
   {
      public const string MediaMounted = "mounted";
      public const string MediaRemoved = "removed";

      /// <summary>
      /// Only two states here; Android also reports others, such as unmounted, shared or read-only.
      /// </summary>
      public static string ExternalStorageState { get { return Device.ExternalStorageMounted ? MediaMounted : MediaRemoved; } }
   }

   public sealed class Process : Java.Lang.Object
   {
      public static int MyPid() { return System.Environment.ProcessId; }
   }

   public sealed class SystemClock : Java.Lang.Object
   {
      /// <summary>Milliseconds since the device started.</summary>
      public static long ElapsedRealtime() { return MainLoop.Now; }
   }

   [Flags]
   public enum WakeLockFlags
   {
      Partial = 1,
   }

   public class PowerManager : Java.Lang.Object
   {
      internal PowerManager() {}

      public static PowerManager FromContext(Android.Content.Context context) { return (PowerManager)context.GetSystemService(Android.Content.Context.PowerService); }

      /// <summary>
      /// The flags and tag are ignored; the lock only tracks a count.
      /// </summary>
      public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) { return new WakeLock(); }

      /// <summary>Reference counted, as Android's: held while acquired more often than released.</summary>
      public sealed class WakeLock : Java.Lang.Object
      {
         private int m_count;

         internal WakeLock() {}

         public bool IsHeld { get { lock(this) return m_count > 0; } }
         public void Acquire() { lock(this) m_count++; }

         public void Release()
         {
            lock(this)
            {
               // Android throws a RuntimeException naming the tag here, not an
               // InvalidOperationException.
               if(m_count == 0)
                  throw new InvalidOperationException("WakeLock under-locked");
               m_count--;
            }
         }
      }
   }
}

namespace Android.Util
{
   public enum ComplexUnitType
   {
      Px = 0,
      Dip = 1,
      Sp = 2,
      Pt = 3,
      In = 4,
      Mm = 5,
   }

   public interface IAttributeSet : Android.Runtime.IJavaObject
   {
   }

   public class DisplayMetrics : Java.Lang.Object
   {
      public float Density { get; set; }
      public float ScaledDensity { get; set; }
      public float Xdpi { get; set; }
      public int HeightPixels { get; set; }
      public int WidthPixels { get; set; }

      internal void CopyTo(DisplayMetrics m)
      {
         m.Density = Density; m.ScaledDensity = ScaledDensity; m.Xdpi = Xdpi;
         m.HeightPixels = HeightPixels; m.WidthPixels = WidthPixels;
      }
   }

   public class TypedValue : Java.Lang.Object
   {
      public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
      {
         switch(unit)
         {
            case ComplexUnitType.Dip: return value * metrics.Density;
            case ComplexUnitType.Sp:  return value * metrics.ScaledDensity;
            case ComplexUnitType.Pt:  return value * metrics.Xdpi / 72f;
            case ComplexUnitType.In:  return value * metrics.Xdpi;
            case ComplexUnitType.Mm:  return value * metrics.Xdpi / 25.4f;
            default:                  return value;
         }
      }
   }

   /// <summary>The device log (logcat): lines go to the data dir's "logcat" file.</summary>
   public sealed class Log : Java.Lang.Object
   {
      private static readonly object s_lock = new object();

      private static int Write(char level, string tag, string msg)
      {
         string line = DateTime.Now.ToString("MM-dd HH:mm:ss.fff") + " " + level + "/" + tag + ": " + msg + "\n";
         lock(s_lock)
            if(Device.DataDir != null)
               File.AppendAllText(Path.Combine(Device.DataDir, "logcat"), line);
         return line.Length;
      }

      /// <summary>What "logcat -d -tN -fPATH" writes: the last lines of the log.</summary>
      internal static void Dump(string path, int lines)
      {
         string log = Path.Combine(Device.DataDir, "logcat");
         lock(s_lock)
         {
            string[] all = File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            File.WriteAllLines(path, all.Skip(Math.Max(0, all.Length - lines)));
         }
      }

      public static int Debug(string tag, string msg) { return Write('D', tag, msg); }
      public static int Info(string tag, string msg) { return Write('I', tag, msg); }
      public static int Warn(string tag, string msg) { return Write('W', tag, msg); }
      public static int Error(string tag, string msg) { return Write('E', tag, msg); }
   }
}

namespace Android.Text
{
   [Flags]
   public enum InputTypes
   {
      ClassText = 1,
      ClassNumber = 2,
      TextVariationEmailAddress = 32,
      TextVariationPassword = 128,
      TextFlagCapSentences = 16384,
      TextFlagAutoCorrect = 32768,
      TextFlagAutoComplete = 65536,
      TextFlagMultiLine = 131072,
   }

   public class TextChangedEventArgs : EventArgs
   {
      public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
      {
         Text = text; Start = start; BeforeCount = before; AfterCount = after;
      }

      public IEnumerable<char> Text { get; private set; }
      public int Start { get; private set; }
      public int BeforeCount { get; private set; }
      public int AfterCount { get; private set; }
   }

   public class TextUtils : Java.Lang.Object
   {
      public sealed class TruncateAt : Java.Lang.Object
      {
         private readonly string m_name;
         private TruncateAt(string name) { m_name = name; }
         public static TruncateAt End { get; } = new TruncateAt("END");
         public override string ToString() { return m_name; }
      }
   }

   /// <summary>Html.FromHtml gives the text the markup shows (links and styles are not kept).</summary>
   public class Html : Java.Lang.Object
   {
      public static Java.Lang.ICharSequence FromHtml(string source) { return new Java.Lang.String(Android.Webkit.HtmlText.ToText(source)); }
   }
}

namespace Android.Text.Format
{
   public class Formatter : Java.Lang.Object
   {
      /// <summary>The address's low byte comes first, as Android stores IPv4 addresses.</summary>
      public static string FormatIpAddress(int ipv4Address)
      {
         return (ipv4Address & 0xff) + "." + ((ipv4Address >> 8) & 0xff) + "." + ((ipv4Address >> 16) & 0xff) + "." + ((ipv4Address >> 24) & 0xff);
      }
   }
}

namespace Android.Text.Method
{
   public interface ITransformationMethod : Android.Runtime.IJavaObject
   {
   }

   public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
   {
      public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
   }
}

namespace Android.Provider
{
   public enum ThumbnailKind
   {
      MiniKind = 1,
      FullScreenKind = 2,
      MicroKind = 3,
   }

   public sealed class MediaStore : Java.Lang.Object
   {
      public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
      public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
      public const string ExtraOutput = "output";
      public const string ExtraVideoQuality = "android.intent.extra.videoQuality";

      public sealed class Audio : Java.Lang.Object
      {
         public sealed class Media : Java.Lang.Object
         {
            public const string ActionRecordSound = "android.provider.MediaStore.RECORD_SOUND";
            public static Android.Net.Uri ExternalContentUri { get { return Android.Net.Uri.Parse("content://media/external/audio/media"); } }
         }
      }

      public sealed class Images : Java.Lang.Object
      {
         public static class ImageColumns
         {
            public const string Data = "_data";
            public const string Title = "title";
         }

         public sealed class Media : Java.Lang.Object
         {
            public static Android.Net.Uri ExternalContentUri { get { return Android.Net.Uri.Parse("content://media/external/images/media"); } }
         }
      }

      public sealed class Video : Java.Lang.Object
      {
         public sealed class Media : Java.Lang.Object
         {
            public static Android.Net.Uri ExternalContentUri { get { return Android.Net.Uri.Parse("content://media/external/video/media"); } }
         }
      }
   }
}

namespace Android.Database
{
   public interface ICursor : Android.Runtime.IJavaObject
   {
      bool MoveToFirst();
      int GetColumnIndex(string columnName);
      string GetString(int columnIndex);
   }

   /// <summary>A cursor over one row of the media store.</summary>
   internal sealed class RowCursor : Java.Lang.Object, ICursor
   {
      private readonly string[] m_columns;
      private readonly Dictionary<string, string> m_row;
      private bool m_onRow;

      public RowCursor(string[] columns, Dictionary<string, string> row)
      {
         m_columns = columns;
         m_row = row;
      }

      public bool MoveToFirst() { return m_onRow = true; }
      public int GetColumnIndex(string columnName) { return Array.IndexOf(m_columns, columnName); }

      public string GetString(int columnIndex)
      {
         // Android throws CursorIndexOutOfBoundsException; here it is an IndexOutOfRangeException
         // that carries that name as its message.
         if(!m_onRow || columnIndex < 0 || columnIndex >= m_columns.Length)
            throw new IndexOutOfRangeException("CursorIndexOutOfBoundsException");
         return m_row.TryGetValue(m_columns[columnIndex], out var v) ? v : null;
      }
   }
}

// Namespaces the app's files import without using a type from them.
namespace Android.Locations { internal static class NamespaceMarker {} }
namespace Android.Preferences { internal static class NamespaceMarker {} }
namespace Android.Text.Util { internal static class NamespaceMarker {} }
namespace Android.Views.Animations { internal static class NamespaceMarker {} }
namespace Xamarin.Mobile { internal static class NamespaceMarker {} }
