/*
 * Defines abstract base records that map to a table keyed on Id and serialize through DataContract
 * under short member names. Both timestamps are kept as UTC tick counts. This means the serialized
 * and stored form is a plain long, and the public DateTimeOffset properties convert to and from it
 * at offset zero. Every constructor chains to the three-argument form. Where no ILastUpdate source
 * is given, DeletedOn defaults to null and UpdatedOn to ZenraRix.Constants.SqlMinTime.
 * MobileAttachableData adds a target kind and id, and looks up the target object in
 * GlobalState.DOS each time Attachee is read.
 */
namespace MobileBullet
{
	#region Using Directives
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization;
	using System.Security.Cryptography.X509Certificates;
	using ZenraRix;
	using Peltadex.Mobile.Sqlite;
	#endregion

    //--------------------------------------------------------------------------
    [Table(PrimaryKey = "Id")]
    [DataContract(Namespace = "mbws", Name = "MBD")]
    public abstract class MobileBaseData : ILastUpdate
    {
		/// <summary>
		/// This flag is not a DataMember, so serialization never carries it. It changes only
		/// through SetReadonlyFlag; Util.CloneDBObject clears it on the clones it makes.
		/// </summary>
		private bool m_Readonly;
		public abstract string CacheKey { get; }

        //----------------------------------------------------------------------
        public int? SvrId { get { return (this as IPendingData) != null ? ((IPendingData) this).SvrAssignedId : Id; } }

		public bool Readonly { get { return m_Readonly; } }
		public void SetReadonlyFlag(bool state) { m_Readonly = state; }
		
        /// <summary>
        /// Id is both the table primary key named in the Table attribute and the serialized "Id"
        /// member.
        /// </summary>
        [DataMember(Name = "Id")]
        public int Id { get; set; }
        
        public DateTimeOffset? DeletedOn
        {
        	// A null tick count means not deleted. Otherwise the instant is rebuilt at offset
        	// zero. For example, 12:00+02:00 stored earlier reads back as 10:00+00:00, which is
        	// the same instant.
        	get { return (null == DeletedOnTicks) ? null : (DateTimeOffset?) new DateTimeOffset(DeletedOnTicks.Value, TimeSpan.Zero); }
        	// Only UtcTicks is kept, so the original offset is lost; assigning null clears the
        	// deletion.
        	set { DeletedOnTicks = value.HasValue ? value.Value.UtcTicks : (long?) null; }
        }
        
        /// <summary>
        /// This private tick field is what actually gets serialized, as "DelOn".
        /// DataContractSerializer includes private members that carry DataMember.
        /// </summary>
        [DataMember(Name = "DelOn")]
        private long? DeletedOnTicks { get; set; }
        
        public DateTimeOffset UpdatedOn
        {
        	// Read with a zero offset, as the same instant that was set.
        	get { return new DateTimeOffset(UpdatedOnTicks, TimeSpan.Zero); }
        	// The setter is not nullable, so a record always has an update time. Constructors
        	// without a source use SqlMinTime here.
        	set { UpdatedOnTicks = value.UtcTicks; }
        }
        
        /// <summary>
        /// This is the serialized form of UpdatedOn, under "UpdOn".
        /// </summary>
        [DataMember(Name = "UpdOn")]
        private long UpdatedOnTicks { get; set; }

        //----------------------------------------------------------------------
        protected MobileBaseData(int id)
            : this(id, null, ZenraRix.Constants.SqlMinTime)
        {}
        
        //----------------------------------------------------------------------
        protected MobileBaseData(IEntity dom)
            : this(dom.Id, null, ZenraRix.Constants.SqlMinTime)
        {}
        
        //----------------------------------------------------------------------
        protected MobileBaseData(ILastUpdate dom)
            : this(dom.Id, dom.DeletedOn, dom.UpdatedOn)
        {}
        
        //----------------------------------------------------------------------
        protected MobileBaseData(int id, DateTimeOffset? deletedOn, DateTimeOffset updatedOn)
        {
            Id = id;
            // The timestamps are set through the properties so that they end up converted to UTC
            // ticks.
            DeletedOn = deletedOn;
            UpdatedOn = updatedOn;
        }
    }
    
    //--------------------------------------------------------------------------
    [DataContract(Namespace = "mbws", Name = "MAD")]
    public abstract class MobileAttachableData : MobileBaseData, IAttachable
    {
		//----------------------------------------------------------------------
		public MobileBaseData Attachee
		{
			get
			{
				// The value of AttachedTo is matched exactly, so a kind combined with PendingBit
				// selects the pending record type. Each lookup passes true as the second argument
				// to Get. The result is not cached, and every read performs a new lookup.
				switch (AttachedTo)
				{
					// When there is no target, null is returned without a lookup.
					case AttachTarget.Nothing:																return null;
					case AttachTarget.Question:															return GlobalState.DOS.Get<MobileQuestion>(AttachTargetId, true);
					case AttachTarget.Message:															return GlobalState.DOS.Get<MobileMessage>(AttachTargetId, true);
					case AttachTarget.PrivateMessage:													return GlobalState.DOS.Get<MobilePrivateMessage>(AttachTargetId, true);
					// A pending question resolves to the same MobileQuestion type as a non-pending
					// one, using the same id.
					case AttachTarget.Question|AttachTarget.PendingBit:								return GlobalState.DOS.Get<MobileQuestion>(AttachTargetId, true);
					case AttachTarget.Message|AttachTarget.PendingBit:									return GlobalState.DOS.Get<PendingMessage>(AttachTargetId, true);
					case AttachTarget.PrivateMessage|AttachTarget.PendingBit:							return GlobalState.DOS.Get<PendingPrivateMessage>(AttachTargetId, true);
					// Any other value, including a flag combination not listed above, throws.
					default:																			throw new ArgumentOutOfRangeException();
				}
			}
		}
		
        /// <summary>
        /// The target kind is serialized as "AtTo", and PendingBit can be ORed into it.
        /// </summary>
        [DataMember(Name = "AtTo")]
        public AttachTarget AttachedTo { get; set; }
        
        /// <summary>
        /// The target's id is serialized as "TarId". It is read together with AttachedTo when
        /// Attachee resolves the object.
        /// </summary>
        [DataMember(Name = "TarId")]
        public int AttachTargetId { get; set; }

        //----------------------------------------------------------------------
        protected MobileAttachableData(int id)
            : this(AttachTarget.Nothing, 0, id, null, ZenraRix.Constants.SqlMinTime)
        {}
        
        //----------------------------------------------------------------------
        protected MobileAttachableData(AttachTarget attachedTo, int attachTargetId, IEntity dom)
            : this(attachedTo, attachTargetId, dom.Id, null, ZenraRix.Constants.SqlMinTime)
        {}
        
        //----------------------------------------------------------------------
        protected MobileAttachableData(AttachTarget attachedTo, int attachTargetId, ILastUpdate dom)
            : this(attachedTo, attachTargetId, dom.Id, dom.DeletedOn, dom.UpdatedOn)
        {}
        
        //----------------------------------------------------------------------
        protected MobileAttachableData(AttachTarget attachedTo, int attachTargetId, int id, DateTimeOffset? deletedOn, DateTimeOffset updatedOn)
            : base(id, deletedOn, updatedOn)
        {
            // These target fields are assigned only after the base constructor has set Id and both
            // timestamps.
            AttachedTo       = attachedTo;
            AttachTargetId   = attachTargetId;
        }
    }
}
