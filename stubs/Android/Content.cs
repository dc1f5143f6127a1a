// Stand-in for Mono.Android's Android.Content (Context, Intent, Bundle's users, broadcast receivers,
// shared preferences, the content resolver over the device's media store), Android.Content.PM (the
// package manager answering from the app's AndroidManifest.xml) and Android.Content.Res (resources
// loaded from the app's Resources folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;

namespace Android.Content
{
   [Flags]
   public enum ActivityFlags
   {
      ClearTop = 0x4000000,
      SingleTop = 0x20000000,
      NewTask = 0x10000000,
   }

   public enum FileCreationMode
   {
      Private = 0,
   }

   public enum DialogButtonType
   {
      Positive = -1,
      Negative = -2,
      Neutral = -3,
   }

   public interface IDialogInterface : Android.Runtime.IJavaObject
   {
      void Dismiss();
      void Cancel();
   }

   public class ActivityNotFoundException : Java.Lang.Exception
   {
      public ActivityNotFoundException(string message) : base(message) {}
   }

   public class DialogClickEventArgs : EventArgs
   {
      public DialogClickEventArgs(int which) { Which = which; }
      public int Which { get; private set; }
   }

   public abstract class Context : Java.Lang.Object
   {
      public const string AlarmService = "alarm";
      public const string ConnectivityService = "connectivity";
      public const string InputMethodService = "input_method";
      public const string LayoutInflaterService = "layout_inflater";
      public const string NotificationService = "notification";
      public const string PowerService = "power";
      public const string WifiService = "wifi";
      public const string WindowService = "window";

      public virtual Context ApplicationContext { get { return (Context)Device.Application ?? this; } }
      public virtual ContentResolver ContentResolver { get { return Device.m_contentResolver; } }
      public virtual PackageManager PackageManager { get { return Device.m_packageManager; } }
      public virtual Resources Resources { get { return Device.m_resources; } }
      public virtual Resources.Theme Theme { get { return Device.m_resources.m_theme; } }
      public virtual string PackageName { get { return Device.Manifest.Package; } }

      /// <summary>The app's cache folder on the external storage (created on first use).</summary>
      public virtual Java.IO.File ExternalCacheDir
      {
         get
         {
            string dir = Path.Combine(Device.ExternalStorageDir, "Android", "data", PackageName, "cache");
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
         }
      }

      public virtual Java.Lang.Object GetSystemService(string name) { return Device.GetSystemService(name, this); }

      /// <summary>
      /// The mode is ignored here, and each name maps to one instance shared by every context until
      /// Forget clears it.
      /// </summary>
      public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return SharedPreferences.Get(name); }

      /// <summary>As on Android, only an activity may start one without ActivityFlags.NewTask.</summary>
      public virtual void StartActivity(Intent intent)
      {
         // This stub throws InvalidOperationException, where Android throws an
         // AndroidRuntimeException with this message.
         if((intent.Flags & ActivityFlags.NewTask) == 0)
            throw new InvalidOperationException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
         Device.StartActivity(intent, null, -1);
      }

