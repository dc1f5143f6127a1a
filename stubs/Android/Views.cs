// Stand-in for Mono.Android's Android.Views and Android.Views.InputMethods: a view tree that keeps its
// children, ids, tags, visibility, enabled and focus state, layout params and listeners, without a layout
// pass (positions stay 0; sizes come from the layout params); menus for context menus; the window's display.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;

namespace Android.Views
{
   public enum ViewStates
   {
      Visible = 0,
      Invisible = 4,
      Gone = 8,
   }

   [Flags]
   public enum GravityFlags
   {
      NoGravity = 0,
      CenterHorizontal = 1,
      Left = 3,
      Right = 5,
      CenterVertical = 16,
      Top = 48,
      Bottom = 80,
      Center = 17,
   }

   public enum DescendantFocusability
   {
      BeforeDescendants = 131072,
      AfterDescendants = 262144,
      BlockDescendants = 393216,
   }

   public interface IViewParent : Android.Runtime.IJavaObject
   {
   }

   public class ContextThemeWrapper : ContextWrapper
   {
   }

   public class View : Java.Lang.Object
   {
      internal ViewGroup m_parent;
      internal Android.App.Activity m_activity;      // set on an activity's content frame
      internal Android.Support.V4.App.Fragment m_menuOwner;
      private View m_focused;                       // on a root: the focused view below it
      private EventHandler m_click;
      private int m_scrollX, m_scrollY;
      internal bool m_willNotDraw;

      public View(Context context) { Context = context; }

      public Context Context { get; private set; }
      public IViewParent Parent { get { return m_parent; } }
      /// <summary>
      /// An id that was never set is 0 in this stub, unlike Android, where it is NO_ID (-1). So
      /// FindViewById(0) here returns the first view without an id, while on Android no such view
      /// matches.
      /// </summary>
      public int Id { get; set; }
      public Java.Lang.Object Tag { get; set; }
      private ViewStates m_visibility;
      /// <summary>Hiding a view that holds the focus (or has it below) clears the focus, as Android does.</summary>
      public ViewStates Visibility
      {
         get { return m_visibility; }
         set
         {
            m_visibility = value;
            View focused = RootView.m_focused;
            if(value == ViewStates.Visible || focused == null || !HasFocus || RootView == this)
               return;
            RootView.m_focused = null;
            if(focused.FocusChange != null)
               focused.FocusChange(focused, new FocusChangeEventArgs(false));
         }
      }
      public bool Enabled { get; set; } = true;
      public bool Clickable { get; set; }
      public bool LongClickable { get; set; }
      public bool Focusable { get; set; }
      public bool FocusableInTouchMode { get; set; }
      public ViewGroup.LayoutParams LayoutParameters { get; set; }
      public Drawable Background { get; private set; }
      public int PaddingLeft { get; private set; }
      public int PaddingTop { get; private set; }
      public int PaddingRight { get; private set; }
      public int PaddingBottom { get; private set; }
      public int MinimumHeight { get; private set; }
      public int MinimumWidth { get; private set; }

      // There is no layout pass: positions and measured sizes are 0. A size is the layout params' size in px,
      // the parent's for MatchParent (the display's at the root), else the minimum size.
      public int Left { get { return 0; } }
      public int Top { get { return 0; } }
      public int Bottom { get { return Top + Height; } }
      public int Width { get { return m_parent == null ? Device.Metrics.WidthPixels : LaidOut(LayoutParameters.Width, m_parent.Width, MinimumWidth); } }
      public int Height { get { return m_parent == null ? Device.Metrics.HeightPixels : LaidOut(LayoutParameters.Height, m_parent.Height, MinimumHeight); } }
      public int MeasuredHeight { get { return 0; } }

      private static int LaidOut(int size, int parent, int minimum)
      {
         return size >= 0 ? size : size == ViewGroup.LayoutParams.MatchParent ? parent : minimum;
      }
      public int ScrollX { get { return m_scrollX; } }
      public int ScrollY { get { return m_scrollY; } }

      /// <summary>A touch screen device is always in touch mode.</summary>
      public bool IsInTouchMode { get { return true; } }

      public View RootView
      {
         get
         {
            View v = this;
            while(v.m_parent != null)
               v = v.m_parent;
            return v;
         }
      }

