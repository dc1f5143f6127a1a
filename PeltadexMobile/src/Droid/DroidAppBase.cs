/*
 * Implements the platform services of the shared app base on Android, around one Context given at
 * construction and one Handler created with this object. Navigation turns the shared NavStack into
 * support-library fragments: GetDisplayStack picks the layers to show, DisplayViewStack reuses,
 * creates, removes and adds fragments, and m_ViewStack keeps what is now on screen for the next
 * call and for ViewStackActivity. Activities report ActivityResumed and ActivityPaused so that
 * foreground and background events fire, with a short delay that absorbs quick pause and resume
 * pairs. Dialogs share the single m_dlg slot, so only one can be open at a time. Connectivity,
 * network address, storage, URL, timer and push-notification helpers round out the services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Net;

using Android.App;
using Android.Text.Format;
using Android.OS;
using Android.Net;
using Android.Net.Wifi;

using Android.Content;
using Android.Content.PM;
using Android.Support.V4.App;

using Peltadex.Mobile;
using Java.Net;
using Java.IO;

using Xamarin.Geolocation;




namespace Peltadex.Mobile.Droid
{
   /// <summary>
   /// Subclasses pass in the Context, which is used for system services, receiver registration and
   /// starting activities.
   /// </summary>
   public abstract class DroidAppBase<TGlobalState> : AppBase<TGlobalState>, IDroidApp where TGlobalState : new()
   {
      /// <summary>
      /// This is the delay in milliseconds that ActivityPaused waits before declaring the app
      /// backgrounded. A resume within 1000 ms cancels it.
      /// </summary>
      private const long BackgroundedDelay = 1000;

      /// <summary>
      /// Set by CreateConnectivityMonitor and kept referenced here while this object lives.
      /// </summary>
      private BroadcastReceiverEx m_InternetMonitor;

      protected readonly Context m_context;


      /// <summary>
      /// Pairs a NavTarget and its view info (Kind, Type, ViewId) with the fragment shown for it.
      /// Fragment stays null until DisplayViewStack recycles or creates one.
      /// </summary>
      private class ViewLayer : View
      {
         public NavTarget NavTarget;
         public Android.Support.V4.App.Fragment Fragment;

         /// <summary>
         /// The cast assumes every fragment stored in a layer implements IDroidView, and it yields
         /// null while Fragment is null.
         /// </summary>
         public IDroidView DView {get {return (IDroidView)Fragment;}}

         public ViewLayer(NavTarget nt, View info) : base(info) {NavTarget = nt;}
         public override string ToString() {return ViewId;}
      };

      /// <summary>
      /// The handler does not raise the event inside OnReceive. It posts
      /// RaiseConnectivityChangedEvent through m_handler, so subscribers run on the handler's
      /// thread after the broadcast callback returns.
      /// </summary>
      public override void CreateConnectivityMonitor()
      {
         m_InternetMonitor = new BroadcastReceiverEx();
         m_InternetMonitor.Receive += (s, a) => BeginInvokeOnMainThread(RaiseConnectivityChangedEvent);
         IntentFilter ift = new IntentFilter();
         ift.AddAction(ConnectivityManager.ConnectivityAction);
         m_context.RegisterReceiver(m_InternetMonitor, ift);
      }


      // Check for Internet access.  Note that http://stackoverflow.com suggests
      // that this may will not reflect actual data access e.g. the connection
      // may happen to be using a private IP address that does not permit access.
      // See Env.HostInfo for actual means of determining Internet access.
      protected override bool HasInternetConnectionInternal
      {
         // Checks Wi-Fi, then mobile, then whatever network is active, and returns true at the
         // first one that is connected or connecting. For example, with Wi-Fi off and mobile
         // connecting, it returns true at the second check. It is false only when all three are
         // null or idle.
         get
         {
            ConnectivityManager cm = ConnectivityManager.FromContext(m_context) as ConnectivityManager;
            NetworkInfo ni = cm.GetNetworkInfo(ConnectivityType.Wifi);
            if(ni != null && ni.IsConnectedOrConnecting)
               return true;
            ni = cm.GetNetworkInfo(ConnectivityType.Mobile);
            if(ni != null && ni.IsConnectedOrConnecting)
               return true;

            ni = cm.ActiveNetworkInfo;
            return ni != null && ni.IsConnectedOrConnecting;
         }
      }


      public override string IPAddress
      {
         get
         {
            WifiManager wifiManager = (WifiManager)WifiManager.FromContext(m_context);
            DhcpInfo dhcp           = wifiManager.DhcpInfo;
            String macAddress       = Android.Text.Format.Formatter.FormatIpAddress(dhcp.IpAddress);
            return macAddress ?? string.Empty;
         }
      }


      public override string GatewayIPAddress
      {
         get
         {
            WifiManager wifiManager = (WifiManager)WifiManager.FromContext(m_context);
            DhcpInfo dhcp           = wifiManager.DhcpInfo;   // can be 0 if wifi is off
            String macAddress       = Android.Text.Format.Formatter.FormatIpAddress(dhcp.Gateway);
            return macAddress ?? string.Empty;
         }
      }


      /// <summary>
      /// A Handler built without arguments binds to the looper of the constructing thread.
      /// BeginInvokeOnMainThread and the delayed background check therefore run on that thread, so
      /// this object must be created there.
      /// </summary>
      private readonly Handler       m_handler          = new Handler();
      /// <summary>
      /// Starts true so that the first ActivityResumed raises a foregrounding event.
      /// </summary>
      private bool                   m_backgrounded     = true;
      /// <summary>
      /// Incremented by every resume and pause. A pending pause callback compares it with the value
      /// it captured to detect any call made after it.
      /// </summary>
      private int                    m_background_issue = 0;
      private readonly List<ViewLayer> m_ViewStack      = new List<ViewLayer>();

      protected DroidAppBase(Context context)
      {
         m_context        = context;
         OSName           = "Android";
         OSVersionString  = Build.VERSION.Release;
         // Reads the version name of this app's own package.
         AppVersionString = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
         DeviceManufacturer = Build.Manufacturer;
         DeviceModel        = Build.Model;
      }


      public override EPlatform Platform
      {
         get {return EPlatform.Android;}
      }


      public static string ApplicationDirectory
      {
         get {return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);}
      }

      public override string ApplicationDir
      {
         get {return ApplicationDirectory;}
      }

      public override string WorkingDir
      {
         // Monodroid does not provide means for app storage, but this works fine.
         // Internal settings or documents can also be accessed via System.Environment.SpecialFolder.Personal.

         // There are some correct locations/paths
         // for storing persistent settings and the app temp/cache folder
         // on Android. We use the external storage directory as its
         // the most standards compliant
         get
         {
            // Returns an empty string instead of throwing when external storage is not "mounted"
            // or cannot be read, so callers must handle an empty path.
            try
            {
               if(Android.OS.Environment.ExternalStorageState != "mounted")
               {
                  Log.Warn(this, "External SDCard is not mounted. Storage state is {0}".Fmt(Android.OS.Environment.ExternalStorageState));
                  return string.Empty;
               }
               return m_context.ExternalCacheDir.AbsolutePath;
            }
            catch(System.Exception e)
            {
               Log.Exception(this, "Failed to access external cache directory", e);
               return string.Empty;
            }
         }
      }

      public void ActivityResumed()
      {
         // The counter is bumped even when already in the foreground, so a pause callback still
         // waiting is cancelled.
         m_background_issue++;

         if(!m_backgrounded)
            return;

         m_backgrounded = false;
         RaiseForegroundingEvent();
      }

      public void ActivityPaused()
      {
         // Worked example: the counter is 4, and the pause makes it 5, which the callback
         // captures. If a resume arrives within 1000 ms, it makes 6, and the callback sees 6 ≠ 5
         // and returns without backgrounding. With no resume, the callback sets m_backgrounded and
         // raises the event.
         int background_issue = ++m_background_issue;
         m_handler.PostDelayed(()=>
         {
            if(m_background_issue != background_issue)
               return;    // we must have been rapidly paused/resumed
            m_backgrounded = true;
            RaiseBackgroundingEvent();
         },
         BackgroundedDelay);
      }

      /// <summary>
      /// Walks NavStack from the top down and stops after the first Default layer, then reverses so
      /// that index 0 is the base. For [Home, List, Popup] where Popup is modal, it collects Popup
      /// and List, stops, and returns [List, Popup]. If no layer is Default, the whole stack is
      /// returned with a non-default base.
      /// </summary>
      private List<ViewLayer> GetDisplayStack()
      {
         // Useful routine to get the top group of 'modal' views
         List<ViewLayer> stack = new List<ViewLayer>();
         foreach(NavTarget nt in NavStack.Reverse())
         {
            stack.Add(new ViewLayer(nt, GetViewInfo(nt)));
            if(stack.Last().Kind == ViewKind.Default)      // if its a regular view, don't go down the nav stack anymore
               break;
         }
         stack.Reverse();         // put back into original order
         return stack;
      }



      /// <summary>
      /// Lookup order: the activity of the base fragment now displayed, then the view itself as an
      /// activity, then the activity of the view as a fragment. A fragment not attached has a null
      /// Activity and falls through to the exception.
      /// </summary>
      public Android.Support.V4.App.FragmentActivity ViewStackActivity(IView view)
      {
         Android.Support.V4.App.FragmentActivity fragAct = null;

         // continuation/modal popup are special
         if(m_ViewStack.Count != 0)
            fragAct = m_ViewStack[0].Fragment.Activity;

         if(fragAct != null)
            return fragAct;

         fragAct = view as Android.Support.V4.App.FragmentActivity;
         if(fragAct != null)
            return fragAct;

         Android.Support.V4.App.Fragment frag = view as Android.Support.V4.App.Fragment;
         if(frag != null)
            fragAct = frag.Activity;

         if(fragAct != null)
            return fragAct;

         throw new ArgumentException("Provided 'from' view has no associated activity and current view stack is empty");
      }


      /// <summary>
      /// Brings the fragments on screen in line with NavStack. It builds the target layers, reuses
      /// matching ones, creates the missing ones, and then runs up to three fragment transactions
      /// before recording the result in m_ViewStack.
      /// </summary>
      public override void DisplayViewStack(IView fromView, AnimationStyle animation)
      {
         Log.Debug(this, "NavigateTo ---- {0}{1}".Fmt(NavStack.Top, NavStack));
         Android.Support.V4.App.FragmentActivity activity = ViewStackActivity(fromView);
         Android.Support.V4.App.FragmentManager fmgr      = activity.SupportFragmentManager;

         // Only show the modal group that can be shown now e.g. when showing a blocking dialog box
         // the modal group will be a single modal page. If its an application home screen
         // we'll see a group of views
         List<ViewLayer> info = GetDisplayStack();
         // The base layer must be a Default view, because it replaces the content area while the
         // layers above are added on top of it.
         if(info.Count != 0 && info[0].Kind != ViewKind.Default)
            throw new System.Exception("Pop-over views can not be layer0 of the view stack");

         // Recycle any views that are already loaded so they are not recreated when navigating around
         int count = System.Math.Min(m_ViewStack.Count, info.Count);
         // Compares position by position and stops at the first NavTarget that differs, so
         // everything after it is new even if equal. For old [Home, Popup] and new [Home, Dialog],
         // Home is reused and Dialog is created.
         for(int i = 0; i != count; i++)
         {
            if(!object.Equals(m_ViewStack[i].DView.NavTarget, info[i].NavTarget))
               break;
            Log.Debug(this, "Recycling view {0} - NavTarget: {1}".Fmt(m_ViewStack[i].ViewId, m_ViewStack[i].NavTarget));
            info[i].Fragment = m_ViewStack[i].Fragment;                 // recycle view
         }

         // Create any new views we need to display
         for(int i = 0; i != info.Count; i++)
         {
            try
            {
               // Creation happens before any transaction begins, so a failure that is logged and
               // rethrown leaves the shown fragments and m_ViewStack unchanged.
               if(info[i].Fragment == null)
               {
                  // The layer Type needs a public parameterless constructor and must derive from
                  // DroidView, or this throws.
                  DroidView view   = (DroidView)Activator.CreateInstance(info[i].Type);
                  view.NavTarget   = info[i].NavTarget;
                  info[i].Fragment = view;
               }
            }
            catch(Exception e)
            {
               Log.Exception(this, "Failed to initialise view {0}\nNavStack:{1}".Fmt(info[i].Type.Name, NavStack), e);
               throw;
            }
         }

         // Removes every old layer above the base, from the top down, with a pop notification for
         // each. Modal layers that were reused are also removed here and added back by the last
         // transaction.
         if(m_ViewStack.Count > 1)       // Remove all obsolete (>1) fragments..
         {
            using(Android.Support.V4.App.FragmentTransaction trans = fmgr.BeginTransaction())
            {
               // Runs i from Count-1 down to 1, leaving index 0 for the next transaction.
               for(int i = m_ViewStack.Count; --i >= 1;)
               {
                  ViewLayer fi = m_ViewStack[i];

                  // Notify obsolete views
                  fi.DView.OnPoppedFromViewStack();

                  // Obsolete fragment
                  trans.Remove(fi.Fragment);
               }
               trans.Commit();
            }
         }

         if(info.Count != 0 || m_ViewStack.Count != 0)
         {
            using(Android.Support.V4.App.FragmentTransaction trans = fmgr.BeginTransaction())
            {
               // If the base is the same fragment object as before, it is replaced in place
               // without a custom transition.
               if(info.Count != 0 && m_ViewStack.Count != 0 && ReferenceEquals(info[0].Fragment, m_ViewStack[0].Fragment))
               {
                  // Recycled view: swap fragment with new one
                  trans.Replace(Android.Resource.Id.Content, info[0].Fragment, info[0].ViewId);
                  Log.Debug(this, "FragmentTransaction - Replaced recycled fragment");
               }
               else if(info.Count != 0)
               {
                  // New view: replace with view stack when there is only 1 view since the new 'root' view and home screen animate will
                  // display the transition. New views added will use the transition supplied
                  if(info.Count == 1)
                  {
                     // The animation goes on the base only when it is the sole layer. When modals
                     // sit above it, the topmost modal carries the transition instead.
                     IDroidView v = info[0].DView;
                     v.SetCustomTransition(trans, animation);
                  }
                  trans.Replace(Android.Resource.Id.Content, info[0].Fragment, info[0].ViewId);
                  Log.Debug(this, "FragmentTransaction - Replaced fragment{0}".Fmt(info.Count == 1 ? " with animation" : string.Empty));
               }
               else if(m_ViewStack.Count != 0)
               {
                  // Remove fragment
                  trans.Remove(m_ViewStack[0].Fragment);
                  Log.Debug(this, "FragmentTransaction - Removed fragment");
               }

               // These calls run even when the base was reused, so the same view gets a pop and
               // then a push.
               if(m_ViewStack.Count != 0)
                  m_ViewStack[0].DView.OnPoppedFromViewStack();
               if(info.Count != 0)
                  info[0].DView.OnPushedToViewStack();
               trans.Commit();
            }
         }

         // Adds the modal layers in order from index 1. For [Home, A, B], A is added plainly and B
         // is added with the transition, because i+1 == Count holds only for the top one.
         if(info.Count > 1)
         {
            using(Android.Support.V4.App.FragmentTransaction trans = fmgr.BeginTransaction())
            {
               for(int i = 1; i < info.Count; i++)
               {
                  ViewLayer fi = info[i];
                  fi.DView.OnPushedToViewStack();

                  // Show incoming modal fragment with transition...(Not the best way of doing this but
                  // its the 'correct' way given the APIs)
                  if(i+1 == info.Count)
                  {
                     IDroidView v = fi.DView;
                     v.SetCustomTransition(trans, animation);
                  }

                  // Add the new fragment
                  trans.Add(Android.Resource.Id.Content, fi.Fragment, fi.ViewId);
               }
               trans.Commit();
            }
         }

         // The new stack is recorded only after all transactions have been committed.
         m_ViewStack.Clear();
         m_ViewStack.AddRange(info);
      }


      /// <summary>
      /// Matches by runtime type from the base upward. If two layers share a type, the lower one's
      /// NavTarget is returned; if no layer matches, it returns null.
      /// </summary>
      public NavTarget FindNavTarget(DroidView dview)
      {
         Type type = dview.GetType();
         foreach(ViewLayer vl in m_ViewStack)
         {
            if(vl.Type != type)
               continue;
            return vl.NavTarget;
         }
         return null;     // The view must not be in the stack
      }


      public override bool SupportsCloseApp
      {
         get {return true;}
      }
      /// <summary>
      /// Finishes the activity resolved by ViewStackActivity, so it throws ArgumentException when
      /// none can be found.
      /// </summary>
      public override void CloseApp(IView view)
      {
         Android.Support.V4.App.FragmentActivity fragAct = ViewStackActivity(view);
         fragAct.Finish();
      }

      /// <summary>
      /// Queues the task on the looper of m_handler and returns at once.
      /// </summary>
      public override void BeginInvokeOnMainThread(Action task)
      {
         m_handler.Post(task);
      }

      /// <summary>
      /// URI.Create runs outside the try, so a URL it rejects throws from here.
      /// </summary>
      public override System.IO.Stream StreamForUrl(string url)
      {
         URI uri = URI.Create(url);
         Java.IO.File file;
         // First tries the URI path as a local file opened read-only. Any failure, such as a
         // content URI whose path is not a file, is swallowed and falls through to the content
         // resolver.
         try
         {
            file = new Java.IO.File(uri.Path);
            return new System.IO.FileStream(file.AbsolutePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
         }
         catch { }

         // This call is allegedly very slow - on Droid 3 its about 0.1 seconds
         Android.Net.Uri resource = Android.Net.Uri.Parse(url);
         System.IO.Stream stream = m_context.ContentResolver.OpenInputStream(resource);
         return stream;
      }

      public override ITimer CreateTimer(double interval, bool autoReset)
      {
         return new SystemTimer(interval, autoReset);
      }

      /// <summary>
      /// NewTask is required because m_context need not be an activity. Failures are logged and not
      /// rethrown.
      /// </summary>
      public override void UpgradeApp(string upgradeAppLink)
      {
         try
         {
            Android.Net.Uri uri = Android.Net.Uri.Parse(upgradeAppLink);
            Android.Content.Intent intent = new Intent(Intent.ActionView,uri);
            intent.AddFlags(ActivityFlags.NewTask);
            m_context.StartActivity(intent);
            Log.Info(this, "Launching browser to view link: {0}".Fmt(upgradeAppLink));
         }
         catch(Exception e)
         {
            Log.Exception(this, "Failed to launch a browser to view link: {0}".Fmt(upgradeAppLink), e);
         }
      }


      /// <summary>
      /// A no-op; calls return without any effect.
      /// </summary>
      public override void SetReminderInCalender(DateTimeOffset startDate, DateTimeOffset endDate, string message)
      {
         // Standard Android doesnt provide this
      }


      /// <summary>
      /// Unlike UpgradeApp, this does not catch exceptions, so a URL that no installed app can view
      /// throws to the caller.
      /// </summary>
      public override void LaunchUrlInExternalBrowser(string url)
      {
         // Standard Android does not provide this and you will get a prompt if multiple
         // browsers types are install see http://android-developers.blogspot.de/2010/09/one-implicit-intent-to-rule-them-all.html
         Android.Net.Uri uri = Android.Net.Uri.Parse(url);
         Android.Content.Intent intent = new Intent(Intent.ActionView, uri);
         // Ensure we are not attempting to replace the current activity with the external web browser
         intent.SetFlags(ActivityFlags.NewTask);
         Android.App.Application.Context.StartActivity(intent);
      }


      /// <summary>
      /// Holds the one open dialog. Show calls made while it is set return at once, and their
      /// handlers never run. It is cleared by any button press or by dismissal.
      /// </summary>
      private DialogBase m_dlg;

      /// <summary>
      /// A button is added only when both its label and its handler are non-null. Its handler is
      /// posted through m_handler, so it runs after the click callback returns.
      /// </summary>
      public override void ShowMessageBox(IView view, string title, string message, string positiveBtnLabel, Action positiveHandler, string neutralBtnLabel, Action neutralHandler, string negativeBtnLabel, Action negativeHandler)
      {
         if(m_dlg != null)      // It may pay to look at Activity.ShowDialog(...) & ManagedDialog
            return;             // Note that dialogs can not be called from Xamarin threads directly (perhaps use a timer)

         Android.Support.V4.App.FragmentActivity activity = ViewStackActivity(view);

         Builder<MsgBox> bld = MsgBox.Create(activity);
         bld.SetCancelable(false).SetTitle(title).SetMessage(message);


         if(positiveBtnLabel != null && positiveHandler != null)
            bld.SetPositiveButton(positiveBtnLabel,(s, a)=>
                                  {
                                     m_dlg = null;
                                     BeginInvokeOnMainThread(positiveHandler);
                                  });
         if(neutralBtnLabel != null && neutralHandler != null)
            bld.SetNeutralButton(neutralBtnLabel,(s, a)=>
                                 {
                                     m_dlg = null;
                                     BeginInvokeOnMainThread(neutralHandler);
                                 });
         if(negativeBtnLabel != null && negativeHandler != null)
            bld.SetNegativeButton(negativeBtnLabel,(s, a)=>
                                   {
                                     m_dlg = null;
                                     BeginInvokeOnMainThread(negativeHandler);
                                   });
         m_dlg = bld.Create();
         m_dlg.Dismissed += (s, a)=>{m_dlg = null;};
         m_dlg.Show(activity.SupportFragmentManager, "DroidMsgBox");
      }

      /// <summary>
      /// Each handler receives the prompt text read from the dialog at the moment of the click.
      /// </summary>
      public override void ShowPromptBox(IView view, string title, string message, string initialPromptText, string positiveBtnLabel, Action<string> positiveHandler, string negativeBtnLabel, Action<string> negativeHandler)
      {
         if(m_dlg != null)      // It may pay to look at Activity.ShowDialog(...) & ManagedDialog
            return;             // Note that dialogs can not be called from Xamarin threads directly (perhaps use a timer)

         Android.Support.V4.App.FragmentActivity activity = ViewStackActivity(view);

         Builder<PromptBox> bld = PromptBox.Create(activity, initialPromptText);
         bld.SetCancelable(false).SetTitle(title).SetMessage(message);


         if(positiveBtnLabel != null && positiveHandler != null)
            bld.SetPositiveButton(positiveBtnLabel,(s,a) =>
                                  {
                                     m_dlg = null;
                                     BeginInvokeOnMainThread(()=>{positiveHandler(((PromptBox)s).Prompt);});
                                  });
         if(negativeBtnLabel != null && negativeHandler != null)
            bld.SetNegativeButton(negativeBtnLabel,(s,a)=> {m_dlg = null; BeginInvokeOnMainThread(()=> {negativeHandler(((PromptBox)s).Prompt);});});
         m_dlg = bld.Create();
         m_dlg.Dismissed += (s,a)=>{m_dlg = null;};
         m_dlg.Show(activity.SupportFragmentManager,"DroidPromptBox");
      }

      /// <summary>
      /// The handler receives the index of the chosen option within options.
      /// </summary>
      public override void ChooseFromList(IView view, string[] options, Action<int> selectionHandler)
      {
         if(m_dlg != null)      // It may pay to look at Activity.ShowDialog(...) & ManagedDialog
            return;             // Note that dialogs can not be called from Xamarin threads directly (perhaps use a timer)

         Android.Support.V4.App.FragmentActivity activity = ViewStackActivity(view);

         Builder<ListBox> bld = ListBox.Create(activity);
         bld.SetItems(options,(s,a)=>
                          {
                              m_dlg = null;
                              BeginInvokeOnMainThread(()=>selectionHandler(a.Which));
                          });
         m_dlg = bld.Create();
         m_dlg.Dismissed += (s,a)=>{m_dlg = null;};
         m_dlg.Show(activity.SupportFragmentManager, "DroidChooseFromList");
      }

      /// <summary>
      /// This helper and CreateMediaPicker bind to the activity from ViewStackActivity, so they
      /// throw ArgumentException when there is none.
      /// </summary>
      public override Xamarin.Geolocation.Geolocator CreateGeolocator(IView view)
      {
         return new Xamarin.Geolocation.Geolocator(ViewStackActivity(view)) {DesiredAccuracy = 50};
      }

      public override IMediaPicker CreateMediaPicker(IView view)
      {
         return new DroidMediaPicker(ViewStackActivity(view));
      }


      /// <summary>
      /// An unsupported device is logged and skipped rather than registered. Registration uses the
      /// application context.
      /// </summary>
      public void RegisterForPushNotifications(string[] senderIds)
      {
         Exception e = CheckForPushNotificationSupport();
         if(e != null)
         {
            Log.Exception(this, "Push notifications not supported on this device", e);
            return;
         }
         PushNotificationServiceBase.RegisterForPushNotifications(Android.App.Application.Context, senderIds, true);
      }

      public void UnregisterForPushNotifications()
      {
         PushNotificationServiceBase.UnregisterForPushNotifications(Android.App.Application.Context, true);
      }

      /// <summary>
      /// Returns the first failed check as an exception object (not thrown), or null when all pass.
      /// The checks run in this order: API level 8 or higher, the sync framework package, a defined
      /// C2D_MESSAGE permission, receivers guarded by the SEND permission, and three intent
      /// actions. For package "a.b", the permission checked is "a.b.permission.C2D_MESSAGE".
      /// </summary>
      public Exception CheckForPushNotificationSupport()
      {
         // Check for Android 2.2 or greater. Possibly may work on less but not sure...
         if((int)Build.VERSION.SdkInt < 8)
            return new InvalidOperationException("Device must be running API Level 8 or greater. (Device API: {0})".Fmt(Build.VERSION.SdkInt));

         PackageManager pm = Android.App.Application.Context.PackageManager;
         string packageName = Android.App.Application.Context.PackageName;

         try
         {
            // Ensure 'com.google.android.gsf' package exists (Google Sync Framework)
            pm.GetPackageInfo("com.google.android.gsf", 0);
         }
         catch
         {
            return new InvalidOperationException("Device does not have package 'com.google.android.gsf'");
         }


         string permission    = packageName+".permission.C2D_MESSAGE";
         try
         {
            // Ensure permission is defined
            pm.GetPermissionInfo(permission, PackageInfoFlags.Permissions);
         }
         catch
         {
            return new InvalidOperationException("Application does not define permission: "+permission);
         }

         IList<ActivityInfo> receivers;
         try
         {
            // A null receiver list becomes empty, which then fails the receiver check that
            // follows.
            receivers = pm.GetPackageInfo(packageName, PackageInfoFlags.Receivers).Receivers ?? new List<ActivityInfo>();
         }
         catch
         {
            return new InvalidOperationException("Could not get receivers for package "+packageName);
         }

         // Only receivers declared with the SEND permission count. Their class names are kept for
         // matching against the resolved intents.
         List<string> allowedReceivers = receivers.Where(x => x.Permission == "com.google.android.c2dm.permission.SEND")
                                                  .Select(x => x.Name)
                                                  .ToList();

         if(allowedReceivers.Count == 0)
            return new InvalidOperationException("No receivers with permission 'com.google.android.c2dm.permission.SEND'");

         // Resolves broadcast receivers for the action within this package. It is true only if one
         // of them is in allowedReceivers, so a receiver for the action that lacks the permission
         // does not count.
         Func<string, bool> validReceiverIntentExists = action =>
         {
            Intent intent = new Intent(action);
            intent.SetPackage(packageName);

            IList<ResolveInfo> resolveInfos = pm.QueryBroadcastReceivers(intent, PackageInfoFlags.IntentFilters);
            foreach(ResolveInfo info in resolveInfos)
            {
               if(allowedReceivers.Contains(info.ActivityInfo.Name))
                  return true;
            }
            return false;
         };

         if(!validReceiverIntentExists("com.google.android.c2dm.intent.REGISTRATION"))
            return new InvalidOperationException("App does not have a broadcast receiver able to receive 'com.google.android.c2dm.intent.REGISTRATION' intents");
         if(!validReceiverIntentExists("com.google.android.c2dm.intent.RECEIVE"))
            return new InvalidOperationException("App does not have a broadcast receiver able to receive 'com.google.android.c2dm.intent.RECEIVE' intents");
         if(!validReceiverIntentExists("com.google.android.gcm.intent.RETRY"))
            return new InvalidOperationException("App does not have a broadcast receiver able to receive 'com.google.android.c2dm.intent.RETRY' intents");

         return null;
      }


   }
}
