/*
 * Builds a static screen: a nav bar, then a centred column holding a bold title, a line of subtext
 * and a red action button that calls the model's action handler. Every text is read from the model
 * once, while the view is created, and UpdateUI changes nothing afterwards.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Peltadex.Mobile.Droid;
using MobileBullet;


namespace com.syvedor.mobile1
{
	public class OfflineView : ViewBase<OfflineViewModel>
	{
		override protected View CreateUI(Context ctx) {
			var view = new LinearLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
			view.Orientation = Orientation.Vertical;

			// Nav Bar
			view.AppendView(Gui.NavBar(ctx,
				m_Model.NavBarModel, 
				Resource.Id.elem_nav_bar,
				view.FillWrap()));

			var scrollView = view.AppendView(new ScrollView(ctx) { 
				LayoutParameters = view.FillFill(),
				FillViewport = true
			});

			// Main container
			var container = scrollView.AppendView(new LinearLayout(ctx) { 
				LayoutParameters = scrollView.FillFill() 
			});
			container.SetBackgroundDrawable(Gui.Bkgd(ctx));
			container.Orientation = Orientation.Vertical;
			// FillViewport makes the container as tall as the scroll view, so centre gravity
			// places the group of children in the middle of the visible area both ways.
			container.SetGravity(GravityFlags.Center);

			var padding = 40.dp(ctx);
			var paddingTop = 10.dp(ctx);

			// Title text
			var tv = container.AppendView(new TextView(ctx) {
				LayoutParameters = container.WrapWrap()
			});
			// 40 dp side margins keep the title clear of the edges; the 10 dp top margin spaces it
			// from what sits above.
			tv.LinLayoutParams().SetMargins(padding, paddingTop, padding, 0);
			tv.LinLayoutParams().Gravity = GravityFlags.Center;
			tv.Gravity = GravityFlags.CenterHorizontal;
			tv.Typeface = Typeface.DefaultBold;
			tv.SetTextSize(ComplexUnitType.Dip, 24);
			tv.SetTextColor(Gui.Theme.Black);
			tv.Text = m_Model.MainText;

			// Subtext
			{
				var paddingTop2 = 10.dp(ctx);
				var tv2 = container.AppendView(new TextView(ctx) {
					LayoutParameters = container.WrapWrap()
				});
				tv2.LinLayoutParams().SetMargins(padding, paddingTop2, padding, 0);
				tv2.LinLayoutParams().Gravity = GravityFlags.Center;
				tv2.Gravity = GravityFlags.CenterHorizontal;
				tv2.SetTextSize(ComplexUnitType.Dip, 20);
				tv2.SetTextColor(Gui.Theme.Black);
				tv2.Text = m_Model.SubText;
			}

			// Sign in btn
			{
				var paddingLeftRight = 40.dp(ctx);

				// 56 dp converted to whole pixels and passed with the 22 dp value to the button
				// factory; the id argument is 0, so the button has no lookup id and is wired and
				// labelled only here.
				var paddingHeight = (int)56f.dp(ctx);
				var density = 22f.dp(ctx);

				var signInBtn = container.AppendView(Gui.RedBtn(ctx, density, paddingHeight, m_Model.RTL, 0, container.WrapWrap()));
				signInBtn.LinLayoutParams().SetMargins(paddingLeftRight);
				signInBtn.Click += (s, a) => {
					m_Model.ActionHandler();
				};
				signInBtn.Text = m_Model.LabelActionButton;

			}

			return view;
		}
		
		override protected void UpdateUI(View view, bool progressOnly) {
			// Nothing is refreshed after creation, for progress-only and full updates alike.
			if (progressOnly) return;
		}
	}
}
