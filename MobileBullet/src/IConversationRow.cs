/*
 * Describes one message row in a conversation: id, author name and id, date text, body and picture
 * source, with no action declared.
 */
using ZenraRix;
using Peltadex.Mobile;

namespace MobileBullet {
    public interface IConversationRow : IRowBase {
        int Id { get; }
        string AuthorDisplayName { get; }
        int AuthorId { get; }
        string DateString { get; }
        string Body { get; }
        string ProfilePicHtmlImgSrc { get; }
    }
}
