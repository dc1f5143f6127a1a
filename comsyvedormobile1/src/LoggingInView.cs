/*
 * Shows a fixed waiting screen: a nav bar above a scrolling, centred column with a bold main line,
 * a smaller sub line and an indeterminate spinner. Both texts are read from the model once, in
 * CreateUI, and UpdateUI does nothing.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MobileBullet;
using Peltadex.Mobile.Droid;

namespace com.syvedor.mobile1
{
    public class LoggingInView : ViewBase<LoggingInViewModel>
    {
        protected override View CreateUI(Context ctx)
        {
            // A vertical LinearLayout simply stacks the scroll view under the nav bar, so no
            // RelativeLayout rules or ids are needed.
            var root = new LinearLayout(ctx) { LayoutParameters = ViewExtn.FillFill() };
            root.Orientation = Orientation.Vertical;
            root.AppendView(Gui.NavBar(ctx, Model.NavBarModel, Resource.Id.elem_nav_bar,
                                       ViewExtn.FillWrap(root)));
            // now fill in the rest
            var scrollView = root.AppendView(new ScrollView(ctx) { LayoutParameters = ViewExtn.FillFill(root), FillViewport = true });

            // Filling the scroll view, which has FillViewport set, gives this column the full
            // height, so Center gravity centres the content vertically.
            var bodyView = scrollView.AppendView(new LinearLayout(ctx) { LayoutParameters = ViewExtn.FillFill(scrollView) });
            bodyView.SetBackgroundDrawable(Gui.Bkgd(ctx));
            bodyView.Orientation = Orientation.Vertical;
            bodyView.SetGravity(GravityFlags.Center);

            var bodyHoriz = ViewExtn.dp(40, ctx);
            var bodyTopPad = ViewExtn.dp(10, ctx);

            var textView = bodyView.AppendView(new TextView(ctx) { LayoutParameters = ViewExtn.WrapWrap(bodyView) });
            textView.LinLayoutParams().SetMargins(bodyHoriz, bodyTopPad, bodyHoriz, 0);
            // The layout gravity centres the wrap-width view within the column. The view's own
            // Gravity on the next line centres the text lines when they wrap.
            textView.LinLayoutParams().Gravity = GravityFlags.Center;
            textView.Gravity = GravityFlags.CenterHorizontal;
            textView.Typeface = Android.Graphics.Typeface.DefaultBold;
            // Set at 24dip, against 20dip for the sub text, so the main line stands out.
            textView.SetTextSize(Android.Util.ComplexUnitType.Dip, 24);
            textView.SetTextColor(Gui.Theme.Black);
            textView.Text = Model.MainText;

            var subView = bodyView.AppendView(new TextView(ctx) { LayoutParameters = ViewExtn.WrapWrap(bodyView) });
            subView.LinLayoutParams().SetMargins(bodyHoriz, bodyTopPad, bodyHoriz, 0);
            subView.LinLayoutParams().Gravity = GravityFlags.Center;
            subView.Gravity = GravityFlags.CenterHorizontal;
            subView.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);
            subView.SetTextColor(Gui.Theme.Black);
            subView.Text = Model.SubText;

            var spinner = bodyView.AppendView(new ProgressBar(ctx) { LayoutParameters = ViewExtn.WrapWrap(bodyView) });
            spinner.LinLayoutParams().SetMargins(bodyHoriz, bodyTopPad, bodyHoriz, 0);
            // Indeterminate makes the bar animate without a progress value, because the waiting
            // time is unknown.
            spinner.Indeterminate = true;
            return root;
        }
        protected override void UpdateUI(View view, bool progressOnly)
        {
        }
    }
}
