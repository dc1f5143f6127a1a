/*
 * Describes one profile field row: name, value, a hint text for acting on it, a completed flag, an
 * RTL flag and a default action.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
    public interface IProfileFieldRow : IRowBase {
        string FieldName { get; }
        string FieldValue { get; }
        string ActionHintText { get; }
        bool Completed { get; }
        bool RTL { get; }
        void DefaultAction();
    }
}
