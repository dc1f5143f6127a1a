/*
 * Exposes an integer that identifies one instance of the implementing object.
 */
namespace Peltadex.Mobile
{
	public interface IInstanceId
	{
		int InstanceId { get; }
	}
}
