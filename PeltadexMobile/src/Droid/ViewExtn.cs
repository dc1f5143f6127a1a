/*
 * Extension helpers for Android views: layout-parameter factories typed to each kind of parent,
 * dip-to-pixel conversion, child lookups that throw when the child is absent, recursive enabling
 * and tree traversal, drawable scaling, and saving and restoring a ListView's scroll position.
 * LVSel carries that position as a parcelable pair of ints so it can be stored in a Bundle.
 * UpdateAdapter swaps a list's adapter between a SelectionPosition save and restore, so the
 * visible rows stay in place.
 */
using System;
using System.Collections.Generic;
using Android.Util;
using Android.Views;
using App = Android.App;
using Content = Android.Content;
using Graphics = Android.Graphics;
using OS = Android.OS;
using Support = Android.Support;
using Webkit = Android.Webkit;
using Widget = Android.Widget;

namespace Peltadex.Mobile.Droid
{
	public static class ViewExtn
	{
		/// <summary>
		/// Names read as width then height: FillWrap is full width with content height, and
		/// WrapFill is content width with full height.
		/// </summary>
		public const int Wrap = ViewGroup.LayoutParams.WrapContent;
		public const int Fill = ViewGroup.LayoutParams.MatchParent;

		public static ViewGroup.LayoutParams FillFill()
		{
			return new ViewGroup.LayoutParams(Fill, Fill);
		}
		public static ViewGroup.LayoutParams WrapFill()
		{
			return new ViewGroup.LayoutParams(Wrap, Fill);
		}
		public static ViewGroup.LayoutParams FillWrap()
		{
			return new ViewGroup.LayoutParams(Fill, Wrap);
		}
		public static ViewGroup.LayoutParams WrapWrap()
		{
			return new ViewGroup.LayoutParams(Wrap, Wrap);
		}
		public static ViewGroup.LayoutParams Layout(int w, int h)
		{
			return new ViewGroup.LayoutParams(w, h);
		}
		public static ViewGroup.LayoutParams FillFill(this Content.Context ctx)
		{
			return new ViewGroup.LayoutParams(Fill, Fill);
		}

		/// <summary>
		/// The parent argument only picks the overload, and with it the LayoutParams subclass that
		/// is returned; its value is never read.
		/// </summary>
		public static ViewGroup.LayoutParams FillFill(this ViewGroup parent)
		{
			return new ViewGroup.LayoutParams(Fill, Fill);
		}
		public static ViewGroup.LayoutParams WrapFill(this ViewGroup parent)
		{
			return new ViewGroup.LayoutParams(Wrap, Fill);
		}
		public static ViewGroup.LayoutParams FillWrap(this ViewGroup parent)
		{
			return new ViewGroup.LayoutParams(Fill, Wrap);
		}
		public static ViewGroup.LayoutParams WrapWrap(this ViewGroup parent)
		{
			return new ViewGroup.LayoutParams(Wrap, Wrap);
		}
		public static ViewGroup.LayoutParams Layout(this ViewGroup parent, int w, int h)
		{
			return new ViewGroup.LayoutParams(w, h);
		}

		public static Widget.FrameLayout.LayoutParams FillFill(this Widget.FrameLayout parent)
		{
			return new Widget.FrameLayout.LayoutParams(Fill, Fill);
		}
		public static Widget.FrameLayout.LayoutParams WrapFill(this Widget.FrameLayout parent)
		{
			return new Widget.FrameLayout.LayoutParams(Wrap, Fill);
		}
		public static Widget.FrameLayout.LayoutParams FillWrap(this Widget.FrameLayout parent)
		{
			return new Widget.FrameLayout.LayoutParams(Fill, Wrap);
		}
		public static Widget.FrameLayout.LayoutParams WrapWrap(this Widget.FrameLayout parent)
		{
			return new Widget.FrameLayout.LayoutParams(Wrap, Wrap);
		}
		public static Widget.FrameLayout.LayoutParams Layout(this Widget.FrameLayout parent, int w, int h)
		{
			return new Widget.FrameLayout.LayoutParams(w, h);
		}

