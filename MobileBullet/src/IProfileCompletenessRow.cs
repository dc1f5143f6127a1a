/*
 * Describes a row showing profile completeness as an int plus ready-made text.
 */
using Peltadex.Mobile;

namespace MobileBullet {
    public interface IProfileCompletenessRow : IRowBase {
        int ProfileCompleteness { get; }
        string CompletenessText { get; }
    }
}
