// Stands in for the Android device and system around the app: the activity manager (activity stack and
// lifecycle, services, broadcasts), the window manager's dialogs and toasts, the status bar's
// notifications, the network, the GPS, Google's push service (GCM) and the other apps the app hands work
// to (browser, mail, camera and gallery: see PickMedia).
//
// The hook surface for the host program and tests:
//   Boot(dataDir, manifest, resourceClass, resourceDir) / Shutdown()     start and stop the device and app
//   Post, Invoke, WaitIdle, IsMainThread, Errors                         the main thread
//   Activities, CurrentActivity, Dialogs, Toasts, Notifications,
//   StartedIntents, KeyboardShown                                        what is on screen / what was asked
//   StartActivity(intent), Back(), ChooseNotification(id), PickMedia(f)  what a person does
//   NetworkConnected, SetPosition(lat, lon), Push(data), GcmRegistrationId, GcmError,
//   SendBroadcast(intent)                                                the world outside
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;

[assembly: InternalsVisibleTo("AndroidHost")]

namespace Android.Host
{
   public static class Device
   {
      internal static readonly List<Dialog> m_dialogs = new List<Dialog>();
      internal static readonly List<string> m_toasts = new List<string>();
      internal static readonly Dictionary<int, Notification> m_notifications = new Dictionary<int, Notification>();
      internal static ContentResolver m_contentResolver = new ContentResolver();
      internal static readonly PackageManager m_packageManager = new PackageManager();
      internal static readonly Resources m_resources = new Resources();
      internal static readonly IWindowManager Window = new WindowManager();

      private static readonly List<Activity> s_activities = new List<Activity>();
      private static readonly List<Intent> s_started = new List<Intent>();
      private static readonly List<Exception> s_errors = new List<Exception>();
      private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> s_receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
      private static readonly Dictionary<Type, Service> s_services = new Dictionary<Type, Service>();
      private static readonly Dictionary<string, Intent> s_sticky = new Dictionary<string, Intent>();
      private static readonly List<TaskCompletionSource<Xamarin.Geolocation.Position>> s_positionRequests = new List<TaskCompletionSource<Xamarin.Geolocation.Position>>();
      private static Xamarin.Geolocation.Position s_position;
      private static bool s_networkConnected = true;
      private static string s_gcmSender;
      private static string s_home;

      public const string GcmRegister = "com.google.android.c2dm.intent.REGISTER";
      public const string GcmUnregister = "com.google.android.c2dm.intent.UNREGISTER";
      public const string GcmRegistration = "com.google.android.c2dm.intent.REGISTRATION";
      public const string GcmReceive = "com.google.android.c2dm.intent.RECEIVE";

      // ---- set up ----

      public static string DataDir { get; private set; }
      /// <summary>The external storage ("sd card"): DataDir/sdcard.</summary>
      public static string ExternalStorageDir { get { return Path.Combine(DataDir, "sdcard"); } }
      public static Manifest Manifest { get; private set; } = new Manifest();
      /// <summary>The app's Resource class (nested Id, Drawable, ...), for resource names.</summary>
      public static Type ResourceClass { get; private set; }
      /// <summary>The app's Resources folder (drawable/NAME.png).</summary>
      public static string ResourceDir { get; private set; }
      public static Application Application { get; private set; }

      internal static readonly Android.Util.DisplayMetrics Metrics = new Android.Util.DisplayMetrics { Density = 1.5f, ScaledDensity = 1.5f, Xdpi = 240f, WidthPixels = 480, HeightPixels = 800 };
      internal static readonly Configuration Configuration = new Configuration { ScreenLayout = ScreenLayout.SizeNormal | ScreenLayout.LongYes };
      internal static readonly HashSet<string> Features = new HashSet<string> { PackageManager.FeatureCamera, PackageManager.FeatureCameraFront, PackageManager.FeatureMicrophone };
      /// <summary>What the other apps on the device do (browser, mail, gallery, camera, recorder, chooser).</summary>
      internal static readonly HashSet<string> OtherApps = new HashSet<string>
      {
         Intent.ActionView, Intent.ActionSendMultiple, Intent.ActionPick, Intent.ActionChooser,
         Android.Provider.MediaStore.ActionImageCapture, Android.Provider.MediaStore.ActionVideoCapture, Android.Provider.MediaStore.Audio.Media.ActionRecordSound,
      };