		public static Widget.RelativeLayout.LayoutParams FillFill(this Widget.RelativeLayout parent)
		{
			return new Widget.RelativeLayout.LayoutParams(Fill, Fill);
		}
		public static Widget.RelativeLayout.LayoutParams WrapFill(this Widget.RelativeLayout parent)
		{
			return new Widget.RelativeLayout.LayoutParams(Wrap, Fill);
		}
		public static Widget.RelativeLayout.LayoutParams FillWrap(this Widget.RelativeLayout parent)
		{
			return new Widget.RelativeLayout.LayoutParams(Fill, Wrap);
		}
		public static Widget.RelativeLayout.LayoutParams WrapWrap(this Widget.RelativeLayout parent)
		{
			return new Widget.RelativeLayout.LayoutParams(Wrap, Wrap);
		}
		public static Widget.RelativeLayout.LayoutParams Layout(this Widget.RelativeLayout parent, int w, int h)
		{
			return new Widget.RelativeLayout.LayoutParams(w, h);
		}

		public static Widget.LinearLayout.LayoutParams FillFill(this Widget.LinearLayout parent)
		{
			return new Widget.LinearLayout.LayoutParams(Fill, Fill);
		}
		public static Widget.LinearLayout.LayoutParams WrapFill(this Widget.LinearLayout parent)
		{
			return new Widget.LinearLayout.LayoutParams(Wrap, Fill);
		}
		public static Widget.LinearLayout.LayoutParams FillWrap(this Widget.LinearLayout parent)
		{
			return new Widget.LinearLayout.LayoutParams(Fill, Wrap);
		}
		public static Widget.LinearLayout.LayoutParams WrapWrap(this Widget.LinearLayout parent)
		{
			return new Widget.LinearLayout.LayoutParams(Wrap, Wrap);
		}
		public static Widget.LinearLayout.LayoutParams Layout(this Widget.LinearLayout parent, int w, int h)
		{
			return new Widget.LinearLayout.LayoutParams(w, h);
		}

		public static Widget.AbsListView.LayoutParams FillFill(this Widget.AbsListView parent)
		{
			return new Widget.AbsListView.LayoutParams(Fill, Fill);
		}
		public static Widget.AbsListView.LayoutParams WrapFill(this Widget.AbsListView parent)
		{
			return new Widget.AbsListView.LayoutParams(Wrap, Fill);
		}
		public static Widget.AbsListView.LayoutParams FillWrap(this Widget.AbsListView parent)
		{
			return new Widget.AbsListView.LayoutParams(Fill, Wrap);
		}
		public static Widget.AbsListView.LayoutParams WrapWrap(this Widget.AbsListView parent)
		{
			return new Widget.AbsListView.LayoutParams(Wrap, Wrap);
		}
		public static Widget.AbsListView.LayoutParams Layout(this Widget.AbsListView parent, int w, int h)
		{
			return new Widget.AbsListView.LayoutParams(w, h);
		}

		/// <summary>
		/// ScrollView extends FrameLayout, so its children take FrameLayout.LayoutParams.
		/// </summary>
		public static Widget.FrameLayout.LayoutParams FillFill(this Widget.ScrollView parent)
		{
			return new Widget.FrameLayout.LayoutParams(Fill, Fill);
		}
		public static Widget.FrameLayout.LayoutParams WrapFill(this Widget.ScrollView parent)
		{
			return new Widget.FrameLayout.LayoutParams(Wrap, Fill);
		}
		public static Widget.FrameLayout.LayoutParams FillWrap(this Widget.ScrollView parent)
		{
			return new Widget.FrameLayout.LayoutParams(Fill, Wrap);
		}
		public static Widget.FrameLayout.LayoutParams WrapWrap(this Widget.ScrollView parent)
		{
			return new Widget.FrameLayout.LayoutParams(Wrap, Wrap);
		}
		public static Widget.FrameLayout.LayoutParams Layout(this Widget.ScrollView parent, int w, int h)
		{
			return new Widget.FrameLayout.LayoutParams(w, h);
		}

