/*
 * A disposable handle to a media file, giving its path and a readable stream.
 */
using System;
using System.IO;

namespace Peltadex.Mobile
{
	public interface IMediaFile : IDisposable
	{
		string Path { get; }
		bool OwnFile { get; }

		Stream GetStream();
	}
}
