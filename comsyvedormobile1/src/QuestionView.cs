/*
 * Shows one question as HTML in a WebView placed between a top nav bar and a bottom bar. A small
 * progress widget sits at the top-right, and a full-screen spinner covers the web area. A full
 * update sets the spinner, reloads the HTML, refreshes the bottom bar and tells the model the
 * question was viewed. Progress-only updates touch just the two loading indicators. The view also
 * reports the WebView's scroll offset in density-independent units.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using MobileBullet;

namespace com.syvedor.mobile1
{
    public class QuestionView : ViewBase<QuestionViewModel>, IViewWithWebView
    {
        protected override Android.Views.View CreateUI(Context ctx)
        {
            var retval = new RelativeLayout(ctx)
            {
                LayoutParameters = ViewExtn.FillFill()
            };

            var nb = retval.AppendView(Gui.NavBar(ctx, m_Model.NavBarModel,
                Resource.Id.elem_nav_bar, retval.FillWrap()));
            nb.RelLayoutParams().AddRule(Android.Widget.LayoutRules.AlignParentTop);

            var bb = retval.AppendView(Gui.BottomBar(ctx, m_Model.BottomBarModel,
                Resource.Id.elem_bottom_bar, retval.FillWrap()));
            bb.RelLayoutParams().AddRule(Android.Widget.LayoutRules.AlignParentBottom);

            // The web view fills the space between the nav bar and the bottom bar through the
            // Below and Above rules.
            var wv = retval.AppendView(Gui.WebView(ctx, m_Model, Resource.Id.webview, retval.FillFill()));
            wv.RelLayoutParams().AddRule(Android.Widget.LayoutRules.Below, Resource.Id.elem_nav_bar);
            wv.RelLayoutParams().AddRule(Android.Widget.LayoutRules.Above, Resource.Id.elem_bottom_bar);

            var s = retval.AppendView(Gui.LoadingWidget(ctx, Gui.LoadingWidgetParts.Progress,
                Resource.Id.elem_loading, retval.WrapWrap()));
            s.RelLayoutParams().AddRule(Android.Widget.LayoutRules.AlignParentTop);
            s.RelLayoutParams().AddRule(Android.Widget.LayoutRules.AlignParentRight);

            // Added after the web view with the same Below/Above rules, so it is drawn on top of
            // it and covers exactly the web area while visible.
            var v = retval.AppendView(Gui.FullScreenLoadingWidget(ctx,
                Resource.Id.elem_loading_full_screen, retval.FillFill()));
            v.Visibility = m_Model.DisplayLoadingSpinner ? ViewStates.Visible : ViewStates.Gone;
            v.RelLayoutParams().AddRule(Android.Widget.LayoutRules.Below, Resource.Id.elem_nav_bar);
            v.RelLayoutParams().AddRule(Android.Widget.LayoutRules.Above, Resource.Id.elem_bottom_bar);

            return retval;
        }

        protected override void UpdateUI(Android.Views.View view, bool progressOnly)
        {
            var a = this.Activity;

            if (!progressOnly)
            {
                var fsSpinner = view.GetViewById<Android.Views.View>(Resource.Id.elem_loading_full_screen);
                fsSpinner.Visibility = m_Model.DisplayLoadingSpinner ? ViewStates.Visible : ViewStates.Gone;

                var htmlPage = m_Model.HtmlPage;
                var wv = view.GetViewById<WebView>(Resource.Id.webview);
                // Loading with BoardHostURL as the base URL makes relative links and resources in
                // the page resolve against that host.
                wv.LoadDataWithBaseURL(m_Model.BoardHostURL, htmlPage, "text/html", "UTF-8", null);

                var bb = view.GetViewById<Android.Views.View>(Resource.Id.elem_bottom_bar);
                Gui.SetBottomBarState(bb, m_Model.BottomBarModel, true);

                // Runs on every full update, after the page has been loaded.
                m_Model.UserHasViewedQuestion();
            }

            // These lookups go through the activity rather than the passed view, and run on both
            // full and progress-only updates.
            var top = a.GetViewById<LinearLayout>(Resource.Id.elem_loading);
            top.Visibility = m_Model.UpdateInProgress ?
                Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            var fs = a.GetViewById<Android.Views.View>(Resource.Id.elem_loading_full_screen);
            fs.Visibility = m_Model.DisplayLoadingSpinner ? ViewStates.Visible : ViewStates.Gone;
        }

        #region Implementation of IViewWithWebView

        Peltadex.Mobile.Vector2 IViewWithWebView.ScrollPosition
        {
            get
            {
                var activity = this.Activity;
                var wv = activity.GetViewById<WebView>(Resource.Id.webview);
                Android.Util.DisplayMetrics dm = new Android.Util.DisplayMetrics();
                activity.WindowManager.DefaultDisplay.GetMetrics(dm);
                // Converts pixel scroll offsets to density-independent units. For example, ScrollY
                // 300 at density 2.0 gives 150.
                return new Peltadex.Mobile.Vector2
                    (wv.ScrollX / dm.Density, wv.ScrollY / dm.Density);
            }
        }

        #endregion
    }
}
