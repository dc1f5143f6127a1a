/*
 * Shows a comment-reply page as HTML in a WebView placed between a navigation bar and a bottom
 * bar, all driven by a CommentReplyViewModel. CreateUI builds the layout once. UpdateUI reloads
 * the page and the bottom bar state on each full update. The scroll position is exposed through
 * IViewWithWebView.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using MobileBullet;
using Java.Lang;
using Android.Text;
using Android.Util;
using System.Diagnostics.Contracts;
using Android.Text.Util;

namespace com.syvedor.mobile1 {
	public class CommentReplyView : ViewBase<CommentReplyViewModel>, IViewWithWebView {

		protected override View CreateUI(Context ctx) {
			RelativeLayout topLayout;
			topLayout = new RelativeLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
			topLayout.SetBackgroundDrawable(Gui.Bkgd(ctx));

			var navBarCommonView = topLayout.AppendView(Gui.NavBar(ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar, topLayout.FillWrap()));
			navBarCommonView.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);

			var BotBarCommonView = topLayout.AppendView(Gui.BottomBar(ctx, m_Model.BottomBarModel, Resource.Id.elem_bottom_bar, topLayout.FillWrap()));
			BotBarCommonView.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);

			// The WebView fills the space between the two bars, so both bars must be appended
			// first with the ids these rules refer to.
			var webView = topLayout.AppendView(Gui.WebView(ctx, model: m_Model, id: Resource.Id.webview, layoutParams: topLayout.FillFill()));
			webView.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.elem_nav_bar);
			webView.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.elem_bottom_bar);

			return topLayout;
		}

		protected override void UpdateUI(View view, bool progressOnly) {
			// Progress-only updates skip the reload, so the page is not re-rendered and reset
			// while only progress changes.
			if (progressOnly) {
				return;
			}
			var webView = view.GetViewById<WebView>(Resource.Id.webview);
			// The board host is used as the base URL, so relative links and resources in the HTML
			// resolve against it.
			webView.LoadDataWithBaseURL(
				baseUrl: m_Model.BoardHostURL,
				data: m_Model.HtmlPage, 
				mimeType: "text/html",
				encoding: null,
				historyUrl: null);
			var bottomBar = view.GetViewById<View>(Resource.Id.elem_bottom_bar);
			Gui.SetBottomBarState(bottomBar, m_Model.BottomBarModel, true);
		}

		Vector2 IViewWithWebView.ScrollPosition {
			get {
				var fragmentActivity = this.Activity;

				var webView = fragmentActivity.GetViewById<WebView>(Resource.Id.webview);
				DisplayMetrics displayMetrics = new DisplayMetrics();
				fragmentActivity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

				// The pixel scroll offsets are divided by the display density to give
				// density-independent values. For example, ScrollY 300 at density 2.0 gives 150.
				return new Vector2(webView.ScrollX / displayMetrics.Density, webView.ScrollY / displayMetrics.Density);
			}
		}

	}
}
