/*
 * Wraps encoded image bytes with their size and format, and supplies Android bitmap helpers to
 * load, save, resize, tint, thumbnail and reorient images. Most public ImageTools methods forward
 * to a private Internal counterpart. That counterpart decodes through BitmapFactory, works on an
 * Android Bitmap, and re-encodes through Bitmap.Compress at quality 90 as JPEG or PNG. Image keeps
 * encoded bytes rather than pixels, so every pixel operation decodes Data afresh. Size queries
 * decode bounds only, and those dimensions feed ScaleFactor and the decoder's sample size.
 * Orientation handling maps an Exif orientation tag to a Matrix3x2 and rewrites the picture as
 * JPEG.
 */
using System;
using System.IO;
using System.Linq;

using Android.Graphics;

using Uri = Android.Net.Uri;
using Context = Android.Content.Context;

namespace Peltadex.Mobile
{
	/// <summary>
	/// Holds already-encoded bytes (JPEG, PNG and so on) plus the pixel size they decode to; Data
	/// and the size are fixed after construction.
	/// </summary>
	public class Image
	{
		public enum Format { Raw, Jpg, Png, Bmp, Unknown }

		/// <summary>
		/// Shared empty instance with zero size, null Data and Raw format, returned by thumbnail
		/// generation when it fails.
		/// </summary>
		public static readonly Image Null = new Image();

		public float Width { get; private set; }
		public float Height { get; private set; }
		public byte[] Data { get; private set; }
		/// <summary>
		/// Unlike the other properties this one is publicly settable, and changing it does not
		/// re-encode Data, so the tag and the bytes can disagree.
		/// </summary>
		public Format ImageFormat { get; set; }

		public Image()
		{
			Width = 0f;
			Height = 0f;
			Data = null;
			ImageFormat = Format.Raw;
		}
		public Image(float width, float height, byte[] data, Format format)
		{
			Width = width;
			Height = height;
			Data = data;
			ImageFormat = format;
		}

		public override string ToString()
		{
			// The cast truncates, so a 640.7 by 480 Jpg prints as "[640x480] Jpg".
			return string.Format("[{0}x{1}] {2}", (int)Width, (int)Height, ImageFormat);
		}

		public string ToBase64()
		{
			return Convert.ToBase64String(Data);
		}

		// Return the image as a data uri for embedding in html
		public string ToEmbeddedHtml()
		{
			// Raw and Unknown have no MIME type here and fall to the throwing default.
			switch(ImageFormat)
			{
				case Format.Jpg: return "data:image/jpg;base64," + ToBase64();
				case Format.Png: return "data:image/png;base64," + ToBase64();
				case Format.Bmp: return "data:image/bmp;base64," + ToBase64();
				default: throw new Exception("Unsupported format for html");
			}
		}
	}

	/// <summary> Platform specific image functions </summary>
	public static class ImageTools
	{
		public static Image LoadImage(byte[] data, Image.Format? fmt = null) { return LoadImageInternal(data, fmt); }
		public static Image LoadImage(string filePath, Image.Format? fmt = null) { return LoadImageInternal(filePath, fmt); }
		public static void SaveImage(Image image, string filePath) { SaveImageInternal(image, filePath); }

		/// <summary>
		/// Returns the factor that fits the source inside the destination box while keeping its
		/// aspect ratio. For 4000x3000 into 800x800, srcAr 1.33 exceeds dstAr 1, so it uses width:
		/// 800/4000 = 0.2, giving 800x600. For 1000x2000, srcAr 0.5 is not above 1, so 800/2000 =
		/// 0.4, giving 400x800. Results above 1 mean enlargement; zero heights give infinite or NaN
		/// ratios.
		/// </summary>
		public static float ScaleFactor(float srcWidth, float srcHeight, float dstWidth, float dstHeight)
		{
			float srcAr = srcWidth / srcHeight;
			float dstAr = dstWidth / dstHeight;
			if(srcAr <= dstAr) return dstHeight / srcHeight;
			return dstWidth / srcWidth;
		}

		public static float ScaleFactor(Vector2 src, Vector2 dst)
		{
			return ScaleFactor(src.Width, src.Height, dst.Width, dst.Height);
		}

		public static void ResizeImageFile(string inFilePath, string outFilePath, Vector2 maxSize)
		{
			ResizeImageFileInternal(inFilePath, outFilePath, maxSize);
		}

		public static Image TintImage(Image image, Colour32 tint) { return TintImageInternal(image, tint); }

		// Generate a thumbnail from the file path provided
		public static Image GenerateThumbnail(string filePath, Mime mimeType, float width, float height)
		{
			return GenerateThumbnailInternal(filePath, mimeType, width, height);
		}