      public virtual ComponentName StartService(Intent service) { return Device.StartService(service); }
      public virtual void SendBroadcast(Intent intent) { Device.SendBroadcast(intent); }
      public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { return Device.RegisterReceiver(receiver, filter); }
      public virtual void UnregisterReceiver(BroadcastReceiver receiver) { Device.UnregisterReceiver(receiver); }
   }

   public class ContextWrapper : Context
   {
   }

   public class ComponentName : Java.Lang.Object
   {
      public ComponentName(string pkg, string cls)
      {
         PackageName = pkg;
         ClassName = cls;
      }

      public string PackageName { get; private set; }
      public string ClassName { get; private set; }
   }

   public class Intent : Java.Lang.Object, IParcelable
   {
      public const string ActionChooser = "android.intent.action.CHOOSER";
      public const string ActionMain = "android.intent.action.MAIN";
      public const string ActionPick = "android.intent.action.PICK";
      public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
      public const string ActionView = "android.intent.action.VIEW";
      public const string CategoryLauncher = "android.intent.category.LAUNCHER";
      public const string ExtraCc = "android.intent.extra.CC";
      public const string ExtraEmail = "android.intent.extra.EMAIL";
      public const string ExtraIntent = "android.intent.extra.INTENT";
      public const string ExtraStream = "android.intent.extra.STREAM";
      public const string ExtraSubject = "android.intent.extra.SUBJECT";
      public const string ExtraText = "android.intent.extra.TEXT";
      public const string ExtraTitle = "android.intent.extra.TITLE";

      private Bundle m_extras;

      public Intent() {}
      public Intent(string action) { Action = action; }
      public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
      /// <summary>
      /// The component is kept as the Type itself rather than a ComponentName as in the Android
      /// binding, and the context is ignored.
      /// </summary>
      public Intent(Context packageContext, Type type) { Component = type; }

      public string Action { get; set; }
      public Android.Net.Uri Data { get; set; }
      public string Type { get; private set; }
      public string Package { get; private set; }
      public ActivityFlags Flags { get; private set; }
      /// <summary>The class the intent names (explicit intent), or null.</summary>
      public Type Component { get; private set; }
      /// <summary>Null until an extra is put, as on Android.</summary>
      public Bundle Extras { get { return m_extras; } }

      private Bundle E { get { return m_extras ?? (m_extras = new Bundle()); } }

      public Intent PutExtra(string name, string value) { E.m_map[name] = value; return this; }
      public Intent PutExtra(string name, string[] value) { E.m_map[name] = value; return this; }
      public Intent PutExtra(string name, int value) { E.m_map[name] = value; return this; }
      public Intent PutExtra(string name, IParcelable value) { E.m_map[name] = value; return this; }
      public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { E.m_map[name] = value; return this; }
      public bool HasExtra(string name) { return m_extras != null && m_extras.m_map.ContainsKey(name); }
      public string GetStringExtra(string name) { return m_extras == null ? null : m_extras.GetString(name); }

      public Intent SetClass(Context packageContext, Type cls) { Component = cls; return this; }
      public Intent SetPackage(string packageName) { Package = packageName; return this; }
      /// <summary>
      /// Unlike Android's setType, this leaves Data as it was; Android clears the data when a type
      /// is set.
      /// </summary>
      public Intent SetType(string type) { Type = type; return this; }
      public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
      public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

      public static Intent CreateChooser(Intent target, string title)
      {
         return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
      }

      public override string ToString()
      {
         var parts = new List<string>();
         if(Action != null) parts.Add("act=" + Action);
         if(Data != null) parts.Add("dat=" + Data);
         if(Type != null) parts.Add("typ=" + Type);
         if(Package != null) parts.Add("pkg=" + Package);
         if(Component != null) parts.Add("cmp=" + Component.FullName);
         if(m_extras != null) parts.Add("extras=" + m_extras);
         return "Intent { " + string.Join(" ", parts) + " }";
      }

      public int DescribeContents() { return 0; }
      /// <summary>
      /// Writing an intent to a parcel throws here, where Android flattens it.
      /// </summary>
      public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { throw new NotSupportedException(); }
   }

   public class IntentFilter : Java.Lang.Object
   {
      internal readonly List<string> m_actions = new List<string>();

      public void AddAction(string action) { m_actions.Add(action); }
   }

   public abstract class BroadcastReceiver : Java.Lang.Object
   {
      public abstract void OnReceive(Context context, Intent intent);

      public Result ResultCode { get; private set; }

      /// <summary>
      /// Only the code is kept; data and extras are dropped, unlike Android, where the sender of an
      /// ordered broadcast sees all three.
      /// </summary>
      public void SetResult(Result code, string data, Bundle extras) { ResultCode = code; }
   }

   [AttributeUsage(AttributeTargets.Class)]
   public sealed class BroadcastReceiverAttribute : Attribute
   {
      public string Permission { get; set; }
   }

   public class ContentValues : Java.Lang.Object
   {
      internal readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

      public ContentValues(int size) {}
      public void Put(string key, string value) { m_values[key] = value; }
   }

   /// <summary>
   /// Resolves file:// paths and the device's media store: Insert adds a media row backed by a new file
   /// on the external storage; Query answers its _data (path) and title columns.
   /// </summary>
   public class ContentResolver : Java.Lang.Object
   {
      private readonly Dictionary<string, Dictionary<string, string>> m_rows = new Dictionary<string, Dictionary<string, string>>();
      private int m_nextId = 1;

      internal ContentResolver() {}

      public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
      {
         lock(m_rows)
         {
            string kind = url.Path.Contains("/video/") ? "video" : url.Path.Contains("/audio/") ? "audio" : "images";
            string title = values.m_values.TryGetValue(Android.Provider.MediaStore.Images.ImageColumns.Title, out var t) ? t : Guid.NewGuid().ToString();
            string ext = kind == "video" ? ".mp4" : kind == "audio" ? ".3gp" : ".jpg";
            string dir = Path.Combine(Device.ExternalStorageDir, kind == "audio" ? "Music" : "DCIM");
            Directory.CreateDirectory(dir);
            var row = new Dictionary<string, string>(values.m_values);
            row[Android.Provider.MediaStore.Images.ImageColumns.Data] = Path.Combine(dir, title + ext);
            string uri = url + "/" + m_nextId++;
            m_rows[uri] = row;
            return Android.Net.Uri.Parse(uri);
         }
      }

      /// <summary>
      /// Selection, its arguments and the sort order are ignored. The URI must name one row made by
      /// Insert or AddExisting, or the result is null. The media store would instead filter a whole
      /// table by the selection.
      /// </summary>
      public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
      {
         lock(m_rows)
         {
            Dictionary<string, string> row;
            if(!m_rows.TryGetValue(uri.ToString(), out row))
               return null;
            return new Android.Database.RowCursor(projection ?? row.Keys.ToArray(), row);
         }
      }

      public Stream OpenInputStream(Android.Net.Uri uri)
      {
         if(uri.Scheme == "file")
            return new FileStream(uri.Path, FileMode.Open, FileAccess.Read, FileShare.Read);
         if(uri.Scheme == "content")
         {
            using(var c = Query(uri, new[] { Android.Provider.MediaStore.Images.ImageColumns.Data }, null, null, null))
               if(c != null && c.MoveToFirst())
                  return new FileStream(c.GetString(0), FileMode.Open, FileAccess.Read, FileShare.Read);
         }
         throw new Java.IO.FileNotFoundException("No content provider: " + uri);
      }

      /// <summary>Adds a media row for an existing file (what the gallery app holds); used by the media picker stand-in.</summary>
      internal Android.Net.Uri AddExisting(Android.Net.Uri table, string path)
      {
         lock(m_rows)
         {
            string uri = table + "/" + m_nextId++;
            m_rows[uri] = new Dictionary<string, string> { { Android.Provider.MediaStore.Images.ImageColumns.Data, path }, { Android.Provider.MediaStore.Images.ImageColumns.Title, Path.GetFileNameWithoutExtension(path) } };
            return Android.Net.Uri.Parse(uri);
         }
      }
   }

   public interface ISharedPreferences : Android.Runtime.IJavaObject
   {
      int GetInt(string key, int defValue);
      string GetString(string key, string defValue);
      ISharedPreferencesEditor Edit();
   }

   public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
   {
      ISharedPreferencesEditor PutInt(string key, int value);
      ISharedPreferencesEditor PutString(string key, string value);
      bool Commit();
   }

   /// <summary>
   /// Preferences kept in the data dir's shared_prefs/NAME.xml in Android's format; one instance per name,
   /// Commit writes the file before returning.
   /// </summary>
   internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
   {
      private static readonly Dictionary<string, SharedPreferences> s_all = new Dictionary<string, SharedPreferences>();
      private readonly Dictionary<string, object> m_map = new Dictionary<string, object>();
      private readonly string m_file;

      public static SharedPreferences Get(string name)
      {
         lock(s_all)
         {
            SharedPreferences p;
            if(!s_all.TryGetValue(name, out p))
               s_all[name] = p = new SharedPreferences(Path.Combine(Device.DataDir, "shared_prefs", name + ".xml"));
            return p;
         }
      }

      public static void Forget() { lock(s_all) s_all.Clear(); }

      private SharedPreferences(string file)
      {
         m_file = file;
         if(!File.Exists(file))
            return;
         foreach(XElement e in XDocument.Load(file).Root.Elements())
            m_map[(string)e.Attribute("name")] = e.Name == "int" ? (object)(int)e.Attribute("value") : e.Value;
      }

      public int GetInt(string key, int defValue) { lock(m_map) return m_map.TryGetValue(key, out var v) ? (int)v : defValue; }
      public string GetString(string key, string defValue) { lock(m_map) return m_map.TryGetValue(key, out var v) ? (string)v : defValue; }
      public ISharedPreferencesEditor Edit() { return new Editor(this); }

      private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
      {
         private readonly SharedPreferences m_prefs;
         private readonly Dictionary<string, object> m_changes = new Dictionary<string, object>();

         public Editor(SharedPreferences prefs) { m_prefs = prefs; }

         public ISharedPreferencesEditor PutInt(string key, int value) { m_changes[key] = value; return this; }
         public ISharedPreferencesEditor PutString(string key, string value) { m_changes[key] = value; return this; }

         public bool Commit()
         {
            lock(m_prefs.m_map)
            {
               foreach(var kv in m_changes)
                  if(kv.Value == null)
                     m_prefs.m_map.Remove(kv.Key);
                  else
                     m_prefs.m_map[kv.Key] = kv.Value;
               var doc = new XElement("map", m_prefs.m_map.Select(kv => kv.Value is int
                                                 ? new XElement("int", new XAttribute("name", kv.Key), new XAttribute("value", kv.Value))
                                                 : new XElement("string", new XAttribute("name", kv.Key), kv.Value)));
               Directory.CreateDirectory(Path.GetDirectoryName(m_prefs.m_file));
               string tmp = m_prefs.m_file + ".tmp";
               doc.Save(tmp);
               File.Move(tmp, m_prefs.m_file, true);
            }
            // Always true here: a failed write throws from Save or Move instead, where Android's
            // commit returns false.
            return true;
         }
      }
   }
}

