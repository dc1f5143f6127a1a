namespace Peltadex.Mobile
{
	/// <summary>
	/// Transition passed to DisplayViewStack and to a view's custom transition.
	/// </summary>
	public enum AnimationStyle
	{
		None,
		Jump,
		Forward,
		Back,
		ClosePopup,
		OpenPopup,
	}
}
