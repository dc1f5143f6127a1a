/*
 * Describes a to-do question row holding only a title, an RTL flag and a default action.
 */
using ZenraRix;
using Peltadex.Mobile;

namespace MobileBullet {
    public interface IToDoQuestionRow : IRowBase {
        string QuestionTitle { get; }
        bool RTL { get; }
        void DefaultAction();
    }
}