namespace Android.Content.PM
{
   [Flags]
   public enum PackageInfoFlags
   {
      Activities = 1,
      Receivers = 2,
      Services = 4,
      IntentFilters = 32,
      Permissions = 4096,
      MatchDefaultOnly = 65536,
   }

   public class PackageItemInfo : Java.Lang.Object
   {
      public string Name { get; set; }
   }

   public class ComponentInfo : PackageItemInfo
   {
   }

   public class ActivityInfo : ComponentInfo
   {
      public string Permission { get; set; }
   }

   public class PermissionInfo : PackageItemInfo
   {
   }

   public class ResolveInfo : Java.Lang.Object
   {
      public ActivityInfo ActivityInfo { get; set; }
   }

   public class PackageInfo : Java.Lang.Object
   {
      public string PackageName { get; set; }
      public int VersionCode { get; set; }
      public string VersionName { get; set; }
      public IList<ActivityInfo> Receivers { get; set; }
   }

   /// <summary>Answers about the app from its manifest, and about the device (its features, Google's
   /// services package, the camera and gallery apps the host stands in for).</summary>
   public class PackageManager : Java.Lang.Object
   {
      public const string FeatureCamera = "android.hardware.camera";
      public const string FeatureCameraFront = "android.hardware.camera.front";
      public const string FeatureMicrophone = "android.hardware.microphone";

