/*
 * Describes one profile summary row as a field name and value, an Html string and an RTL flag.
 */
using Peltadex.Mobile;

namespace MobileBullet
{
    public interface IProfileSummaryRow : IRowBase {
        string FieldName { get; }
        string FieldValue { get; }
        string Html { get; }
        bool RTL { get; }
    }
}
