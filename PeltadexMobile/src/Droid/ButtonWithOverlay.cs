using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// A button with a badge over it, such as a count of new items: OverlayText in a circle with a
	/// border.
	/// </summary>
	public class ButtonWithOverlay : Button
	{
		private string m_OverlayText;

		public ButtonWithOverlay(Context context) : base(context)
		{
			OverlayPosition = new PointF(0f, 0f);
		}

		/// <summary>
		/// null or "" shows no badge.
		/// </summary>
		public string OverlayText
		{
			get { return m_OverlayText; }
			set
			{
				m_OverlayText = value;
				Invalidate();
			}
		}

		public Color OverlayTextColor { get; set; }
		public Color OverlayBkgdColor { get; set; }
		public Color OverlayBorderColor { get; set; }
		public float OverlayTextSizePx { get; set; }

		/// <summary>
		/// Where the badge's centre is, from the button's top right corner in badge diameters, x to
		/// the right and y upwards: (-.5, -.5) puts the badge just inside the corner.
		/// </summary>
		public PointF OverlayPosition { get; set; }

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);
			if (string.IsNullOrEmpty(m_OverlayText))
				return;
			using (var paint = new Paint { AntiAlias = true })
			{
				paint.TextSize = OverlayTextSizePx;
				paint.TextAlign = Paint.Align.Center;
				float border = Math.Max(1f, OverlayTextSizePx / 8f);
				float diameter = Math.Max(paint.MeasureText(m_OverlayText) + OverlayTextSizePx / 2f, OverlayTextSizePx * 1.5f);
				float cx = Width + OverlayPosition.X * diameter;
				float cy = -OverlayPosition.Y * diameter;

				paint.Color = OverlayBkgdColor;
				paint.SetStyle(Paint.Style.Fill);
				canvas.DrawCircle(cx, cy, diameter / 2f, paint);
				paint.Color = OverlayBorderColor;
				paint.SetStyle(Paint.Style.Stroke);
				paint.StrokeWidth = border;
				canvas.DrawCircle(cx, cy, diameter / 2f - border / 2f, paint);

				paint.Color = OverlayTextColor;
				paint.SetStyle(Paint.Style.Fill);
				// The baseline sits a third of the text size below the centre.
				canvas.DrawText(m_OverlayText, cx, cy + OverlayTextSizePx / 3f, paint);
			}
		}
	}
}
