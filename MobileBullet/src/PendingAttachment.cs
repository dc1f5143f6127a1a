/*
 * Holds an attachment in the local SQLite table until it is sent. The pending-data bookkeeping is
 * stored as data members beside the attachment fields: type, guid, send state, attempts, server
 * and superseded ids, and creation order. A null attachment starts a new record; otherwise the
 * record is initialised from the given attachment.
 */
using System;
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using ZenraRix;

namespace MobileBullet
{
	[DataContract]
	[Table(PrimaryKey = "Id", PKAutoInc = true)]
	internal class PendingAttachment : MobileAttachment, IPendingDataAttachable
	{
		#region IPendingData Members
		[DataMember]
		public IPending.PendingDataType PendingDataType
		{
			get;
			set;
		}


		[DataMember]
		public Guid PendingDataGuid
		{
			get;
			set;
		}


		[DataMember]
		public IPending.SendState SendState
		{
			get;
			set;
		}


		public Type BaseDomType
		{
			get { return typeof (MobileAttachment); }
		}


		[DataMember]
		public int UploadAttempts
		{
			get;
			set;
		}


		[DataMember]
		public int? SvrAssignedId
		{
			get;
			set;
		}


		[DataMember]
		public int? SupersededId
		{
			get;
			set;
		}


		public MobileBaseData Superseded
		{
			get { return this.GetSuperseded(); }
		}


		[DataMember]
		public long CreationOrderId
		{
			get;
			set;
		}
		#endregion IPendingData Members


		#region IEntity Members
		public override string CacheKey
		{
			// The prefix keeps these keys apart from other entity types whose Id values may
			// coincide; for example, Id 7 gives "pa7".
			get { return "pa" + Id; }
		}
		#endregion IEntity Members


		#region IPendingDataAttachable Members
		[DataMember]
		public bool OwnFile
		{
			get;
			set;
		}
		#endregion IPendingDataAttachable Members

		public PendingAttachment() : this(null)
		{}

		public PendingAttachment(MobileAttachment attachment)
		{
			if (attachment == null)
				this.InitNew();
			else
				this.InitUpdate(attachment);
			// Set after the Init call, so a freshly built record never claims its file, whichever
			// Init path ran.
			OwnFile = false;
		}


		public override string ToString()
		{
			return string.Format("[id:{0}] path:{1}", Id, FileUrl);
		}


		public string LocalFilepath
		{
			get
			{
				// FileUrl must be an absolute URI: a relative path makes the Uri constructor
				// throw, and null throws ArgumentNullException.
				var sampleUrl = new Uri( FileUrl );
				return sampleUrl.LocalPath;
			}
		}
	} // class PendingAttachment
} // MobileBullet namespace
