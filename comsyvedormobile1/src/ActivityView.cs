/*
 * Builds and refreshes a pop-over panel listing the model's activity rows, with a fallback text
 * for an empty list. CreateUI wires the click handlers and, once the view is posted, anchors the
 * pop-over to the host activity's activity button. UpdateUI runs on each full model change: it
 * toggles the empty text and swaps in a fresh adapter.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using SView = Android.Views.View;

using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using MobileBullet;

namespace com.syvedor.mobile1
{
    public partial class ActivityView : ViewBase<ActivityViewModel>
    {
        protected override SView CreateUI(Context ctx)
        {
            var view = Gui.QuickNavPopOver(ctx, Resource.Id.elem_callout, ViewExtn.FillFill());

            // Tapping anywhere on the pop-over's root closes it through the model.
            view.Click += (s, a) => {m_Model.ActionClose();};
            var title = view.GetViewById<TextView>(Resource.Id.title);
            title.Text = m_Model.Title;

            var text = view.GetViewById<TextView>(Resource.Id.text);
            text.Text = m_Model.NoActivityText;

            var list = view.GetViewById<ListView>(Resource.Id.list);
            list.Adapter = new ListAdapter(ctx, m_Model);

            // Only IActivityQuestionRow rows react to taps; other row types are ignored.
            list.ItemClick += (s, a) =>
            {
                var qm = m_Model[a.Position] as IActivityQuestionRow;
                if (qm != null) qm.DefaultAction();
            };

            // Post defers the anchor lookup until after the view is queued on its handler. The
            // fragment may be detached by then, which is why Activity is checked for null.
            view.Post(() =>
            {
                if (Activity == null) return;
                var quickButton = Activity.FindViewById<Button>(Resource.Id.btn_activity);
                if(quickButton != null)
                    Gui.SetQuickNavPopOver(ctx, view, quickButton);
                else
                    Log.Warn(this, "Activity button not found in parent activity NavStack is: {0}".Fmt(GlobalState.App<DroidApp>().NavStack));
            });
            return view;
        }

        protected override void UpdateUI(SView view, bool progressOnly)
        {
            // Progress-only updates leave this panel untouched.
            if (progressOnly) return;
            var ctx = Activity;

            var count = m_Model.Count;
            var text = view.GetViewById<TextView>(Resource.Id.text);
            // With zero rows the empty text shows; with three rows it is hidden.
            text.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone;

            var list = view.GetViewById<ListView>(Resource.Id.list);
            list.UpdateAdapter(new ListAdapter(ctx, m_Model));
        }
    }
}
