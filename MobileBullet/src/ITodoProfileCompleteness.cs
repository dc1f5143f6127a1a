/*
 * Adds to the completeness row an edit-profile button text, an RTL flag and a default action.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
    public interface ITodoProfileCompleteness : IProfileCompletenessRow {
        string EditProfileButtonText { get; }
        bool RTL { get; }
        void DefaultAction();
    }
}
