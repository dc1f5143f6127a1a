/*
 * Person in a project, with names, an optional pseudonym, a project role, a time zone and a
 * picture URL.
 */
using System;

namespace ZenraRix
{
	public interface IParticipant : ILastUpdate
	{
		string Pseudonym { get; }
		string FirstName { get; }
		string LastName { get; }
		RoleTypes ProjectRoleId { get; }
		string TimeZone { get; }
		string ProfilePicUrl { get; }
	}
}
