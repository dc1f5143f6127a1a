/*
 * Forwards every Stream member to the wrapped stream, so a subclass overrides only the calls it
 * changes and inherits pass-through behaviour for the rest.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Peltadex.Mobile
{
	public abstract class StreamWrapper : Stream
	{
		/// <summary>
		/// Set once in the constructor and exposed through BaseStream; the wrapper keeps no buffer
		/// or position of its own.
		/// </summary>
		private readonly Stream m_stream;

		protected StreamWrapper(Stream stream)
		{
			m_stream = stream;
		}

		public Stream BaseStream { get { return m_stream; } }

		public override bool CanRead                                  { get { return m_stream.CanRead; } }
		public override bool CanSeek                                  { get { return m_stream.CanSeek; } }
		[ComVisible(false)]
		public override bool CanTimeout                               { get { return m_stream.CanTimeout; } }
		public override bool CanWrite                                 { get { return m_stream.CanWrite; } }
		public override long Length                                   { get { return m_stream.Length; } }
		public override long Position                                 { get { return m_stream.Position; } set { m_stream.Position = value; } }
		[ComVisible(false)]
        public override int ReadTimeout                               { get { return m_stream.ReadTimeout; } set { m_stream.ReadTimeout = value; } }
		[ComVisible(false)]
		public override int WriteTimeout                              { get { return m_stream.WriteTimeout; } set { m_stream.WriteTimeout = value; } }
		/// <summary>
		/// Stream.Dispose() calls Close, so disposing the wrapper closes the wrapped stream through
		/// this override.
		/// </summary>
		public override void Close()                                  { m_stream.Close(); }
		/// <summary>
		/// Disposes the wrapped stream whatever the disposing flag holds.
		/// </summary>
		protected override void Dispose(bool disposing)               { m_stream.Dispose(); }
		public override void Flush()                                  { m_stream.Flush(); }
		public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state) { return m_stream.BeginRead(buffer, offset, count, callback, state); }
		public override int EndRead(IAsyncResult asyncResult)         { return m_stream.EndRead(asyncResult); }
		public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state) { return m_stream.BeginWrite(buffer, offset, count, callback, state); }
		public override void EndWrite(IAsyncResult asyncResult)       { m_stream.EndWrite(asyncResult); }
		public override long Seek(long offset, SeekOrigin origin)     { return m_stream.Seek(offset, origin); }
		public override void SetLength(long value)                    { m_stream.SetLength(value); }
		/// <summary>
		/// Returns whatever count the wrapped stream returns, which can be fewer bytes than
		/// requested.
		/// </summary>
		public override int Read([In, Out] byte[] buffer, int offset, int count) { return m_stream.Read(buffer, offset, count); }
		public override int ReadByte()                                { return m_stream.ReadByte(); }
		public override void Write(byte[] buffer, int offset, int count) { m_stream.Write(buffer, offset, count); }
		public override void WriteByte(byte value)                    { m_stream.WriteByte(value); }
	}
}
