/*
 * Holds a geolocation in the local table until it is sent, with the same pending-data bookkeeping
 * as other pending types but no data-contract attributes. The constructor starts a new record when
 * given null and otherwise initialises from the supplied location.
 */
using System;
using Peltadex.Mobile.Sqlite;

namespace MobileBullet
{
	[Table( PrimaryKey = "Id", PKAutoInc = true )]
	internal class PendingGeoLocation : MobileGeoLocation, IPendingDataAttachable
	{
		#region IPendingData Members
		public IPending.PendingDataType PendingDataType
		{
			get;
			set;
		}


		public Guid PendingDataGuid
		{
			get;
			set;
		}


		public IPending.SendState SendState
		{
			get;
			set;
		}


		public Type BaseDomType
		{
			get { return typeof( MobileGeoLocation ); }
		}


		public int UploadAttempts
		{
			get;
			set;
		}


		public int? SvrAssignedId
		{
			get;
			set;
		}


		public int? SupersededId
		{
			get;
			set;
		}


		public MobileBaseData Superseded
		{
			get { return this.GetSuperseded(); }
		}


		public long CreationOrderId
		{
			get;
			set;
		}
		#endregion IPendingData Members


		#region IEntity Members
		public override string CacheKey
		{
			// The prefix keeps the cache key apart from other entity types whose Id values may
			// coincide; for example, Id 7 gives "pgl7".
			get { return "pgl" + Id; }
		}
		#endregion IEntity Members

		public PendingGeoLocation() : this(null)
		{}

		public PendingGeoLocation( MobileGeoLocation location )
		{
			if (location == null)
				this.InitNew();
			else
				this.InitUpdate(location);
		}


		public override string ToString()
		{
			// Shows only the Id in brackets, followed by a trailing space.
			return "[" + Id + "] ";
		}
	} // class PendingGeoLocation
} // MobileBullet namespace