		// dips <-> pixels

		public static int dp(this int i, Content.Context ctx)
		{
			// Scales by the display density, and the int form truncates. For example, 10 dp at
			// density 1.5 gives 15, while 3 dp gives 4.5, which is cast down to 4.
			return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, i, ctx.Resources.DisplayMetrics);
		}

		public static float dp(this float f, Content.Context ctx)
		{
			return TypedValue.ApplyDimension(ComplexUnitType.Dip, f, ctx.Resources.DisplayMetrics);
		}

		/// <summary>
		/// The context-first forms forward to the number-first ones, so both spellings give the
		/// same pixels.
		/// </summary>
		public static int dp(this Content.Context ctx, int i)
		{
			return i.dp(ctx);
		}

		public static float dp(this Content.Context ctx, float f)
		{
			return f.dp(ctx);
		}

		// view hierarchy

		public static T AppendView<T>(this ViewGroup group, T child) where T : View
		{
			// Returns the child so that creating and adding it can be chained in one expression.
			group.AddView(child);
			return child;
		}

		public static Widget.FrameLayout.LayoutParams FrameLayoutParams(this View view)
		{
			// A plain cast: it throws InvalidCastException when the view holds a different
			// LayoutParams subclass, and returns null when it holds none.
			return (Widget.FrameLayout.LayoutParams)view.LayoutParameters;
		}

		public static Widget.LinearLayout.LayoutParams LinLayoutParams(this View view)
		{
			return (Widget.LinearLayout.LayoutParams)view.LayoutParameters;
		}

		public static Widget.RelativeLayout.LayoutParams RelLayoutParams(this View view)
		{
			return (Widget.RelativeLayout.LayoutParams)view.LayoutParameters;
		}

		public static Widget.AbsListView.LayoutParams ListLayoutParams(this View view)
		{
			return (Widget.AbsListView.LayoutParams)view.LayoutParameters;
		}

		public static T GetViewById<T>(this View view, int id) where T : View
		{
			// Unlike FindViewById, a missing id throws NullReferenceException here, so the failure
			// shows up at the lookup instead of at a later use.
			var ret = view.FindViewById<T>(id);
			if (ret == null)
				throw new NullReferenceException("Child view not found");
			return ret;
		}

		public static T GetViewById<T>(this Support.V4.App.FragmentActivity act, int id) where T : View
		{
			// Casts to Activity to use its FindViewById over the window's views; a missing id
			// throws, as in the overload above.
			var ret = ((App.Activity)act).FindViewById<T>(id);
			if (ret == null)
				throw new NullReferenceException("Child view not found");
			return ret;
		}

		// rootView only works for Activities (and is a little unclear in the docs)
		public static View RootView(this Support.V4.App.FragmentActivity act)
		{
			// Returns the content frame, android.R.id.content, which holds the activity's content
			// view.
			return ((App.Activity)act).FindViewById(Android.Resource.Id.Content);
		}

		// various flavors of enumerating all view children

		public static void EnableRec(this View view, bool enabled)
		{
			// Sets the flag on this view, then recurses into each child of a ViewGroup, so the
			// whole subtree ends up with the same flag; a non-group view stops the recursion.
			view.Enabled = enabled;
			var group = view as ViewGroup;
			if (group == null)
				return;
			for (int i = 0, e = group.ChildCount; i != e; i++)
				EnableRec(group.GetChildAt(i), enabled);
		}

