// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables over SkiaSharp: bitmaps are
// really decoded, encoded, scaled, transformed and drawn on; drawables draw themselves on a canvas, and views
// draw shapes and text on one (the canvas keeps the texts drawn).
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using SkiaSharp;

namespace Android.Graphics
{
   /// <summary>
   /// Android.Graphics and its Drawables rebuilt over SkiaSharp: each wrapper keeps an Sk object
   /// that does the real decoding, encoding, scaling and drawing, and drawables paint themselves
   /// straight onto a Canvas's SKCanvas. Bitmaps are always 32-bit premultiplied, whatever config
   /// is asked for. Errors surface as .NET exceptions (ArgumentException,
   /// InvalidOperationException), not the Java exceptions Android throws.
   /// </summary>
   public struct Color
   {
      private readonly uint m_argb;

      public Color(int argb) { m_argb = (uint)argb; }
      public Color(byte r, byte g, byte b, byte a) { m_argb = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b; }
      public Color(int r, int g, int b, int a) : this((byte)r, (byte)g, (byte)b, (byte)a) {}
      public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b, (byte)255) {}

      public byte A { get { return (byte)(m_argb >> 24); } }
      public byte R { get { return (byte)(m_argb >> 16); } }
      public byte G { get { return (byte)(m_argb >> 8); } }
      public byte B { get { return (byte)m_argb; } }

      public int ToArgb() { return (int)m_argb; }
      public static Color Argb(int alpha, int red, int green, int blue) { return new Color(red, green, blue, alpha); }
      public static Color Rgb(int red, int green, int blue) { return new Color(red, green, blue); }

      public static Color Black { get { return new Color(0, 0, 0); } }
      public static Color White { get { return new Color(255, 255, 255); } }
      public static Color Transparent { get { return new Color(0); } }

      public static implicit operator int(Color c) { return c.ToArgb(); }
      public override string ToString() { return "#" + m_argb.ToString("X8"); }

