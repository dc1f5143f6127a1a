namespace Peltadex.Mobile
{
	/// <summary>
	/// Anything that can be the view a model belongs to or navigation starts from: a fragment or
	/// an activity.
	/// </summary>
	public interface IView
	{
	}
}
