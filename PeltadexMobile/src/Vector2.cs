using System.Runtime.Serialization;

namespace Peltadex.Mobile
{
	/// <summary>
	/// A 2-D point or size; Width and Height read x and y. A data contract, as it is kept in
	/// navigation target parameters.
	/// </summary>
	[DataContract]
	public struct Vector2
	{
		[DataMember] public float x;
		[DataMember] public float y;

		public static readonly Vector2 Empty = new Vector2(0f, 0f);

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float Width { get { return x; } }
		public float Height { get { return y; } }

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{{0},{1}}}", x, y);
		}
	}
}
