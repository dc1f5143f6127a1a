namespace Peltadex.Mobile.Droid
{
	/// <summary>
	/// Keys shared by writers and readers; renaming one breaks restoring state saved under the old
	/// key.
	/// </summary>
	public static class Tag
	{
		// fragment identifiers
		public const string PopoverView = "PopoverView";

		// bundle args
		public const string Url = "url";
		public const string AnimStyle = "anim";
		public const string MediaUri = "media_uri"; // media or life site (starts with media:// or life://), http(s) resources are full URIs
		public const string NavStack = "nav_stack";
		public const string ViewState = "view_state";
	}
}
