/*
 * Request message that carries one MobileProfileFieldValue as its only data member. The full
 * constructor stores it and forwards the item GUID, hashkey, client GUID and interface version to
 * SendRequestBase, with false as the second argument.
 */
using System;
using System.Runtime.Serialization;


namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendProfileFieldValueRequest : SendRequestBase 
	{
		[DataMember]
		public MobileProfileFieldValue FieldValue { get; set; }

		public SendProfileFieldValueRequest()
			:base()
		{
		}

		public SendProfileFieldValueRequest(MobileProfileFieldValue fieldValue,
		                                    Guid itemGuid,
		                                    string hashkey,
		                                    Guid clientGuid,
		                                    int interfaceVersion)
			:base(itemGuid,false,hashkey,clientGuid,interfaceVersion)
		{
			FieldValue = fieldValue;
		}
	}
}
