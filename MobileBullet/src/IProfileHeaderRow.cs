/*
 * Adds to the completeness row a profile title, thumbnail bytes, and a change-photo button's text,
 * visibility and add-photo action.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
    public interface IProfileHeaderRow : IProfileCompletenessRow {
        string ProfileTitle { get; }
        string ChangePhotoButtonText { get; }
        byte[] Thumbnail { get; }
        bool EditPhotoButtonVisible { get; }
        void ActionAddPhoto();
    }
}
