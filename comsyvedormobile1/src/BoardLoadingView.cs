/*
 * Shows a "board loading" screen with a nav bar above a scrollable column. The column is centred
 * and holds a bold title, a subtitle and an indeterminate spinner, all filled from the model when
 * the view is created. UpdateUI is empty, so the texts stay as they were at creation.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.Animations;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using MobileBullet;
using Java.Text;
using Android.Text;

namespace com.syvedor.mobile1
{
	public class BoardLoadingView : ViewBase<BoardLoadingViewModel>
	{
		protected override View CreateUI( Context ctx )
		{
			var parentLayout = new LinearLayout( ctx ) { LayoutParameters = ctx.FillFill() };
			parentLayout.Orientation = Orientation.Vertical;

			// Nav bar
			parentLayout.AppendView( Gui.NavBar( ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar, parentLayout.FillWrap() ) );

			var scrollView = parentLayout.AppendView( new ScrollView( ctx ) { LayoutParameters = parentLayout.FillFill(), FillViewport = true } );
			var scrollLayout = scrollView.AppendView( new LinearLayout( ctx ) { LayoutParameters = scrollView.FillFill() } );
			scrollLayout.SetBackgroundDrawable( Gui.Bkgd( ctx ) );
			// Centre gravity on the column, together with FillViewport, puts the texts and spinner
			// in the middle of the screen when they are shorter than it.
			scrollLayout.SetGravity( GravityFlags.Center );

			scrollLayout.Orientation = Orientation.Vertical;

			int sideMargin = ctx.dp( 40 );
			int tmargin = ctx.dp( 10 );

			var mainLayout = scrollLayout;
			{
				// WrapWrap keeps each text only as wide as its content, so the layout gravity
				// below can centre it; the text gravity also centres each line when the text
				// wraps.
				var txt = mainLayout.AppendView( new TextView( ctx ) { LayoutParameters = mainLayout.WrapWrap() } );
				txt.LinLayoutParams().SetMargins( sideMargin, tmargin, sideMargin, 0 );
				txt.LinLayoutParams().Gravity = GravityFlags.Center;
				txt.Gravity = GravityFlags.CenterHorizontal;
				txt.Typeface = Typeface.DefaultBold;
				txt.SetTextSize( ComplexUnitType.Dip, 24 );
				txt.SetTextColor( Gui.Theme.Black );
				txt.Text = m_Model.MainText;
			}
			{
				var txt = mainLayout.AppendView( new TextView( ctx ) { LayoutParameters = mainLayout.WrapWrap() } );
				txt.LinLayoutParams().SetMargins( sideMargin, tmargin, sideMargin, 0 );
				txt.LinLayoutParams().Gravity = GravityFlags.Center;
				txt.Gravity = GravityFlags.CenterHorizontal;
				txt.SetTextSize( ComplexUnitType.Dip, 20 );
				txt.SetTextColor( Gui.Theme.Black );
				txt.Text = m_Model.SubText;
			}
			{
				var progressBar = mainLayout.AppendView( new ProgressBar( ctx ) { LayoutParameters = mainLayout.WrapWrap() } );
				progressBar.LinLayoutParams().SetMargins( sideMargin, tmargin, sideMargin, 0 );
				// Indeterminate mode shows a spinning indicator with no progress value, since
				// nothing here reports progress.
				progressBar.Indeterminate = true;
			}

			return parentLayout;
		}

		protected override void UpdateUI( View view, bool progressOnly )
		{
		}
	}
}
