/*
 * Tests the question rules of ZenraRix on faked boards, sections and questions. Question nests a
 * question in a section in a board open from ten days before Now to ten days after, and each test
 * gives the question's and the section's own dates.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZenraRix;

namespace Zenvotro.Tests
{
	public class ZenraRixRulesTests
	{
		/// <summary>
		/// Read once, so the dates the fakes hold and the dates the tests expect are the same
		/// instants.
		/// </summary>
		static readonly DateTimeOffset Now = DateTimeOffset.UtcNow;

		static IQuestion Question(DateTimeOffset? qStart, DateTimeOffset? qEnd, DateTimeOffset? sStart, AnswerTypes answer = AnswerTypes.Text, QuestionTypes type = QuestionTypes.Text)
		{
			var board = Fake<IBoard>.With(new() { ["StartDate"] = Now.AddDays(-10), ["EndDate"] = Now.AddDays(10) });
			// The section has no end date, so a question's end comes from itself or else from the
			// board.
			var section = Fake<ISection>.With(new() { ["Board"] = board, ["PublishDateSetOnSection"] = sStart, ["EndDateSetOnSection"] = null });
			return Fake<IQuestion>.With(new() { ["Section"] = section, ["PublishDateSetOnQuestion"] = qStart, ["EndDateSetOnQuestion"] = qEnd,
				["AnswerTypeId"] = answer, ["QuestionTypeId"] = type });
		}

		[Fact]
		public void QuestionDatesCascadeFromQuestionToSectionToBoard()
		{
			var fromBoard = Question(null, null, null);
			Assert.Equal(Now.AddDays(-10), fromBoard.PublishDate());
			Assert.Equal(Now.AddDays(10), fromBoard.EndDate());
			Assert.True(fromBoard.CurrentlyWithinStartEndDate());

			// The section opens later than the board: the question inherits that and is not open yet.
			var fromSection = Question(null, null, Now.AddDays(1));
			Assert.Equal(Now.AddDays(1), fromSection.PublishDate());
			Assert.False(fromSection.CurrentlyWithinStartEndDate());

			// The question's own end date wins over the board's.
			var ended = Question(Now.AddDays(-5), Now.AddDays(-1), Now.AddDays(1));
			// The question's own start, five days ago, wins over the section's start tomorrow, and
			// its end yesterday closes it.
			Assert.Equal(Now.AddDays(-5), ended.PublishDate());
			Assert.False(ended.CurrentlyWithinStartEndDate());
		}

		[Theory]
		[InlineData(QuestionTypes.Text, AnswerTypes.SingleAnswerPoll, true)]
		[InlineData(QuestionTypes.Text, AnswerTypes.Poll, false)]
		public void OnlyListedAnswerTypesAreAnswerableOnMobile(QuestionTypes type, AnswerTypes answer, bool answerable)
		{
			var q = Question(null, null, null, answer, type);
			Assert.Equal(answerable, q.IsAnswerableOnMobile());
			// Here a question counts as a poll only for SingleAnswerPoll, so a Poll answer is
			// neither a poll nor answerable.
			Assert.Equal(answer == AnswerTypes.SingleAnswerPoll, q.IsPollQuestion());
		}
	}
}