      /// <summary>Non-null while the view is in an activity's window.</summary>
      public Android.OS.IBinder WindowToken { get { return RootView.m_activity != null ? WindowBinder.Instance : null; } }

      public bool IsFocused { get { return RootView.m_focused == this; } }
      public bool HasFocus
      {
         get
         {
            for(View f = RootView.m_focused; f != null; f = f.m_parent)
               if(f == this)
                  return true;
            return false;
         }
      }

      public event EventHandler Click
      {
         add { m_click += value; Clickable = true; }
         remove { m_click -= value; }
      }
      public event EventHandler<FocusChangeEventArgs> FocusChange;
      public event EventHandler<TouchEventArgs> Touch;

      public class FocusChangeEventArgs : EventArgs
      {
         public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
         public bool HasFocus { get; private set; }
      }

      public class TouchEventArgs : EventArgs
      {
         public bool Handled { get; set; } = true;
      }

      public virtual bool PerformClick()
      {
         if(m_click == null)
            return false;
         m_click(this, EventArgs.Empty);
         return true;
      }

      /// <summary>A long press: shows the context menu of a view registered for one.</summary>
      public bool PerformLongClick()
      {
         if(m_menuOwner == null || m_menuOwner.Activity == null)
            return false;
         var menu = new ContextMenu(m_menuOwner.Activity);
         m_menuOwner.OnCreateContextMenu(menu, this, null);
         if(menu.m_items.Count != 0)
            menu.Show();
         return true;
      }

      /// <summary>Whether a tap on it does something (else it goes to the parent).</summary>
      internal bool HandlesTaps { get { return Clickable || Touch != null; } }

      /// <summary>What a finger tap does: the touch listener sees it first; unhandled, it becomes a click.</summary>
      internal bool DispatchTap()
      {
         if(Touch != null)
         {
            var a = new TouchEventArgs();
            Touch(this, a);
            if(a.Handled)
               return true;
         }
         RequestFocus();
         return PerformClick();
      }

      public bool RequestFocus()
      {
         // In touch mode only views focusable in touch mode (text fields) take focus.
         if(!FocusableInTouchMode || Visibility != ViewStates.Visible || !Enabled)
            return false;
         View root = RootView;
         View old = root.m_focused;
         if(old == this)
            return true;
         root.m_focused = this;
         if(old != null && old.FocusChange != null)
            old.FocusChange(old, new FocusChangeEventArgs(false));
         if(FocusChange != null)
            FocusChange(this, new FocusChangeEventArgs(true));
         return true;
      }

      public bool Post(Action action)
      {
         MainLoop.Post(action, 0);
         return true;
      }

      public View FindViewById(int id) { return FindViewTraversal(id); }
      public T FindViewById<T>(int id) where T : View { return (T)FindViewTraversal(id); }
      internal virtual View FindViewTraversal(int id) { return Id == id ? this : null; }

      public void SetPadding(int left, int top, int right, int bottom)
      {
         PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
      }

      public void SetMinimumHeight(int minHeight) { MinimumHeight = minHeight; }
      public void SetMinimumWidth(int minWidth) { MinimumWidth = minWidth; }
      public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
      public void SetBackgroundDrawable(Drawable d) { Background = d; }
      public void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Context.Resources.GetDrawable(resid); }

      public void ScrollTo(int x, int y)
      {
         int oldX = m_scrollX, oldY = m_scrollY;
         if(oldX == x && oldY == y)
            return;
         m_scrollX = x;
         m_scrollY = y;
         OnScrollChanged(x, y, oldX, oldY);
      }

      protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) {}

      /// <summary>Nothing is drawn until asked (Draw), so invalidating has nothing to do.</summary>
      public void Invalidate() {}

      /// <summary>A view that will not draw skips its own OnDraw (a layout's children still draw).</summary>
      public void SetWillNotDraw(bool willNotDraw) { m_willNotDraw = willNotDraw; }

      public virtual void Draw(Canvas canvas) { DrawSelf(canvas); }
      internal void DrawSelf(Canvas canvas) { if(!m_willNotDraw) OnDraw(canvas); }
      protected virtual void OnDraw(Canvas canvas) {}

      private sealed class WindowBinder : Java.Lang.Object, Android.OS.IBinder
      {
         public static readonly WindowBinder Instance = new WindowBinder();
      }
   }

   public abstract class ViewGroup : View, IViewParent
   {
      private readonly List<View> m_children = new List<View>();

      /// <summary>As on Android, a layout draws only its children until SetWillNotDraw(false).</summary>
      protected ViewGroup(Context context) : base(context) { m_willNotDraw = true; }

      /// <summary>
      /// In this stub the value is only stored and RequestFocus never reads it. On Android,
      /// BlockDescendants stops every view below the group from taking focus.
      /// </summary>
      public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;
      public int ChildCount { get { return m_children.Count; } }
      public View GetChildAt(int index) { return index >= 0 && index < m_children.Count ? m_children[index] : null; }
      public int IndexOfChild(View child) { return m_children.IndexOf(child); }

      public void AddView(View child) { AddView(child, -1); }

      public void AddView(View child, int index)
      {
         // This stub throws InvalidOperationException. Android throws IllegalStateException with
         // this message, which surfaces as Java.Lang.IllegalStateException in Mono.Android.
         if(child.m_parent != null)
            throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
         child.m_parent = this;
         if(child.LayoutParameters == null)
            child.LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
         if(index < 0)
            m_children.Add(child);
         else
            m_children.Insert(index, child);
      }

      public void AddView(View child, LayoutParams @params)
      {
         child.LayoutParameters = @params;
         AddView(child);
      }

      public void RemoveView(View view)
      {
         // This stub leaves the focus recorded on the old root when the removed view, or a view
         // below it, holds the focus. RemoveAllViews does the same. Android clears that focus when
         // it removes the child.
         if(m_children.Remove(view))
            view.m_parent = null;
      }

      public void RemoveAllViews()
      {
         foreach(View v in m_children)
            v.m_parent = null;
         m_children.Clear();
      }

      internal override View FindViewTraversal(int id)
      {
         if(Id == id)
            return this;
         foreach(View c in m_children.ToArray())
         {
            View v = c.FindViewTraversal(id);
            if(v != null)
               return v;
         }
         return null;
      }

      public override void Draw(Canvas canvas)
      {
         base.Draw(canvas);
         foreach(View c in m_children.ToArray())
            if(c.Visibility == ViewStates.Visible)
               c.Draw(canvas);
      }

      public class LayoutParams : Java.Lang.Object
      {
         public const int FillParent = -1;
         public const int MatchParent = -1;
         public const int WrapContent = -2;

         public LayoutParams(int width, int height)
         {
            Width = width;
            Height = height;
         }

         public int Width { get; set; }
         public int Height { get; set; }
      }

      public class MarginLayoutParams : LayoutParams
      {
         public MarginLayoutParams(int width, int height) : base(width, height) {}

         public int LeftMargin { get; set; }
         public int TopMargin { get; set; }
         public int RightMargin { get; set; }
         public int BottomMargin { get; set; }

         public void SetMargins(int left, int top, int right, int bottom)
         {
            LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
         }
      }
   }

   /// <summary>Builds the platform's list-item layouts; the app itself has no layout resources.</summary>
   public class LayoutInflater : Java.Lang.Object
   {
      internal LayoutInflater(Context context) { Context = context; }

      public Context Context { get; private set; }

      public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

      public View Inflate(int resource, ViewGroup root, bool attachToRoot)
      {
         View v;
         switch(resource)
         {
            case Android.Resource.Layout.SimpleListItem1:
               v = new Android.Widget.TextView(Context) { Id = Android.Resource.Id.Text1 };
               break;
            case Android.Resource.Layout.SimpleListItemSingleChoice:
            case Android.Resource.Layout.SelectDialogSingleChoice:
               v = new Android.Widget.CheckedTextView(Context) { Id = Android.Resource.Id.Text1 };
               break;
            default:
               throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
         }
         if(root != null && attachToRoot)
            root.AddView(v);
         // Android returns the root when it attaches the inflated view to it, but this stub always
         // returns the inflated view. With a root and no attaching, Android also gives the view
         // layout params made by the root, which this stub skips.
         return v;
      }
   }

   public interface IWindowManager : Android.Runtime.IJavaObject
   {
      Display DefaultDisplay { get; }
   }

   public class Display : Java.Lang.Object
   {
      internal Display() {}

      public int Width { get { return Device.Metrics.WidthPixels; } }
      public int Height { get { return Device.Metrics.HeightPixels; } }
      public void GetMetrics(Android.Util.DisplayMetrics outMetrics) { Device.Metrics.CopyTo(outMetrics); }
   }

   internal sealed class WindowManager : Java.Lang.Object, IWindowManager
   {
      public Display DefaultDisplay { get; } = new Display();
   }

   public class SurfaceView : View
   {
      public SurfaceView(Context context) : base(context) {}
   }

   public abstract class Window : Java.Lang.Object
   {
      public const int IdAndroidContent = Android.Resource.Id.Content;
   }

   public interface IMenuItem : Android.Runtime.IJavaObject
   {
      int ItemId { get; }
   }

   public interface IMenu : Android.Runtime.IJavaObject
   {
      IMenuItem Add(int groupId, int itemId, int order, string title);
   }

   public interface IContextMenu : IMenu
   {
      IContextMenu SetHeaderTitle(string title);
   }

   public interface IContextMenuContextMenuInfo : Android.Runtime.IJavaObject
   {
   }

   /// <summary>
   /// A context menu shown as a window over the activity. Choosing an item asks the activity, then its
   /// fragments in turn (OnContextItemSelected) until one handles it.
   /// </summary>
   internal sealed class ContextMenu : Android.App.Dialog, IContextMenu
   {
      internal readonly List<MenuItem> m_items = new List<MenuItem>();
      private readonly Android.App.Activity m_activity;
      private string m_title;

      public ContextMenu(Android.App.Activity activity) : base(activity) { m_activity = activity; }

      public IContextMenu SetHeaderTitle(string title) { m_title = title; return this; }

      public IMenuItem Add(int groupId, int itemId, int order, string title)
      {
         var item = new MenuItem(itemId, title);
         m_items.Add(item);
         return item;
      }

      internal override IEnumerable<string> Lines { get { if(m_title != null) yield return m_title; } }

      internal override IEnumerable<KeyValuePair<string, Action>> Choices
      {
         get
         {
            foreach(MenuItem item in m_items)
               yield return new KeyValuePair<string, Action>(item.Title, () =>
               {
                  Dismiss();
                  if(!m_activity.OnContextItemSelected(item) && m_activity is Android.Support.V4.App.FragmentActivity fa)
                     fa.SupportFragmentManager.DispatchContextItemSelected(item);
               });
         }
      }

      internal sealed class MenuItem : Java.Lang.Object, IMenuItem
      {
         public MenuItem(int id, string title) { ItemId = id; Title = title; }
         public int ItemId { get; private set; }
         public string Title { get; private set; }
      }
   }
}

