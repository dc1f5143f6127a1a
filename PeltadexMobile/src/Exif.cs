using System;
using System.Collections.Generic;
using System.IO;

namespace Peltadex.Mobile
{
	/// <summary>
	/// Reads and writes the EXIF tags of a JPEG file (the APP1 "Exif" segment, a TIFF structure
	/// whose first directory holds the tags). Only the tags named in Tag are handled.
	/// </summary>
	public static class Exif
	{
		/// <summary>
		/// The values are the EXIF tag numbers.
		/// </summary>
		public enum Tag
		{
			Orientation = 0x0112,
		}

		/// <summary>
		/// Where row 0 and column 0 of the stored image are when it is seen upright; the values
		/// are the ones EXIF stores.
		/// </summary>
		public enum Orientation
		{
			TopLeft = 1,
			TopRight,
			BottomRight,
			BottomLeft,
			LeftTop,
			RightTop,
			RightBottom,
			LeftBottom,
		}

		public interface IExifValue
		{
			int AsInt { get; }
		}

		public interface IExifData
		{
			bool HasTag(Tag tag);
			IExifValue this[Tag tag] { get; }
			void Set(Tag tag, IExifValue value);
		}

		private class ExifValue : IExifValue
		{
			public int AsInt { get; set; }
		}

		private class ExifData : IExifData
		{
			public readonly Dictionary<Tag, IExifValue> Tags = new Dictionary<Tag, IExifValue>();

			public bool HasTag(Tag tag) { return Tags.ContainsKey(tag); }
			public IExifValue this[Tag tag] { get { return Tags[tag]; } }
			public void Set(Tag tag, IExifValue value) { Tags[tag] = value; }
		}

		/// <summary>
		/// A tag's place in the file: where its value is and the byte order it is in.
		/// </summary>
		private struct TagPos
		{
			public int Offset;
			public bool BigEndian;
		}

