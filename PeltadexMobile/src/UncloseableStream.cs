using System.IO;

namespace Peltadex.Mobile
{
	/// <summary>
	/// Lets a reader or writer be disposed without closing the stream under it: Close and Dispose
	/// only flush.
	/// </summary>
	public class UncloseableStream : StreamWrapper
	{
		public UncloseableStream(Stream stream) : base(stream)
		{
		}

		public override void Close()
		{
			Flush();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Flush();
		}
	}
}