		public static IEnumerable<View> EnumerateViews(this View view, bool depth_first)
		{
			// Only one of the two containers is ever filled, chosen by depth_first: a stack gives
			// pre-order depth-first traversal, and a queue gives breadth-first traversal.
			var stack = new Stack<View>();
			var queue = new Queue<View>();
			if (depth_first)
				stack.Push(view);
			else
				queue.Enqueue(view);
			while (stack.Count != 0 || queue.Count != 0)
			{
				var v = depth_first ? stack.Pop() : queue.Dequeue();
				var vg = v as ViewGroup;
				// Each view is yielded before its children are added, so a parent always comes
				// before its descendants; being lazy, the code reads each group's ChildCount only
				// when it reaches that group.
				yield return v;
				if (vg == null)
					continue;
				// Children are pushed last to first so the first child is popped first. With
				// children A, B and C, A and its whole subtree are visited before B.
				if (depth_first)
					for (int n = vg.ChildCount - 1; n >= 0; n--)
						stack.Push(vg.GetChildAt(n));
				else
					for (int n = 0, e = vg.ChildCount; n != e; n++)
						queue.Enqueue(vg.GetChildAt(n));
			}
		}

		/// <summary>
		/// LVSel is a parcelable snapshot of a ListView's position; the static CREATOR field
		/// exported below lets Android rebuild it from a Parcel.
		/// </summary>
		public sealed class LVSel : Java.Lang.Object, OS.IParcelable
		{
			// Wraps the basic state that's needed to restore scroll position & selection

			public int Index;       // selected item position on screen
			public int YPos;        // top pixel of first visible view

			/// <summary>
			/// Writes Index and then YPos; FromParcel reads them in the same order, so the two
			/// methods must change together.
			/// </summary>
			private void ToParcel(OS.Parcel dest, OS.ParcelableWriteFlags flags)
			{
				dest.WriteInt(Index);
				dest.WriteInt(YPos);
			}

			private void FromParcel(OS.Parcel src)
			{
				Index = src.ReadInt();
				YPos = src.ReadInt();
			}

			public sealed class Creator : Java.Lang.Object, OS.IParcelableCreator
			{
				public Java.Lang.Object CreateFromParcel(OS.Parcel source)
				{
					var ret = new LVSel();
					ret.FromParcel(source);
					return ret;
				}
				public Java.Lang.Object[] NewArray(int size)
				{
					return new LVSel[size];
				}
			}

			/// <summary>
			/// Android looks for a static field named CREATOR on every Parcelable class, and
			/// ExportField publishes this method's result under that name.
			/// </summary>
			[Java.Interop.ExportField("CREATOR")]
			public static Creator GetCreator()
			{
				return m_Creator;
			}

			public void WriteToParcel(OS.Parcel dest, OS.ParcelableWriteFlags flags)
			{
				ToParcel(dest, flags);
			}

			public int DescribeContents()
			{
				// Zero means the parcel holds no special contents such as file descriptors.
				return 0;
			}

			static readonly Creator m_Creator = new Creator();
		}

		// misc stuff

		// Padding

		public static void SetPadding(this View view, int sz)
		{
			// Applies the same pixel padding to all four sides.
			view.SetPadding(sz, sz, sz, sz);
		}

		public static void SetMargins(this ViewGroup.MarginLayoutParams lo, int sz)
		{
			lo.SetMargins(sz, sz, sz, sz);
		}

		// Drawables

		public static float IntrinsicAspectRatio(this Graphics.Drawables.Drawable drawable)
		{
			return (float)drawable.IntrinsicWidth / (float)drawable.IntrinsicHeight;
		}

		// Scale drawable proportionally to fit in box (width x height)
		public static Graphics.Drawables.Drawable Scale(this Graphics.Drawables.Drawable drawable, float width, float height)
		{
			var iw = (float)drawable.IntrinsicWidth;
			var ih = (float)drawable.IntrinsicHeight;
			// Picks the smaller of the two side scales so both sides fit. Example: intrinsic 100x50 in a
			// 40x40 box gives scales 0.4 and 0.8, scale 0.4, bounds 40x20. Changes the drawable's
			// bounds in place and returns the same instance.
			// the tighter of the two limits determines the aspect
			var scale = Math.Min(width / iw, height / ih);
			// set new dims
			drawable.SetBounds(0, 0, (int)(scale * iw), (int)(scale * ih));
			return drawable;
		}

