// Stand-in for Mono.Android's Android.App: activities with their lifecycle, the application, services,
// alert dialogs, notifications, pending intents and alarms. Lifecycle order and the activity stack follow
// Android; the work is done on the stand-in's main loop (Android.Host.Device).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
   public enum Result
   {
      Canceled = 0,
      FirstUser = 1,
      Ok = -1,
   }

   [AttributeUsage(AttributeTargets.Class)]
   public sealed class ActivityAttribute : Attribute
   {
      public string Label { get; set; }
      public bool MainLauncher { get; set; }
   }

   [AttributeUsage(AttributeTargets.Class)]
   public sealed class ServiceAttribute : Attribute
   {
   }

   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
   public sealed class IntentFilterAttribute : Attribute
   {
      public IntentFilterAttribute(string[] actions) { Actions = actions; }
      public string[] Actions { get; private set; }
      public string[] Categories { get; set; }
   }

   public class Activity : ContextThemeWrapper
   {
      internal readonly FrameLayout m_content;
      internal Activity m_caller;
      internal int m_requestCode = -1;
      internal Result m_resultCode = Result.Canceled;
      internal Intent m_resultData;
      internal bool m_resumed;
      internal bool m_stopped;
      internal bool m_finishing;
      internal bool m_destroyed;

      public Activity()
      {
         m_content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
         m_content.m_activity = this;
      }

      public Intent Intent { get; set; }
      public IWindowManager WindowManager { get { return Device.Window; } }
      public bool IsFinishing { get { return m_finishing; } }

      /// <summary>No configuration change (rotation) ever recreates an activity here, so nothing is retained.</summary>
      public Java.Lang.Object LastNonConfigurationInstance { get { return null; } }
      public virtual Java.Lang.Object OnRetainNonConfigurationInstance() { return null; }

      /// <summary>The activity's own preferences, named after its class as Android's getLocalClassName.</summary>
      public ISharedPreferences GetPreferences(FileCreationMode mode) { return GetSharedPreferences(GetType().Name, mode); }

      /// <summary>Searches the window: the content frame (Android.Resource.Id.Content) and all below it.</summary>
      public View FindViewById(int id) { return m_content.FindViewById(id); }
      public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

      public void SetContentView(int layoutResID) { SetContentView(LayoutInflater.From(this).Inflate(layoutResID, m_content, false)); }
      public void SetContentView(View view)
      {
         m_content.RemoveAllViews();
         m_content.AddView(view);
      }

      public void RunOnUiThread(Action action)
      {
         if(MainLoop.IsMainThread)
            action();
         else
            MainLoop.Post(action, 0);
      }

      public override void StartActivity(Intent intent) { Device.StartActivity(intent, this, -1); }
      public void StartActivityForResult(Intent intent, int requestCode) { Device.StartActivity(intent, this, requestCode); }

      public void SetResult(Result resultCode, Intent data = null)
      {
         m_resultCode = resultCode;
         m_resultData = data;
      }

      public virtual void Finish()
      {
         if(m_finishing)
            return;
         m_finishing = true;
         MainLoop.Post(() => Device.RemoveActivity(this), 0);
      }

      public virtual void OnBackPressed() { Finish(); }
      public virtual bool OnContextItemSelected(IMenuItem item) { return false; }

      protected virtual void OnCreate(Bundle savedInstanceState) {}
      protected virtual void OnStart() {}
      protected virtual void OnRestart() {}
      protected virtual void OnResume() {}
      protected virtual void OnPause() {}
      protected virtual void OnStop() {}
      protected virtual void OnDestroy() {}
      protected virtual void OnSaveInstanceState(Bundle outState) {}
      protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) {}
      protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) {}
      /// <summary>A single-task activity already running is started again with this intent.</summary>
      protected virtual void OnNewIntent(Intent intent) {}

      // The lifecycle as the activity manager drives it; FragmentActivity adds its fragments' steps.
      internal virtual void PerformCreate()
      {
         // OnCreate always gets a null bundle here, so saved state is never handed back; Android
         // passes the bundle saved by OnSaveInstanceState when it recreates an activity.
         OnCreate(null);
         PerformStart();
      }
      internal virtual void PerformStart()
      {
         m_stopped = false;
         OnStart();
      }
      internal void PerformRestart()
      {
         OnRestart();
         PerformStart();
      }
      internal virtual void PerformResume()
      {
         OnResume();
         m_resumed = true;
      }
      internal virtual void PerformPause()
      {
         m_resumed = false;
         OnPause();
      }
      internal virtual void PerformSaveInstanceState(Bundle outState) { OnSaveInstanceState(outState); }
      internal virtual void PerformStop()
      {
         m_stopped = true;
         OnStop();
      }
      internal virtual void PerformDestroy()
      {
         m_destroyed = true;
         OnDestroy();
      }
      internal void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
      internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
   }

   public class Application : ContextWrapper
   {
      public Application() {}
      /// <summary>
      /// Both arguments are ignored in this stub; in Mono.Android this constructor wraps an
      /// existing Java object.
      /// </summary>
      public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) {}

      /// <summary>The running application (set when the device creates it).</summary>
      public static Context Context { get { return Device.Application; } }

      public virtual void OnCreate() {}
      public virtual void OnTerminate() {}
   }

   public abstract class Service : ContextWrapper
   {
      public virtual void OnCreate() {}
      public virtual void OnDestroy() {}
   }

   /// <summary>Handles each intent it is started with, one at a time, on its own worker thread, and stops
   /// itself once none is left (a later intent then goes to a new instance).</summary>
   public abstract class IntentService : Service
   {
      private readonly string m_name;
      private System.Threading.Tasks.Task m_worker = System.Threading.Tasks.Task.CompletedTask;
      internal int m_queued;

      protected IntentService() : this(null) {}
      /// <summary>
      /// The name is kept but not used here; Android names the worker thread with it.
      /// </summary>
      protected IntentService(string name) { m_name = name; }

      protected abstract void OnHandleIntent(Intent intent);

      internal void Enqueue(Intent intent)
      {
         lock(this)
         {
            ++m_queued;
            m_worker = m_worker.ContinueWith(_ =>
            {
               // An exception is handed to Device.ReportError and the queue goes on with the next
               // intent; on Android an exception thrown from OnHandleIntent ends the process.
               try { OnHandleIntent(intent); }
               catch(Exception e) { Device.ReportError(e); }
               lock(this)
                  if(--m_queued == 0)
                     MainLoop.Post(() => Device.StopSelf(this), 0);
            }, System.Threading.Tasks.TaskScheduler.Default);
         }
      }
   }

   public class Dialog : Java.Lang.Object, IDialogInterface
   {
      internal readonly Context m_context;
      internal Action<Dialog> m_onDismiss;
      internal bool m_cancelable = true;

      public Dialog(Context context) { m_context = context; }

      public bool IsShowing { get; private set; }

      public void Show()
      {
         if(IsShowing)
            return;
         IsShowing = true;
         Device.m_dialogs.Add(this);
      }

      public void Hide()
      {
         IsShowing = false;
         Device.m_dialogs.Remove(this);
      }

      public void Dismiss()
      {
         bool wasShown = Device.m_dialogs.Contains(this) || IsShowing;
         Hide();
         if(wasShown && m_onDismiss != null)
            m_onDismiss(this);
      }

      public void Cancel() { Dismiss(); }

      /// <summary>Title and message shown; the host prints them.</summary>
      internal virtual IEnumerable<string> Lines { get { yield break; } }
      /// <summary>What can be chosen (buttons, items) and what choosing does.</summary>
      internal virtual IEnumerable<KeyValuePair<string, Action>> Choices { get { yield break; } }
      internal virtual View ContentView { get { return null; } }
   }

   public class AlertDialog : Dialog
   {
      private readonly Builder m_builder;

      private AlertDialog(Builder b) : base(b.m_context)
      {
         m_builder = b;
         m_cancelable = b.m_cancelable;
      }

      private void Click(EventHandler<DialogClickEventArgs> handler, int which)
      {
         if(handler != null)
            handler(this, new DialogClickEventArgs(which));
         Dismiss();
      }

      internal override IEnumerable<string> Lines
      {
         get
         {
            if(m_builder.m_title != null)
               yield return m_builder.m_title;
            if(m_builder.m_message != null)
               yield return m_builder.m_message;
         }
      }

      internal override IEnumerable<KeyValuePair<string, Action>> Choices
      {
         get
         {
            if(m_builder.m_items != null)
               for(int i = 0; i < m_builder.m_items.Length; i++)
               {
                  int which = i;
                  yield return new KeyValuePair<string, Action>(m_builder.m_items[i], () => Click(m_builder.m_itemsHandler, which));
               }
            // Android lays the buttons out negative, neutral, positive.
            foreach(var btn in new[] { (DialogButtonType.Negative, m_builder.m_negative), (DialogButtonType.Neutral, m_builder.m_neutral), (DialogButtonType.Positive, m_builder.m_positive) })
               if(btn.Item2.Key != null)
                  yield return new KeyValuePair<string, Action>(btn.Item2.Key, () => Click(btn.Item2.Value, (int)btn.Item1));
         }
      }

      internal override View ContentView { get { return m_builder.m_view; } }

      public class Builder : Java.Lang.Object
      {
         internal readonly Context m_context;
         internal string m_title, m_message;
         internal int m_icon;
         internal bool m_cancelable = true;
         internal View m_view;
         internal string[] m_items;
         internal EventHandler<DialogClickEventArgs> m_itemsHandler;
         internal KeyValuePair<string, EventHandler<DialogClickEventArgs>> m_positive, m_neutral, m_negative;

         public Builder(Context context) { m_context = context; }

         public AlertDialog Create() { return new AlertDialog(this); }
         public Builder SetCancelable(bool cancelable) { m_cancelable = cancelable; return this; }
         /// <summary>
         /// The icon is stored but never shown in this stub; the host gets only the title, message
         /// and choices.
         /// </summary>
         public Builder SetIcon(int iconId) { m_icon = iconId; return this; }
         public Builder SetTitle(string title) { m_title = title; return this; }
         public Builder SetMessage(string message) { m_message = message; return this; }
         public Builder SetView(View view) { m_view = view; return this; }
         public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { m_items = items; m_itemsHandler = handler; return this; }
         public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { m_positive = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler); return this; }
         public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { m_neutral = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler); return this; }
         public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { m_negative = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler); return this; }
      }
   }

   public enum NotificationDefaults
   {
      Sound = 1,
      Vibrate = 2,
      Lights = 4,
      All = -1,
   }

   [Flags]
   public enum NotificationFlags
   {
      ShowLights = 1,
      OngoingEvent = 2,
      AutoCancel = 16,
   }

   public class Notification : Java.Lang.Object, IParcelable
   {
      internal string m_title, m_text;
      internal PendingIntent m_intent;

      public Notification(int icon, string tickerText)
      {
         Icon = icon;
         TickerText = tickerText;
      }

      public int Icon { get; set; }
      public string TickerText { get; set; }
      public NotificationDefaults Defaults { get; set; }
      public NotificationFlags Flags { get; set; }

      public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
      {
         m_title = contentTitle;
         m_text = contentText;
         m_intent = contentIntent;
      }

      public int DescribeContents() { return 0; }
      /// <summary>
      /// Throws in this stub; Android writes the notification into the parcel.
      /// </summary>
      public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { throw new NotSupportedException(); }
   }

   /// <summary>The status bar: notifications are kept by id until chosen (Device.ChooseNotification).</summary>
   public class NotificationManager : Java.Lang.Object
   {
      public void Notify(int id, Notification notification) { lock(Device.m_notifications) Device.m_notifications[id] = notification; }
      public void Cancel(int id) { lock(Device.m_notifications) Device.m_notifications.Remove(id); }
   }

   [Flags]
   public enum PendingIntentFlags
   {
      OneShot = 0x40000000,
      NoCreate = 0x20000000,
      CancelCurrent = 0x10000000,
      UpdateCurrent = 0x8000000,
   }

   public sealed class PendingIntent : Java.Lang.Object, IParcelable
   {
      private readonly Intent m_intent;
      private readonly bool m_activity;
      private readonly bool m_oneShot;
      private bool m_sent;

      private PendingIntent(Intent intent, bool activity, PendingIntentFlags flags)
      {
         m_intent = intent;
         m_activity = activity;
         m_oneShot = (flags & PendingIntentFlags.OneShot) != 0;
      }

      /// <summary>
      /// Each call makes a new PendingIntent, ignoring the context, the request code and every flag
      /// but OneShot; Android returns the existing one for an equal intent and request code, and
      /// with NoCreate gives null when none exists.
      /// </summary>
      public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(intent, true, flags); }
      public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(intent, false, flags); }

      public void Send()
      {
         // Android throws PendingIntent.CanceledException here; this stub throws
         // InvalidOperationException.
         if(m_oneShot && m_sent)
            throw new InvalidOperationException("PendingIntent.CanceledException: one-shot intent already sent");
         m_sent = true;
         if(m_activity)
            Device.StartActivity(m_intent.AddFlags(ActivityFlags.NewTask), null, -1);
         else
            Device.SendBroadcast(m_intent);
      }

      public int DescribeContents() { return 0; }
      /// <summary>
      /// Throws in this stub; Android writes the pending intent into the parcel.
      /// </summary>
      public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) { throw new NotSupportedException(); }
   }

   public enum AlarmType
   {
      RtcWakeup = 0,
      Rtc = 1,
      ElapsedRealtimeWakeup = 2,
      ElapsedRealtime = 3,
   }

   public class AlarmManager : Java.Lang.Object
   {
      public static AlarmManager FromContext(Context context) { return (AlarmManager)context.GetSystemService(Context.AlarmService); }

      /// <summary>Sends the pending intent when the time comes (elapsed-realtime or wall-clock millis).</summary>
      public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
      {
         // Wakeup and non-wakeup types act alike here, and the send is posted for exactly the time
         // asked; Android may deliver a Set alarm later than asked, and only the wakeup types wake
         // the device.
         long now = type == AlarmType.ElapsedRealtime || type == AlarmType.ElapsedRealtimeWakeup ? SystemClock.ElapsedRealtime() : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
         MainLoop.Post(operation.Send, triggerAtMillis - now);
      }
   }
}
