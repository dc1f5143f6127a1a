/*
 * Builds modal dialogs in two stages. A Builder collects settings on an AlertDialog.Builder, and
 * the factory function wraps the finished AlertDialog in a DialogBase subclass only when Create or
 * Show runs. MsgBox, PromptBox and ListBox each offer a static Create that returns a Builder bound
 * to their own protected constructor. Button handlers get that wrapper as their sender. PromptBox
 * also builds its own view, an EditText, and hands it to the wrapper so the Prompt property can
 * read and write it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using StdLog = Peltadex.Mobile.Log;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Implements a fluent API for constructing a DialogBox
	/// </summary>
	/// <typeparam name="Dlg">This should be the DialogBase derived type that is being constructed</typeparam>
	public class Builder<Dlg> where Dlg : DialogBase
	{
		/// <summary>
		/// Construct a type T.
		/// </summary>
		/// <param name="ctx">Parent context of the dialog</param>
		/// <param name="factoryFunc">Creates a new Dlg instance</param>
		public Builder(Context ctx, Func<AlertDialog, Dlg> factoryFunc)
		{
			m_Context = ctx;
			// Every setter below goes into this AlertDialog.Builder; no dialog exists until Create
			// or Show calls Create on it.
			m_Builder = new AlertDialog.Builder(ctx);
			m_FactoryFunc = factoryFunc;
		}

		/// <summary>Create and display the modal dialog</summary>
		public Dlg Create() { return m_dlg = m_FactoryFunc(m_Builder.Create()); }
		/// <summary>
		/// Each call builds a new AlertDialog and wrapper and replaces m_dlg, so later clicks on
		/// any of this builder's buttons report the most recent wrapper.
		/// </summary>
		public void Show(Android.Support.V4.App.FragmentManager fm, string id)
		{
			m_dlg = m_FactoryFunc(m_Builder.Create());
			m_dlg.Show(fm, id);
		}

		public Builder<Dlg> SetCancelable(bool cancelable) { m_Builder.SetCancelable(cancelable); return this; }

		/// <summary>
		/// The handler's sender is m_dlg, read when the button is clicked rather than when it is
		/// set, so it is the wrapper made by Create or Show. A null handler still adds the button,
		/// but clicking it does nothing.
		/// </summary>
		public Builder<Dlg> SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { m_Builder.SetPositiveButton(text, (s, a) => { if (handler != null) handler(m_dlg, a); }); return this; }

		public Builder<Dlg> SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { m_Builder.SetNeutralButton(text, (s, a) => { if (handler != null) handler(m_dlg, a); }); return this; }

		public Builder<Dlg> SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { m_Builder.SetNegativeButton(text, (s, a) => { if (handler != null) handler(m_dlg, a); }); return this; }

		public Builder<Dlg> SetTitle(string title) { m_Builder.SetTitle(title); return this; }

		public Builder<Dlg> SetMessage(string message) { m_Builder.SetMessage(message); return this; }

		public Builder<Dlg> SetIcon(int iconId) { m_Builder.SetIcon(iconId); return this; }

		/// <summary>
		/// Inflates the resource through DroidUtil.Inflate with no parent view, then uses the
		/// result as the dialog body via SetView.
		/// </summary>
		public Builder<Dlg> SetLayout(int layoutId) { return SetView(DroidUtil.Inflate(m_Context, layoutId, null)); }

		public Builder<Dlg> SetView(View view) { m_Builder.SetView(view); return this; }

		/// <summary>
		/// Unlike the button setters, the handler is passed through unwrapped, so its sender is
		/// whatever AlertDialog supplies, not the DialogBase wrapper.
		/// </summary>
		public Builder<Dlg> SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { m_Builder.SetItems(items, handler); return this; }

		private readonly Func<AlertDialog, Dlg> m_FactoryFunc;
		private readonly AlertDialog.Builder m_Builder;
		private readonly Context m_Context;

		/// <summary>
		/// Null until Create or Show runs; button handlers read it at click time.
		/// </summary>
		private Dlg m_dlg;
	}

	/// <summary>
	/// Class for modal dialogs derived from DialogBase
	/// </summary>
	public class MsgBox : DialogBase
	{
		public MsgBox(){}
		public MsgBox(IntPtr p0, Android.Runtime.JniHandleOwnership p1) : base(p0, p1) { }
		/// <summary>
		/// Reached only through the factory lambda in Create, which passes the AlertDialog the
		/// Builder has just built.
		/// </summary>
		protected MsgBox(AlertDialog dlg) : base(dlg) {}

		public static Builder<MsgBox> Create(Context ctx) { return new Builder<MsgBox>(ctx, dlg => new MsgBox(dlg)); }
	}

	/// <summary>Class for modal dialogs with a prompt derived from DialogBase</summary>
	public class PromptBox : DialogBase
	{
		/// <summary>
		/// Reads and writes the EditText given to the protected constructor; instances made with
		/// the other constructors have no EditText behind this property.
		/// </summary>
		public string Prompt{ get { return m_Prompt.Text; } set { m_Prompt.SetTextPreservingCursor( value ); } }

		public PromptBox(){}
		public PromptBox(IntPtr p0, Android.Runtime.JniHandleOwnership p1) : base(p0, p1) { }
		protected PromptBox(AlertDialog dlg, EditText prompt) : base(dlg)
		{
			m_Prompt = prompt;
		}

		public static Builder<PromptBox> Create(Context ctx, string initialPromptText)
		{
			var layout = new LinearLayout( ctx );
            layout.LayoutParameters = ViewExtn.FillWrap();
            layout.Orientation = Orientation.Vertical;
            var spacing = ViewExtn.dp(10, ctx);

			LinearLayout linLayout = layout;
            // The EditText is created once per Create call and captured by the factory lambda, so
            // every dialog built from the same builder shares this one view.
            var edit = linLayout.AppendView( new EditText(ctx){ Id = Android.Resource.Id.Text1, LayoutParameters = (ViewGroup.LayoutParams)ViewExtn.FillWrap(layout) } );
            // Adds horizontal margins of 10 dp on both sides and no vertical margin.
            edit.LinLayoutParams().SetMargins( spacing, 0, spacing, 0 );
			edit.SetSingleLine();
			edit.RequestFocus();

			// The initial text is applied inside the factory, so it is set when Create or Show
			// runs rather than now; a null text becomes an empty string.
			return new Builder<PromptBox>( ctx, dlg => new PromptBox( dlg, edit ){ Prompt = initialPromptText ?? string.Empty } ).SetView( layout );
		}

		private readonly EditText m_Prompt;
	}

    /// <summary>Class for modal dialog with a list box derived from DialogBase</summary>
	public class ListBox : DialogBase
	{
		public ListBox(){}
		public ListBox(IntPtr p0, Android.Runtime.JniHandleOwnership p1) : base(p0, p1) { }
		protected ListBox(AlertDialog dlg) : base(dlg) {} 

		public static Builder<ListBox> Create(Context ctx){ return new Builder<ListBox>( ctx, dlg => new ListBox(dlg) ); }
	}
}
