/*
 * Entity that is attached to a target, identified by the target kind plus the target's Id.
 */
namespace ZenraRix
{
	public interface IAttachable : IEntity
	{
		AttachTarget AttachedTo { get;  }
		int AttachTargetId { get; }
	}
}
