/*
 * Lists a board's questions under section headers, with a nav bar on top and two loading
 * indicators layered over the list. A RelativeLayout places the ListView below the nav bar, a
 * small progress widget in the top-right corner and a full-screen loading widget over the list
 * area. ListAdapter turns each model row into a header or a question item, and tapping a question
 * runs its DefaultAction. The scroll position is saved into NavTarget on pause and restored on
 * resume.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using MobileBullet;
using Android.Text;

namespace com.syvedor.mobile1
{
	public class BoardNavView : ViewBase<BoardNavViewModel>
	{
		/// <summary>
		/// Key under which the list's scroll position is kept in NavTarget between OnPause and
		/// OnResume.
		/// </summary>
		private const string NavTargetParam_BoardNavScrollPosition = "boardnav_scrollpos";

		protected override View CreateUI( Context ctx )
		{
			var parent = new RelativeLayout( ctx ) { LayoutParameters = ctx.FillFill() };

			// Nav bar
			var navBar = parent.AppendView( Gui.NavBar( ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar, parent.FillWrap() ) );
			navBar.RelLayoutParams().AddRule( LayoutRules.AlignParentTop );

			// list view
			var listView = new ListView( ctx ) { Id = Resource.Id.list, LayoutParameters = parent.FillFill() };
			listView.RelLayoutParams().AddRule( LayoutRules.Below, Resource.Id.elem_nav_bar );
			listView.SetBackgroundDrawable( Gui.Bkgd( ctx ) );
			// A transparent cache colour hint and a disabled scrolling cache keep the list from
			// painting over the background drawable while it scrolls.
			listView.CacheColorHint = new Color( 0, 0, 0, 0 );
			listView.ScrollingCacheEnabled = false;
			listView.DividerHeight = 0;
			listView.Adapter = new ListAdapter( ctx, m_Model );
			listView.Selector = Gui.NullSelector();
			listView.ItemClick += OnListItemClick;
			parent.AppendView( listView );

			// Loading widget
			var loading = parent.AppendView( Gui.LoadingWidget( ctx, Gui.LoadingWidgetParts.Progress, Resource.Id.elem_loading, parent.WrapWrap() ) );
			loading.RelLayoutParams().AddRule( LayoutRules.AlignParentTop );
			loading.RelLayoutParams().AddRule( LayoutRules.AlignParentRight );

			// Loading widget full screen
			var fullScreenWidget = parent.AppendView( Gui.FullScreenLoadingWidget( ctx, Resource.Id.elem_loading_full_screen, parent.FillFill() ) );
			fullScreenWidget.RelLayoutParams().AddRule( LayoutRules.Below, Resource.Id.elem_nav_bar );
			return parent;
		}

		private class ListAdapter : ModelListAdapter<BoardNavViewModel>
		{
			public ListAdapter( Context ctx, BoardNavViewModel model ) : base( ctx, model ) { }

			/// <summary>
			/// Only question rows are enabled, so section headers cannot be clicked or highlighted.
			/// </summary>
			public override bool IsEnabled( int position )
			{
				return m_Model[position] is IBoardNavQuestionRow;
			}

			public override View GetView( int position, View convertView, ViewGroup parent )
			{
				var sectionRow = m_Model[position] as IMobileSectionRow;
				if ( sectionRow != null )
				{
					var v = RecycleView( convertView, sectionRow, Resource.Id.listitem_header, CreateSectionListItem );
					v.GetViewById<TextView>( Resource.Id.text ).Text = sectionRow.Title;
					return v;
				}

				var questionRow = m_Model[position] as IBoardNavQuestionRow;
				if ( questionRow != null )
				{
					int padLRMargin = m_ctx.dp( 8 );
					// The item is built with 8dp side padding and the row's RTL flag. Its answered
					// state is set on every call because the view may be recycled from another
					// row.
					var item = RecycleView( convertView, questionRow, Resource.Id.listitem_question, ( c, row, rootId, lo ) => Gui.CompletableListItem( c, Gui.CompletableListItemParts.QuestionItem, padLRMargin, 0, questionRow.RTL, rootId, lo ) );
					Gui.SetCompletableListItemState( item, questionRow.IsAnswered );

					var txt = item.GetViewById<TextView>( Resource.Id.text );
					txt.Text = questionRow.QuestionTitle;

					var count = questionRow.NewMessagesCountText;
					var txtCount = item.GetViewById<TextView>( Resource.Id.text_count );
					// The count badge is Gone, and takes no space, when the row's count text is
					// empty; otherwise it is shown.
					txtCount.Visibility = ( count != string.Empty ) ? ViewStates.Visible : ViewStates.Gone;
					txtCount.Text = count;

					return item;
				}

				throw new Exception( "Unknown row type provided in board nav view" );
			}

			private static RelativeLayout CreateSectionListItem( Context ctx, IMobileSectionRow row, int rootId, AbsListView.LayoutParams layoutParams )
			{
				int margin = ctx.dp( 2 );
				int tmargin = ctx.dp( 16 );
				int listRowHeightPx = (int) ctx.dp( 43 );

				var listItem = new RelativeLayout( ctx ) { Id = rootId, LayoutParameters = layoutParams };
				listItem.LayoutParameters.Height = listRowHeightPx;
				listItem.SetBackgroundDrawable( null );
				// Left padding is 2dp + 16dp = 18dp and the other sides are 2dp. With bottom
				// gravity, the title sits at the foot of the 43dp row.
				listItem.SetPadding( margin + tmargin, margin, margin, margin );
				listItem.SetGravity( GravityFlags.Bottom );

				float textsize = ctx.dp( 16 );
				var txt = listItem.AppendView( new TextView( ctx ) { Id = Resource.Id.text, LayoutParameters = listItem.FillWrap() } );
				// dp(16) already converts the size to pixels, so it is set in Px units; using Dip
				// here would scale it a second time.
				txt.SetTextSize( ComplexUnitType.Px, textsize );
				txt.SetTextColor( Gui.Theme.DarkGrey );

				return listItem;
			}
		}

		public override void OnResume()
		{
			base.OnResume();

			// The list is restored only when an earlier OnPause saved a position; on first display
			// it starts at the top.
			if ( NavTarget.HasParm( NavTargetParam_BoardNavScrollPosition ) )
			{
				ViewExtn.LVSel scrollPosition = NavTarget.GetParm<ViewExtn.LVSel>( NavTargetParam_BoardNavScrollPosition );
				var listView = View.GetViewById<ListView>( Resource.Id.list );
				listView.SelectionPosition( scrollPosition );
			}
		}

		public override void OnPause()
		{
			base.OnPause();

			var listView = View.GetViewById<ListView>( Resource.Id.list );
			NavTarget.SetParm( NavTargetParam_BoardNavScrollPosition, listView.SelectionPosition() );
		}

		private void OnListItemClick( object s, AdapterView.ItemClickEventArgs a )
		{
			var questionRow = m_Model[a.Position] as IBoardNavQuestionRow;
			if ( questionRow != null )
				questionRow.DefaultAction();
		}

		protected override void UpdateUI( View view, bool progressOnly )
		{
			var ctx = Activity;

			// A progress-only update skips rebuilding the adapter and refreshes only the two
			// loading indicators below.
			if ( !progressOnly )
			{
				var listView = view.GetViewById<ListView>( Resource.Id.list );
				listView.UpdateAdapter( new ListAdapter( ctx, m_Model ) );

				// Loading widget full screen is displayed if show spinner (regardless loading or not)
				var fullScreenWidget = view.GetViewById<View>( Resource.Id.elem_loading_full_screen );
				fullScreenWidget.Visibility = m_Model.DisplayLoadingSpinner ? ViewStates.Visible : ViewStates.Gone;
			}

			// The corner widget follows UpdateInProgress and the full-screen widget follows
			// DisplayLoadingSpinner. Both are set on every update, including progress-only ones.
			var loading = ctx.GetViewById<LinearLayout>( Resource.Id.elem_loading );
			loading.Visibility = m_Model.UpdateInProgress ? ViewStates.Visible : ViewStates.Gone;

			var fullScreenLoading = ctx.GetViewById<View>( Resource.Id.elem_loading_full_screen );
			fullScreenLoading.Visibility = m_Model.DisplayLoadingSpinner ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
