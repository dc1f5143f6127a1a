/*
 * Shows a "board not started" screen with a nav bar above a scrollable column. The column holds a
 * banner decoded from the model's JPEG bytes and the main text, followed by a subtitle and a red
 * action button that both start hidden. Clicking the button calls the model's ActionHandler. All
 * texts are read from the model once in CreateUI, because UpdateUI does nothing.
 */
using System;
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
	public class BoardNotStartedView : ViewBase<BoardNotStartedViewModel>
	{
		protected override View CreateUI( Context ctx )
		{
			var parentLayout = new LinearLayout( ctx ) { LayoutParameters = ctx.FillFill() };
			parentLayout.Orientation = Orientation.Vertical;

			// Nav bar
			parentLayout.AppendView( Gui.NavBar( ctx, m_Model.NavBarModel, Resource.Id.elem_nav_bar, parentLayout.FillWrap() ) );

			var scrollView = parentLayout.AppendView( new ScrollView( ctx ) { LayoutParameters = parentLayout.FillFill(), FillViewport = true } );
			var scrollLayout = scrollView.AppendView( new LinearLayout( ctx ) { LayoutParameters = scrollView.FillFill() } );
			scrollLayout.SetBackgroundDrawable( Gui.Bkgd( ctx) );
			
			scrollLayout.Orientation = Orientation.Vertical;

			int sideMargin = ctx.dp( 40 );
			int tmargin = ctx.dp( 10 );
			// The banner bitmap is decoded from the model's byte array before the view is built,
			// and adjust-view-bounds lets it keep its aspect ratio at full width.
			Bitmap bannerBitmap = ImageTools.BitmapFromJpegByteArray( m_Model.BannerImageData );
			var bannerImage = scrollLayout.AppendView( new ImageView( ctx ) { Id = Resource.Id.banner, LayoutParameters = scrollLayout.FillWrap() } );
			bannerImage.SetAdjustViewBounds( true );
			bannerImage.SetImageBitmap( bannerBitmap );
		    var mainLayout = scrollLayout;
			{
				var txt = mainLayout.AppendView( new TextView( ctx ) { LayoutParameters = mainLayout.FillWrap() } );
				txt.LinLayoutParams().SetMargins( sideMargin, tmargin, sideMargin, 0 );
                txt.SetTextSize( ComplexUnitType.Dip, 20 );
				txt.SetTextColor( Gui.Theme.Black );
				txt.Text = m_Model.MainText;

				var txtSub = mainLayout.AppendView( new TextView( ctx ) { LayoutParameters = mainLayout.FillWrap() } );
				// Gone rather than Invisible, so the hidden subtitle takes no space in the column.
				txtSub.Visibility = ViewStates.Gone;
				txtSub.LinLayoutParams().SetMargins( sideMargin, tmargin, sideMargin, 0 );
                txtSub.SetTextSize( ComplexUnitType.Dip, 16 );
				txtSub.SetTextColor( Gui.Theme.Black );
				txtSub.Text = m_Model.SubText;
			}
			{
				int sideMrg = ctx.dp( 40 );
				// textsize is dp(22) and tmargBut is dp(56), both already in pixels. They are
				// passed to Gui.RedBtn along with the model's RTL flag.
				var tmargBut = ctx.dp( 56 );
				float textsize = ctx.dp( 22 );
				var button = mainLayout.AppendView( Gui.RedBtn( ctx, textsize, tmargBut, m_Model.RTL, Resource.Id.btn, mainLayout.FillWrap() ) );
				(button.LinLayoutParams()).SetMargins( sideMrg );
				button.Click += delegate( object s, EventArgs a )
				{
					m_Model.ActionHandler();
				};
				button.Text = m_Model.LabelActionButton;
				button.Visibility = ViewStates.Gone;
			}

			return parentLayout;
		}

		protected override void UpdateUI( View view, bool progressOnly )
		{
		}
	}
}
