/*
 * Stores one language's text for a predefined profile field option, keyed by LanguageId and
 * ProfileFieldOptionId, in the same way that names are kept for profile fields themselves. The
 * Language and ProfileFieldOption properties carry no data members. They look up those ids in
 * GlobalState.DOS anew on each read.
 */
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using ZenraRix;

namespace MobileBullet
{
    [DataContract( Name = "MPFON", Namespace = "mbws" )]
    public class MobileProfileFieldOptionName : MobileBaseData, IProfileFieldOptionName
    {
        public override string CacheKey
        {
            // Id 9 yields "mpfon9", and the prefix keeps these keys distinct from option keys such
            // as "mpfo9".
            get { return ( "mpfon" + Id ); }
        }


        /// <summary>
        /// Indicates the language for which this is an appropriate name.
        /// </summary>
        [Ignore]
        public MobileLanguage Language { get { return GlobalState.DOS.Get<MobileLanguage>( LanguageId ); } }
        [Ignore]
        ILanguage IProfileFieldOptionName.Language { get { return Language; } }


        /// <summary>
        /// Indicates the profile field option for which this is a translation.
        /// </summary>
        [Ignore]
        public MobileProfileFieldOption ProfileFieldOption { get { return GlobalState.DOS.Get<MobileProfileFieldOption>( ProfileFieldOptionId ); } }
        [Ignore]
        IProfileFieldOption IProfileFieldOptionName.ProfileFieldOption { get { return ProfileFieldOption; } }


        [DataMember( Name = "LId" )]
        public int LanguageId { get; set; }


        /// <summary>
        /// MobileProfileFieldOption.ProfileFieldOptionNames matches on this id to gather an
        /// option's names.
        /// </summary>
        [DataMember( Name = "PFOId" )]
        public int ProfileFieldOptionId { get; set; }


        [DataMember( Name = "Name" )]
        public string Name { get; set; }


        public MobileProfileFieldOptionName()
            : base( -1 )
        {
            LanguageId = 0;
            ProfileFieldOptionId = 0;
            Name = string.Empty;
        }


        /// <summary>
        /// Copies the language, option id and text from the source, and passes the same object to
        /// the base constructor.
        /// </summary>
        public MobileProfileFieldOptionName( IProfileFieldOptionName name )
            : base( name )
        {
            LanguageId = name.LanguageId;
            ProfileFieldOptionId = name.ProfileFieldOptionId;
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
