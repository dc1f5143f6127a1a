/*
 * Describes one row of the private messages list from the other participant's side: name, id,
 * photo as both URL and bytes, date text, a body summary, an unread flag and a default action.
 */
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
    public interface IPrivateMessagesRow : IRowBase {
        string OtherParticipantName { get; }
        int OtherParticipantId { get; }
        string OtherParticipantPhotoUrl { get; }
        byte[] OtherParticipantPhotoData { get; }
        string DateString { get; }
        string BodySummary { get; }
        bool ContainsUnreadMessage { get; }
        void DefaultAction();
    }
}
