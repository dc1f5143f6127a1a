/*
 * Describes one attachment row while editing: its file URL, thumbnail bytes, remove-button label
 * and RTL flag, with separate view and remove actions.
 */
using ZenraRix;
using Peltadex.Mobile;

namespace MobileBullet {
    public interface IMobileAttachmentRow : IRowBase {
        string LabelRemove { get; }
        string FileUrl { get; }
        byte[] ThumbnailData { get; }
        bool RTL { get; }
        void ActionView();
        void ActionRemove();
    }
}
