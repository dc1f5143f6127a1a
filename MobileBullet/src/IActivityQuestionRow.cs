/*
 * Describes one question row in the activity list: its title, its new-message count as both a
 * number and ready-made text, an RTL flag and a default action.
 */
using ZenraRix;

namespace MobileBullet {
    public interface IActivityQuestionRow : IRowBase {
        string QuestionTitle { get; }
        string NewMessagesCountText { get; }
        int NewMessagesCount { get; }
        bool RTL { get; }
        void DefaultAction();
    }
}
