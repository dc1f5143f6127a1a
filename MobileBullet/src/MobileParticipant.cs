using System.Runtime.Serialization;

using Peltadex.Mobile.Sqlite;

using ZenraRix;

namespace MobileBullet {
/// <summary>
/// A person on the board's project; ProfilePic holds the picture's bytes once known, and is
/// set locally when the user picks a new one.
/// </summary>
[DataContract(Namespace="mbws", Name="MP")]
public class MobileParticipant : MobileBaseData, ZenraRix.IParticipant, ZenraRix.ILastUpdate, ZenraRix.IEntity {
[DataMember(Name="FN")]
public string FirstName { get; set; }
[DataMember(Name="LN")]
public string LastName { get; set; }
[DataMember(Name="Pic")]
public byte[] ProfilePic { get; set; }
[DataMember(Name="PicUrl")]
public string ProfilePicUrl { get; set; }
[DataMember(Name="Ps")]
public string Pseudonym { get; set; }
[DataMember(Name="Role")]
public RoleTypes ProjectRoleId { get; set; }
[DataMember(Name="TZ")]
public string TimeZone { get; set; }
public MobileParticipant() : base (-1) {
FirstName = string.Empty;
LastName = string.Empty;
ProfilePicUrl = string.Empty;
Pseudonym = string.Empty;
TimeZone = string.Empty;
}
public override string CacheKey { get { return "mp" + this.Id; } }
public override string ToString () { return string.Format("[{0}] {1} {2} ({3}) Role:{4}", Id, FirstName, LastName, Pseudonym, ProjectRoleId); }
}
}
