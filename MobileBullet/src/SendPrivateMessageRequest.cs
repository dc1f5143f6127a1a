/*
 * Request message that wraps one MobilePrivateMessage. Like the login request, and unlike the
 * thumbnail, read-status and profile-field requests, its full constructor passes true as
 * SendRequestBase's second argument.
 */
using System;
using System.Runtime.Serialization;


namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendPrivateMessageRequest : SendRequestBase 
	{
		[DataMember]
		public MobilePrivateMessage PrivateMessage { get; set; }

		public SendPrivateMessageRequest()
			:base()
		{
		}

		public SendPrivateMessageRequest(MobilePrivateMessage message,
		                                 Guid itemGuid,
		                                 string hashkey,
		                                 Guid clientGuid,
		                                 int interfaceVersion)
			:base(itemGuid,true,hashkey,clientGuid,interfaceVersion)
		{
			PrivateMessage = message;
		}
	}
}
