namespace Peltadex.Mobile
{
	/// <summary>
	/// A MIME type such as "image/jpeg"; "*" stands for any type or sub type.
	/// </summary>
	public class Mime
	{
		public string Type { get; private set; }
		public string SubType { get; private set; }

		public Mime(string type, string subType)
		{
			Type = type;
			SubType = subType;
		}

		/// <summary>
		/// Parameters after ';' are dropped and both parts are lower-cased; a missing part reads
		/// as "*", so null or "" gives "*/*".
		/// </summary>
		public static Mime Parse(string mime)
		{
			string s = (mime ?? string.Empty).Split(';')[0].Trim().ToLowerInvariant();
			string[] parts = s.Split('/');
			string type = parts[0].Length != 0 ? parts[0] : "*";
			string subType = parts.Length > 1 && parts[1].Length != 0 ? parts[1] : "*";
			return new Mime(type, subType);
		}

		public override string ToString()
		{
			return Type + "/" + SubType;
		}
	}
}