      internal SKColor Sk { get { return new SKColor(m_argb); } }
   }

   public class Point : Java.Lang.Object
   {
      public Point(int x, int y) { X = x; Y = y; }
      public int X { get; set; }
      public int Y { get; set; }
   }

   public class PointF : Java.Lang.Object
   {
      public PointF(float x, float y) { X = x; Y = y; }
      public float X { get; set; }
      public float Y { get; set; }
   }

   public sealed class Rect : Java.Lang.Object
   {
      public Rect() {}
      public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

      public int Left { get; set; }
      public int Top { get; set; }
      public int Right { get; set; }
      public int Bottom { get; set; }
      public int Width() { return Right - Left; }
      public int Height() { return Bottom - Top; }

      internal SKRect Sk { get { return new SKRect(Left, Top, Right, Bottom); } }
   }

   public class Typeface : Java.Lang.Object
   {
      private Typeface(bool bold) { IsBold = bold; }

      public bool IsBold { get; private set; }
      public static Typeface Default { get; } = new Typeface(false);
      public static Typeface DefaultBold { get; } = new Typeface(true);
   }

   public class Shader : Java.Lang.Object
   {
      public sealed class TileMode : Java.Lang.Object
      {
         internal readonly SKShaderTileMode Sk;
         private TileMode(SKShaderTileMode sk) { Sk = sk; }
         public static TileMode Clamp { get; } = new TileMode(SKShaderTileMode.Clamp);
         public static TileMode Repeat { get; } = new TileMode(SKShaderTileMode.Repeat);
         public static TileMode Mirror { get; } = new TileMode(SKShaderTileMode.Mirror);
      }
   }

   public class ColorFilter : Java.Lang.Object
   {
      internal SKColorFilter Sk;
      protected override void Dispose(bool disposing) { if(Sk != null) Sk.Dispose(); }
   }

   /// <summary>Multiplies each colour channel by mul's and adds add's (alpha is kept).</summary>
   public class LightingColorFilter : ColorFilter
   {
      public LightingColorFilter(int mul, int add) { Mul = new Color(mul); Sk = SKColorFilter.CreateLighting(new SKColor((uint)mul), new SKColor((uint)add)); }

      /// <summary>The multiplier: a white image comes out in this colour (for the host's screen).</summary>
      internal Color Mul { get; private set; }
   }

   public sealed class RectF : Java.Lang.Object
   {
      public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

      public float Left { get; set; }
      public float Top { get; set; }
      public float Right { get; set; }
      public float Bottom { get; set; }
      public float Width() { return Right - Left; }
      public float Height() { return Bottom - Top; }

      internal SKRect Sk { get { return new SKRect(Left, Top, Right, Bottom); } }
   }

   /// <summary>Colour, style and stroke for shapes; size and alignment for text (in the default typeface).</summary>
   public class Paint : Java.Lang.Object
   {
      internal readonly SKPaint Sk = new SKPaint();
      internal readonly SKFont Font = new SKFont();
      private ColorFilter m_filter;
      private Align m_align = Align.Left;

      public sealed class Align : Java.Lang.Object
      {
         internal readonly SKTextAlign Sk;
         private Align(SKTextAlign sk) { Sk = sk; }
         internal static Align Left { get; } = new Align(SKTextAlign.Left);
         public static Align Center { get; } = new Align(SKTextAlign.Center);
      }

      public sealed class Style : Java.Lang.Object
      {
         internal readonly SKPaintStyle Sk;
         private Style(SKPaintStyle sk) { Sk = sk; }
         public static Style Fill { get; } = new Style(SKPaintStyle.Fill);
         public static Style Stroke { get; } = new Style(SKPaintStyle.Stroke);
      }

      public ColorFilter ColorFilter { get { return m_filter; } set { SetColorFilter(value); } }
      public Color Color { get { return new Color((int)(uint)Sk.Color); } set { Sk.Color = value.Sk; } }
      public bool AntiAlias { get { return Sk.IsAntialias; } set { Sk.IsAntialias = value; } }
      public float StrokeWidth { get { return Sk.StrokeWidth; } set { Sk.StrokeWidth = value; } }
      public float TextSize { get { return Font.Size; } set { Font.Size = value; } }
      public Align TextAlign { get { return m_align; } set { m_align = value; } }

      public void SetStyle(Style style) { Sk.Style = style.Sk; }
      public float MeasureText(string text) { return Font.MeasureText(text, Sk); }

      public ColorFilter SetColorFilter(ColorFilter filter)
      {
         m_filter = filter;
         Sk.ColorFilter = filter == null ? null : filter.Sk;
         return filter;
      }

      protected override void Dispose(bool disposing) { Sk.Dispose(); Font.Dispose(); }
   }

   /// <summary>A 3x3 affine transform; SetValues takes row-major scaleX, skewX, transX, skewY, scaleY, transY, 0, 0, 1.</summary>
   public class Matrix : Java.Lang.Object
   {
      internal SKMatrix Sk = SKMatrix.Identity;

      public void SetValues(float[] values) { Sk = SKMatrix.CreateIdentity(); Sk.Values = values; }
      public void GetValues(float[] values) { Array.Copy(Sk.Values, values, 9); }
      public bool IsIdentity { get { return Sk.IsIdentity; } }
   }

   public sealed class Bitmap : Java.Lang.Object
   {
      internal readonly SKBitmap Sk;

      internal Bitmap(SKBitmap sk) { Sk = sk; }

      public int Width { get { return Sk.Width; } }
      public int Height { get { return Sk.Height; } }
      public bool IsRecycled { get; private set; }
      /// <summary>
      /// Always Argb8888 in this stub, since every CreateBitmap ignores its config argument;
      /// Android keeps the config asked for, such as Rgb565.
      /// </summary>
      public Config GetConfig() { return Config.Argb8888; }

      public sealed class Config : Java.Lang.Object
      {
         private Config() {}
         public static Config Argb8888 { get; } = new Config();
      }

      public sealed class CompressFormat : Java.Lang.Object
      {
         internal readonly SKEncodedImageFormat Sk;
         private CompressFormat(SKEncodedImageFormat sk) { Sk = sk; }
         public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
         public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
      }

      internal static SKImageInfo Info(int width, int height) { return new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul); }

      /// <summary>
      /// Android throws IllegalArgumentException here, while this stub throws
      /// System.ArgumentException, so a catch written for the Java type will not see it.
      /// </summary>
      public static Bitmap CreateBitmap(int width, int height, Config config)
      {
         if(width <= 0 || height <= 0)
            throw new ArgumentException("width and height must be > 0");
         var sk = new SKBitmap(Info(width, height));
         sk.Erase(SKColors.Transparent);
         return new Bitmap(sk);
      }

      /// <summary>colors holds width*height ARGB pixels, row by row.</summary>
      public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
      {
         if(colors.Length < width * height)
            throw new ArgumentException("array is too small");
         var sk = new SKBitmap(Info(width, height));
         sk.Pixels = colors.Take(width * height).Select(c => new SKColor((uint)c)).ToArray();
         return new Bitmap(sk);
      }

      /// <summary>The (x, y, width, height) part of source, transformed by m; the result is as big as the
      /// transformed part's bounds.</summary>
      public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
      {
         if(x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
            throw new ArgumentException("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
         SKMatrix mx = m == null ? SKMatrix.Identity : m.Sk;
         SKRect bounds = mx.MapRect(new SKRect(0, 0, width, height));
         var sk = new SKBitmap(Info(Math.Max(1, (int)Math.Round(bounds.Width)), Math.Max(1, (int)Math.Round(bounds.Height))));
         sk.Erase(SKColors.Transparent);
         using(var canvas = new SKCanvas(sk))
         using(var image = SKImage.FromBitmap(source.Sk))
         {
            canvas.Translate(-bounds.Left, -bounds.Top);
            canvas.Concat(in mx);
            canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), Sampling(filter));
         }
         return new Bitmap(sk);
      }

      public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
      {
         if(dstWidth <= 0 || dstHeight <= 0)
            throw new ArgumentException("width and height must be > 0");
         return new Bitmap(src.Sk.Resize(Info(dstWidth, dstHeight), Sampling(filter)));
      }

      internal static SKSamplingOptions Sampling(bool filter) { return filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest); }

      /// <summary>Writes the bitmap in the format at quality (0-100, JPEG only); false if it cannot.</summary>
      public bool Compress(CompressFormat format, int quality, Stream stream)
      {
         // Android throws IllegalStateException for a recycled bitmap and IllegalArgumentException
         // for a quality outside 0-100; this stub throws InvalidOperationException for the first
         // and does not check quality.
         if(IsRecycled)
            throw new InvalidOperationException("Can't compress a recycled bitmap");
         using(var image = SKImage.FromBitmap(Sk))
         using(var data = image.Encode(format.Sk, quality))
         {
            if(data == null)
               return false;
            data.SaveTo(stream);
            return true;
         }
      }

      public void Recycle()
      {
         IsRecycled = true;
         Sk.Dispose();
      }

      protected override void Dispose(bool disposing) { Recycle(); }
   }

   public class BitmapFactory : Java.Lang.Object
   {
      public class Options : Java.Lang.Object
      {
         public bool InJustDecodeBounds { get; set; }
         public int InSampleSize { get; set; }
         public int OutWidth { get; set; }
         public int OutHeight { get; set; }
         public string OutMimeType { get; set; }
      }

      public static Bitmap DecodeFile(string pathName) { return DecodeFile(pathName, null); }

      public static Bitmap DecodeFile(string pathName, Options opts)
      {
         byte[] data;
         try { data = File.ReadAllBytes(pathName); }
         catch(IOException) { return Decode(null, opts); }
         catch(UnauthorizedAccessException) { return Decode(null, opts); }
         return Decode(data, opts);
      }

      public static Bitmap DecodeByteArray(byte[] data, int offset, int length) { return DecodeByteArray(data, offset, length, null); }

      public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
      {
         return Decode(data.Skip(offset).Take(length).ToArray(), opts);
      }

      /// <summary>
      /// outPadding is ignored in this stub; Android fills it from a nine-patch's padding.
      /// </summary>
      public static Bitmap DecodeStream(Stream @is, Rect outPadding, Options opts)
      {
         var ms = new MemoryStream();
         @is.CopyTo(ms);
         return Decode(ms.ToArray(), opts);
      }

      /// <summary>Null when the data is no image. InSampleSize (rounded down to a power of 2) shrinks the
      /// result; InJustDecodeBounds only fills the Out fields.</summary>
      private static Bitmap Decode(byte[] data, Options opts)
      {
         using(SKCodec codec = data == null ? null : SKCodec.Create(new SKMemoryStream(data)))
         {
            if(opts != null)
            {
               opts.OutWidth = codec == null ? -1 : codec.Info.Width;
               opts.OutHeight = codec == null ? -1 : codec.Info.Height;
               opts.OutMimeType = codec == null ? null : "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
            }
            if(codec == null || (opts != null && opts.InJustDecodeBounds))
               return null;
            SKBitmap sk = SKBitmap.Decode(codec, Bitmap.Info(codec.Info.Width, codec.Info.Height));
            if(sk == null)
               return null;
            int sample = 1;
            while(opts != null && sample * 2 <= opts.InSampleSize)
               sample *= 2;
            if(sample > 1)
            {
               SKBitmap scaled = sk.Resize(Bitmap.Info(Math.Max(1, sk.Width / sample), Math.Max(1, sk.Height / sample)), Bitmap.Sampling(true));
               sk.Dispose();
               sk = scaled;
            }
            if(opts != null)
            {
               opts.OutWidth = sk.Width;
               opts.OutHeight = sk.Height;
            }
            return new Bitmap(sk);
         }
      }
   }

   public class Canvas : Java.Lang.Object
   {
      internal readonly SKCanvas Sk;

      /// <summary>The texts drawn on it, in order (the host shows them on screen).</summary>
      internal readonly List<string> Texts = new List<string>();

      public Canvas(Bitmap bitmap) { Sk = new SKCanvas(bitmap.Sk); }

      public void DrawColor(Color color) { Sk.DrawColor(color.Sk, SKBlendMode.SrcOver); }
      public void DrawRect(float left, float top, float right, float bottom, Paint paint) { Sk.DrawRect(new SKRect(left, top, right, bottom), paint.Sk); }
      public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { Sk.DrawRoundRect(rect.Sk, rx, ry, paint.Sk); }
      public void DrawCircle(float cx, float cy, float radius, Paint paint) { Sk.DrawCircle(cx, cy, radius, paint.Sk); }

      /// <summary>x is where TextAlign puts the text; y is its baseline.</summary>
      public void DrawText(string text, float x, float y, Paint paint)
      {
         Texts.Add(text);
         Sk.DrawText(text, x, y, paint.TextAlign.Sk, paint.Font, paint.Sk);
      }

      public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
      {
         using(var image = SKImage.FromBitmap(bitmap.Sk))
            Sk.DrawImage(image, left, top, paint == null ? null : paint.Sk);
         Sk.Flush();
      }

      protected override void Dispose(bool disposing) { Sk.Dispose(); }
   }
}

