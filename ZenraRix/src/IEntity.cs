/*
 * Root entity contract: an integer Id that the other entity interfaces inherit.
 */
namespace ZenraRix
{
	public interface IEntity
	{
		int Id { get; }
	}
}
