/*
 * Builds the home screen: a nav bar at the top, a loading indicator at the top right, and a
 * scrolling body. The body holds a vertical stack pinned to its bottom (a profile-completeness
 * graph and the profile, board and tutorial buttons) with a banner image filling the space above
 * it. UpdateUI finds views again by the resource ids set here, so those ids must stay in step
 * between the two methods. When progressOnly is true, UpdateUI refreshes only the loading
 * indicator. CreateUI also posts Model.ShowFirstTimeTutorial, so the tutorial is triggered after
 * the UI has been built.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MobileBullet;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using Graphics = Android.Graphics;

namespace com.syvedor.mobile1
{
    public class HomeView : ViewBase<HomeViewModel>
    {
        protected override View CreateUI(Context ctx)
        {
            var view = new RelativeLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };

            // nav bar
            var elemNavBar = view.AppendView(Gui.NavBar(ctx, Model.NavBarModel, Resource.Id.elem_nav_bar, ViewExtn.FillWrap(view)));
            elemNavBar.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);

            // Appended after the nav bar and aligned to the same top edge, so the indicator is
            // drawn over the nav bar's right side.
            var loadingView = view.AppendView(Gui.LoadingWidget(ctx, Gui.LoadingWidgetParts.Progress,
                                                                Resource.Id.elem_loading,
                                                                ViewExtn.WrapWrap(view)));
            loadingView.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);
            loadingView.RelLayoutParams().AddRule(LayoutRules.AlignParentRight);

            // now fill in the rest
            var scrollView = view.AppendView(new ScrollView(ctx) { LayoutParameters = ViewExtn.FillFill(view), FillViewport = true });
            // Only a Below rule is set, so the scroll view runs from under the nav bar down to the
            // bottom of the screen.
            scrollView.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.elem_nav_bar);

            // body
            {
                // The scroll view's FillViewport makes this layout at least as tall as the
                // viewport, which lets the buttons' AlignParentBottom place them at the visible
                // bottom.
                var bodyView = scrollView.AppendView(new RelativeLayout(ctx) { LayoutParameters = ViewExtn.FillFill(scrollView) });
                bodyView.SetBackgroundDrawable(Gui.Bkgd(ctx));
                var bodyVert = ViewExtn.dp(10, ctx);
                var bodyHoriz = ViewExtn.dp(30, ctx);
                var bodyTopPad = ViewExtn.dp(10, ctx);

                // The id elem_home_btns is used by the banner's Above rule so that the banner ends
                // where this stack begins.
                var btnsView = bodyView.AppendView(new LinearLayout(ctx) { Id = Resource.Id.elem_home_btns, LayoutParameters = ViewExtn.FillWrap(bodyView) });
                btnsView.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);
                // With bodyHoriz reused for the bottom, the margins come to 30dp left, 10dp top,
                // 30dp right and 30dp bottom.
                btnsView.RelLayoutParams().SetMargins(bodyHoriz, bodyVert, bodyHoriz, bodyHoriz);
                btnsView.Orientation = Orientation.Vertical;
                btnsView.SetBackgroundColor(Gui.Theme.Transparent);
                // profile, with header
                var headerLabel = btnsView.AppendView(Gui.ProfileGraph(ctx, Model.RTL, Resource.Id.elem_profile_completeness,
                                                       ViewExtn.FillWrap(btnsView)));
                {
                    // Each button gets a 10dp top margin to space it from the item above. The id
                    // btn_profile is what UpdateUI uses to show or hide this button.
                    var btn = btnsView.AppendView(Gui.HomeViewBtn(ctx, Gui.Theme.Red, Model.RTL, Resource.Id.btn_profile,
                                                                 ViewExtn.FillWrap(btnsView)));
                    btn.LinLayoutParams().SetMargins(0, bodyTopPad, 0, 0);
                    btn.Click += (s, a) => Model.ActionProfile();
                    btn.Text = Model.LabelProfile;
                }
                {
                    var btn = btnsView.AppendView(Gui.HomeViewBtn(ctx, Gui.Theme.Red, Model.RTL, Resource.Id.btn_board,
                                                                 ViewExtn.FillWrap(btnsView)));
                    btn.LinLayoutParams().SetMargins(0, bodyTopPad, 0, 0);
                    btn.Click += (s, a) => Model.ActionBoardNav();
                    btn.Text = Model.LabelBoardNav;
                }
                {
                    var btn = btnsView.AppendView(Gui.HomeViewBtn(ctx, Gui.Theme.Red, Model.RTL, Resource.Id.btn_tutorial,
                                                                 ViewExtn.FillWrap(btnsView)));
                    btn.LinLayoutParams().SetMargins(0, bodyTopPad, 0, 0);
                    btn.Text = Model.LabelTutorial;
                    btn.Click += (s, a) => Model.ActionTutorial();
                }

                // banner
                {
                    var bannerMarginVert = ViewExtn.dp(10, ctx);
                    // The banner fills whatever height remains above the button stack.
                    var bannerView = bodyView.AppendView(new ImageView(ctx) { LayoutParameters = ViewExtn.FillFill(bodyView) });
                    bannerView.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.elem_nav_bar);
                    bannerView.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.elem_home_btns);
                    // Adjusting the view bounds lets the ImageView resize to keep the bitmap's
                    // aspect ratio.
                    bannerView.SetAdjustViewBounds(true);
                    bannerView.SetPadding(0, bannerMarginVert, 0, 0);
                    // The bundled drawable is used when the model has no banner bytes, whether
                    // they are null or empty.
                    if (Model.BannerImageData != null && Model.BannerImageData.Length > 0)
                    {
                        bannerView.SetImageBitmap(ImageTools.BitmapFromJpegByteArray(Model.BannerImageData));
                    }
                    else
                    {
                        bannerView.SetImageResource(Resource.Drawable.zenvotro_banner);
                    }
                    // Post queues the tutorial check on the UI thread's message queue, so it runs
                    // after CreateUI returns rather than during it.
                    view.Post(Model.ShowFirstTimeTutorial);
                }
            }
            return view;
        }
        protected override void UpdateUI(View view, bool progressOnly)
        {
            // Skipping this block on progress-only updates avoids touching the profile views when
            // just the spinner changes.
            if (!progressOnly)
            {
                var btnProf = view.GetViewById<Button>(Resource.Id.btn_profile);
                // Gone removes the button from the layout, so the buttons below it close up the
                // gap.
                btnProf.Visibility = Model.EditProfileButtonVisible ? ViewStates.Visible : ViewStates.Gone;
                var isVis = Model.ProfileCompletenessVisible;
                var profTextView = view.GetViewById<TextView>(Resource.Id.bar_graph_text);
                profTextView.Text = Model.ProfileCompletenessText;
                // Invisible, unlike Gone, keeps the space, so hiding the completeness text and
                // graph does not shift the buttons.
                profTextView.Visibility = isVis ? ViewStates.Visible : ViewStates.Invisible;
                var profGraph = view.GetViewById<BarGraph>(Resource.Id.bar_graph);
                profGraph.Percentage = Model.ProfileCompleteness;
                profGraph.Visibility = isVis ? ViewStates.Visible : ViewStates.Invisible;
            }
            var spinView = view.GetViewById<LinearLayout>(Resource.Id.elem_loading);
            // This runs on every update, including progress-only ones.
            spinView.Visibility = Model.UpdateInProgress ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
