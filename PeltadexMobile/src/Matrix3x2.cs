namespace Peltadex.Mobile
{
	/// <summary>
	/// A 2-D affine transform: x' = m11*x + m12*y + dx, y' = m21*x + m22*y + dy, in screen
	/// co-ordinates (y down), so (0,-1,1,0,0,0) turns an image 90 degrees clockwise.
	/// </summary>
	public struct Matrix3x2
	{
		private readonly float m_11, m_12, m_21, m_22, m_dx, m_dy;

		public static readonly Matrix3x2 Identity = new Matrix3x2(1, 0, 0, 1, 0, 0);

		public Matrix3x2(float m11, float m12, float m21, float m22, float dx, float dy)
		{
			m_11 = m11;
			m_12 = m12;
			m_21 = m21;
			m_22 = m22;
			m_dx = dx;
			m_dy = dy;
		}

		/// <summary>
		/// Android keeps a 3x3 matrix row by row: scale-x, skew-x, trans-x, skew-y, scale-y,
		/// trans-y, then the projective row 0, 0, 1.
		/// </summary>
		public static implicit operator Android.Graphics.Matrix(Matrix3x2 m)
		{
			var matrix = new Android.Graphics.Matrix();
			matrix.SetValues(new float[] { m.m_11, m.m_12, m.m_dx, m.m_21, m.m_22, m.m_dy, 0f, 0f, 1f });
			return matrix;
		}
	}
}
