/*
 * Video quality level for picking; the picker defaults to Medium.
 */
namespace Peltadex.Mobile
{
	public enum MediaVideoQuality
	{
		Low,
		Medium,
		High
	}
}
