/*
 * Request message that reports whether one private message has been read, serialized with a
 * participant id, message id and read flag. The full constructor passes false as SendRequestBase's
 * second argument.
 */
using System;
using System.Runtime.Serialization;


namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendPrivateMessageReadStatusRequest : SendRequestBase 
	{
		[DataMember]
		public int ParticipantId { get; set; }
		
		[DataMember]
		public int PrivateMessageId { get; set; }
		
		[DataMember]
		public bool HasRead { get; set; }

		public SendPrivateMessageReadStatusRequest()
			:base()
		{
		}

		public SendPrivateMessageReadStatusRequest(int recipientId,
		                                           int privateMessageId,
		                                           bool hasRead,
		                                           Guid itemGuid,
		                                           string hashkey,
		                                           Guid clientGuid,
		                                           int interfaceVersion)
			:base(itemGuid,false,hashkey,clientGuid,interfaceVersion)
		{
			// The constructor's recipientId argument is stored under the ParticipantId member.
			ParticipantId = recipientId;
			PrivateMessageId = privateMessageId;
			HasRead = hasRead;
		}
	}
}
