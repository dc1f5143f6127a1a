/*
 * Shows the user's conversations in a pop-over anchored to the messages button: a title, an
 * empty-state message and a list whose rows come from the view model. Clicking the pop-over's root
 * view closes it, and tapping a row runs that row's default action. Each full UpdateUI switches
 * between the empty message and the list by the model's row count and swaps in a new ListAdapter,
 * whose GetView reuses or builds row views and fills them with author, date, summary and photo.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using MobileBullet;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;


namespace com.syvedor.mobile1
{
	public class PrivateMessagesView : ViewBase<PrivateMessagesViewModel>
	{
		protected override View CreateUI(Context ctx) {
			var view = Gui.QuickNavPopOver(ctx, Resource.Id.elem_callout, ViewExtn.FillFill());
			// A click on the root view closes the pop-over through the model.
			view.Click += delegate {
				m_Model.ActionClose();
			};

			var title = view.GetViewById<TextView>(Resource.Id.title);
			title.Text = m_Model.Title;

			var text = view.GetViewById<TextView>(Resource.Id.text);
			text.Text = m_Model.NoConversationsText;

			var lv = view.GetViewById<ListView>(Resource.Id.list);
			lv.Adapter = new ListAdapter(Activity, m_Model);
			lv.ItemClick += (s, a) => {
				// Items that are not IPrivateMessagesRow become null through the as cast, and the
				// tap is ignored.
				var row = m_Model[a.Position] as IPrivateMessagesRow;
				if (row != null) row.DefaultAction();
			};

			// Need to do this on the main thread since the nav bar is not loaded synchronously 
			view.Post(delegate {
				if (Activity == null) return; // The view has been destroyed 

				var btnMessages = Activity.FindViewById<Button>(Resource.Id.btn_messages);
				if (btnMessages != null) {
					Gui.SetQuickNavPopOver(ctx, view, btnMessages);
				} else {
					// When the button is missing the pop-over stays unanchored, and the warning
					// records the app's current nav stack.
					Peltadex.Mobile.Log.Warn(this, "Messages button not found in parent activity. NavStack is: {0}".Fmt(GlobalState.App<DroidApp>().NavStack));
				}
			});

			return view;
		}
		
		override protected void UpdateUI(View view, bool progressOnly) {
			if (progressOnly) return;

			var count = m_Model.Count;

			var text = view.GetViewById<TextView>(Resource.Id.text);
			// Exactly one of the two is visible: the text when the model has no rows, the list
			// otherwise.
			text.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone;

			var lv = view.GetViewById<ListView>(Resource.Id.list);
			lv.Visibility = count != 0 ? ViewStates.Visible : ViewStates.Gone;

			// A fresh adapter, and with it a fresh BitmapCache, replaces the old one on every full
			// update.
			lv.UpdateAdapter(new ListAdapter(Activity, m_Model));
		}
		//----------------------------------------------------------------------
		private class ListAdapter : ModelListAdapter<PrivateMessagesViewModel>, IDisposable {
			readonly BitmapCache m_BMCache;
			
			public ListAdapter(Context ctx, PrivateMessagesViewModel model) : base(ctx, model) {
				m_BMCache = new BitmapCache();
			}
			//------------------------------------------------------------------

			void IDisposable.Dispose() {
				base.Dispose();
				m_BMCache.Dispose();
			}
			//------------------------------------------------------------------

			public override View GetView(int position, View convertView, ViewGroup parent) {
				var item = m_Model[position] as IPrivateMessagesRow;
				if (item != null) {
					// Check for an existing list item 
					var cv = (convertView != null 
						&& convertView.Id == Resource.Id.listitem_message) 
						? convertView 
						: Gui.MessageListItem(
							ctx: m_ctx, 
							parts: Gui.MessageListItemParts.All,
							id: Resource.Id.listitem_message, 
							layoutParams: new AbsListView.LayoutParams(
								width: ViewGroup.LayoutParams.MatchParent, 
								height: ViewGroup.LayoutParams.WrapContent
							)
						);

					// Unread conversations get a green background, read ones light grey.
					var color = item.ContainsUnreadMessage ? Gui.Theme.Green : Gui.Theme.LightGrey;
					cv.SetBackgroundDrawable(Gui.ListItemSelector(color, Gui.Theme.NavGrey));

		    	var authorText = cv.GetViewById<TextView>(Resource.Id.text_author);
	        	authorText.Text = item.OtherParticipantName;
	    
			    var dateText = cv.GetViewById<TextView>(Resource.Id.text_date);
			    dateText.Text = item.DateString;

		    	var bodyText = cv.GetViewById<TextView>(Resource.Id.text_body);
					bodyText.Text = item.BodySummary;

		    	var imageView = cv.GetViewById<ImageViewEx>(Resource.Id.img_profile);

		    	// The image view receives both the photo URL and a bitmap decoded from the row's
		    	// JPEG bytes.
		    	imageView.SetUrl(item.OtherParticipantPhotoUrl, ImageTools.BitmapFromJpegByteArray(item.OtherParticipantPhotoData));

					return cv;
				}
				//--------------------------------------------------------------------------

				// Unknown data type
				throw new Exception("Unknown row type provided in To-Do view");
			}
		}
	}
}
