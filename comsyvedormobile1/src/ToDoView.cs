/*
 * Shows a to-do popover anchored to the activity's to-dos button. It holds a list of a
 * profile-completeness row and question rows, plus a text shown when the list is empty. The nested
 * adapter picks a view per row type. Question taps and the completeness button each call the row's
 * DefaultAction, and tapping the popover itself closes it. Anchoring is deferred with Post until
 * the view is in the hierarchy. UpdateUI ignores progress-only updates, toggles the empty text and
 * swaps in a fresh adapter.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using Peltadex.Mobile.Transaction;
using MobileBullet;

namespace com.syvedor.mobile1
{
    public class ToDoView : ViewBase<ToDoViewModel>
    {
        class ListAdapter : ModelListAdapter<ToDoViewModel>
        {
            public ListAdapter(Context ctx, ToDoViewModel model) : base(ctx, model)
            {
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // header row
                var row = m_Model[position] as ITodoProfileCompleteness;
                if (row != null)
                {
                    var retval = RecycleView(convertView, row, Resource.Id.listitem_profile,
                        CreateProfileCompletenessListItem);
                    var tv = retval.GetViewById<TextView>(Resource.Id.bar_graph_text);
                    tv.Text = row.CompletenessText;

                    var bg = retval.GetViewById<BarGraph>(Resource.Id.bar_graph);
                    // Unlike a fraction-based bar, this one takes the model's percentage value
                    // directly.
                    bg.Percentage = row.ProfileCompleteness;

                    var btn = retval.GetViewById<Button>(Resource.Id.btn_profile);
                    btn.Text = row.EditProfileButtonText;
                    return retval;
                }

                var questionRow = m_Model[position] as IToDoQuestionRow;
                if (questionRow != null)
                {
                    // The factory ignores its row argument and uses the captured questionRow. It
                    // builds a to-do item with zero padding and gives it the id passed in by
                    // RecycleView.
                    var retval = RecycleView(convertView, questionRow, Resource.Id.listitem_question,
                        (ctx, qrow, idx, layoutParams) =>
                        Gui.CompletableListItem(ctx,
                        Gui.CompletableListItemParts.ToDoItem, 0, 0,
                        questionRow.RTL, idx, layoutParams));

                    // Question rows are always shown in the not-completed state.
                    Gui.SetCompletableListItemState(retval, false);

                    var tb = retval.GetViewById<TextView>(Resource.Id.text);
                    tb.SetBackgroundColor(Gui.Theme.Transparent);
                    tb.Text = questionRow.QuestionTitle;
                    return retval;
                }

                // Rows matching neither interface raise an exception.
                throw new Exception("Unknown row type provided in To-Do view");
            }
        }

        protected override View CreateUI(Context ctx)
        {
            var view = Gui.QuickNavPopOver(ctx, Resource.Id.elem_callout,
                ViewExtn.FillFill());
            view.Click += (s, a) => m_Model.ActionClose();

            var titleTv = view.GetViewById<TextView>(Resource.Id.title);
            titleTv.Text = m_Model.Title;
            var textTv = view.GetViewById<TextView>(Resource.Id.text);
            textTv.Text = m_Model.NoToDosText;

            var lv = view.GetViewById<ListView>(Resource.Id.list);
            lv.Adapter = new ListAdapter(ctx, m_Model);
            lv.ItemClick += (s, a) =>
                {
                    var iqr = m_Model[a.Position] as IToDoQuestionRow;
                    if (iqr != null) iqr.DefaultAction();
                };

            // Posting defers anchoring until the view is attached and laid out. By then the
            // fragment may have no activity, hence the early return.
            view.Post(() =>
                {
                    if (Activity == null) return;

                    var t = ((FragmentActivity)Activity).FindViewById<Button>(Resource.Id.btn_todos);

                    if (t != null)
                    {
                        Gui.SetQuickNavPopOver(ctx, view, t);
                    }
                    else
                    {
                        // If the to-dos button is missing, the popover is left unanchored and the
                        // navigation stack is logged to help trace which screen hosts it.
                        this.Warn("ToDo button not found in parent activity NavStack is: " +
                                  MobileBullet.GlobalState.App<DroidApp>().NavStack.ToString());
                    }
                });

            return view;
        }

        protected override void UpdateUI(View view, bool progressOnly)
        {
            if (progressOnly) return;

            var a = Activity;

            var count = m_Model.Count;

            var tv = view.GetViewById<TextView>(Resource.Id.text);
            // The empty-state text is visible only when the model has no rows, and hidden
            // otherwise.
            tv.Visibility = count == 0 ?
                Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            var lv = view.GetViewById<ListView>(Resource.Id.list);
            lv.UpdateAdapter(new ListAdapter(a, m_Model));
        }

        /// <summary>
        /// Builds the completeness row: a RelativeLayout with 14dp padding and a 42dp minimum
        /// height. The profile graph is at the top and a full-width button with a forward arrow
        /// sits below it, with 12dp vertical margins and no horizontal margins.
        /// </summary>
        static View CreateProfileCompletenessListItem(Context ctx, ITodoProfileCompleteness row, int id,
            ViewGroup.LayoutParams layoutParams)
        {
            int paddingHoz = ViewExtn.dp(14, ctx);
            int paddingVert = ViewExtn.dp(14, ctx);
            int minHeight = (int) ViewExtn.dp(42f, ctx);

            var retval = new RelativeLayout(ctx)
            {
                Id = id,
                LayoutParameters = layoutParams,
            };
            retval.SetMinimumHeight(minHeight);
            retval.SetBackgroundDrawable(null);
            retval.SetPadding(paddingHoz, paddingVert, paddingHoz, paddingVert);

            retval.AppendView(Gui.ProfileGraph(ctx, row.RTL,
                Resource.Id.elem_profile_completeness, retval.FillWrap()));
            int btnM = ViewExtn.dp(0, ctx);
            int btnMV = ViewExtn.dp(12, ctx);
            float btnP = ViewExtn.dp(16f, ctx);
            var btn = retval.AppendView(Gui.StandardBtn(ctx,
                Gui.BtnParts.TextShadow | Gui.BtnParts.FwdArrow,
                Gui.Theme.White, Gui.Theme.Red, btnP, null, row.RTL,
                Resource.Id.btn_profile, retval.FillWrap()));

            btn.RelLayoutParams().AddRule(LayoutRules.Below, Resource.Id.elem_profile_completeness);
            btn.RelLayoutParams().SetMargins(btnM, btnMV, btnM, btnMV);

            // The handler is bound to the row given at creation time.
            btn.Click += (s, a) => row.DefaultAction();

            return retval;
        }
    }
}
