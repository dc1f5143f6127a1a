/*
 * Read-only board with its project, public name, active date range and language.
 */
using System;

namespace ZenraRix
{
	public interface IBoard : ILastUpdate
	{
		IProject Project { get; }
		int ProjectId { get; }
		string PublicName { get; }
		DateTimeOffset StartDate { get; }
		DateTimeOffset EndDate { get; }
		ILanguage Language { get; }
		int LanguageId { get; }
	}
}
