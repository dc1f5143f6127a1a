/*
 * Supplies the activity pop-over's list rows by turning each model row into a completable list
 * item, reusing a recycled view when the list passes one in.
 */
using System;

using Android.Widget;
using SView = Android.Views.View;

using Peltadex.Mobile.Droid;
using MobileBullet;


namespace com.syvedor.mobile1
{
    partial class ActivityView
    {
        class ListAdapter : ModelListAdapter<ActivityViewModel>
        {
            public ListAdapter(Android.Content.Context ctx, ActivityViewModel model)
                : base(ctx, model)
            { }

            public override SView GetView(int position, SView convertView, Android.Views.ViewGroup parent)
            {
                // Question rows are the only supported type; any other row at this position falls
                // through to the exception below.
                var questionRow = m_Model[position] as IActivityQuestionRow;
                if (questionRow != null)
                {
                    var row = RecycleView(convertView, questionRow, Resource.Id.listitem_question, (ctx, listRow, rootId, lo) => Gui.CompletableListItem(
                        ctx, Gui.CompletableListItemParts.ActivityItem, 0, 0, questionRow.RTL, rootId, lo));
                    // The state is set on every bind, so a recycled view carries no state from the
                    // row it showed before.
                    Gui.SetCompletableListItemState(row, false);

                    var questionTitle = row.GetViewById<TextView>(Resource.Id.text);
                    // Both text backgrounds are set to the theme's transparent colour on every
                    // bind, recycled or new.
                    questionTitle.SetBackgroundColor(Gui.Theme.Transparent);
                    questionTitle.Text = questionRow.QuestionTitle;

                    var questionCount = row.GetViewById<TextView>(Resource.Id.text_count);

                    questionCount.SetBackgroundColor(Gui.Theme.Transparent);
                    questionCount.Text = questionRow.NewMessagesCountText;

                    return row;
                }

                throw new Exception("Unknown row type provided in Activity view");
            }
        }
    }
}
