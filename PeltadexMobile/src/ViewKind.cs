namespace Peltadex.Mobile
{
	/// <summary>
	/// The size class a view is presented at.
	/// </summary>
	public enum ViewKind
	{
		Default, // as in a decent size window in desktop GUIs, 100% of a mobile device display
		PopOver, // a moderate size window in desktop GUIs, as in popovers, iPad dialogs, etc
	}
}