namespace Android.Views.InputMethods
{
   public enum ImeAction
   {
      ImeNull = 0,
      None = 1,
      Go = 2,
      Search = 3,
      Send = 4,
      Next = 5,
      Done = 6,
   }

   [Flags]
   public enum HideSoftInputFlags
   {
      None = 0,
      ImplicitOnly = 1,
      NotAlways = 2,
   }

   [Flags]
   public enum ShowFlags
   {
      Implicit = 1,
      Forced = 2,
   }

   /// <summary>The soft keyboard: only whether it is shown (Device.KeyboardShown).</summary>
   public class InputMethodManager : Java.Lang.Object
   {
      internal InputMethodManager() {}

      /// <summary>
      /// This stub ignores the flags and does not require the view to hold focus. Android returns
      /// false unless the view is the one the input method is currently serving.
      /// </summary>
      public bool ShowSoftInput(View view, ShowFlags flags)
      {
         if(view.WindowToken == null)
            return false;
         Device.KeyboardShown = true;
         return true;
      }

      public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
      {
         // This stub accepts any non-null token and ignores the flags. Android hides the keyboard
         // only when the token is the window token of the view the input method is serving.
         if(windowToken == null || !Device.KeyboardShown)
            return false;
         Device.KeyboardShown = false;
         return true;
      }
   }
}
