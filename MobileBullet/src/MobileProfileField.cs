using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using Peltadex.Mobile.Sqlite;
using ZenraRix;

namespace MobileBullet
{
    /// <summary>
    /// Names, options and values are not serialized with the field. They are looked up from the
    /// cache by ProfileFieldId.
    /// </summary>
    [DataContract( Name = "MPF", Namespace = "mbws" )]
    public class MobileProfileField : MobileBaseData, IProfileField
    {
        public override string CacheKey
        {
            get { return ( "mpf" + Id ); }
        }


        /// <summary>
        /// Indicates the set of profile field translations that are available for this profile field.
        /// </summary>
        [Ignore]
        public IEnumerable<MobileProfileFieldName> ProfileFieldNames
        {
            // The lookup runs again on each enumeration, so callers that iterate twice query the
            // cache twice.
            get { return GlobalState.DOS.GetWhere<MobileProfileFieldName>( x => ( x.ProfileFieldId == Id ) ); }
        }
        [Ignore]
        IEnumerable<IProfileFieldName> IProfileField.ProfileFieldNames
        { get { return ProfileFieldNames.Cast<IProfileFieldName>(); } }


        /// <summary>
        /// Indicates the predefined options for this profile field.
        /// </summary>
        [Ignore]
        public IEnumerable<MobileProfileFieldOption> PredefinedOptions
        {
            get { return GlobalState.DOS.GetWhere<MobileProfileFieldOption>( x => ( x.ProfileFieldId == Id ) ); }
        }
        [Ignore]
        IEnumerable<IProfileFieldOption> IProfileField.PredefinedOptions
        { get { return PredefinedOptions.Cast<IProfileFieldOption>(); } }


        /// <summary>
        /// Indicates the team member's custom values of this profile field
        /// </summary>
        [Ignore]
        public IEnumerable<MobileProfileFieldValue> ParticipantValues
        {
            get { return GlobalState.DOS.GetWhere<MobileProfileFieldValue>( x => ( x.ProfileFieldId == Id ) ); }
        }
        [Ignore]
        IEnumerable<IProfileFieldValue> IProfileField.ParticipantValues
        { get { return ParticipantValues.Cast<IProfileFieldValue>(); } }


        /// <summary>
        /// Indicates the project that the profile field is listed under.
        /// </summary>
        [Ignore]
        public MobileProject Project { get { return GlobalState.DOS.Get<MobileProject>( ProjectId ); } }
        [Ignore]
        IProject IProfileField.Project { get { return Project; } }


        /// <summary>
        /// The profile field type of this profile field
        /// </summary>
        [DataMember( Name = "Fld" )]
        public ProfileFieldTypes FieldType { get; set; }


        /// <summary>
        /// The order in which this profile field will appear in the profile field list.
        /// </summary>
        [DataMember( Name = "Idx" )]
        public int DisplayOrder { get; set; }


        /// <summary>
        /// The project this Profile Field is available under.
        /// </summary>
        [DataMember( Name = "PjId" )]
        public int ProjectId { get; set; }


        [DataMember( Name = "Vis" )]
        public ProfileFieldVisibilitySettings Visibility { get; set; }


        /// <summary>
        /// The value is stored as UTC ticks with a zero offset, so the original offset is lost. For
        /// example, 10:00 at +02:00 reads back as 08:00 at +00:00.
        /// </summary>
        public DateTimeOffset CreatedOn
        {
            get
            {
                return new DateTimeOffset( CreatedOnTicks, TimeSpan.Zero );
            }
            set
            {
                CreatedOnTicks = value.UtcTicks;
            }
        }
        /// <summary>
        /// Only the ticks are serialized and stored. CreatedOn is their view, so changing CtdOn to
        /// another type breaks stored and exchanged data.
        /// </summary>
        [DataMember( Name = "CtdOn" )]
        private long CreatedOnTicks { get; set; }


        /// <summary>
        /// The defaults are the narrowest visibility and the SQL minimum time, which stands for an
        /// unset creation date.
        /// </summary>
        public MobileProfileField()
            : base( -1 )
        {
            FieldType = ProfileFieldTypes.Text;
            DisplayOrder = 0;
            ProjectId = 0;
            Visibility = ProfileFieldVisibilitySettings.ModeratorsOnly;
            // This goes through the setter, so the minimum time is kept as its UTC ticks.
            CreatedOn = Constants.SqlMinTime;
        }


        public MobileProfileField( IProfileField field )
            : base( field )
        {
            FieldType = field.FieldType;
            DisplayOrder = field.DisplayOrder;
            ProjectId = field.ProjectId;
            Visibility = field.Visibility;
            CreatedOn = field.CreatedOn;
        }


        public override string ToString()
        {
            return string.Format( "[{0}] FieldType:{1}",
                                            Id,
                                            FieldType );
        }
    }
}