      public const string GoogleServicesPackage = "com.google.android.gsf";

      internal PackageManager() {}

      public class NameNotFoundException : Java.Lang.Exception
      {
         public NameNotFoundException(string name) : base(name) {}
      }

      public bool HasSystemFeature(string name) { return Device.Features.Contains(name); }

      public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
      {
         Manifest m = Device.Manifest;
         // Of the flags only Receivers is honoured; activities, services and permissions are not
         // filled in as Android does for their flags.
         if(packageName == m.Package)
            return new PackageInfo
            {
               PackageName = m.Package, VersionCode = m.VersionCode, VersionName = m.VersionName,
               Receivers = (flags & PackageInfoFlags.Receivers) == 0 ? null
                         : m.Components.Where(c => c.Kind == "receiver").Select(c => new ActivityInfo { Name = c.Name, Permission = c.Permission }).ToList(),
            };
         if(packageName == GoogleServicesPackage && Device.GcmAvailable)
            return new PackageInfo { PackageName = packageName, VersionName = "1" };
         throw new NameNotFoundException(packageName);
      }

      public PermissionInfo GetPermissionInfo(string name, PackageInfoFlags flags)
      {
         if(!Device.Manifest.Permissions.Contains(name))
            throw new NameNotFoundException(name);
         return new PermissionInfo { Name = name };
      }

