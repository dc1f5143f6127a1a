/*
 * Keeps a local copy of a board for the mobile client. The copy constructor takes a
 * ZenraRix.IBoard, a JPEG banner and a theme, stores the banner as base64 text and stores dates as
 * UTC ticks. Project and Language are looked up through GlobalState.DOS by their ids on every
 * read, and BoardHost is read from the same store. DataMember names set the short serialized keys,
 * and Ignore marks members that are computed rather than stored.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Schema;
using System.Xml.Serialization;

using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;

using ZenraRix;

namespace MobileBullet {
[DataContract(Namespace="mbws", Name="Brd")]
[IgnoreColumns("Theme")]
public class MobileBoard : MobileBaseData, ZenraRix.IBoard, ZenraRix.ILastUpdate, ZenraRix.IEntity {
/// <summary>
/// Holds the decoded banner after the first read of BannerImageData. Nothing in this class resets
/// it, so if BannerImage is assigned later, the bytes already decoded are still returned.
/// </summary>
private byte[] m_CachedBannerImageData;
[Ignore]
public MobileProject Project { get {
return GlobalState.DOS.Get<MobileProject>(ProjectId, true);
} }
[Ignore]
ZenraRix.IProject ZenraRix.IBoard.Project { get { return Project; } }
[Ignore]
public MobileLanguage Language { get {
return GlobalState.DOS.Get<MobileLanguage>(LanguageId, true);
} }
[Ignore]
ZenraRix.ILanguage ZenraRix.IBoard.Language { get { return Language; } }
[Ignore]
public string BoardHost { get {
return GlobalState.DOS.BoardHost;
} }
[DataMember(Name="PjId")]
public int ProjectId { get; set; }
[DataMember(Name="Name")]
public string PublicName { get; set; }
/// <summary>
/// Stored as UTC ticks, so any offset on the assigned value is dropped: 10:00 at +02:00 is read
/// back as 08:00 at +00:00.
/// </summary>
public DateTimeOffset StartDate { get{ return new DateTimeOffset(StartDateTicks, new TimeSpan (0));} set{ StartDateTicks=value.UtcTicks; }}
[DataMember(Name="SD")]
private long StartDateTicks { get; set; }
public DateTimeOffset EndDate { get{ return new DateTimeOffset(EndDateTicks, new TimeSpan (0));} set{ EndDateTicks=value.UtcTicks; }}
[DataMember(Name="ED")]
private long EndDateTicks { get; set; }
[DataMember(Name="LgId")]
public int LanguageId { get; set; }
[DataMember(Name="Ban")]
public string BannerImage { get; set; }
[Ignore]
public byte[] BannerImageData { get {
// Decodes the base64 text on the first read only and returns the cached array after that.
return m_CachedBannerImageData ?? (m_CachedBannerImageData = Convert.FromBase64String(BannerImage));
} }
/// <summary>
/// With IgnoreColumns("Theme") on the class, the theme is stored through this byte column and not
/// as a column of its own. Both accessors go through Theme, so Theme must not be null; each
/// constructor sets it.
/// </summary>
[Column(Order = 1)]
private byte[] ThemeDesc { get {
return Theme.Bytes;
} set {
Theme.Bytes = value;
} }
[DataMember(Name="Tm")]
public ZENVOTROTheme Theme { get; set; }
public MobileBoard() : base (-1) {
ProjectId = default(int);
PublicName = string.Empty;
StartDate = Constants.SqlMinTime;
EndDate = Constants.SqlMinTime;
LanguageId = default(int);
BannerImage = string.Empty;
Theme = new ZENVOTROTheme();
}
public MobileBoard (ZenraRix.IBoard board, byte[] bannerImageJpg, ZENVOTROTheme theme) : base (board) {
ProjectId = board.ProjectId;
PublicName = board.PublicName;
StartDate = board.StartDate;
EndDate = board.EndDate;
LanguageId = board.LanguageId;
// Convert.ToBase64String throws ArgumentNullException when bannerImageJpg is null, so a banner
// array must be supplied.
BannerImage = Convert.ToBase64String (bannerImageJpg);
Theme = theme;
}
/// <summary>
/// The "mb" prefix keeps this key apart from those of other entity types with the same Id; board 7
/// gets "mb7".
/// </summary>
public override string CacheKey { get { return "mb" + this.Id; } }
public override string ToString () { return string.Format("[{0}] {1} Starts:{2} Ends:{3}", Id, PublicName, StartDate.ToString(), EndDate.ToString()); }
}
}
