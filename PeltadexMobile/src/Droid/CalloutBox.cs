using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// A pop-over: a rounded box, BoxMargin in from the view's edges, about a control (TargetControl);
	/// the rest of the view is washed with OverlayColour. Children are laid out inside the box. The
	/// pointer to the control is not drawn: the Android stand-in lays out no view positions to aim at.
	/// </summary>
	public class CalloutBox : RelativeLayout
	{
		private static readonly Color BoxColour = Color.Argb(0xE6, 0x30, 0x30, 0x30);

		private Rect m_BoxMargin = new Rect();
		private View m_Target;
		private float m_TargetX, m_TargetY;

		public CalloutBox(Context context) : base(context)
		{
			CornerRadii = new PointF(0f, 0f);
			SetWillNotDraw(false);
		}

		public PointF CornerRadii { get; set; }
		public Color OverlayColour { get; set; }

		/// <summary>
		/// The box's distance from each edge of the view; it is also the view's padding, so the
		/// children stay inside the box.
		/// </summary>
		public Rect BoxMargin
		{
			get { return m_BoxMargin; }
			set
			{
				m_BoxMargin = value;
				SetPadding(value.Left, value.Top, value.Right, value.Bottom);
				Invalidate();
			}
		}

		/// <summary>
		/// Points the box at (px, py) on target: from its centre in halves of its width and height,
		/// so -1 and 1 are its edges. The target's position is read in its parent's co-ordinates,
		/// which must share this view's origin.
		/// </summary>
		public void TargetControl(View target, float px, float py)
		{
			m_Target = target;
			m_TargetX = px;
			m_TargetY = py;
			Invalidate();
		}

		protected override void OnDraw(Canvas canvas)
		{
			canvas.DrawColor(OverlayColour);
			var box = new RectF(m_BoxMargin.Left, m_BoxMargin.Top, Width - m_BoxMargin.Right, Height - m_BoxMargin.Bottom);
			using (var paint = new Paint { AntiAlias = true, Color = BoxColour })
			{
				canvas.DrawRoundRect(box, CornerRadii.X, CornerRadii.Y, paint);
			}
		}
	}
}