namespace Android.Graphics.Drawables
{
   public abstract class Drawable : Java.Lang.Object
   {
      private Rect m_bounds = new Rect();

      public Rect Bounds { get { return m_bounds; } }
      public virtual int IntrinsicWidth { get { return -1; } }
      public virtual int IntrinsicHeight { get { return -1; } }
      public ColorFilter ColorFilter { get; private set; }

      public void SetBounds(int left, int top, int right, int bottom) { m_bounds = new Rect(left, top, right, bottom); }
      public virtual Drawable Mutate() { return this; }
      public void SetColorFilter(ColorFilter cf) { ColorFilter = cf; }

      /// <summary>Draws within Bounds.</summary>
      public abstract void Draw(Canvas canvas);

      internal SKPaint NewPaint()
      {
         var p = new SKPaint { IsAntialias = true };
         if(ColorFilter != null)
            p.ColorFilter = ColorFilter.Sk;
         return p;
      }
   }

   public class ColorDrawable : Drawable
   {
      public ColorDrawable(Color color) { Color = color; }

      public Color Color { get; private set; }

      public override void Draw(Canvas canvas)
      {
         using(var p = NewPaint())
         {
            p.Color = Color.Sk;
            // With empty bounds this stub fills the whole canvas; Android's ColorDrawable draws
            // into its bounds, so nothing is drawn then.
            if(Bounds.Width() == 0 && Bounds.Height() == 0)
               canvas.Sk.DrawPaint(p);
            else
               canvas.Sk.DrawRect(Bounds.Sk, p);
         }
      }
   }

