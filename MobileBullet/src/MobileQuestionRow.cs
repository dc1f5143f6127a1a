using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// One question, as the question page's header and as a row of the to-do, activity and board
	/// navigation lists; choosing the row opens the question.
	/// </summary>
	public class MobileQuestionRow : IQuestionHeaderRow, IToDoQuestionRow, IBoardNavQuestionRow, IActivityQuestionRow, IRowBase
	{
		readonly MobileQuestion m_Question;
		readonly ListModelBase m_Model;
		int? m_NewMessagesCount;

		public MobileQuestionRow(ListModelBase model, MobileQuestion question)
		{
			m_Model = model;
			m_Question = question;
		}

		public AnswerTypes AnswerTypeId { get { return m_Question.AnswerTypeId; } }

		/// <summary>
		/// Shown in place of the replies for the shared whiteboard, whose answers are drawn on a
		/// computer; null for every other answer type.
		/// </summary>
		public string AnswerOnPcText
		{
			get { return m_Question.AnswerTypeId == AnswerTypes.FlexWhiteboard ? "<p>" + Localized.AnswerOnPcText + "</p>" : null; }
		}

		public string SectionTitle { get { return m_Question.Section.Title; } }
		public string SectionBody { get { return m_Question.Section.SectionHeader; } }
		public string QuestionTitle { get { return m_Question.Title; } }
		public string QuestionBody { get { return m_Question.Body; } }

		public IEnumerable<MobileAttachment> Attachments { get { return m_Question.Attachments; } }
		public IEnumerable<MobilePollOption> PollOptions { get { return m_Question.PollOptions.OrderBy(x => x.Position); } }

		public bool IsAnswered { get { return m_Question.IsAnswered; } }

		/// <summary>
		/// Only poll questions have response counts.
		/// </summary>
		public PollResponseStats PollResponseStats { get { return m_Question.IsPollQuestion() ? new PollResponseStats(m_Question) : null; } }

		/// <summary>
		/// Posts by others since the participant last viewed the question; read once per row.
		/// </summary>
		public int NewMessagesCount
		{
			get { return (int)(m_NewMessagesCount ?? (m_NewMessagesCount = GlobalState.DOS.NewMessagesCount(m_Question.Id))); }
		}

		/// <summary>
		/// Empty when there is nothing new, which hides the badge.
		/// </summary>
		public string NewMessagesCountText
		{
			get { return NewMessagesCount > 0 ? NewMessagesCount.ToString(CultureInfo.CurrentCulture) : string.Empty; }
		}

		public bool RTL { get { return m_Model.RTL; } }

		public void DefaultAction()
		{
			m_Model.FireAction(() =>
				{
					m_Model.Nav.GoToQuestion(m_Model.View, m_Question.Id);
				});
		}
	}
}
