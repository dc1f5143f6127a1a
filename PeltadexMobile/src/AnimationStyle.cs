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
		/// <summary>
		/// Slides in as a push and slides back out the same way when popped.
		/// </summary>
		PushPop,
	}
}