   public class BitmapDrawable : Drawable
   {
      public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

      public Bitmap Bitmap { get; private set; }
      public Shader.TileMode TileModeX { get; set; }
      public Shader.TileMode TileModeY { get; set; }
      public override int IntrinsicWidth { get { return Bitmap.Width; } }
      public override int IntrinsicHeight { get { return Bitmap.Height; } }

      public void SetTileModeXY(Shader.TileMode xmode, Shader.TileMode ymode) { TileModeX = xmode; TileModeY = ymode; }

      /// <summary>Stretched over Bounds, or repeated when a tile mode is set.</summary>
      public override void Draw(Canvas canvas)
      {
         using(var p = NewPaint())
         using(var image = SKImage.FromBitmap(Bitmap.Sk))
         {
            if(TileModeX == null && TileModeY == null)
               canvas.Sk.DrawImage(image, Bounds.Sk, Bitmap.Sampling(true), p);
            else
            {
               p.Shader = image.ToShader((TileModeX ?? Shader.TileMode.Clamp).Sk, (TileModeY ?? Shader.TileMode.Clamp).Sk);
               canvas.Sk.DrawRect(Bounds.Sk, p);
            }
         }
      }
   }

   public enum GradientType
   {
      LinearGradient = 0,
      RadialGradient = 1,
      SweepGradient = 2,
   }

