namespace Peltadex.Mobile
{
	/// <summary>
	/// A colour as 8-bit alpha, red, green and blue channels.
	/// </summary>
	public struct Colour32
	{
		public readonly byte A;
		public readonly byte R;
		public readonly byte G;
		public readonly byte B;

		public Colour32(byte a, byte r, byte g, byte b)
		{
			A = a;
			R = r;
			G = g;
			B = b;
		}

		/// <summary>
		/// Packed as 0xAARRGGBB, the form Android's colour ints take.
		/// </summary>
		public int ToArgb()
		{
			return (A << 24) | (R << 16) | (G << 8) | B;
		}
	}
}