		// Transform the source image data to an upright orientation using the orientation tag if provided
		// This is handy for images rotated with digital cameras
		public static void OrientateFromExif(string filepath)
		{
			// Only JPEG files are examined; other files are left untouched.
			if(Exif.IsJpgFile(filepath) == false) return;
			Exif.IExifData exif = Exif.Load(filepath, true);
			if(exif.HasTag(Exif.Tag.Orientation) == false) return;
			// A value of 1 returns early so an already upright file is not decoded and re-encoded.
			if(exif[Exif.Tag.Orientation].AsInt == 1) return;
			// Rewrites the file in place through TransformImage, which re-encodes it as JPEG at
			// quality 90.
			TransformImageUpright(filepath, (Exif.Orientation)exif[Exif.Tag.Orientation].AsInt);
		}

		// Generate a matrix transform from an exif orientation
		public static Matrix3x2 TransformFromExifOrientation(Exif.Orientation ori)
		{
			// Each of the eight orientations gets its own fixed matrix; any other value throws
			// ArgumentOutOfRangeException rather than guessing.
			switch(ori)
			{
				// No change
				case Exif.Orientation.TopLeft:					return Matrix3x2.Identity;

				// Horizontal flip
				case Exif.Orientation.TopRight:					return new Matrix3x2(-1, 0, 0, 1, 0 ,0);
				
				// Horizontal and vertical flip (rotate 180)
				case Exif.Orientation.BottomRight:				return new Matrix3x2(-1, 0, 0, -1, 0, 0);
				
				// Vertical flip
				case Exif.Orientation.BottomLeft:				return new Matrix3x2(1, 0, 0, -1, 0, 0);
				
				// Horizontal flip with clockwise 90 degree rotation
				case Exif.Orientation.LeftTop:					return new Matrix3x2(0, 1, 1, 0, 0 ,0);
				
				// Clockwise 90 degrees
				case Exif.Orientation.RightTop:					return new Matrix3x2(0, -1, 1, 0, 0, 0);
				
				// Vertical flip with clockwise 90 degree rotation
				case Exif.Orientation.RightBottom:				return new Matrix3x2(0, -1, -1, 0, 0, 0);
				
				// Anti-clockwise 90 degrees
				case Exif.Orientation.LeftBottom:				return new Matrix3x2(0, 1, -1, 0, 0, 0);
				
				// Unsupported
				default: throw new ArgumentOutOfRangeException("ori");
			}
		}

		// Use the current orientation to orientate the image straight
		public static void TransformImageUpright(string filepath, Exif.Orientation currentOrientation)
		{
			TransformImageUprightInternal(filepath, currentOrientation);
		}
		public static Image TransformImageUpright(Image image, Exif.Orientation currentOrientation)
		{
			return TransformImageUprightInternal(image, currentOrientation);
		}

		public static void TransformImage(string filepath, Matrix3x2 transform)
		{
			TransformImageInternal(filepath, transform);
		}
		public static Image TransformImage(Image image, Matrix3x2 transform)
		{
			return TransformImageInternal(image, transform);
		}
		
