/*
 * Identifies the platform an app reports through IMobileApp.Platform.
 */
namespace Peltadex.Mobile
{
	public enum EPlatform
	{
		iOS,
		Android,
		Mono,
		WinPhone,
	}
}
