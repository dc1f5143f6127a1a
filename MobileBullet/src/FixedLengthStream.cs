/*
 * Wraps a stream through StreamWrapper and overrides only Length, so anything that asks for the
 * length gets the number passed to the constructor instead of the inner stream's own value.
 */
namespace MobileBullet
{
	#region Using Directives
	using System.IO;
	using System.Xml.Serialization;
	using ZenraRix;
	using Peltadex.Mobile;
	#endregion

	//--------------------------------------------------------------------------
	// wraps a stream and reports the given length instead of the stream's own
	public class FixedLengthStream : StreamWrapper
	{
		//----------------------------------------------------------------------
		private readonly int m_Length;

		//----------------------------------------------------------------------
		public override long Length { get { return m_Length; } }

		//----------------------------------------------------------------------
		public FixedLengthStream(Stream stream, int length) : base(stream)
		{
			// Nothing checks this value against the inner stream. It is stored as an int and
			// widened to long when Length is read.
			m_Length = length;
		}
	}
}
