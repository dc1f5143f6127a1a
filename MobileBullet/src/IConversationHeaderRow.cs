/*
 * Describes a conversation's header row: an author's name and picture source, plus a default
 * action given both as a link and as a method.
 */
using ZenraRix;

namespace MobileBullet
{
    public interface IConversationHeaderRow : IRowBase {
        string AuthorDisplayName { get; }
        string ProfilePicHtmlImgSrc { get; }
        string DefaultActionLink { get; }
        void DefaultAction();
    }
}
