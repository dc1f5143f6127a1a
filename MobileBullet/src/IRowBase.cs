namespace MobileBullet
{
	/// <summary>
	/// A row of a list model; views cast it to the row interface they draw.
	/// </summary>
	public interface IRowBase
	{
	}
}
