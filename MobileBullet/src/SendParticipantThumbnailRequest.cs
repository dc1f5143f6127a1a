/*
 * Request message that carries one participant's thumbnail bytes as a data contract. The full
 * constructor fills both members and passes the item GUID, hashkey, client GUID and interface
 * version to SendRequestBase, with false as its second argument.
 */
using System;
using System.Runtime.Serialization;


namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendParticipantThumbnailRequest : SendRequestBase 
	{
		[DataMember]
		public int ParticipantId { get; set; }
		
		[DataMember]
		public byte[] ThumbnailData { get; set; }

		public SendParticipantThumbnailRequest()
			:base()
		{
		}

		public SendParticipantThumbnailRequest(int participantId,
		                                       byte[] thumbnail,
		                                       Guid itemGuid,
		                                       string hashkey,
		                                       Guid clientGuid,
		                                       int interfaceVersion)
			:base(itemGuid,false,hashkey,clientGuid,interfaceVersion)
		{
			ParticipantId = participantId;
			ThumbnailData = thumbnail;
		}
	}
}
