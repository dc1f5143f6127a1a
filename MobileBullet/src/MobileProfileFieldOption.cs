/*
 * Describes one predefined choice of a profile field. It stores only the owning field's id and its
 * Position. The text shown for the choice lives in MobileProfileFieldOptionName records that point
 * back at this option by id. Both navigation properties query GlobalState.DOS on each read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using ZenraRix;

namespace MobileBullet
{
    [DataContract( Name = "MPFO", Namespace = "mbws" )]
    public class MobileProfileFieldOption : MobileBaseData, IProfileFieldOption
    {
        public override string CacheKey
        {
            get { return ( "mpfo" + Id ); }
        }


        /// <summary>
        /// Indicates the set of profile field option translations that are available for this profile field option.
        /// </summary>
        [Ignore]
        public IEnumerable<MobileProfileFieldOptionName> ProfileFieldOptionNames
        {
            // Filters the stored option names to those whose ProfileFieldOptionId equals this
            // option's Id, and the query runs again on every read.
            get { return GlobalState.DOS.GetWhere<MobileProfileFieldOptionName>( x => ( x.ProfileFieldOptionId == Id ) ); }
        }
        /// <summary>
        /// Cast exposes the same sequence typed as the interface, lazily and without building a
        /// list.
        /// </summary>
        [Ignore]
        IEnumerable<IProfileFieldOptionName> IProfileFieldOption.ProfileFieldOptionNames
        { get { return ProfileFieldOptionNames.Cast<IProfileFieldOptionName>(); } }


        /// <summary>
        /// Indicates the profile field for which this is a predefined option.
        /// </summary>
        [Ignore]
        public MobileProfileField ProfileField { get { return GlobalState.DOS.Get<MobileProfileField>( ProfileFieldId ); } }
        [Ignore]
        IProfileField IProfileFieldOption.ProfileField { get { return ProfileField; } }


        [DataMember( Name = "PFId" )]
        public int ProfileFieldId { get; set; }


        [DataMember( Name = "Idx" )]
        public int Position { get; set; }


        public MobileProfileFieldOption()
            : base( -1 )
        {
            ProfileFieldId = 0;
            Position = 0;
        }


        public MobileProfileFieldOption( IProfileFieldOption option )
            : base( option )
        {
            ProfileFieldId = option.ProfileFieldId;
            Position = option.Position;
        }


        public override string ToString()
        {
            // For example, Id 4, field 2 and position 1 print "[4] ProfileFieldId:2 Position:1".
            return string.Format( "[{0}] ProfileFieldId:{1} Position:{2}",
                                            Id,
                                            ProfileFieldId,
                                            Position );
        }
    }
}
