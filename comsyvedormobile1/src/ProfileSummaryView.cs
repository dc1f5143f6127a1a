/*
 * Shows a profile summary as HTML: a nav bar above a web view that fills the rest of the screen.
 * Each full UpdateUI reloads the model's current HTML page into that web view.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MobileBullet;
using Peltadex.Mobile.Droid;

namespace com.syvedor.mobile1
{
	public class ProfileSummaryView : ViewBase<ProfileSummaryViewModel> {
		override protected View CreateUI(Context ctx) {
			var view = new LinearLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
			view.Orientation = Orientation.Vertical;

			// Nav bar
			view.AppendView(	
				Gui.NavBar(
				ctx: ctx,
				model: m_Model.NavBarModel, 
				id: Resource.Id.elem_nav_bar, 
				layoutParams: view.FillWrap()
			));

			// Web view
			view.AppendView(Gui.WebView(ctx, m_Model, Resource.Id.webview, view.FillFill()));
			return view;
		}
		
		override protected void UpdateUI(View view, bool progressOnly) {
			if (progressOnly) return;

			// Update web-view contents
			var s = m_Model.HtmlPage;
			var wv = view.GetViewById<WebView>(Resource.Id.webview);
			// BoardHostURL is the base URL, so relative links and resources in the page resolve
			// against it; the content loads as UTF-8 HTML with no history URL.
			wv.LoadDataWithBaseURL(m_Model.BoardHostURL, s, "text/html", "UTF-8", null);
		}
	}
}
