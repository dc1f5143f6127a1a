/*
 * Wraps a media file path for reading. If built as owner, Dispose deletes the file, then clears
 * the path and ownership, so a second Dispose deletes nothing.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using System;
using System.IO;

namespace Peltadex.Mobile.Droid
{
	class DroidMediaFile : IMediaFile, IDisposable
	{
		public DroidMediaFile(string path, bool ownFile)
		{
			Path = path;
			OwnFile = ownFile;
		}

		public void Dispose ()
		{
			if (OwnFile)
				File.Delete (Path);
			Path = String.Empty;
			OwnFile = false;
		}

		public string Path { get; private set; }

		public bool OwnFile { get; private set; }

		public Stream GetStream()
		{
			return File.OpenRead(Path);
		}

	}
}
