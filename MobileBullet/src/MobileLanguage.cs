/*
 * Keeps a local copy of a language: its name, code and text direction. Records are either created
 * empty or copied from a ZenraRix.ILanguage, and the boards refer to them by LanguageId.
 */
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Schema;
using System.Xml.Serialization;

using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;

using ZenraRix;

namespace MobileBullet {
[DataContract(Namespace="mbws", Name="ML")]
public class MobileLanguage : MobileBaseData, ZenraRix.ILanguage, ZenraRix.IEntity {
[DataMember(Name="Name")]
public string Name { get; set; }
[DataMember(Name="Code")]
public string Code { get; set; }
/// <summary>
/// Serialized under the key "R2L". False by default, in both the empty constructor and the type
/// default.
/// </summary>
[DataMember(Name="R2L")]
public bool RightToLeft { get; set; }
public MobileLanguage() : base (-1) {
Name = string.Empty;
Code = string.Empty;
RightToLeft = default(bool);
}
public MobileLanguage (ZenraRix.ILanguage language) : base (language) {
Name = language.Name;
Code = language.Code;
RightToLeft = language.RightToLeft;
}
public override string CacheKey { get { return "ml" + this.Id; } }
public override string ToString () { return string.Format("[{0}] Name:{1} Code:{2}", Id, Name, Code); }
}
}
