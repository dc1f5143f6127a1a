/*
 * Describes a profile summary header: title, picture URL, post count and last-seen texts, an RTL
 * flag, and a private-message button given as a show flag, a label and a compose link.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
    public interface IProfileSummaryHeaderRow : IRowBase {
        string ProfileTitle { get; }
        string ProfilePicUrl { get; }
        string PostCountText { get; }
        string LastSeenText { get; }
        bool ShowPMButton { get; }
        string LabelPMButton { get; }
        string ComposePMLink { get; }
        bool RTL { get; }
    }
}
