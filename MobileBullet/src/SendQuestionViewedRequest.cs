/*
 * Request message that carries one MobileQuestionViewed record. It is the only request here whose
 * full constructor lets the caller choose SendRequestBase's second argument, forwarding isNew
 * instead of a fixed true or false.
 */
using System;
using System.Runtime.Serialization;


namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendQuestionViewedRequest : SendRequestBase 
	{
		[DataMember]
		public MobileQuestionViewed QuestionViewed { get; set; }
		public SendQuestionViewedRequest()
			:base()
		{
		}

		public SendQuestionViewedRequest(MobileQuestionViewed mqv,
		                                 Guid itemGuid,
		                                 bool isNew,
		                                 string hashkey,
		                                 Guid clientGuid,
		                                 int interfaceVersion)
			:base(itemGuid,isNew,hashkey,clientGuid,interfaceVersion)
		{
			QuestionViewed = mqv;
		}
	}
}
