using System;
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using static MobileBullet.IPending;
using ZenraRix;

namespace MobileBullet
{
    /// <summary>
    /// A value holds either custom text in Value or a selected predefined option in
    /// ProfileFieldOptionId. ToString prefers Value when both are set.
    /// </summary>
    [DataContract( Name = "MPFV", Namespace = "mbws" )]
    public class MobileProfileFieldValue : MobileBaseData, IHasPendingType, IProfileFieldValue
    {
        public override string CacheKey
        {
            get { return ( "mpfv" + Id ); }
        }


        [Ignore]
        public Type PendingType { get { return typeof( PendingProfileFieldValue ); } }


        /// <summary>
        /// A pending value is detected by its runtime type, the PendingProfileFieldValue subclass.
        /// </summary>
        [Ignore]
        public bool IsPending { get { return ( this is PendingProfileFieldValue ); } }


        /// <summary>
        /// Indicates the profile field for which this value belongs.
        /// </summary>
        [Ignore]
        public MobileProfileField ProfileField { get { return GlobalState.DOS.Get<MobileProfileField>( ProfileFieldId ); } }
        [Ignore]
        IProfileField IProfileFieldValue.ProfileField { get { return ProfileField; } }


        /// <summary>
        /// Indicates the team member to which this value belongs.
        /// </summary>
        [Ignore]
        public MobileParticipant Participant { get { return GlobalState.DOS.Get<MobileParticipant>( ParticipantId ); } }
        [Ignore]
        IParticipant IProfileFieldValue.Participant { get { return Participant; } }


        /// <summary>
        /// Indicates the predefined option the team member selected.
        /// </summary>
        [Ignore]
        public MobileProfileFieldOption ProfileFieldOption
        {
            get
            {
                // A null option id means a custom value. This returns null here instead of calling
                // .Value, which would throw on a null.
                if ( ProfileFieldOptionId == null ) return null;

                return GlobalState.DOS.Get<MobileProfileFieldOption>( ProfileFieldOptionId.Value );
            }
        }
        [Ignore]
        IProfileFieldOption IProfileFieldValue.ProfileFieldOption { get { return ProfileFieldOption; } }


        /// <summary>
        /// The id of the ProfileField this profile field value is assigned to
        /// </summary>
        [DataMember( Name = "PFId" )]
        public int ProfileFieldId { get; set; }


        /// <summary>
        /// The team member to whom this custom value belongs.
        /// </summary>
        [DataMember( Name = "PId" )]
        public int ParticipantId { get; set; }


        /// <summary>
        /// The custom value to be assigned or set.
        /// This is allowed to be null, in the case that a predefined option is selected.
        /// </summary>
        [DataMember( Name = "Val" )]
        public string Value { get; set; }


        /// <summary>
        /// The id of the predefined option selected.
        /// Allowed to be null, if a custom option was specified.
        /// </summary>
        [DataMember( Name = "PFOId" )]
        public int? ProfileFieldOptionId { get; set; }


        /// <summary>
        /// Unlike MobileProfileField, this DateTimeOffset is serialized directly rather than as
        /// ticks, so its offset is kept.
        /// </summary>
        [DataMember( Name = "CtdOn" )]
        public DateTimeOffset CreatedOn { get; set; }


        /// <summary>
        /// The default Value is empty rather than null, so a new record with no option shows as "No
        /// value selected".
        /// </summary>
        public MobileProfileFieldValue()
            : base( -1 )
        {
            ProfileFieldId = 0;
            ParticipantId = 0;
            Value = string.Empty;
            ProfileFieldOptionId = null;
            CreatedOn = Constants.SqlMinTime;
        }


        public MobileProfileFieldValue( IProfileFieldValue value )
            : base( value )
        {
            ProfileFieldId = value.ProfileFieldId;
            ParticipantId = value.ParticipantId;
            Value = value.Value;
            ProfileFieldOptionId = value.ProfileFieldOptionId;
            CreatedOn = value.CreatedOn;
        }


        /// <summary>
        /// An empty Value counts as no custom value, so an option id is shown in that case if one
        /// is set.
        /// </summary>
        public override string ToString()
        {
            if ( ! string.IsNullOrEmpty( Value ) )
            {
                return string.Format( "[{0}] Value: {1}",
                                                Id,
                                                Value );
            }
            else if ( ProfileFieldOptionId.HasValue )
            {
                return string.Format( "[{0}] Selected OptionId: {1}",
                                                Id,
                                                ProfileFieldOptionId );
            }
            else
            {
                return string.Format( "[{0}] No value selected",
                                                Id );
            }
        }
    }
}