      /// <summary>
      /// Starts the device with the app's files under dataDir (HOME is dataDir, so SpecialFolder.Personal is
      /// dataDir/Documents on .NET for Unix; the external storage is dataDir/sdcard), then creates the manifest's Application and calls its OnCreate
      /// on the main thread.
      /// </summary>
      public static void Boot(string dataDir, Manifest manifest, Type resourceClass, string resourceDir)
      {
         DataDir = Path.GetFullPath(dataDir);
         Manifest = manifest;
         ResourceClass = resourceClass;
         ResourceDir = resourceDir;
         s_home = System.Environment.GetEnvironmentVariable("HOME");
         System.Environment.SetEnvironmentVariable("HOME", DataDir);
         Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify));
         Directory.CreateDirectory(ExternalStorageDir);
         m_contentResolver = new ContentResolver();
         SetSticky();
         MainLoop.Start();
         Invoke(() =>
         {
            Type type = manifest.ApplicationClass == null ? typeof(Application) : Manifest.TypeOf(manifest.ApplicationClass);
            if(type == null)
               throw new TypeLoadException("Application class not found: " + manifest.ApplicationClass);
            Application = (Application)Activator.CreateInstance(type);
            Application.OnCreate();
         });
      }

      /// <summary>Finishes every activity (pause, stop, destroy), then stops the main thread and forgets the
      /// device's state (files stay in DataDir; HOME is put back).</summary>
      public static void Shutdown()
      {
         Invoke(() =>
         {
            for(int i = s_activities.Count - 1; i >= 0; i--)
            {
               Activity a = s_activities[i];
               if(a.m_resumed)
                  a.PerformPause();
               if(!a.m_stopped)
                  a.PerformStop();
               a.PerformDestroy();
            }
         });
         MainLoop.Stop();
         // The process ends here, so no work of the app runs after it: Android calls this only in emulated
         // process environments such as this one.
         Application?.OnTerminate();
         s_activities.Clear();
         s_receivers.Clear();
         s_services.Clear();
         m_dialogs.Clear();
         Android.Widget.MediaController.s_showing.Clear();
         lock(m_toasts) m_toasts.Clear();
         lock(m_notifications) m_notifications.Clear();
         lock(s_started) s_started.Clear();
         lock(s_errors) s_errors.Clear();
         SharedPreferences.Forget();
         Application = null;
         s_position = null;
         DataDir = null;   // the device is off: its log takes no more lines
         System.Environment.SetEnvironmentVariable("HOME", s_home);
      }

      // ---- main thread ----

      public static bool IsMainThread { get { return MainLoop.IsMainThread; } }
      public static void Post(Action action, long delayMillis = 0) { MainLoop.Post(action, delayMillis); }
      public static T Invoke<T>(Func<T> func) { return MainLoop.Invoke(func); }
      public static void Invoke(Action action) { MainLoop.Invoke<object>(() => { action(); return null; }); }
      /// <summary>Waits until the main thread has had nothing to do for quietMillis; false on timeout.</summary>
      public static bool WaitIdle(int quietMillis = 300, int timeoutMillis = 30000) { return MainLoop.WaitIdle(quietMillis, timeoutMillis); }

      /// <summary>Exceptions the app left uncaught on the main thread or in a service (Android would stop the app).</summary>
      public static IReadOnlyList<Exception> Errors { get { lock(s_errors) return s_errors.ToList(); } }

      internal static void ReportError(Exception e)
      {
         lock(s_errors) s_errors.Add(e);
         Console.Error.WriteLine("E/AndroidRuntime: FATAL EXCEPTION: " + e);
      }

      // ---- screen ----

      public static IReadOnlyList<Activity> Activities { get { return s_activities.ToList(); } }
      public static Activity CurrentActivity { get { return s_activities.LastOrDefault(); } }
      public static IReadOnlyList<Dialog> Dialogs { get { return m_dialogs.ToList(); } }
      public static IReadOnlyList<string> Toasts { get { lock(m_toasts) return m_toasts.ToList(); } }
      public static IReadOnlyDictionary<int, Notification> Notifications { get { lock(m_notifications) return new Dictionary<int, Notification>(m_notifications); } }
      /// <summary>Every intent the app gave StartActivity or StartService, in order.</summary>
      public static IReadOnlyList<Intent> StartedIntents { get { lock(s_started) return s_started.ToList(); } }
      public static bool KeyboardShown { get; internal set; }

      /// <summary>Starts an activity as the launcher (or another app) does.</summary>
      public static void StartActivity(Intent intent) { StartActivity(intent.AddFlags(ActivityFlags.NewTask), null, -1); }

      internal static void StartActivity(Intent intent, Activity caller, int requestCode)
      {
         Type type = intent.Component;
         if(type == null && intent.Action != null)
         {
            Manifest.Component c = Manifest.Resolve("activity", intent).FirstOrDefault();
            type = c != null ? Manifest.TypeOf(c.Name) : OtherApps.Contains(intent.Action) ? typeof(OtherApp) : null;
         }
         if(type == null || !typeof(Activity).IsAssignableFrom(type))
            throw new ActivityNotFoundException("No Activity found to handle " + intent);
         lock(s_started) s_started.Add(intent);
         MainLoop.Post(() =>
         {
            Manifest.Component component = Manifest.ComponentOf(type);
            Activity running = component != null && component.LaunchMode == "singleTask" ? s_activities.FirstOrDefault(a => a.GetType() == type) : null;
            if(running != null)
            {
               ToFront(running, intent);
               return;
            }
            var act = (Activity)Activator.CreateInstance(type, true);
            act.Intent = intent;
            act.m_caller = requestCode >= 0 ? caller : null;
            act.m_requestCode = requestCode;
            Activity prev = CurrentActivity;
            if(prev != null && prev.m_resumed)
               prev.PerformPause();
            s_activities.Add(act);
            act.PerformCreate();
            act.PerformResume();
            if(prev != null)
            {
               prev.PerformSaveInstanceState(new Android.OS.Bundle());
               prev.PerformStop();
            }
         }, 0);
      }

      /// <summary>A single-task activity started again: those above it finish, and it gets the new intent.</summary>
      private static void ToFront(Activity running, Intent intent)
      {
         while(CurrentActivity != running)
         {
            Activity top = CurrentActivity;
            top.m_finishing = true;
            RemoveActivity(top);
         }
         if(running.m_resumed)
            running.PerformPause();
         running.PerformNewIntent(intent);
         if(running.m_stopped)
            running.PerformRestart();
         running.PerformResume();
      }

      /// <summary>An activity finished: the one below comes back (with the result, if it asked for one).</summary>
      internal static void RemoveActivity(Activity act)
      {
         int i = s_activities.IndexOf(act);
         if(i < 0)
            return;
         bool top = i == s_activities.Count - 1;
         if(act.m_resumed)
            act.PerformPause();
         s_activities.RemoveAt(i);
         Activity next = top ? CurrentActivity : null;
         if(next != null)
            next.PerformRestart();
         if(act.m_caller != null && !act.m_caller.m_destroyed)
            act.m_caller.PerformActivityResult(act.m_requestCode, act.m_resultCode, act.m_resultData);
         if(next != null)
            next.PerformResume();
         if(!act.m_stopped)
            act.PerformStop();
         act.PerformDestroy();
      }

      /// <summary>The back key: closes a cancelable dialog, else goes to the current activity.</summary>
      public static void Back()
      {
         Invoke(() =>
         {
            Dialog d = m_dialogs.LastOrDefault();
            if(d != null)
            {
               if(d.m_cancelable)
                  d.Cancel();
               return;
            }
            if(CurrentActivity != null)
               CurrentActivity.OnBackPressed();
         });
      }

      /// <summary>Opens the notification: it starts its pending intent (and goes if AutoCancel).</summary>
      public static bool ChooseNotification(int id)
      {
         return Invoke(() =>
         {
            Notification n;
            lock(m_notifications)
            {
               if(!m_notifications.TryGetValue(id, out n))
                  return false;
               if((n.Flags & NotificationFlags.AutoCancel) != 0)
                  m_notifications.Remove(id);
            }
            if(n.m_intent != null)
               n.m_intent.Send();
            return true;
         });
      }

      /// <summary>
      /// Answers the gallery, camera or recorder the app opened (the top activity): file is what the person
      /// picks or records; null cancels. False if no such app is open.
      /// </summary>
      public static bool PickMedia(string file)
      {
         return Invoke(() =>
         {
            var other = CurrentActivity as OtherApp;
            if(other == null || !other.IsMediaApp)
               return false;
            other.Answer(file == null ? null : Path.GetFullPath(file));
            return true;
         });
      }

      // ---- system services, receivers, services ----

      internal static Java.Lang.Object GetSystemService(string name, Context context)
      {
         switch(name)
         {
            case Context.WindowService: return (Java.Lang.Object)Window;
            case Context.LayoutInflaterService: return new LayoutInflater(context);
            case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
            case Context.NotificationService: return new NotificationManager();
            case Context.AlarmService: return new AlarmManager();
            case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
            case Context.WifiService: return new Android.Net.Wifi.WifiManager();
            case Context.PowerService: return new Android.OS.PowerManager();
            default: return null;
         }
      }

      /// <summary>The receiver gets the filter's sticky broadcast (connectivity) at once, as on Android.</summary>
      internal static Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
      {
         Intent sticky = null;
         lock(s_receivers)
         {
            s_receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            foreach(string action in filter.m_actions)
               if(s_sticky.TryGetValue(action, out var s))
                  sticky = s;
         }
         if(sticky != null)
            MainLoop.Post(() => receiver.OnReceive(Application, sticky), 0);
         return sticky;
      }

      internal static void UnregisterReceiver(BroadcastReceiver receiver)
      {
         lock(s_receivers) s_receivers.RemoveAll(r => r.Key == receiver);
      }

      /// <summary>Delivers on the main thread to the registered receivers whose filter has the action and to
      /// the manifest's receivers that take the intent (a new instance each, as Android makes).</summary>
      public static void SendBroadcast(Intent intent)
      {
         MainLoop.Post(() =>
         {
            var receivers = new List<BroadcastReceiver>();
            if(intent.Package == null || intent.Package == Manifest.Package)
               lock(s_receivers)
                  receivers.AddRange(s_receivers.Where(r => r.Value.m_actions.Contains(intent.Action)).Select(r => r.Key));
            IEnumerable<Type> declared = intent.Component != null ? new[] { intent.Component }
                                       : Manifest.Resolve("receiver", intent).Select(c => Manifest.TypeOf(c.Name)).Where(t => t != null);
            receivers.AddRange(declared.Select(t => (BroadcastReceiver)Activator.CreateInstance(t)));
            foreach(BroadcastReceiver r in receivers)
               r.OnReceive(Application, intent);
         }, 0);
      }

      internal static ComponentName StartService(Intent service)
      {
         lock(s_started) s_started.Add(service);
         if(service.Component == null && service.Package == PackageManager.GoogleServicesPackage && GcmAvailable)
         {
            MainLoop.Post(() => Gcm(service), 0);
            return new ComponentName(PackageManager.GoogleServicesPackage, "GcmService");
         }
         Type type = service.Component;
         if(type == null && service.Action != null)
         {
            Manifest.Component c = Manifest.Resolve("service", service).FirstOrDefault();
            type = c == null ? null : Manifest.TypeOf(c.Name);
         }
         if(type == null || !typeof(Service).IsAssignableFrom(type))
            return null;
         MainLoop.Post(() =>
         {
            Service s;
            if(!s_services.TryGetValue(type, out s))
            {
               s_services[type] = s = (Service)Activator.CreateInstance(type);
               s.OnCreate();
            }
            var intentService = s as IntentService;
            if(intentService != null)
               intentService.Enqueue(service);
         }, 0);
         return new ComponentName(Manifest.Package, type.FullName);
      }

      /// <summary>Ends an IntentService whose queue is still empty now that this runs on the main thread,
      /// where new intents are queued.</summary>
      internal static void StopSelf(IntentService service)
      {
         lock(service)
            if(service.m_queued != 0)
               return;
         Service running;
         if(s_services.TryGetValue(service.GetType(), out running) && running == service)
         {
            s_services.Remove(service.GetType());
            service.OnDestroy();
         }
      }

      // ---- network ----

      /// <summary>The Wi-Fi connection; changing it sends the connectivity broadcast.</summary>
      public static bool NetworkConnected
      {
         get { return s_networkConnected; }
         set
         {
            if(s_networkConnected == value)
               return;
            s_networkConnected = value;
            SendBroadcast(SetSticky());
         }
      }

      private static Intent SetSticky()
      {
         var intent = new Intent(Android.Net.ConnectivityManager.ConnectivityAction);
         if(!s_networkConnected)
            intent.PutExtra("noConnectivity", "true");
         lock(s_receivers) s_sticky[intent.Action] = intent;
         return intent;
      }

      public static bool ExternalStorageMounted { get; set; } = true;

      // ---- GPS ----

      public static bool GeolocationAvailable { get; set; } = true;
      public static string GeolocationProvider { get; set; } = "gps";

      /// <summary>The GPS gets a fix here; waiting requests get it, and later ones at once.</summary>
      public static void SetPosition(double latitude, double longitude)
      {
         TaskCompletionSource<Xamarin.Geolocation.Position>[] waiting;
         lock(s_positionRequests)
         {
            s_position = new Xamarin.Geolocation.Position { Latitude = latitude, Longitude = longitude, Accuracy = 10, Timestamp = DateTimeOffset.Now };
            waiting = s_positionRequests.ToArray();
            s_positionRequests.Clear();
         }
         foreach(var w in waiting)
            w.TrySetResult(s_position);
      }

      internal static Task<Xamarin.Geolocation.Position> RequestPosition(int timeoutMillis)
      {
         var tcs = new TaskCompletionSource<Xamarin.Geolocation.Position>();
         lock(s_positionRequests)
         {
            if(!GeolocationAvailable)
               tcs.TrySetCanceled();
            else if(s_position != null)
               tcs.TrySetResult(s_position);
            else
            {
               s_positionRequests.Add(tcs);
               Task.Delay(timeoutMillis).ContinueWith(_ => { lock(s_positionRequests) s_positionRequests.Remove(tcs); tcs.TrySetCanceled(); });
            }
         }
         return tcs.Task;
      }

      // ---- Google's push service ----

      /// <summary>Whether the device has Google's services (package com.google.android.gsf).</summary>
      public static bool GcmAvailable { get; set; } = true;
      /// <summary>When set, registration answers with this error (e.g. SERVICE_NOT_AVAILABLE).</summary>
      public static string GcmError { get; set; }
      public static string GcmRegistrationId { get; private set; }

      private static void Gcm(Intent request)
      {
         var reply = new Intent(GcmRegistration).SetPackage(Manifest.Package);
         if(GcmError != null)
            reply.PutExtra("error", GcmError);
         else if(request.Action == GcmRegister)
         {
            s_gcmSender = request.GetStringExtra("sender");
            GcmRegistrationId = GcmRegistrationId ?? "gcm-" + Guid.NewGuid().ToString("N");
            reply.PutExtra("registration_id", GcmRegistrationId);
         }
         else if(request.Action == GcmUnregister)
         {
            GcmRegistrationId = null;
            reply.PutExtra("unregistered", Manifest.Package);
         }
         else
            return;
         SendBroadcast(reply);
      }

      /// <summary>A push message from the app's server: delivered as GCM's RECEIVE broadcast with the data
      /// as string extras (and "from", the sender). False when the app is not registered.</summary>
      public static bool Push(IDictionary<string, string> data)
      {
         if(GcmRegistrationId == null)
            return false;
         var intent = new Intent(GcmReceive).SetPackage(Manifest.Package);
         foreach(var kv in data)
            intent.PutExtra(kv.Key, kv.Value);
         if(s_gcmSender != null && !data.ContainsKey("from"))
            intent.PutExtra("from", s_gcmSender);
         SendBroadcast(intent);
         return true;
      }

      // ---- resources ----

      /// <summary>The field name of an id in the app's Resource class's nested kind (Id, Drawable, ...).</summary>
      public static string ResourceName(string kind, int id)
      {
         Type nested = ResourceClass == null ? null : ResourceClass.GetNestedType(kind);
         if(nested == null)
            return null;
         var f = nested.GetFields().FirstOrDefault(x => x.IsStatic && x.FieldType == typeof(int) && (int)x.GetValue(null) == id);
         return f == null ? null : f.Name;
      }
   }

   /// <summary>
   /// Another app's screen over the app (browser, mail, gallery, camera, recorder). Back cancels it; the
   /// gallery, camera and recorder are answered through Device.PickMedia.
   /// </summary>
   internal sealed class OtherApp : Activity
   {
      private Intent Request
      {
         get
         {
            Intent i = Intent;
            return i.Action == Intent.ActionChooser && i.Extras != null && i.Extras.GetParcelable(Intent.ExtraIntent) is Intent inner ? inner : i;
         }
      }

      public bool IsMediaApp
      {
         get
         {
            string a = Request.Action;
            return a == Intent.ActionPick || a == Android.Provider.MediaStore.ActionImageCapture || a == Android.Provider.MediaStore.ActionVideoCapture || a == Android.Provider.MediaStore.Audio.Media.ActionRecordSound;
         }
      }

      /// <summary>A pick returns the file's media-store entry; a capture writes the file to the requested
      /// output entry, or returns a new entry for it.</summary>
      public void Answer(string file)
      {
         if(file == null || !System.IO.File.Exists(file))
         {
            SetResult(Result.Canceled);
            Finish();
            return;
         }
         Intent req = Request;
         var output = req.Extras == null ? null : req.Extras.GetParcelable(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
         Android.Net.Uri table = req.Data ?? (req.Action == Android.Provider.MediaStore.ActionVideoCapture ? Android.Provider.MediaStore.Video.Media.ExternalContentUri
                                            : req.Action == Android.Provider.MediaStore.Audio.Media.ActionRecordSound ? Android.Provider.MediaStore.Audio.Media.ExternalContentUri
                                            : Android.Provider.MediaStore.Images.Media.ExternalContentUri);
         if(output != null)
         {
            using(var c = ContentResolver.Query(output, new[] { Android.Provider.MediaStore.Images.ImageColumns.Data }, null, null, null))
               if(c != null && c.MoveToFirst())
                  System.IO.File.Copy(file, c.GetString(0), true);
            SetResult(Result.Ok, null);
         }
         else
            SetResult(Result.Ok, new Intent { Data = Device.m_contentResolver.AddExisting(table, file) });
         Finish();
      }
   }
}