		// Convert android bitmap to image
		public static Image ToImage(this Android.Graphics.Bitmap bm, Image.Format fmt)
		{
			// Only Jpg and Png can be encoded; any other format throws before an Image is built.
			// The stored size is the bitmap's pixel size.
			using(MemoryStream ms = new MemoryStream())
			{
				switch(fmt)
				{
					case Image.Format.Jpg: bm.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, ms); break;
					case Image.Format.Png: bm.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 90, ms); break;
					default: throw new Exception("Unsupported image format");
				}
				return new Image(bm.Width, bm.Height, ms.ToArray(), fmt);
			}
		}

		// Load android specific images
		static Image LoadImageInternal(byte[] data, Image.Format? fmt)
		{
			// After decoding, opts.OutMimeType holds the detected type, which is used only when
			// the caller passed no format. The result is a fresh re-compression, not the original
			// bytes.
			BitmapFactory.Options opts = new BitmapFactory.Options();
			using(Bitmap bm = BitmapFactory.DecodeByteArray(data, 0, data.Length, opts))
			{
				// DecodeByteArray yields null for data it cannot decode, so that case becomes an
				// exception here.
				if(bm == null) throw new Exception("Failed to decode image from provided data");
				if(fmt == null)
				{
					// Both "image/jpg" and "image/jpeg" map to Jpg; any other type, including BMP,
					// throws even though the bitmap decoded.
					if(opts.OutMimeType == "image/jpg" || opts.OutMimeType == "image/jpeg") fmt = Image.Format.Jpg; else
					if(opts.OutMimeType == "image/png") fmt = Image.Format.Png; else
					throw new Exception("Failed to detect image format, mime type not recognised");
				}
				return bm.ToImage(fmt.Value);
			}
		}

		// Load android specific image with track of the file path
		static Image LoadImageInternal(string filePath, Image.Format? fmt)
		{
			BitmapFactory.Options opts = new BitmapFactory.Options();
			using(Bitmap bm = BitmapFactory.DecodeFile(filePath, opts))
			{
				if(bm == null) throw new Exception("Failed to decode bitmap image {0}".Fmt(filePath));
				if(fmt == null)
				{
					if(opts.OutMimeType == "image/jpg" || opts.OutMimeType == "image/jpeg") fmt = Image.Format.Jpg; else
					if(opts.OutMimeType == "image/png") fmt = Image.Format.Png; else
					throw new Exception("Failed to detect image format, mime type not recognised");
				}
				return bm.ToImage(fmt.Value);
			}
		}

		// Save to file path
		static void SaveImageInternal(Image image, string filePath)
		{
			// Because I can't select the format, I have to create the bitmap first...?
			using(Bitmap bm = BitmapFactory.DecodeByteArray(image.Data, 0, image.Data.Length))
			using(FileStream fs = new FileStream(filePath, FileMode.Create))
			{
				// The output encoding follows ImageFormat, not the format the bytes were in.
				// FileMode.Create has already replaced any existing file before this choice is
				// made.
				switch(image.ImageFormat)
				{
					case Image.Format.Jpg: bm.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, fs); break;
					case Image.Format.Png: bm.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 90, fs); break;
					default: throw new Exception("Unsupported image format");
				}
			}
		}

		// Resize the in file to scale into the specified out rect
		static void ResizeImageFileInternal(string inFilePath, string outFilePath, Vector2 maxSize)
		{
			// Get the current size
			BitmapFactory.Options opts = new BitmapFactory.Options();
			// A bounds-only decode fills OutWidth and OutHeight without allocating pixels.
			opts.InJustDecodeBounds = true;
			BitmapFactory.DecodeFile(inFilePath, opts);
			// Zero dimensions, as when the file cannot be read, fall back to scale 1 and avoid
			// dividing by zero.
			float scale = (opts.OutWidth != 0 && opts.OutHeight != 0) ? ScaleFactor(opts.OutWidth, opts.OutHeight, maxSize.Width, maxSize.Height) : 1f;
			// Ceiling keeps the result within maxSize. For 4000x3000 into 1024x1024, scale is
			// 0.256, 1/scale is 3.9, and the sample size is 4, giving about 1000x750. An image
			// already smaller gives scale above 1 and sample size 1.
			int sampleSize = Math.Max(1, (int)Math.Ceiling(1f / scale));
			
			// Work out the format of the input and output files
			string inFileExt = (Path.GetExtension(inFilePath) ?? string.Empty).ToLowerInvariant();
			string outFileExt = (Path.GetExtension(outFilePath) ?? string.Empty).ToLowerInvariant();
			// Without downsampling and with the same extension the bytes are copied unchanged;
			// File.Copy throws if outFilePath already exists.
			if(sampleSize == 1 && inFileExt == outFileExt)
			{
				File.Copy(inFilePath, outFilePath);
				return;
			}
			Bitmap.CompressFormat format;
				 // Only ".jpg" and ".png" outputs are accepted, so a ".jpeg" output throws even
				 // though ".jpeg" input is recognised below.
				 if(outFileExt == ".jpg") format = Bitmap.CompressFormat.Jpeg;
			else if(outFileExt == ".png") format = Bitmap.CompressFormat.Png;
			else throw new Exception("Unsupported output file format: {0}".Fmt(outFileExt));

			// Check for any exif data to preserve
			Exif.IExifData exif = null;
			// Any failure to read Exif is swallowed, leaving exif null so the resize still
			// proceeds without metadata.
			try { exif = (inFileExt == ".jpg" || inFileExt == ".jpeg") ? Exif.Load(inFilePath, true) : (Exif.IExifData)null; } catch {}

			// Load and write the resized bitmap
			string tempOutFilePath = outFilePath + ".tmp";
			// The same options object is reused, now for a real decode at the chosen sample size.
			opts.InJustDecodeBounds = false;
			opts.InSampleSize = sampleSize;
			using(Bitmap bm = BitmapFactory.DecodeFile(inFilePath, opts))
			using(FileStream fs = new FileStream(tempOutFilePath, FileMode.Create))
				bm.Compress(format, 90, fs);

			// If we've got exif data, populate it again and save to the real output file path
			if(exif != null && outFileExt == ".jpg")
			{
				// Only the Orientation tag is carried over from the source. Exif.Save then writes
				// the temp file with that tag to the real output path, and the temp file is
				// deleted.
				var loaded = Exif.Load(tempOutFilePath, true);
				if(exif.HasTag(Exif.Tag.Orientation)) loaded.Set(Exif.Tag.Orientation, exif[Exif.Tag.Orientation]);
				Exif.Save(tempOutFilePath, loaded, outFilePath);
				File.Delete(tempOutFilePath);
				return;
			}

			// Else move temp file to out file
			else
			File.Move(tempOutFilePath, outFilePath);
		}

		// Generate a thumbnail from the file path provided
		static Image GenerateThumbnailInternal(string filePath, Mime mimeType, float width, float height)
		{
			// Chooses the handler from the MIME major type.
			switch(mimeType.Type)
			{
				case "image":
					// If ScaleBitmap returns null, the Compress call throws, and the catch turns
					// it into Image.Null.
					try { using(MemoryStream ms = new MemoryStream()) using(Bitmap bm = ScaleBitmap(filePath, width, height))
						{
							bm.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, ms);
							// The Image records the requested width and height, not the scaled
							// bitmap's actual size, which can differ.
							return new Image(width, height, ms.ToArray(), Image.Format.Jpg);
						} }
					catch(Exception ex) { Log.Exception(null, "Failed to generate thumbnail for an image " + filePath, ex); return Image.Null; }

				case "video":
					Bitmap bitmap = null;
					// Any failure leaves bitmap null, which falls through to Image.Null.
					try { bitmap = Android.Media.ThumbnailUtils.CreateVideoThumbnail(filePath, Android.Provider.ThumbnailKind.MicroKind); } catch {}
					try {
						if(bitmap != null)
						{
							float scale = ImageTools.ScaleFactor(bitmap.Width, bitmap.Height, width, height);
							// Scales the small video thumbnail to fit the box, which may enlarge
							// it when the box is bigger.
							using(Bitmap bm = bitmap = Bitmap.CreateScaledBitmap(bitmap, (int)(scale * bitmap.Width), (int)(scale * bitmap.Height), true))
							using(MemoryStream ms = new MemoryStream())
							{
								bm.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, ms);
								return new Image(width, height, ms.ToArray(), Image.Format.Jpg);
							}
						}
					} catch(Exception ex) { Log.Exception(null, "Failed to generate thumbnail for a video " + filePath, ex); }
					return Image.Null;

				default:
					// Mime types other than image and video only log a warning.
					Log.Warn(null, "Failed to generate thumbnail for {0} with mime type {1}".Fmt(filePath, mimeType));
					return Image.Null;
			}
		}

		// Tint the image
		static Image TintImageInternal(Image image, Colour32 tint)
		{
			// LightingColorFilter multiplies each source colour channel by the tint's matching
			// channel over 255 and adds 0. For example, a pure red tint keeps red and zeroes green
			// and blue.
			int c = tint.ToArgb();
			using(Bitmap src = BitmapFactory.DecodeByteArray(image.Data, 0, image.Data.Length))
			using(Bitmap bm = Bitmap.CreateBitmap(src.Width, src.Height, src.GetConfig()))
			using(Canvas cv = new Canvas(bm))
			using(ColorFilter f = new LightingColorFilter(c, 0))
			using(Paint p = new Paint())
			{
				p.SetColorFilter(f);
				cv.DrawBitmap(src, 0, 0, p);
				// Re-encodes in the input's format, so tinting a Raw or Bmp image throws in
				// ToImage.
				return bm.ToImage(image.ImageFormat);
			}
		}

		// Transform the source image data to an upright orientation using the orientation tag if provided
		// This is handy for images rotated with digital cameras
		public static void TransformImageUprightInternal(string filepath, Exif.Orientation currentOrientation)
		{
			var m = TransformFromExifOrientation(currentOrientation);
			TransformImage(filepath, m);
		}
		public static Image TransformImageUprightInternal(Image image, Exif.Orientation currentOrientation)
		{
			var m = TransformFromExifOrientation(currentOrientation);
			return TransformImage(image, m);
		}
		
		// Apply the transform to the image and write it back as a jpg
		static void TransformImageInternal(string filepath, Matrix3x2 transform)
		{
			// The source is fully decoded before the FileStream opens with Create, which is what
			// lets the same path be overwritten. The output is always JPEG, whatever the input
			// was.
			using(Bitmap src = BitmapFactory.DecodeFile(filepath))
			using(Bitmap bm = Bitmap.CreateBitmap(src, 0, 0, src.Width, src.Height, transform, false))
			using(FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.Write, FileShare.None))
				bm.Compress(Bitmap.CompressFormat.Jpeg, 90, fs);
		}
		static Image TransformImageInternal(Image image, Matrix3x2 transform)
		{
			using(Bitmap src = BitmapFactory.DecodeByteArray(image.Data, 0, image.Data.Length))
			using(Bitmap bm = Bitmap.CreateBitmap(src, 0, 0, src.Width, src.Height, transform, false))
			using(MemoryStream ms = new MemoryStream(image.Data.Length * 5 / 4)) // Should be large enough
			{
				bm.Compress(Bitmap.CompressFormat.Jpeg, 90, ms);
				// The size is read from the transformed bitmap, so a 90 degree rotation swaps
				// width and height.
				return new Image(bm.Width, bm.Height, ms.ToArray(), Image.Format.Jpg);
			}
		}

		// Obtain the size of a file from its path
		public static Vector2 BitmapSize(string filepath)
		{
			BitmapFactory.Options opts = new BitmapFactory.Options();
			// Bounds-only decode: dimensions are read without decoding pixels.
			opts.InJustDecodeBounds = true;
			BitmapFactory.DecodeFile(filepath, opts);
			return new Vector2(opts.OutWidth, opts.OutHeight);
		}

		// Obtain the size of a stream
		public static Vector2 BitmapSize(Context context, Uri src)
		{
			BitmapFactory.Options opts = new BitmapFactory.Options();
			opts.InJustDecodeBounds = true;
			// The stream is disposed after the bounds pass, so a later full decode must open the
			// Uri again.
			using(Stream stream = context.ContentResolver.OpenInputStream(src))
				BitmapFactory.DecodeStream(stream, null, opts);
			return new Vector2(opts.OutWidth, opts.OutHeight);
		}

		// Decode and scale bitmap from the file path scaled to fit the sizes specified
		public static Bitmap ScaleBitmap(string filepath, float sx, float sy)
		{
			try
			{
				Vector2 src = BitmapSize(filepath);
				float scale = ScaleFactor(src.Width, src.Height, sx, sy);
				// Round, unlike the Ceiling used when resizing files, can leave the decode larger
				// than the box. For scale 0.3, 1/0.3 is 3.33, which rounds to 3 instead of 4. The
				// result only approximates the requested size.
				int downsample = Math.Max(1, (int)Math.Round(1f / scale));
				Bitmap bm = BitmapFactory.DecodeFile(filepath, new BitmapFactory.Options { InSampleSize = downsample });
				if(bm == null) Log.Warn(null, "Failed to decode bitmap image {0}, scaled with sample size {1}".Fmt(filepath, downsample));
				return bm;
			}
			catch(Exception ex)
			{
				Log.Exception(null, "Failed to decode and scale bitmap image {0}".Fmt(filepath), ex);
				// Exceptions are logged and turned into null, so callers must handle a null
				// bitmap.
				return null;
			}
		}
		public static Bitmap ScaleBitmap(string filepath, Vector2 size)
		{
			return ScaleBitmap(filepath, size.Width, size.Height);
		}

		// Decode and scale bitmap from the uri scaled to fit the sizes specified
		public static Bitmap ScaleBitmap(Context context, Uri src, float sx, float sy)
		{
			try
			{
				Vector2 srcSize = BitmapSize(context, src);
				float scale = ScaleFactor(srcSize.Width, srcSize.Height, sx, sy);
				int downsample = Math.Max(1, (int)Math.Round(1f / scale));
				Bitmap bm;
				// The Uri is reopened because BitmapSize consumed and disposed its own stream.
				using(Stream stream = context.ContentResolver.OpenInputStream(src))
					bm = BitmapFactory.DecodeStream(stream, null, new BitmapFactory.Options { InSampleSize = downsample });
				if(bm == null) Log.Warn(null, "Failed to decode bitmap image stream, scaled with sample size {0}".Fmt(downsample));
				return bm;
			}
			catch(Exception ex)
			{
				Log.Exception(null, "Failed to decode and scale bitmap image stream", ex);
				return null;
			}
		}
		public static Bitmap ScaleBitmap(Context context, Uri src, Vector2 size)
		{
			return ScaleBitmap(context, src, size.Width, size.Height);
		}

		public static Bitmap BitmapFromJpegByteArray(byte[] data)
		{
			// Decodes any format BitmapFactory recognises, and yields null for data it cannot
			// decode.
			return BitmapFactory.DecodeByteArray(data, 0, data.Length);
		}
	}
}
