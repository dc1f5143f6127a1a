/*
 * Builds a static licence-acceptance screen: a nav bar pinned to the top, one accept button
 * centred in a group pinned to the bottom, and a scrolling text body that fills the space between
 * them. Tapping the button calls Model.ActionAccept. The body text and button label are read from
 * the model once, while the UI is created.
 */
using Android.Content;
using Android.Widget;
using MobileBullet;
using Peltadex.Mobile.Droid;

namespace com.syvedor.mobile1
{
    public class EulaView : ViewBase<EulaViewModel>
    {
        protected override Android.Views.View CreateUI(Context ctx)
        {
            // A RelativeLayout root lets the children be placed by rules that refer to the parent
            // and to sibling ids.
            var view = new RelativeLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
            view.SetBackgroundDrawable(Gui.Bkgd(ctx));

            // nav bar
            var elemNavBar = view.AppendView(Gui.NavBar(ctx, Model.NavBarModel, Resource.Id.elem_nav_bar, ViewExtn.FillWrap(view)));
            elemNavBar.RelLayoutParams().AddRule(LayoutRules.AlignParentTop);

            // btns
            var groupBtns = view.AppendView(new LinearLayout(ctx) { Id = Resource.Id.group_btns, LayoutParameters = ViewExtn.FillWrap(view) });
            // The id group_btns given to this group is what the scroll view's Above rule refers to
            // further down.
            groupBtns.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);
            groupBtns.SetGravity(Android.Views.GravityFlags.CenterHorizontal);

            // dp converts density-independent units to pixels; the minimum height is cast to int,
            // but the text size stays a float.
            var btnMinHeight = (int)ViewExtn.dp(56f, ctx);
            var btnTextSz = ViewExtn.dp(22f, ctx);
            var btnMargin = ViewExtn.dp(40, ctx);
            var btnMarginVert = ViewExtn.dp(4, ctx);
            var btnConfirm = groupBtns.AppendView(Gui.RedBtn(ctx, btnTextSz, btnMinHeight, Model.RTL, Resource.Id.btn,
                                                             ViewExtn.WrapWrap(groupBtns)));
            // Gives 40dp of space on each side and 4dp above and below, so the button never
            // touches the screen edges or the body.
            btnConfirm.LinLayoutParams().SetMargins(btnMargin, btnMarginVert, btnMargin, btnMarginVert);
            btnConfirm.Click += (s, a) => Model.ActionAccept();
            btnConfirm.Text = Model.LabelAccept;

            // body
            {
                // FillViewport stretches the text to the viewport's height even when the licence
                // text is short, so the background covers the whole gap.
                var scrollView = view.AppendView(new ScrollView(ctx) { LayoutParameters = ViewExtn.FillFill(view), FillViewport = true });
                scrollView.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.elem_nav_bar);
                // Together with the Below rule, this keeps the body between the nav bar and the
                // buttons without overlapping either.
                scrollView.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.group_btns);

                var bodyHoriz = ViewExtn.dp(40, ctx);
                var bodyTopPad = ViewExtn.dp(10, ctx);
                var textView = scrollView.AppendView(new TextView(ctx) { LayoutParameters = ViewExtn.FillWrap(scrollView) });
                textView.SetPadding(bodyHoriz, bodyTopPad, bodyHoriz, bodyTopPad);
                textView.SetBackgroundDrawable(Gui.Bkgd(ctx));
                textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);
                textView.SetTextColor(Gui.Theme.Black);
                textView.Text = Model.MainText;
            }
            return view;
        }

        /// <summary>
        /// Left empty: nothing on this screen changes after CreateUI has run.
        /// </summary>
        protected override void UpdateUI(Android.Views.View view, bool progressOnly)
        {
        }
    }
}
