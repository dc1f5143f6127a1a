/*
 * Builds an update-app screen: a nav bar on top of a scrolling body that holds the main text, the
 * subtext and a red action button that calls the model's ActionHandler. The texts and the button
 * label are read once, when the views are created.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Peltadex.Mobile.Droid;
using MobileBullet;

namespace com.syvedor.mobile1
{
	public class UpdateAppView : ViewBase<UpdateAppViewModel>
	{
		protected override View CreateUI(Context ctx)
		{
			var lay_root = new LinearLayout(ctx) { LayoutParameters = Peltadex.Mobile.Droid.ViewExtn.FillFill() };
			lay_root.Orientation = Android.Widget.Orientation.Vertical;
			lay_root.AppendView(Gui.NavBar(ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar, lay_root.FillWrap()));

			// FillViewport stretches the body to at least the scroll view's height, so the
			// background covers the whole screen even when the content is short.
			var scroll = lay_root.AppendView(new ScrollView(ctx) { LayoutParameters = lay_root.FillFill(), FillViewport = true });
			var lay_body = scroll.AppendView(new LinearLayout(ctx) { LayoutParameters = scroll.FillFill() });
			lay_body.SetBackgroundDrawable(Gui.Bkgd(ctx));
			lay_body.Orientation = Orientation.Vertical;

			var hpadding = 40.dp(ctx);
			var hpadding_btn = 40.dp(ctx);
			var vpadding = 10.dp(ctx);
			var textsize_btn = 22f.dp(ctx);
			var btn_dimension = (int)56f.dp(ctx);

			// main text
			var text = lay_body.AppendView(new TextView(ctx) { Id = Resource.Id.text, LayoutParameters = lay_body.WrapWrap() });
			text.LinLayoutParams().SetMargins(hpadding, vpadding, hpadding, 0);
			text.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);
			text.SetTextColor(Gui.Theme.Black);
			text.Text = m_Model.MainText;

			// subtext
			var subtext = lay_body.AppendView(new TextView(ctx) { LayoutParameters = lay_body.WrapWrap() });
			subtext.LinLayoutParams().SetMargins(hpadding, vpadding, hpadding, 0);
			subtext.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);
			subtext.SetTextColor(Gui.Theme.Black);
			subtext.Text = m_Model.SubText;

			// button
			var btn = lay_body.AppendView(Gui.RedBtn(ctx, textsize_btn, btn_dimension, m_Model.RTL, Resource.Id.btn, lay_body.FillWrap()));
			// The button gets a 40 dp margin on every side.
			btn.LinLayoutParams().SetMargins(hpadding_btn);
			btn.Click += (s, a) => m_Model.ActionHandler();
			btn.Text = m_Model.LabelActionButton;

			return lay_root;
		}


		/// <summary>
		/// The texts are set only in CreateUI, so later changes to the model are not shown.
		/// </summary>
		protected override void UpdateUI(View view, bool progressOnly)
		{
		}
	}
}
