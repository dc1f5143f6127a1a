/*
 * Holds one language's name for a profile field, linking a field (ProfileFieldId) to a language
 * (LanguageId). Only the two ids and Name are data members; Language and ProfileField are fetched
 * from GlobalState.DOS each time they are read.
 */
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using ZenraRix;

namespace MobileBullet
{
    [DataContract( Name = "MPFN", Namespace = "mbws" )]
    public class MobileProfileFieldName : MobileBaseData, IProfileFieldName
    {
        /// <summary>
        /// The "mpfn" prefix separates these keys from other types that share the same Id; for
        /// example, Id 5 gives "mpfn5".
        /// </summary>
        public override string CacheKey
        {
            get { return ( "mpfn" + Id ); }
        }


        /// <summary>
        /// Indicates the language for which this is an appropriate name.
        /// </summary>
        [Ignore]
        public MobileLanguage Language { get { return GlobalState.DOS.Get<MobileLanguage>( LanguageId ); } }
        [Ignore]
        ILanguage IProfileFieldName.Language { get { return Language; } }


        /// <summary>
        /// Indicates the profile field for which this is a translation.
        /// </summary>
        [Ignore]
        public MobileProfileField ProfileField { get { return GlobalState.DOS.Get<MobileProfileField>( ProfileFieldId ); } }
        [Ignore]
        IProfileField IProfileFieldName.ProfileField { get { return ProfileField; } }


        [DataMember( Name = "LId" )]
        public int LanguageId { get; set; }


        [DataMember( Name = "PFId" )]
        public int ProfileFieldId { get; set; }


        [DataMember( Name = "Name" )]
        public string Name { get; set; }


        /// <summary>
        /// Both ids start at 0 and Name starts as an empty string rather than null.
        /// </summary>
        public MobileProfileFieldName()
            : base( -1 )
        {
            LanguageId = 0;
            ProfileFieldId = 0;
            Name = string.Empty;
        }


        /// <summary>
        /// Copies the three fields from any IProfileFieldName, and the base constructor receives
        /// the same object.
        /// </summary>
        public MobileProfileFieldName( IProfileFieldName name )
            : base( name )
        {
            LanguageId = name.LanguageId;
            ProfileFieldId = name.ProfileFieldId;
            Name = name.Name;
        }


        public override string ToString()
        {
            return string.Format( "[{0}] Name:{1}",
                                            Id,
                                            Name );
        }
    }
}
