/*
 * Describes one question row in board navigation: title, new-message count text, an answered flag,
 * an RTL flag and a default action, with no numeric count.
 */
using ZenraRix;
using Peltadex.Mobile;

namespace MobileBullet {
    public interface IBoardNavQuestionRow : IRowBase {
        string QuestionTitle { get; }
        string NewMessagesCountText { get; }
        bool IsAnswered { get; }
        bool RTL { get; }
        void DefaultAction();
    }
}
