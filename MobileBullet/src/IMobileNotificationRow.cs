/*
 * Describes one notification row: date text, author id, profile photo bytes, read state and body,
 * plus a default action.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
    public interface IMobileNotificationRow : IRowBase {
        string DateString { get; }
        int AuthorId { get; }
        byte[] ProfilePhotoData { get; }
        bool IsRead { get; }
        string Body { get; }
        void DefaultAction();
    }
}
