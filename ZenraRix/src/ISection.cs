/*
 * Group of questions on a board with a title, order, access type and optional date overrides that
 * ISectionExtns resolves against the board.
 */
using System;

namespace ZenraRix
{
	public interface ISection : ILastUpdate
	{
		IBoard Board { get; }
		int BoardId { get; }
		string Title { get; }
		string SectionHeader { get; }
		int Position { get; }
		AccessTypes AccessType { get; }

		// Optional Overrides:
		DateTimeOffset? PublishDateSetOnSection { get; }
		DateTimeOffset? EndDateSetOnSection { get; }
		bool IsSequential { get; }
	}
}
