/*
 * Derive a file name and an extension from an attachment's FileUrl by parsing it as a Uri and
 * reading its local path.
 */
using System;
using System.IO;

namespace ZenraRix
{
	public static class IAttachmentExtns
	{
		public static string Filename(this IAttachment a)
		{
			// new Uri throws when FileUrl is null or is not an absolute URI.
			Uri u = new Uri(a.FileUrl);

			string filename = Path.GetFileName(u.LocalPath) ?? string.Empty;

			return filename;
		}

		public static string FileExtension(this IAttachment a)
		{
			Uri u = new Uri(a.FileUrl);

			// Drops the leading dot, so a path ending in clip.mp4 gives "mp4"; a path with no
			// extension gives an empty string.
			var extension = (Path.GetExtension(u.LocalPath) ?? string.Empty).TrimStart('.');

			return extension;
		}
	}
}