   public class GradientDrawable : Drawable
   {
      private int[] m_colors;
      private int? m_color;
      private float m_radius, m_cornerRadius, m_centerX = 0.5f, m_centerY = 0.5f;
      private GradientType m_type;
      private readonly Orientation m_orientation;

      public GradientDrawable() : this(Orientation.TopBottom, null) {}
      public GradientDrawable(Orientation orientation, int[] colors)
      {
         m_orientation = orientation;
         m_colors = colors;
      }

      public sealed class Orientation : Java.Lang.Object
      {
         internal readonly float X0, Y0, X1, Y1;
         private Orientation(float x0, float y0, float x1, float y1) { X0 = x0; Y0 = y0; X1 = x1; Y1 = y1; }
         public static Orientation TopBottom { get; } = new Orientation(0, 0, 0, 1);
         public static Orientation BottomTop { get; } = new Orientation(0, 1, 0, 0);
      }

      public void SetColor(int argb) { m_color = argb; m_colors = null; }
      public void SetCornerRadius(float radius) { m_cornerRadius = radius; }
      public void SetGradientCenter(float x, float y) { m_centerX = x; m_centerY = y; }
      public void SetGradientRadius(float gradientRadius) { m_radius = gradientRadius; }
      public void SetGradientType(GradientType gradient) { m_type = gradient; }

      public override void Draw(Canvas canvas)
      {
         SKRect r = Bounds.Sk;
         using(var p = NewPaint())
         {
            if(m_colors != null)
            {
               SKColor[] colors = m_colors.Select(c => new SKColor((uint)c)).ToArray();
               // Only RadialGradient is special-cased, so a SweepGradient type draws a linear
               // gradient here, while Android draws a sweep around the centre.
               p.Shader = m_type == GradientType.RadialGradient
                  ? SKShader.CreateRadialGradient(new SKPoint(r.Left + r.Width * m_centerX, r.Top + r.Height * m_centerY), Math.Max(m_radius, 1), colors, SKShaderTileMode.Clamp)
                  : SKShader.CreateLinearGradient(new SKPoint(r.Left + r.Width * m_orientation.X0, r.Top + r.Height * m_orientation.Y0),
                                                  new SKPoint(r.Left + r.Width * m_orientation.X1, r.Top + r.Height * m_orientation.Y1), colors, SKShaderTileMode.Clamp);
            }
            else
               p.Color = new SKColor((uint)(m_color ?? 0));
            canvas.Sk.DrawRoundRect(r, m_cornerRadius, m_cornerRadius, p);
         }
      }
   }

   public class LayerDrawable : Drawable
   {
      private readonly Drawable[] m_layers;

      public LayerDrawable(Drawable[] layers) { m_layers = layers; }

      public override int IntrinsicWidth { get { return m_layers.Length == 0 ? -1 : m_layers.Max(l => l.IntrinsicWidth); } }
      public override int IntrinsicHeight { get { return m_layers.Length == 0 ? -1 : m_layers.Max(l => l.IntrinsicHeight); } }

      public override void Draw(Canvas canvas)
      {
         foreach(Drawable d in m_layers)
         {
            d.SetBounds(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
            d.Draw(canvas);
         }
      }
   }

   /// <summary>Shows the first drawable whose states a plain enabled view meets.</summary>
   public class StateListDrawable : Drawable
   {
      private readonly List<KeyValuePair<int[], Drawable>> m_states = new List<KeyValuePair<int[], Drawable>>();

      public void AddState(int[] stateSet, Drawable drawable) { m_states.Add(new KeyValuePair<int[], Drawable>(stateSet, drawable)); }

      internal Drawable Current
      {
         get
         {
            foreach(var s in m_states)
               if(s.Key.All(st => st == Android.Resource.Attribute.StateEnabled || (st < 0 && st != -Android.Resource.Attribute.StateEnabled)))
                  return s.Value;
            return null;
         }
      }

      public override int IntrinsicWidth { get { return Current == null ? -1 : Current.IntrinsicWidth; } }
      public override int IntrinsicHeight { get { return Current == null ? -1 : Current.IntrinsicHeight; } }

      public override void Draw(Canvas canvas)
      {
         Drawable d = Current;
         if(d == null)
            return;
         d.SetBounds(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
         d.Draw(canvas);
      }
   }
}
