/*
 * Builds a fixed "board closed" screen with a nav bar above a scrollable column. The column holds
 * a banner image decoded from the model's JPEG bytes, followed by a main text and a sub text.
 * Every value is read from m_Model once, in CreateUI. UpdateUI does nothing, so later model
 * changes do not appear until the view is created again.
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
	public class BoardClosedView : ViewBase<BoardClosedViewModel>
	{
		protected override View CreateUI( Context ctx )
		{
			var parentLayout = new LinearLayout( ctx ) { LayoutParameters = ctx.FillFill() };
			parentLayout.Orientation = Orientation.Vertical;

			// Nav bar
			parentLayout.AppendView( Gui.NavBar( ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar, parentLayout.FillWrap() ) );

			// FillViewport stretches the inner layout to at least the scroll view's height, so the
			// background drawable covers the whole screen even when the content is short.
			var scrollView = parentLayout.AppendView( new ScrollView( ctx ) { LayoutParameters = parentLayout.FillFill(), FillViewport = true } );
			var scrollLayout = scrollView.AppendView( new LinearLayout( ctx ) { LayoutParameters = scrollView.FillFill() } );
			scrollLayout.SetBackgroundDrawable( Gui.Bkgd( ctx) );

			scrollLayout.Orientation = Orientation.Vertical;

			int sideMargin = ctx.dp( 40 );
			int tmargin = ctx.dp( 10 );
			Bitmap bannerBitmap = ImageTools.BitmapFromJpegByteArray( m_Model.BannerImageData );
			var bannerImage = scrollLayout.AppendView( new ImageView( ctx ) { Id = Resource.Id.banner, LayoutParameters = scrollLayout.FillWrap() } );
			// Adjusting view bounds lets the banner keep the bitmap's aspect ratio at full width
			// instead of leaving empty space around it.
			bannerImage.SetAdjustViewBounds( true );
			bannerImage.SetImageBitmap( bannerBitmap );
			var mainLayout = scrollLayout;
			{
				var txt = mainLayout.AppendView( new TextView( ctx ) { LayoutParameters = mainLayout.FillWrap() } );
				txt.LinLayoutParams().SetMargins( sideMargin, tmargin, sideMargin, tmargin );
				txt.SetTextSize( ComplexUnitType.Dip, 20 );
				txt.SetTextColor( Gui.Theme.Black );
				txt.Text = m_Model.MainText;
			}
			{
				var txt = mainLayout.AppendView( new TextView( ctx ) { LayoutParameters = mainLayout.FillWrap() } );
				txt.LinLayoutParams().SetMargins( sideMargin, tmargin, sideMargin, tmargin );
				txt.SetTextSize( ComplexUnitType.Dip, 16 );
				txt.SetTextColor( Gui.Theme.Black );
				txt.Text = m_Model.SubText;
			}

			return parentLayout;
		}

		protected override void UpdateUI( View view, bool progressOnly )
		{
		}
	}
}
