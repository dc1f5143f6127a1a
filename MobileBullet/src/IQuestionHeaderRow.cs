/*
 * Describes the header shown above a question: section title and body, question title and body,
 * attachments and poll options, and an answered flag. It also carries poll response stats and an
 * AnswerTypes id, together with text for answering on a PC.
 */
using System.Collections.Generic;
using ZenraRix;
using Peltadex.Mobile;

namespace MobileBullet {
    public interface IQuestionHeaderRow : IRowBase {
        AnswerTypes AnswerTypeId { get; }
        string AnswerOnPcText { get; }
        string SectionTitle { get; }
        string SectionBody { get; }
        string QuestionTitle { get; }
        string QuestionBody { get; }
        IEnumerable<MobileAttachment> Attachments { get; }
        IEnumerable<MobilePollOption> PollOptions { get; }
        bool IsAnswered { get; }
        PollResponseStats PollResponseStats { get; }
    }
}
