/*
 * Describes a list section row, which carries only a title.
 */
using Peltadex.Mobile;

namespace MobileBullet {
    public interface IMobileSectionRow : IRowBase {
        string Title { get; }
    }
}
