using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// A horizontal bar filled to a fraction in ForeColor over a BkgdColor track, from the left, or
	/// from the right when RTL.
	/// </summary>
	public class BarGraph : View
	{
		private float m_Fraction;

		public BarGraph(Context context) : base(context)
		{
			SetMinimumHeight(8.dp(context));
			Fraction = 0f;
		}

		public bool RTL { get; set; }
		public Color ForeColor { get; set; }
		public Color BkgdColor { get; set; }

		/// <summary>
		/// The fill from 0 to 100; 75 is the same as a Fraction of 0.75.
		/// </summary>
		public int Percentage
		{
			get { return (int)System.Math.Round(m_Fraction * 100f); }
			set { Fraction = value / 100f; }
		}

		/// <summary>
		/// The fill from 0 to 1; values outside are clamped.
		/// </summary>
		public float Fraction
		{
			get { return m_Fraction; }
			set
			{
				m_Fraction = value.Clamp(0f, 1f);
				Invalidate();
			}
		}

		protected override void OnDraw(Canvas canvas)
		{
			using (var paint = new Paint())
			{
				paint.Color = BkgdColor;
				canvas.DrawRect(0, 0, Width, Height, paint);
				float filled = Width * m_Fraction;
				paint.Color = ForeColor;
				if (RTL)
					canvas.DrawRect(Width - filled, 0, Width, Height, paint);
				else
					canvas.DrawRect(0, 0, filled, Height, paint);
			}
		}
	}
}
