using System.Runtime.Serialization;
using ZenraRix;

namespace MobileBullet
{
    /// <summary>
    /// The contract name "MPj" differs in case from the "mpj" cache prefix. Each must stay as it is
    /// for its own consumer.
    /// </summary>
    [DataContract( Name = "MPj", Namespace = "mbws" )]
    public class MobileProject : MobileBaseData, IProject
    {
        public override string CacheKey
        {
            get { return ( "mpj" + Id ); }
        }


        /// <summary>
        /// Name of the project
        /// </summary>
        [DataMember( Name = "Name" )]
        public string Name { get; set; }


        /// <summary>
        /// Null means the project sets no default language.
        /// </summary>
        [DataMember( Name = "DLangId" )]
        public int? DefaultLanguageId { get; set; }


        /// <summary>
        /// Indicates how to display the full name throughout the system.
        /// </summary>
        [DataMember( Name = "Priv" )]
        public FullNamePrivacyModes NamePrivacyMode { get; set; }


        /// <summary>
        /// Null means the project sets no edit time. The limit is in minutes, so 15 means 15
        /// minutes.
        /// </summary>
        [DataMember( Name = "EdTm" )]
        public int? EditMessageTimeInMinutes { get; set; }


        /// <summary>
        /// Controls whether respondents may send private messages to each other. It defaults to
        /// false.
        /// </summary>
        [DataMember( Name = "R2RPM" )]
        public bool AllowRespondentToRespondentPMs { get; set; }


        /// <summary>
        /// Indicates the push notification service url.
        /// </summary>
        [DataMember( Name = "PNSURL" )]
        public string PushNotificationServiceUrl { get; set; }


        /// <summary>
        /// Indicates the profile field visibility setting to apply to the participant list.
        /// </summary>
        [DataMember( Name = "Vis" )]
        public ProfileFieldVisibilitySettings ProfileImagesVisibility { get; set; }


        /// <summary>
        /// Indicates whether or not the geolocation feature will be enabled for participants.
        /// </summary>
        [DataMember( Name = "GeoLoc" )]
        public bool EnableGeolocation { get; set; }


        /// <summary>
        /// The defaults are the most restrictive: no respondent-to-respondent messages, self-only
        /// image visibility and no geolocation.
        /// </summary>
        public MobileProject()
            : base( -1 )
        {
            Name = string.Empty;
            DefaultLanguageId = null;
            NamePrivacyMode = FullNamePrivacyModes.FullName;
            EditMessageTimeInMinutes = null;
            AllowRespondentToRespondentPMs = false;
            ProfileImagesVisibility = ProfileFieldVisibilitySettings.ModeratorsOnly;
            EnableGeolocation = false;
        }


        public MobileProject( IProject project )
            : base( project )
        {
            Name = project.Name;
            DefaultLanguageId = project.DefaultLanguageId;
            NamePrivacyMode = project.NamePrivacyMode;
            EditMessageTimeInMinutes = project.EditMessageTimeInMinutes;
            AllowRespondentToRespondentPMs = project.AllowRespondentToRespondentPMs;
            ProfileImagesVisibility = project.ProfileImagesVisibility;
            EnableGeolocation = project.EnableGeolocation;
        }


        public override string ToString()
        {
            return string.Format( "[{0}] Name:{1}",
                                            Id,
                                            Name );
        }
    }
}
