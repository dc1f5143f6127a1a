/*
 * Request message that carries one MobileUserLogin record. The full constructor stores it and
 * always passes true as SendRequestBase's second argument, along with the item GUID, hashkey,
 * client GUID and interface version.
 */
using System;
using System.Runtime.Serialization;


namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendUserLoginRequest : SendRequestBase 
	{
		[DataMember]
		public MobileUserLogin Login { get; set; }
		public SendUserLoginRequest()
			:base()
		{
		}
		
		public SendUserLoginRequest(MobileUserLogin mul,
		                            Guid itemGuid,
		                            string hashkey,
		                            Guid clientGuid,
		                            int interfaceVersion)
			:base(itemGuid,true,hashkey,clientGuid,interfaceVersion)
		{
			Login = mul;
		}
	}
}
