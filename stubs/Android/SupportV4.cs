// Stand-in for the Android v4 support library's fragments (Android.Support.V4.App): a FragmentActivity's
// FragmentManager runs committed transactions on the main loop, adds, replaces and removes fragments in
// their container views, and moves each fragment through its lifecycle with the activity's.
// DialogFragment shows the dialog its OnCreateDialog makes and leaves when that dialog is dismissed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
   /// <summary>
   /// Runs fragments through a simplified support-library lifecycle: there is no back stack, saved
   /// state is thrown away so creation callbacks always get a null bundle, and DialogFragment never
   /// puts its OnCreateView result into the dialog.
   /// </summary>
   public class Fragment : Java.Lang.Object
   {
      // Lifecycle states, as the support library numbers them.
      internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;

      internal int m_state;
      internal int m_containerId;
      internal FragmentActivity m_activity;
      internal FragmentManager m_manager;
      internal View m_view;

      public Fragment() {}
      public Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) {}

      /// <summary>The activity while the fragment is attached, else null.</summary>
      public FragmentActivity Activity { get { return m_activity; } }
      public View View { get { return m_view; } }
      public string Tag { get; internal set; }
      public bool RetainInstance { get; set; }

      public virtual void OnAttach(Android.App.Activity activity) {}
      public virtual void OnCreate(Bundle savedInstanceState) {}
      public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
      public virtual void OnActivityCreated(Bundle savedInstanceState) {}
      public virtual void OnStart() {}
      public virtual void OnResume() {}
      public virtual void OnPause() {}
      public virtual void OnStop() {}
      public virtual void OnDestroyView() {}
      public virtual void OnDestroy() {}
      public virtual void OnDetach() {}
      public virtual void OnSaveInstanceState(Bundle outState) {}
      public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) {}
      public virtual bool OnContextItemSelected(IMenuItem item) { return false; }

      /// <summary>A long press on the view then builds its menu through OnCreateContextMenu.</summary>
      public void RegisterForContextMenu(View view)
      {
         view.m_menuOwner = this;
         view.LongClickable = true;
      }

      // Steps DialogFragment adds to the lifecycle.
      internal virtual void AfterActivityCreated() {}
      internal virtual void AfterStart() {}
      internal virtual void BeforeStop() {}
      internal virtual void BeforeDestroyView() {}
   }

   public class FragmentActivity : Android.App.Activity
   {
      private readonly FragmentManager m_fragments;

      public FragmentActivity() { m_fragments = new FragmentManager(this); }

      public FragmentManager SupportFragmentManager { get { return m_fragments; } }

      internal override void PerformCreate()
      {
         OnCreate(null);
         m_fragments.MoveAll(Fragment.Created);
         PerformStart();
      }

      internal override void PerformStart()
      {
         m_fragments.MoveAll(Fragment.ActivityCreated);
         m_fragments.ExecutePending();
         base.PerformStart();
         m_fragments.MoveAll(Fragment.Started);
      }

      internal override void PerformResume()
      {
         base.PerformResume();
         m_fragments.MoveAll(Fragment.Resumed);
         m_fragments.ExecutePending();
      }

      internal override void PerformPause()
      {
         m_fragments.MoveAll(Fragment.Started);
         base.PerformPause();
      }

      internal override void PerformSaveInstanceState(Bundle outState)
      {
         base.PerformSaveInstanceState(outState);
         // Each fragment writes into a fresh bundle that is then dropped, where the support
         // library keeps it to restore the fragment later.
         foreach(Fragment f in m_fragments.m_added.ToArray())
            f.OnSaveInstanceState(new Bundle());
      }

      internal override void PerformStop()
      {
         m_fragments.MoveAll(Fragment.ActivityCreated);
         base.PerformStop();
      }

      internal override void PerformDestroy()
      {
         m_fragments.MoveAll(Fragment.Initializing);
         base.PerformDestroy();
      }
   }

   public class FragmentManager : Java.Lang.Object
   {
      internal readonly List<Fragment> m_added = new List<Fragment>();
      private readonly List<FragmentTransaction> m_pending = new List<FragmentTransaction>();
      private readonly FragmentActivity m_activity;
      private int m_state;
      private int m_commits;

      internal FragmentManager(FragmentActivity activity) { m_activity = activity; }

      public interface IBackStackEntry : Android.Runtime.IJavaObject
      {
         int Id { get; }
         string Name { get; }
      }

      public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

      /// <summary>The fragment last added to that container (or headless with that id).</summary>
      public Fragment FindFragmentById(int id) { return m_added.LastOrDefault(f => f.m_containerId == id); }

      /// <summary>Nothing here adds transactions to the back stack (no AddToBackStack), so it stays empty.</summary>
      public int BackStackEntryCount { get { return 0; } }
      public IBackStackEntry GetBackStackEntryAt(int index) { throw new ArgumentOutOfRangeException("index"); }
      /// <summary>
      /// Does nothing, where the support library pops the top back-stack entry.
      /// </summary>
      public void PopBackStack() {}

      internal int Commit(FragmentTransaction t)
      {
         lock(m_pending)
         {
            m_pending.Add(t);
            if(m_pending.Count == 1)
               MainLoop.Post(ExecutePending, 0);
            // Counts commits upward, where the support library returns the back-stack id, or a
            // negative number for a transaction not added to the back stack.
            return ++m_commits;
         }
      }

      internal void ExecutePending()
      {
         while(true)
         {
            FragmentTransaction t;
            lock(m_pending)
            {
               if(m_pending.Count == 0 || m_activity.m_destroyed)
                  return;
               t = m_pending[0];
               m_pending.RemoveAt(0);
            }
            t.Run();
         }
      }

      internal void Add(Fragment f, int containerId, string tag)
      {
         if(m_added.Contains(f))
            throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
         f.m_containerId = containerId;
         f.Tag = tag;
         f.m_manager = this;
         m_added.Add(f);
         MoveTo(f, m_state);
      }

      internal void Remove(Fragment f)
      {
         m_added.Remove(f);
         MoveTo(f, Fragment.Initializing);
      }

      /// <summary>Removes the container's other fragments; a fragment already in it stays as it is.</summary>
      internal void Replace(Fragment f, int containerId, string tag)
      {
         bool kept = false;
         foreach(Fragment old in m_added.Where(x => x.m_containerId == containerId).ToArray())
            if(old == f)
               kept = true;
            else
               Remove(old);
         if(!kept)
            Add(f, containerId, tag);
      }

      internal void MoveAll(int state)
      {
         m_state = state;
         foreach(Fragment f in m_added.ToArray())
            MoveTo(f, state);
      }

      private void MoveTo(Fragment f, int target)
      {
         while(f.m_state < target)
         {
            switch(f.m_state)
            {
               case Fragment.Initializing:
                  f.m_activity = m_activity;
                  f.OnAttach(m_activity);
                  f.OnCreate(null);
                  break;
               case Fragment.Created:
                  ViewGroup container = null;
                  if(f.m_containerId != 0)
                  {
                     container = m_activity.FindViewById(f.m_containerId) as ViewGroup;
                     if(container == null)
                        throw new ArgumentException("No view found for id 0x" + f.m_containerId.ToString("x") + " for fragment " + f.GetType().Name);
                  }
                  f.m_view = f.OnCreateView(LayoutInflater.From(m_activity), container, null);
                  if(f.m_view != null && container != null)
                     container.AddView(f.m_view);
                  f.OnActivityCreated(null);
                  f.AfterActivityCreated();
                  break;
               case Fragment.ActivityCreated:
                  f.OnStart();
                  f.AfterStart();
                  break;
               case Fragment.Started:
                  f.OnResume();
                  break;
            }
            f.m_state++;
         }
         while(f.m_state > target)
         {
            switch(f.m_state)
            {
               case Fragment.Resumed:
                  f.OnPause();
                  break;
               case Fragment.Started:
                  f.BeforeStop();
                  f.OnStop();
                  break;
               case Fragment.ActivityCreated:
                  f.OnDestroyView();
                  f.BeforeDestroyView();
                  if(f.m_view != null && f.m_view.m_parent != null)
                     ((ViewGroup)f.m_view.m_parent).RemoveView(f.m_view);
                  f.m_view = null;
                  break;
               case Fragment.Created:
                  f.OnDestroy();
                  f.OnDetach();
                  f.m_activity = null;
                  break;
            }
            f.m_state--;
         }
      }

      /// <summary>Asks the attached fragments in turn until one handles the item.</summary>
      internal bool DispatchContextItemSelected(IMenuItem item)
      {
         foreach(Fragment f in m_added.ToArray())
            if(f.OnContextItemSelected(item))
               return true;
         return false;
      }
   }

   /// <summary>Operations run in order when the manager executes the committed transaction.</summary>
   public class FragmentTransaction : Java.Lang.Object
   {
      private readonly FragmentManager m_manager;
      private readonly List<Action> m_ops = new List<Action>();
      private bool m_committed;

      internal FragmentTransaction(FragmentManager manager) { m_manager = manager; }

      public const int TransitNone = 0;
      public const int TransitFragmentOpen = 4097;
      public const int TransitFragmentClose = 8194;

      internal int[] Animations { get; private set; }
      internal int Transition { get; private set; }

      public FragmentTransaction SetTransition(int transit)
      {
         Transition = transit;
         return this;
      }

      public FragmentTransaction Add(Fragment fragment, string tag) { return Add(0, fragment, tag); }
      public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { m_ops.Add(() => m_manager.Add(fragment, containerViewId, tag)); return this; }
      public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { m_ops.Add(() => m_manager.Replace(fragment, containerViewId, tag)); return this; }
      public FragmentTransaction Remove(Fragment fragment) { m_ops.Add(() => m_manager.Remove(fragment)); return this; }

      public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit)
      {
         Animations = new[] { enter, exit, popEnter, popExit };
         return this;
      }

      public int Commit()
      {
         if(m_committed)
            throw new Java.Lang.IllegalStateException("commit already called");
         m_committed = true;
         return m_manager.Commit(this);
      }

      internal void Run()
      {
         foreach(Action op in m_ops)
            op();
      }
   }

   public class DialogFragment : Fragment
   {
      private Android.App.Dialog m_dialog;
      private bool m_dismissed;

      public DialogFragment() {}
      public DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}

      public Android.App.Dialog Dialog { get { return m_dialog; } }

      public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) { return new Android.App.Dialog(Activity); }

      /// <summary>The dialog was dismissed: the fragment removes itself.</summary>
      public virtual void OnDismiss(IDialogInterface dialog)
      {
         if(!m_dismissed)
            Dismiss();
      }

      public void Show(FragmentManager manager, string tag)
      {
         m_dismissed = false;
         manager.BeginTransaction().Add(this, tag).Commit();
      }

      public void Dismiss()
      {
         m_dismissed = true;
         if(m_dialog != null)
            m_dialog.Dismiss();
         if(m_manager != null)
            m_manager.BeginTransaction().Remove(this).Commit();
      }

      internal override void AfterActivityCreated()
      {
         // Unlike the support library's DialogFragment, the view from OnCreateView is not set as
         // the dialog's content.
         m_dialog = OnCreateDialog(null);
         if(m_dialog != null)
            m_dialog.m_onDismiss = d => OnDismiss(d);
      }

      internal override void AfterStart()
      {
         if(m_dialog != null)
            m_dialog.Show();
      }

      internal override void BeforeStop()
      {
         if(m_dialog != null)
            m_dialog.Hide();
      }

      internal override void BeforeDestroyView()
      {
         if(m_dialog == null)
            return;
         Android.App.Dialog d = m_dialog;
         m_dialog = null;
         d.m_onDismiss = null;
         d.Dismiss();
      }
   }
}
