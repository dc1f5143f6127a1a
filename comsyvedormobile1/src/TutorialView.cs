/*
 * Draws a tutorial overlay: a full-screen CalloutBox with a row of back, next and done buttons at
 * its bottom right and scrolling white text above them. CreateUI builds the views and gives them
 * ids, and UpdateUI later finds them by those ids, so CreateUI must run first. UpdateUI copies the
 * text, labels and button visibility from the model, then points the callout at a control in the
 * host activity. GetBoxMargin sizes the box from the heights of the activity's bars and keeps the
 * box between 180 and 280 dp tall. Button taps add a letter to a history string and then call the
 * model's actions.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Peltadex.Mobile.Droid;
using MobileBullet;

namespace com.syvedor.mobile1
{
	public class TutorialView : ViewBase<TutorialViewModel>
	{
		/// <summary>
		/// Back taps add 'B' and next taps add 'N'; the done handler compares the whole string with
		/// a fixed sequence.
		/// </summary>
		String m_TapHistory = String.Empty; // dev only



		protected override View CreateUI(Context ctx)
		{
			var radius = 5f.dp(ctx);
			// It is clickable, so touches on the overlay stop at the overlay instead of reaching
			// the activity's views below it.
			var elem_callout = new CalloutBox(ctx) { Id = Resource.Id.elem_callout, LayoutParameters = Peltadex.Mobile.Droid.ViewExtn.FillFill() };
			elem_callout.CornerRadii = new PointF(radius, radius);
			elem_callout.OverlayColour = Gui.Theme.Transparent;
			elem_callout.Clickable = true;

			// buttons group
			var BtnMinWidth = 300.dp(ctx);
			var group_btns = elem_callout.AppendView(new LinearLayout(ctx) { Id = Resource.Id.group_btns, LayoutParameters = elem_callout.FillWrap() });
			group_btns.RelLayoutParams().AddRule(LayoutRules.AlignParentBottom);
			group_btns.RelLayoutParams().AddRule(LayoutRules.AlignParentRight);
			group_btns.SetMinimumWidth(BtnMinWidth);
			group_btns.Orientation = Android.Widget.Orientation.Horizontal;
			{
				var dim = (int)42f.dp(ctx);
				var textSize = 18f.dp(ctx);
				var leftMargin = 6.dp(ctx);
				var topMargin = 6.dp(ctx);
				var rightMargin = 3.dp(ctx);

				// back
				var prevArrow = ctx.Resources.GetDrawable(Resource.Drawable.ic_left_arrow).Mutate().ScaleY(dim * 0.7f);
				// In right-to-left layouts the arrow images are swapped, so back points right and
				// next points left.
				if (m_Model.RTL)
					prevArrow = ctx.Resources.GetDrawable(Resource.Drawable.ic_right_arrow).Mutate().ScaleY(dim * 0.7f);

				prevArrow.SetColorFilter(Gui.Tint(Gui.Theme.White));
				var btn_prev = group_btns.AppendView(Gui.RedBtn(ctx, textSize, dim, m_Model.RTL, Resource.Id.btn_prev, group_btns.FillWrap()));
				btn_prev.SetPadding(8.dp(ctx), 8.dp(ctx), 8.dp(ctx), 8.dp(ctx));
				btn_prev.LinLayoutParams().SetMargins(leftMargin, topMargin, rightMargin, topMargin);
				btn_prev.LinLayoutParams().Weight = 0.5f;
				// SetCompoundDrawables takes left, top, right, bottom, so the back arrow sits on
				// the outer edge of the button in either direction.
				btn_prev.SetCompoundDrawables(m_Model.RTL ? null : prevArrow, null, m_Model.RTL ? prevArrow : null, null);
				btn_prev.Click += (s, a) =>
				{
					m_TapHistory += 'B';
					m_Model.ActionBack();
				};

				// next
				var nextArrow = ctx.Resources.GetDrawable(Resource.Drawable.ic_right_arrow).Mutate().ScaleY(dim * 0.7f);
				if (m_Model.RTL)
					nextArrow = ctx.Resources.GetDrawable(Resource.Drawable.ic_left_arrow).Mutate().ScaleY(dim * 0.7f);

				nextArrow.SetColorFilter(Gui.Tint(Gui.Theme.White));
				var btn_next = group_btns.AppendView(Gui.RedBtn(ctx, textSize, dim, m_Model.RTL, Resource.Id.btn_next, group_btns.FillWrap()));
				btn_next.SetPadding(8.dp(ctx), 8.dp(ctx), 8.dp(ctx), 8.dp(ctx));
				// These margins mirror the back button's: the outer edges get 6 dp, and two
				// neighbouring buttons leave 3 + 3 = 6 dp between them.
				btn_next.LinLayoutParams().SetMargins(rightMargin, topMargin, leftMargin, topMargin);
				// Each button has the same weight, so the visible buttons split the row (at least
				// 300 dp wide) equally.
				btn_next.LinLayoutParams().Weight = 0.5f;
				btn_next.SetCompoundDrawables(m_Model.RTL ? nextArrow : null, null, m_Model.RTL ? null : nextArrow, null);
				btn_next.Click += (s, a) =>
				{
					m_TapHistory += 'N';
					m_Model.ActionNext();
				};

				// done
				var btn_done = group_btns.AppendView(Gui.RedBtn(ctx, textSize, dim, m_Model.RTL, Resource.Id.btn_done, group_btns.FillWrap()));
				btn_done.SetPadding(8.dp(ctx), 8.dp(ctx), 8.dp(ctx), 8.dp(ctx));
				btn_done.LinLayoutParams().SetMargins(rightMargin, topMargin, leftMargin, topMargin);
				btn_done.LinLayoutParams().Weight = 0.5f;
				btn_done.Click += (s, a) =>
				{
					// If the taps match the sequence, the DevOnly flag is set before the tutorial
					// finishes.
					if (m_TapHistory == "NBNNBNNNNNBN")
						MobileBullet.DevOnly.EnableDevMenu = true;

					m_Model.ActionFinish();
				};
			}

			// scroll view
			var scroll_view = elem_callout.AppendView(new ScrollView(ctx) { LayoutParameters = elem_callout.FillFill() });
			// This rule finds the button row by its id, which is why group_btns is given
			// Resource.Id.group_btns.
			scroll_view.RelLayoutParams().AddRule(LayoutRules.Above, Resource.Id.group_btns);
			scroll_view.RelLayoutParams().SetMargins(20.dp(ctx));
			{
				// instructional text
				var text = scroll_view.AppendView(new TextView(ctx) { Id = Resource.Id.text, LayoutParameters = elem_callout.FillFill() });
				text.SetTextColor(Gui.Theme.White);
				// Size is passed as pixels already converted from dp, so the result equals 18 dp.
				text.SetTextSize(ComplexUnitType.Px, 18f.dp(ctx));
			}

			return elem_callout;
		}


		protected override void UpdateUI(View view, bool progressOnly)
		{
			// Progress-only updates change nothing in this view.
			if (progressOnly)
				return;

			// text
			var txt = view.GetViewById<TextView>(Resource.Id.text);
			txt.Text = m_Model.Text;

			// buttons
			var hideButtonVisibility = m_Model.FinishButtonVisible ? ViewStates.Gone : ViewStates.Invisible; // for layout purposes, use invisible instead of gone

			var back = view.GetViewById<Button>(Resource.Id.btn_prev);
			back.Visibility = m_Model.BackButtonVisible ? ViewStates.Visible : hideButtonVisibility;
			back.Text = m_Model.LabelBackButton;

			var next = view.GetViewById<Button>(Resource.Id.btn_next);
			next.Visibility = m_Model.NextButtonVisible ? ViewStates.Visible : hideButtonVisibility;
			next.Text = m_Model.LabelNextButton;

			var done = view.GetViewById<Button>(Resource.Id.btn_done);
			done.Visibility = m_Model.FinishButtonVisible ? ViewStates.Visible : ViewStates.Gone; // show done only if finish button is active
			done.Text = m_Model.LabelFinishButton;


			// callout
			var callout = view.GetViewById<CalloutBox>(Resource.Id.elem_callout);
			// The margin is set before the box is aimed at its target.
			callout.BoxMargin = GetBoxMargin(m_Model.Target);

			switch (m_Model.Target)
			{
				case TutorialViewModel.TargetControl.Welcome:
					callout.TargetControl(null, 0f, 0.8f);
					break;
				case TutorialViewModel.TargetControl.ToDo:
					// The target buttons are looked up in the host activity, not in this view.
					callout.TargetControl(Activity.GetViewById<Button>(Resource.Id.btn_todos), 0f, 0.8f);
					break;
				case TutorialViewModel.TargetControl.Activity:
					callout.TargetControl(Activity.GetViewById<Button>(Resource.Id.btn_activity), 0f, 0.8f);
					break;
				case TutorialViewModel.TargetControl.Conversations:
					callout.TargetControl(Activity.GetViewById<Button>(Resource.Id.btn_messages), 0f, 0.8f);
					break;
				case TutorialViewModel.TargetControl.Notifications:
					callout.TargetControl(Activity.GetViewById<Button>(Resource.Id.btn_notifications), 0f, 0.8f);
					break;
				case TutorialViewModel.TargetControl.Profile:
					callout.TargetControl(Activity.GetViewById<Button>(Resource.Id.btn_profile), -0.8f, 0.5f);
					break;
				case TutorialViewModel.TargetControl.BoardNav:
					callout.TargetControl(Activity.GetViewById<Button>(Resource.Id.btn_board), -0.8f, 0f);
					break;
				case TutorialViewModel.TargetControl.Tutorial:
					callout.TargetControl(Activity.GetViewById<Button>(Resource.Id.btn_tutorial), -0.8f, 0f);
					break;
				// A target not listed here throws.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}



		/// <summary>
		/// This method returns the callout's margins in pixels. It starts at 10 dp on each side and
		/// then makes room for the activity's bars. The heights come from MeasuredHeight, which
		/// stays zero until the activity's views have been measured.
		/// </summary>
		private Rect GetBoxMargin(TutorialViewModel.TargetControl target)
		{
			// initial margins
			var MarginDefaultDimension = 10.dp(Activity);
			var margin = new Rect(MarginDefaultDimension, MarginDefaultDimension, MarginDefaultDimension, MarginDefaultDimension);

			// top/bottom margins
			if (target == TutorialViewModel.TargetControl.ToDo || target == TutorialViewModel.TargetControl.Activity
				|| target == TutorialViewModel.TargetControl.Conversations || target == TutorialViewModel.TargetControl.Notifications)
			{
				// top buttons
				var nav = Activity.GetViewById<View>(Resource.Id.elem_nav_bar);
				// The top-bar targets push the box below the nav bar.
				margin.Top += nav.MeasuredHeight;
			}
			else
			{
				var homeBtns = Activity.GetViewById<View>(Resource.Id.elem_home_btns);
				// Other targets push the box up by the height of the home buttons, minus their top
				// padding and minus the height of the completeness element.
				margin.Bottom += homeBtns.MeasuredHeight - homeBtns.PaddingTop;

				// completeness
				var completeness = Activity.GetViewById<View>(Resource.Id.elem_profile_completeness);
				margin.Bottom -= completeness.MeasuredHeight;

				if (target != TutorialViewModel.TargetControl.Profile)
				{
					// These are raw pixels, not dp. BoardNav gives up 56 more, Tutorial 112, which lets
					// the box reach further down.
					margin.Bottom -= 56;
					if (target == TutorialViewModel.TargetControl.Tutorial)
						margin.Bottom -= 56;
				}
			}

			// keep callout minheight
			var vMin = 180.dp(Activity);
			var vMax = 280.dp(Activity);
			var screenSize = Peltadex.Mobile.Droid.DeviceInfo.ScreenSize(Activity, false);

			// Only the bottom margin is adjusted, so the top of the box stays where it is. For
			// example, at 3 px per dp the limits are 540 and 840 px. A 1920 px screen with top 30
			// and bottom 1500 gives 390, so the bottom margin drops by 150 and the height becomes
			// 540.
			var calloutHeight = (int)(screenSize.Height - margin.Top - margin.Bottom);
			if (calloutHeight < vMin)
				margin.Bottom -= vMin - calloutHeight;

			if (calloutHeight > vMax)
				margin.Bottom += calloutHeight - vMax;

			return margin;
		}
	}
}
