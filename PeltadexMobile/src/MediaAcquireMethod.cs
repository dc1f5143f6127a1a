/*
 * Selects between capturing new media and choosing existing media when picking.
 */
namespace Peltadex.Mobile
{
	public enum MediaAcquireMethod
	{
		Capture,
		Choose,
	}
}