      public IList<ResolveInfo> QueryBroadcastReceivers(Intent intent, PackageInfoFlags flags)
      {
         return Device.Manifest.Resolve("receiver", intent).Select(c => new ResolveInfo { ActivityInfo = new ActivityInfo { Name = c.Name, Permission = c.Permission } }).ToList();
      }

      public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
      {
         var found = Device.Manifest.Resolve("activity", intent).Select(c => new ResolveInfo { ActivityInfo = new ActivityInfo { Name = c.Name } }).ToList();
         if(Device.OtherApps.Contains(intent.Action))
            found.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = intent.Action } });
         return found;
      }
   }
}

namespace Android.Content.Res
{
   public enum ScreenLayout
   {
      SizeMask = 15,
      SizeSmall = 1,
      SizeNormal = 2,
      SizeLarge = 3,
      SizeXlarge = 4,
      LongMask = 48,
      LongNo = 16,
      LongYes = 32,
   }

   public class Configuration : Java.Lang.Object
   {
      public ScreenLayout ScreenLayout { get; set; }
   }

   public class ColorStateList : Java.Lang.Object
   {
      internal readonly int[][] m_states;
      internal readonly int[] m_colors;

      public ColorStateList(int[][] states, int[] colors)
      {
         m_states = states;
         m_colors = colors;
      }

      /// <summary>The colour for a view in no particular state: the first entry that asks for none.</summary>
      public int DefaultColor
      {
         get
         {
            for(int i = 0; i < m_states.Length; i++)
               if(m_states[i].Length == 0)
                  return m_colors[i];
            return m_colors.Length != 0 ? m_colors[0] : 0;
         }
      }
   }

   public class TypedArray : Java.Lang.Object
   {
      private readonly int[] m_ids;

      internal TypedArray(int[] ids) { m_ids = ids; }

      public int GetResourceId(int index, int defValue) { return index < m_ids.Length && m_ids[index] != 0 ? m_ids[index] : defValue; }
      /// <summary>
      /// Recycle does nothing here, so the array stays readable afterwards; Android's throws on use
      /// after recycling.
      /// </summary>
      public void Recycle() {}
   }

   /// <summary>
   /// The app's resources: a drawable id is looked up by name in the app's Resource.Drawable class and
   /// loaded from Resources/drawable/NAME.png; the theme's window background is a plain colour.
   /// </summary>
   public class Resources : Java.Lang.Object
   {
      internal readonly Theme m_theme = new Theme();

      internal Resources() {}

      public Android.Util.DisplayMetrics DisplayMetrics { get { return Device.Metrics; } }
      public Configuration Configuration { get { return Device.Configuration; } }

      public class NotFoundException : Java.Lang.Exception
      {
         public NotFoundException(string message) : base(message) {}
      }

      public Android.Graphics.Drawables.Drawable GetDrawable(int id)
      {
         // The theme's window background always gives plain white here rather than the theme's own
         // drawable.
         if(id == Theme.WindowBackgroundDrawable)
            return new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.White);
         string name = Device.ResourceName("Drawable", id);
         if(name == null)
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
         // Only a PNG in the single drawable folder is found; Android also chooses
         // density-specific folders and reads XML, nine-patch and other formats.
         string file = Path.Combine(Device.ResourceDir ?? "", "drawable", name + ".png");
         Android.Graphics.Bitmap bmp = File.Exists(file) ? Android.Graphics.BitmapFactory.DecodeFile(file) : null;
         if(bmp == null)
            throw new NotFoundException("File res/drawable/" + name + ".png from drawable resource ID #0x" + id.ToString("x"));
         return new Android.Graphics.Drawables.BitmapDrawable(bmp);
      }

      public sealed class Theme : Java.Lang.Object
      {
         internal const int WindowBackgroundDrawable = 0x01080098;

         internal Theme() {}

         public TypedArray ObtainStyledAttributes(int[] attrs)
         {
            // Only the window-background attribute is resolved; every other attribute gives 0, so
            // GetResourceId returns its default for it.
            return new TypedArray(attrs.Select(a => a == Android.Resource.Attribute.WindowBackground ? WindowBackgroundDrawable : 0).ToArray());
         }
      }
   }
}
