/*
 * Entity that attachable items can point at; it exposes its AttachTarget kind.
 */
namespace ZenraRix
{
	public interface IAttachTarget : IEntity
	{
		AttachTarget AttachTargetType { get;  }
	}
}
