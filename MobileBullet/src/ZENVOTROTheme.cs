/*
 * Serializable RGB colour plus a theme of eight named colours. RGB builds from clamped integers,
 * parses six-digit hex, prints back as '#RRGGBB' and blends with Lerp. The theme starts from fixed
 * defaults, and Bytes packs or unpacks the colours three bytes each, in declaration order.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public struct RGB
	{
		[DataMember]
		public byte R;
		
		[DataMember]
		public byte G;
		
		[DataMember]
		public byte B;

		public static RGB Parse(string color){
			return new RGB(color);
		}

		public override string ToString()
		{
			return ToHex();
		}

		public string ToHex(){
			return string.Format("#{0:X2}{1:X2}{2:X2}", (int)R, (int)G, (int)B);
		}

		/// <summary>
		/// Out-of-range components are clamped rather than rejected, so (300, -5, 128) gives 255,
		/// 0, 128. Lerp relies on this to stay in range.
		/// </summary>
		public RGB(int r, int g, int b){
			R = (byte)Math.Min(Math.Max(r,0), 255);
			G = (byte)Math.Min(Math.Max(g,0), 255);
			B = (byte)Math.Min(Math.Max(b,0), 255);
		}
		
		/// <summary>
		/// Accepts 'RRGGBB' or '#RRGGBB'; '#FF8000' drops the '#' and yields 255, 128, 0. Any other
		/// length throws ArgumentException, and non-hex digits make byte.Parse throw.
		/// </summary>
		public RGB(string color)
		{
			if (color.Length == 7 && color[0] == '#')
			{
				color = color.Substring(1);
			}
			
			if (color.Length != 6)
			{
				throw new ArgumentException("'color' string must have the format '#rrggbb' where 'rr','gg','bb' are hex values in the range [0x00,0xFF] and '#' is optional");
			}
			
			this.R = byte.Parse(color.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
			this.G = byte.Parse(color.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
			this.B = byte.Parse(color.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		}

		public static RGB Lerp(RGB lhs, RGB rhs, float frac)
		{
			// Weights lhs by 1-frac and rhs by frac, then truncates: 0 to 255 at frac 0.5 gives
			// 127.5, which becomes 127. A frac outside 0..1 extrapolates and is then clamped.
			Func<byte, byte, float, int> l = (lComp, rComp, r) => {
				return (int)(lComp * (1f-r) + (rComp*r));
			};
			
			return new RGB(l(lhs.R,rhs.R, frac), l(lhs.G, rhs.G, frac), l(lhs.B, rhs.B, frac));
		}
	}
	
	[DataContract(Namespace = "mbws"), KnownType(typeof(RGB))]
	public class ZENVOTROTheme
	{
		[DataMember]
		public RGB Black { get; set; }
		
		[DataMember]
		public RGB White { get; set; }
		
		[DataMember]
		public RGB DarkGrey { get; set; }
		
		[DataMember]
		public RGB LightGrey { get; set; }

		[DataMember]
		public RGB NavGrey { get; set; }
		
		[DataMember]
		public RGB Red { get; set; }
		
		[DataMember]
		public RGB Green { get; set; }
		
		[DataMember]
		public RGB LightYellow{ get; set; }

		public ZENVOTROTheme()
		{					
			this.Black = new RGB(0,0,0);
			this.White = new RGB(255, 255 , 255);
			this.DarkGrey = new RGB(24,28,32);
			this.LightGrey = new RGB(221, 221,221);
			this.NavGrey = new RGB(244,244,244);
			this.Red = new RGB(201, 19, 31);
			this.Green = new RGB(138, 186,86);
			this.LightYellow = new RGB(255,244,185);
		}

		public byte[] Bytes
		{
			get {
				// Offsets are fixed at three per colour in R,G,B order, Black at 0-2 through
				// LightYellow at 21-23, and the setter reads the same offsets.
				return new byte[] { Black.R, Black.G, Black.B,
									White.R, White.G, White.B,
									DarkGrey.R, DarkGrey.G, DarkGrey.B,
									LightGrey.R, LightGrey.G, LightGrey.B,
									NavGrey.R, NavGrey.G, NavGrey.B,
									Red.R, Red.G, Red.B,
									Green.R, Green.G, Green.B,
									LightYellow.R, LightYellow.G, LightYellow.B
				};				
			}
			set {
				// A colour is replaced only when all three of its bytes are present, so a 7-byte
				// array sets Black and White and leaves the rest unchanged.
				if (value.Length >= 3)
					this.Black = new RGB((int)value[0], (int)value[1], (int)value[2]);
				if (value.Length >= 6)
					this.White = new RGB((int)value[3], (int)value[4], (int)value[5]);
				if (value.Length >= 9)
					this.DarkGrey = new RGB((int)value[6], (int)value[7], (int)value[8]);
				if (value.Length >= 12)
					this.LightGrey = new RGB((int)value[9], (int)value[10], (int)value[11]);
				if (value.Length >= 15)
					this.NavGrey = new RGB((int)value[12], (int)value[13], (int)value[14]);
				if (value.Length >= 18)
					this.Red = new RGB((int)value[15], (int)value[16], (int)value[17]);
				if (value.Length >= 21)
					this.Green = new RGB((int)value[18], (int)value[19], (int)value[20]);
				if (value.Length >= 24)
					this.LightYellow = new RGB((int)value[21], (int)value[22], (int)value[23]);
			}
		}
	}
}
