// Stand-in for Mono.Android's Android.Widget: text views and edits (setting Text raises TextChanged),
// buttons and check boxes, images, the layouts (params kept, no layout pass), lists whose rows the
// adapter builds through GetView, toasts, and the video view with its media controller.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
   public enum Orientation
   {
      Horizontal = 0,
      Vertical = 1,
   }

   public enum LayoutRules
   {
      LeftOf = 0,
      RightOf = 1,
      Above = 2,
      Below = 3,
      AlignBaseline = 4,
      AlignLeft = 5,
      AlignTop = 6,
      AlignRight = 7,
      AlignBottom = 8,
      AlignParentLeft = 9,
      AlignParentTop = 10,
      AlignParentRight = 11,
      AlignParentBottom = 12,
      CenterInParent = 13,
      CenterHorizontal = 14,
      CenterVertical = 15,
   }

   public enum ToastLength
   {
      Short = 0,
      Long = 1,
   }

   public class TextView : View
   {
      private string m_text = "";

      public TextView(Context context) : base(context) {}

      /// <summary>Setting it raises TextChanged, as Android's text watchers see every setText.</summary>
      public string Text
      {
         get { return m_text; }
         set
         {
            string old = m_text;
            m_text = value ?? "";
            OnTextSet();
            if(TextChanged != null)
               TextChanged(this, new TextChangedEventArgs(m_text, 0, old.Length, m_text.Length));
         }
      }

      internal virtual void OnTextSet() {}

      public float TextSize { get; set; } = 14f;
      public GravityFlags Gravity { get; set; }
      public ImeAction ImeOptions { get; set; }
      public InputTypes InputType { get; set; } = InputTypes.ClassText;
      public int CompoundDrawablePadding { get; set; }
      public ITransformationMethod TransformationMethod { get; set; }
      public TextUtils.TruncateAt Ellipsize { get; set; }
      public Typeface Typeface { get; set; }
      public int CurrentTextColor { get; private set; } = Color.Black;
      public int MaxLines { get; private set; } = int.MaxValue;
      public int MinLines { get; private set; }

      public event EventHandler<TextChangedEventArgs> TextChanged;
      public event EventHandler<EditorActionEventArgs> EditorAction;

      public class EditorActionEventArgs : EventArgs
      {
         public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
         public ImeAction ActionId { get; private set; }
         public bool Handled { get; set; } = true;
      }

      /// <summary>The keyboard's action key (ImeOptions) pressed while the view has focus.</summary>
      public bool OnEditorAction(ImeAction actionCode)
      {
         if(EditorAction == null)
            return false;
         var a = new EditorActionEventArgs(actionCode);
         EditorAction(this, a);
         return a.Handled;
      }

      public sealed class BufferType : Java.Lang.Object
      {
         private BufferType() {}
         public static BufferType Normal { get; } = new BufferType();
         public static BufferType Spannable { get; } = new BufferType();
      }

      public void SetText(Java.Lang.ICharSequence text, BufferType type) { Text = text == null ? "" : text.ToString(); }
      public void SetTextColor(Color color) { CurrentTextColor = color; }
      /// <summary>
      /// Keeps only the list's default colour, so pressed or disabled states never change it,
      /// unlike Android, which picks the colour for the view's current state.
      /// </summary>
      public void SetTextColor(ColorStateList colors) { CurrentTextColor = colors.DefaultColor; }
      public void SetTextSize(ComplexUnitType unit, float size) { TextSize = TypedValue.ApplyDimension(unit, size, Device.Metrics) / Device.Metrics.ScaledDensity; }
      public void SetSingleLine() { SetSingleLine(true); }
      /// <summary>
      /// Only MaxLines changes here; Android's setSingleLine also sets a single-line transformation
      /// and horizontal scrolling, so TransformationMethod stays as it was.
      /// </summary>
      public void SetSingleLine(bool singleLine) { MaxLines = singleLine ? 1 : int.MaxValue; }
      public void SetMaxLines(int maxlines) { MaxLines = maxlines; }
      public void SetMinLines(int minlines) { MinLines = minlines; }
      public void SetMinHeight(int minHeight) { SetMinimumHeight(minHeight); }
      /// <summary>
      /// Empty: no shadow is kept or drawn, unlike Android, which draws the text with this shadow.
      /// </summary>
      public void SetShadowLayer(float radius, float dx, float dy, Color color) {}
      /// <summary>
      /// Empty: the drawables are dropped, unlike Android, which draws them beside the text.
      /// </summary>
      public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) {}
   }

   public class EditText : TextView
   {
      private int m_selStart, m_selEnd;

      public EditText(Context context) : base(context)
      {
         Focusable = true;
         FocusableInTouchMode = true;
         Clickable = true;
      }

      public int SelectionStart { get { return m_selStart; } }
      public int SelectionEnd { get { return m_selEnd; } }

      /// <summary>New text puts the cursor at its start, as Android's setText does.</summary>
      internal override void OnTextSet() { m_selStart = m_selEnd = 0; }

      public void SetSelection(int start, int stop)
      {
         if(start < 0 || stop < 0 || start > Text.Length || stop > Text.Length)
            throw new IndexOutOfRangeException("setSelection " + start + ", " + stop + " out of range: " + Text.Length);
         m_selStart = start;
         m_selEnd = stop;
      }

      public void SetSelection(int index) { SetSelection(index, index); }
   }

   public class Button : TextView
   {
      public Button(Context context) : base(context)
      {
         Clickable = true;
         Focusable = true;
      }
   }

   public abstract class CompoundButton : Button
   {
      protected CompoundButton(Context context) : base(context) {}

      public bool Checked { get; set; }

      public override bool PerformClick()
      {
         Checked = !Checked;
         return base.PerformClick();
      }
   }

   public class CheckBox : CompoundButton
   {
      public CheckBox(Context context) : base(context) {}
   }

   public class CheckedTextView : TextView
   {
      public CheckedTextView(Context context) : base(context) {}

      public bool Checked { get; set; }
   }

   public class ImageView : View
   {
      public ImageView(Context context) : base(context) {}

      public Drawable Drawable { get; private set; }
      /// <summary>The drawable resource's name when the image came from one (for the host's screen).</summary>
      internal string ResourceName { get; private set; }

      public void SetImageBitmap(Bitmap bm) { SetImageDrawable(bm == null ? null : new BitmapDrawable(bm)); }
      public void SetImageDrawable(Drawable drawable) { Drawable = drawable; ResourceName = null; }
      public void SetImageResource(int resId) { SetImageDrawable(resId == 0 ? null : Context.Resources.GetDrawable(resId)); ResourceName = Device.ResourceName("Drawable", resId); }
      /// <summary>
      /// Empty: nothing is adjusted, unlike Android, which sizes the view to keep the drawable's
      /// aspect ratio.
      /// </summary>
      public void SetAdjustViewBounds(bool adjustViewBounds) {}
   }

   public class ImageButton : ImageView
   {
      public ImageButton(Context context) : base(context)
      {
         Clickable = true;
         Focusable = true;
      }
   }

   public class ProgressBar : View
   {
      public ProgressBar(Context context) : base(context) {}
      /// <summary>
      /// attrs and defStyle are ignored, unlike Android, which applies that style to the bar.
      /// </summary>
      public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context) {}

      public bool Indeterminate { get; set; }
   }

   public class FrameLayout : ViewGroup
   {
      public FrameLayout(Context context) : base(context) {}

      public new class LayoutParams : ViewGroup.MarginLayoutParams
      {
         public LayoutParams(int width, int height) : base(width, height) {}
         public GravityFlags Gravity { get; set; }
      }
   }

   public class ScrollView : FrameLayout
   {
      public ScrollView(Context context) : base(context) {}

      public bool FillViewport { get; set; }
   }

   public class AbsoluteLayout : ViewGroup
   {
      public AbsoluteLayout(Context context) : base(context) {}
   }

   public class LinearLayout : ViewGroup
   {
      public LinearLayout(Context context) : base(context) {}

      public Orientation Orientation { get; set; }
      public GravityFlags Gravity { get; private set; }
      public void SetGravity(GravityFlags gravity) { Gravity = gravity; }

      public new class LayoutParams : ViewGroup.MarginLayoutParams
      {
         public LayoutParams(int width, int height) : base(width, height) {}
         public float Weight { get; set; }
         public GravityFlags Gravity { get; set; }
      }
   }

   public class RelativeLayout : ViewGroup
   {
      public RelativeLayout(Context context) : base(context) {}

      public GravityFlags Gravity { get; private set; }
      public void SetGravity(GravityFlags gravity) { Gravity = gravity; }

      public new class LayoutParams : ViewGroup.MarginLayoutParams
      {
         private readonly int[] m_rules = new int[16];

         public LayoutParams(int width, int height) : base(width, height) {}

         public bool AlignWithParent { get; set; }
         public void AddRule(LayoutRules verb) { m_rules[(int)verb] = -1; }
         public void AddRule(LayoutRules verb, int anchor) { m_rules[(int)verb] = anchor; }
         public int[] GetRules() { return m_rules; }
      }
   }

   public interface IAdapter : Android.Runtime.IJavaObject
   {
      int Count { get; }
      int ViewTypeCount { get; }
      Java.Lang.Object GetItem(int position);
      long GetItemId(int position);
      int GetItemViewType(int position);
      View GetView(int position, View convertView, ViewGroup parent);
   }

   public interface IListAdapter : IAdapter
   {
      bool IsEnabled(int position);
   }

   public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
   {
      public abstract int Count { get; }
      public virtual int ViewTypeCount { get { return 1; } }
      public abstract Java.Lang.Object GetItem(int position);
      public abstract long GetItemId(int position);
      public virtual int GetItemViewType(int position) { return 0; }
      public abstract View GetView(int position, View convertView, ViewGroup parent);
      public virtual bool IsEnabled(int position) { return true; }
   }

   public abstract class AdapterView : ViewGroup
   {
      public const int InvalidPosition = -1;

      protected AdapterView(Context context) : base(context) {}

      public event EventHandler<ItemClickEventArgs> ItemClick;

      /// <summary>Every row is built, so the first visible one is the first.</summary>
      public int FirstVisiblePosition { get { return 0; } }
      /// <summary>In touch mode nothing is selected.</summary>
      public int SelectedItemPosition { get { return InvalidPosition; } }

      public bool PerformItemClick(View view, int position, long id)
      {
         if(ItemClick == null)
            return false;
         ItemClick(this, new ItemClickEventArgs(this, view, position, id));
         return true;
      }

      public class ItemClickEventArgs : EventArgs
      {
         public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
         {
            Parent = parent; View = view; Position = position; Id = id;
         }

         public AdapterView Parent { get; private set; }
         public View View { get; private set; }
         public int Position { get; private set; }
         public long Id { get; private set; }
      }
   }

   public abstract class AdapterView<T> : AdapterView where T : IAdapter
   {
      protected AdapterView(Context context) : base(context) {}

      public abstract T Adapter { get; set; }
   }

   public abstract class AbsListView : AdapterView<IListAdapter>
   {
      private IListAdapter m_adapter;

      protected AbsListView(Context context) : base(context) {}

      public bool ScrollingCacheEnabled { get; set; }
      public Color CacheColorHint { get; set; }
      public Drawable Selector { get; set; }

      /// <summary>Setting it builds every row through the adapter's GetView. A new adapter starts with no
      /// rows to recycle, as Android's, so convertView is null.</summary>
      public override IListAdapter Adapter
      {
         get { return m_adapter; }
         set
         {
            m_adapter = value;
            RemoveAllViews();
            if(value == null)
               return;
            for(int i = 0; i < value.Count; i++)
            {
               View row = value.GetView(i, null, this);
               if(row == null)
                  throw new InvalidOperationException("Adapter.GetView returned null for position " + i);
               AddView(row);
            }
         }
      }

      /// <summary>The list has no choice mode (the app never sets one), so, as on Android, this keeps nothing.</summary>
      public void SetItemChecked(int position, bool value) {}

      public new class LayoutParams : ViewGroup.LayoutParams
      {
         public LayoutParams(int width, int height) : base(width, height) {}
      }
   }

   public class ListView : AbsListView
   {
      public ListView(Context context) : base(context) {}

      public int DividerHeight { get; set; }

      /// <summary>Every row is on screen already; there is nothing to scroll to.</summary>
      public void SetSelectionFromTop(int position, int y) {}
   }

   /// <summary>A toast is recorded on the device (Device.Toasts) when shown.</summary>
   public class Toast : Java.Lang.Object
   {
      private readonly string m_text;

      private Toast(string text) { m_text = text; }

      /// <summary>
      /// The context and duration are ignored and the text is only recorded when shown; on Android
      /// the duration sets how long the toast stays on screen.
      /// </summary>
      public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(text); }

      public void Show() { lock(Device.m_toasts) Device.m_toasts.Add(m_text); }
   }

   /// <summary>Play/pause controls for a player; keeps whether it is showing and for which player.</summary>
   public class MediaController : FrameLayout
   {
      internal IMediaPlayerControl m_player;
      internal View m_anchor;

      public MediaController(Context context) : base(context) {}

      /// <summary>The controllers on screen (Android shows each in a window of its own over its anchor).</summary>
      internal static readonly List<MediaController> s_showing = new List<MediaController>();

      public bool IsShowing { get; private set; }

      public void SetAnchorView(View view) { m_anchor = view; }
      public void SetMediaPlayer(IMediaPlayerControl player) { m_player = player; }

      public void Show(int timeout)
      {
         IsShowing = true;
         if(!s_showing.Contains(this))
            s_showing.Add(this);
         if(timeout > 0)
            MainLoop.Post(Hide, timeout);
      }

      public void Hide() { IsShowing = false; s_showing.Remove(this); }

      public interface IMediaPlayerControl : Android.Runtime.IJavaObject
      {
         int BufferPercentage { get; }
         int CurrentPosition { get; }
         int Duration { get; }
         bool IsPlaying { get; }
         bool CanPause();
         bool CanSeekBackward();
         bool CanSeekForward();
         void Pause();
         void SeekTo(int pos);
         void Start();
      }
   }

   /// <summary>Plays a video through a MediaPlayer, opened as soon as the URI is set (as Android does).</summary>
   public class VideoView : SurfaceView, MediaController.IMediaPlayerControl
   {
      private readonly Android.Media.MediaPlayer m_player = new Android.Media.MediaPlayer();
      private MediaController m_controller;
      private bool m_prepared, m_playWhenPrepared;

      public VideoView(Context context) : base(context)
      {
         m_player.Prepared += (s, a) => { m_prepared = true; if(Prepared != null) Prepared(this, a); if(m_playWhenPrepared) m_player.Start(); };
         m_player.Error += (s, a) => { if(Error != null) Error(this, a); };
      }

      public event EventHandler Prepared;
      public event EventHandler<Android.Media.MediaPlayer.ErrorEventArgs> Error;

      public void SetVideoURI(Android.Net.Uri uri)
      {
         m_player.SetDataSource(uri.ToString());
         m_player.PrepareAsync();
      }

      public void SetMediaController(MediaController controller)
      {
         m_controller = controller;
         controller.SetMediaPlayer(this);
         controller.SetAnchorView(this);
      }

      /// <summary>
      /// Always 100, unlike Android's VideoView, which reports how much of the media its player has
      /// buffered.
      /// </summary>
      public int BufferPercentage { get { return 100; } }
      public int CurrentPosition { get { return m_player.CurrentPosition; } }
      public int Duration { get { return m_player.Duration; } }
      public bool IsPlaying { get { return m_player.IsPlaying; } }
      /// <summary>
      /// These three are always true, where Android's VideoView reads from the media whether
      /// pausing and seeking are allowed.
      /// </summary>
      public bool CanPause() { return true; }
      public bool CanSeekBackward() { return true; }
      public bool CanSeekForward() { return true; }
      public void Pause() { m_player.Pause(); }
      public void SeekTo(int msec) { m_player.SeekTo(msec); }
      /// <summary>Before the player is prepared, playback starts once it is (Android's target state).</summary>
      public void Start() { if(m_prepared) m_player.Start(); else m_playWhenPrepared = true; }
      public void StopPlayback() { m_player.Stop(); m_player.Release(); }
   }
}
