/*
 * Shows notifications in a quick-nav pop-over with a title, a "no notifications" label and a list.
 * The nested ListAdapter draws each IMobileNotificationRow and caches author photos. Tapping the
 * pop-over calls Model.ActionClose, and tapping a row calls that row's DefaultAction. A posted
 * callback anchors the pop-over to the activity's notifications button, or logs a warning if the
 * button is not found. UpdateUI shows either the label or the list, depending on Model.Count, and
 * replaces the adapter with a new one built from the model.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using MobileBullet;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;

namespace com.syvedor.mobile1
{
    
    public class NotificationsView : ViewBase<NotificationsViewModel>
    {
        /// <summary>
        /// Each adapter owns its own BitmapCache and releases it when disposed.
        /// </summary>
        private class ListAdapter : ModelListAdapter<NotificationsViewModel>, IDisposable
        {
            readonly BitmapCache m_BMCache;

            public ListAdapter(Context ctx, NotificationsViewModel model)
                    : base(ctx, model)
            {
                m_BMCache = new BitmapCache();
            }

            /// <summary>
            /// Disposes the base adapter first and then the bitmap cache.
            /// </summary>
            void IDisposable.Dispose()
            {
                base.Dispose();
                m_BMCache.Dispose();
            }

            /// <summary>
            /// A recycled row is reused only when its Id is listitem_message. Otherwise a new row
            /// is built with width -1 (match parent) and height -2 (wrap content).
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var item = m_Model[position] as IMobileNotificationRow;
                if (item != null)
                {
                    var row = convertView != null && convertView.Id == Resource.Id.listitem_message
                                      ? convertView
                                      : Gui.MessageListItem(m_ctx, Gui.MessageListItemParts.All,
                                                            Resource.Id.listitem_message,
                                                            new AbsListView.LayoutParams(-1, -2));
                    // set active
                    var color = item.IsRead ? Gui.Theme.LightGrey : Gui.Theme.Green;
                    // Unread rows are drawn green and read rows light grey.
                    row.SetBackgroundDrawable(Gui.ListItemSelector(color, Gui.Theme.NavGrey));
                    var profileImg = row.GetViewById<ImageView>(Resource.Id.img_profile);
                    // The author id is formatted with the invariant culture, so the cache key for
                    // a given id is the same in every locale.
                    profileImg.SetImageBitmap(m_BMCache.Get(item.AuthorId.ToString(CultureInfo.InvariantCulture), item.ProfilePhotoData));
                    // Name
                    var name = row.GetViewById<TextView>(Resource.Id.text_author);
                    name.Text = item.Body;
                    // Date
                    var date = row.GetViewById<TextView>(Resource.Id.text_date);
                    date.Text = item.DateString;
                    // body text usually hidden
                    var body = row.GetViewById<TextView>(Resource.Id.text_body);
                    // The body field is hidden on every row.
                    body.Visibility = ViewStates.Gone;
                    return row;
                }
                // Reached when the model item is null or does not implement
                // IMobileNotificationRow.
                throw new Exception("Unknown row type provided in To-Do view");
            }
        }
        protected override View CreateUI(Context ctx)
        {
            // load the quicknav pop over view
            var view = Gui.QuickNavPopOver(ctx, Resource.Id.elem_callout, ViewExtn.FillFill());
            view.Click += (s, a) => Model.ActionClose();

            var title = view.GetViewById<TextView>(Resource.Id.title);
            title.Text = Model.Title;
            
            var text = view.GetViewById<TextView>(Resource.Id.text);
            text.Text = Model.NoNotificationsText;
             
            var list = view.GetViewById<ListView>(Resource.Id.list);
            // The adapter is given the Activity as its context, not ctx.
            list.Adapter = new ListAdapter(Activity, Model);
            list.ItemClick += (s, a) =>
            {
                // a.Position indexes the model directly; items that are not notification rows are
                // ignored.
                var item = Model[a.Position] as IMobileNotificationRow;
                if (item != null)
                {
                    item.DefaultAction();
                }
            };
            // Runs after the current UI work. By then the view may no longer be attached to an
            // activity, which the null check handles.
            view.Post(() =>
            {
                if (Activity == null)
                {
                    return;
                }
                var btn = Activity.FindViewById<Button>(Resource.Id.btn_notifications);
                if (btn != null)
                {
                    Gui.SetQuickNavPopOver(ctx, view, btn);
                }
                else
                {
                    // Writes the nav stack to the log to show which screen the missing button was
                    // expected on.
                    Log.Warn(this, Extensions.Fmt("Notifications button not found in parent activity NavStack is: {0}", GlobalState.App<DroidApp>().NavStack.ToString()));
                }
            });
            return view;
        }
        protected override void UpdateUI(View view, bool progressOnly)
        {
            if (progressOnly)
                return;
            var nTasks = Model.Count;
            var noneLabel = view.GetViewById<TextView>(Resource.Id.text);
            // Exactly one of the label and the list is visible: the label when the count is 0, the
            // list otherwise.
            noneLabel.Visibility = nTasks == 0 ? ViewStates.Visible : ViewStates.Gone;
            var list = view.GetViewById<ListView>(Resource.Id.list);
            list.Visibility = nTasks != 0 ? ViewStates.Visible : ViewStates.Gone;
            // A new adapter is built from the current model each time.
            list.UpdateAdapter(new ListAdapter(Activity, Model));
        }
    }
}