		private const int SOI = 0xD8, SOS = 0xDA, EOI = 0xD9, APP1 = 0xE1;
		private const ushort TypeShort = 3;
		private static readonly byte[] ExifHeader = { (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 };

		/// <summary>
		/// True when the file starts with the JPEG start-of-image marker.
		/// </summary>
		public static bool IsJpgFile(string path)
		{
			using (var fs = File.OpenRead(path))
				return fs.ReadByte() == 0xFF && fs.ReadByte() == SOI;
		}

		/// <summary>
		/// The file's tags; a file without EXIF gives none. A file that is not a well-formed JPEG
		/// throws when throwOnError is set, else gives no tags.
		/// </summary>
		public static IExifData Load(string path, bool throwOnError)
		{
			var data = new ExifData();
			byte[] jpg = File.ReadAllBytes(path);
			try
			{
				foreach (KeyValuePair<Tag, TagPos> t in FindTags(jpg, FindExifSegment(jpg)))
					data.Tags[t.Key] = new ExifValue { AsInt = ReadU16(jpg, t.Value.Offset, t.Value.BigEndian) };
			}
			catch (Exception)
			{
				if (throwOnError)
					throw;
			}
			return data;
		}

		/// <summary>
		/// Writes srcPath to dstPath with the tags of data. A tag already in the file has its value
		/// replaced in place; otherwise the file's EXIF segment is replaced by one that holds only
		/// data's tags.
		/// </summary>
		public static void Save(string srcPath, IExifData data, string dstPath)
		{
			byte[] jpg = File.ReadAllBytes(srcPath);
			int segment = FindExifSegment(jpg);
			Dictionary<Tag, TagPos> found = FindTags(jpg, segment);
			var tags = new List<KeyValuePair<Tag, int>>();
			foreach (Tag tag in Enum.GetValues(typeof(Tag)))
			{
				if (data.HasTag(tag))
					tags.Add(new KeyValuePair<Tag, int>(tag, data[tag].AsInt));
			}

			if (tags.TrueForAll(t => found.ContainsKey(t.Key)))
			{
				foreach (KeyValuePair<Tag, int> t in tags)
					WriteU16(jpg, found[t.Key].Offset, t.Value, found[t.Key].BigEndian);
				File.WriteAllBytes(dstPath, jpg);
				return;
			}

			// New segment: "Exif\0\0", a big-endian TIFF header, one directory with the tags and no
			// next directory.
			var app1 = new MemoryStream();
			app1.Write(ExifHeader, 0, ExifHeader.Length);
			app1.Write(new byte[] { (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8 }, 0, 8);
			app1.Write(U16(tags.Count), 0, 2);
			foreach (KeyValuePair<Tag, int> t in tags)
			{
				app1.Write(U16((int)t.Key), 0, 2);
				app1.Write(U16(TypeShort), 0, 2);
				app1.Write(new byte[] { 0, 0, 0, 1 }, 0, 4);
				app1.Write(U16(t.Value), 0, 2);
				app1.Write(new byte[2], 0, 2);
			}
			app1.Write(new byte[4], 0, 4);

			using (var fs = new FileStream(dstPath, FileMode.Create, FileAccess.Write))
			{
				fs.Write(jpg, 0, 2);
				fs.WriteByte(0xFF);
				fs.WriteByte(APP1);
				fs.Write(U16((int)app1.Length + 2), 0, 2);
				app1.WriteTo(fs);
				int rest = 2;
				if (segment >= 0)
				{
					// Copy what came before the old segment, then skip it.
					fs.Write(jpg, 2, segment - 4 - 2);
					rest = segment + ReadU16(jpg, segment - 2, true) - 2;
				}
				fs.Write(jpg, rest, jpg.Length - rest);
			}
		}

		/// <summary>
		/// The offset of the EXIF payload (after the marker and length) of the first APP1 "Exif"
		/// segment, or -1 when there is none before the image data.
		/// </summary>
		private static int FindExifSegment(byte[] jpg)
		{
			if (jpg.Length < 4 || jpg[0] != 0xFF || jpg[1] != SOI)
				throw new FormatException("Not a JPEG file");
			int pos = 2;
			while (pos + 4 <= jpg.Length)
			{
				if (jpg[pos] != 0xFF)
					throw new FormatException("Bad JPEG segment marker at " + pos);
				int marker = jpg[pos + 1];
				if (marker == SOS || marker == EOI)
					break;
				int length = ReadU16(jpg, pos + 2, true);
				int payload = pos + 4;
				if (marker == APP1 && length >= 2 + ExifHeader.Length + 8 && payload + length - 2 <= jpg.Length && HasExifHeader(jpg, payload))
					return payload;
				pos += 2 + length;
			}
			return -1;
		}

		private static bool HasExifHeader(byte[] jpg, int pos)
		{
			for (int i = 0; i != ExifHeader.Length; i++)
			{
				if (jpg[pos + i] != ExifHeader[i])
					return false;
			}
			return true;
		}

		/// <summary>
		/// The SHORT tags of Tag found in the first directory of the segment at payload.
		/// </summary>
		private static Dictionary<Tag, TagPos> FindTags(byte[] jpg, int payload)
		{
			var found = new Dictionary<Tag, TagPos>();
			if (payload < 0)
				return found;
			int tiff = payload + ExifHeader.Length;
			bool be = jpg[tiff] == 'M';
			if (ReadU16(jpg, tiff + 2, be) != 42)
				throw new FormatException("Bad TIFF header in EXIF segment");
			int ifd = tiff + ReadU32(jpg, tiff + 4, be);
			int count = ReadU16(jpg, ifd, be);
			for (int i = 0; i != count; i++)
			{
				int entry = ifd + 2 + i * 12;
				int tag = ReadU16(jpg, entry, be);
				if (Enum.IsDefined(typeof(Tag), tag) && ReadU16(jpg, entry + 2, be) == TypeShort)
					found[(Tag)tag] = new TagPos { Offset = entry + 8, BigEndian = be };
			}
			return found;
		}

		private static int ReadU16(byte[] b, int pos, bool be)
		{
			return be ? (b[pos] << 8) | b[pos + 1] : b[pos] | (b[pos + 1] << 8);
		}

		private static int ReadU32(byte[] b, int pos, bool be)
		{
			return be ? (ReadU16(b, pos, true) << 16) | ReadU16(b, pos + 2, true) : ReadU16(b, pos, false) | (ReadU16(b, pos + 2, false) << 16);
		}

		private static void WriteU16(byte[] b, int pos, int value, bool be)
		{
			b[be ? pos : pos + 1] = (byte)(value >> 8);
			b[be ? pos + 1 : pos] = (byte)value;
		}

		private static byte[] U16(int value)
		{
			return new byte[] { (byte)(value >> 8), (byte)value };
		}
	}
}