		public static Graphics.Drawables.Drawable ScaleY(this Graphics.Drawables.Drawable drawable, float height)
		{
			var iw = (float)drawable.IntrinsicWidth;
			var ih = (float)drawable.IntrinsicHeight;
			// Matches the target height and scales the width by the same factor: 100x50 fitted to
			// height 20 gives scale 0.4 and bounds 40x20. The bounds are changed in place.
			var scale = height / ih;
			// set new dims
			drawable.SetBounds(0, 0, (int)(scale * iw), (int)(scale * ih));
			return drawable;
		}

		// ListView selection position preservation across rotations

		public static LVSel SelectionPosition(this Widget.ListView listView)
		{
			// Save both the selection position and the y-coordinate of the first visible view
			var first = listView.GetChildAt(0);
			// In touch mode there is no selected item, so the first visible position is saved
			// instead. YPos is the first child's top offset, which is negative when that row is
			// partly scrolled off and 0 when the list has no children.
			return new LVSel
			{
				Index = listView.IsInTouchMode ? listView.FirstVisiblePosition : listView.SelectedItemPosition,
				YPos = first != null ? first.Top : 0
			};
		}
		public static void SelectionPosition(this Widget.ListView listView, LVSel sel)
		{
			// Puts item Index at YPos pixels from the list's top edge.
			listView.SetSelectionFromTop(sel.Index, sel.YPos);
		}

		// EditText autocomplete really wants us to reset the selection position
		// so that the cursor preserves position when we set the autocomplete text
		// unless you wire everything up perfectly, you will get cursor jumps
		public static void SetTextPreservingCursor(this Widget.EditText edit, string text)
		{
			// Returning early on equal text leaves the cursor untouched when nothing would change.
			if (edit.Text == text)
				return;
			var t = edit.Text ?? string.Empty;
			// Clamps both selection ends to the new length, and moves an end that sat at the end
			// of the old text to the end of the new text. For example, old text "abc" with the
			// cursor at 3, replaced by "abcdef", puts the cursor at 6; a cursor at 1 stays at 1.
			var s = Math.Min(edit.SelectionStart, text.Length);
			var f = Math.Min(edit.SelectionEnd, text.Length);
			if (s == t.Length)
				s = text.Length;
			if (f == t.Length)
				f = text.Length;
			edit.Text = text;
			edit.SetSelection(s, f);
		}

		// ScrollPosition (for WebView) is being depricated in API 19
		// Hack in a replacement

		// returns 0.0 (top) - 1.0 (bottom) percentage position
		public static float ScrollPositionPC(this Webkit.WebView webView)
		{
			// Subtracts the view's Top and divides by ContentHeight: ScrollY 500, Top 0 and a
			// content height of 2000 give 0.25.
			return ((float)webView.ScrollY - webView.Top) / (float)webView.ContentHeight;
		}

		// 0.0 == top, 1.0 == bottom
		public static void ScrollPositionPC(this Webkit.WebView webView, float position)
		{
			// The inverse mapping, rounded to whole pixels: Top 0, a content height of 2000 and
			// position 0.25 scroll to y 500.
			int height = (int)Math.Round(webView.Top + (webView.ContentHeight - webView.Top) * position);
			webView.ScrollTo(0, height);
		}

		// assigns an adapter to a ListView, while preserving the selection and scroll position
		public static void UpdateAdapter(this Widget.ListView list, Widget.IListAdapter adapter)
		{
			// The position is captured before the new adapter is set and reapplied after it. The
			// old adapter is disposed only when it is a different object, so passing the current
			// adapter again keeps it alive.
			var old = list.Adapter;
			var pos = list.SelectionPosition();
			list.Adapter = adapter;
			list.SelectionPosition(pos);
			if (old != null && !ReferenceEquals(old, adapter))
				old.Dispose();
		}
	}
}
