/*
 * Entity with an update time and a soft-delete time that stays null while it is not deleted.
 */
using System;

namespace ZenraRix
{
	public interface ILastUpdate : IEntity
	{
		DateTimeOffset UpdatedOn { get; }
		DateTimeOffset? DeletedOn { get; }
	}
}
