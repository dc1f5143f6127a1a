/*
 * Shows a conversation as HTML in a WebView between a navigation bar and a bottom bar, driven by a
 * ConversationViewModel. CreateUI builds the layout and marks the conversation read. UpdateUI
 * reloads the page and bottom bar state unless the update is progress-only.
 */
using System.Diagnostics.Contracts;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using MobileBullet;

namespace com.syvedor.mobile1
{
	public class ConversationView : ViewBase<ConversationViewModel> {
        protected override View CreateUI(Context ctx)
        {
            RelativeLayout topLayout;
            topLayout = new RelativeLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
            topLayout.SetBackgroundDrawable(Gui.Bkgd(ctx));

            var navBarCommonView = topLayout.AppendView(Gui.NavBar(ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar, topLayout.FillWrap()));
            navBarCommonView.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);

			var BotBarCommonView = topLayout.AppendView(Gui.BottomBar(ctx, m_Model.BottomBarModel, Resource.Id.elem_bottom_bar, topLayout.FillWrap()));
            BotBarCommonView.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);

			// The Below and Above rules depend on both bars already carrying the elem_nav_bar and
			// elem_bottom_bar ids.
			var webView = topLayout.AppendView(Gui.WebView(ctx, model: m_Model, id: Resource.Id.webview, layoutParams: topLayout.FillFill()));
            webView.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.elem_nav_bar);
            webView.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.elem_bottom_bar);

            // The conversation is marked read whenever the UI is built, not on each UpdateUI, so a
            // later reload does not mark it again.
            m_Model.MarkConversationAsRead();

            return topLayout;
        }

		protected override void UpdateUI(View view, bool progressOnly) {
            // Progress-only updates return early, leaving the loaded page and its scroll position
            // untouched.
            if (progressOnly) {
                return;
            }

			var webView = view.GetViewById<WebView>(Resource.Id.webview);
			// The page is loaded with the board host as its base URL, so relative links inside the
			// conversation HTML point at the board.
			webView.LoadDataWithBaseURL(
				baseUrl: m_Model.BoardHostURL,
				data: m_Model.HtmlPage,
				mimeType: "text/html",
				encoding: null,
				historyUrl: null
			);
			var bottomBar = view.GetViewById<View>(Resource.Id.elem_bottom_bar);
			Gui.SetBottomBarState(bottomBar, m_Model.BottomBarModel, true);
		}

	}
}
