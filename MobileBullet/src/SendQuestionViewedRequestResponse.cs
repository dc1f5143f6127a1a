/*
 * Reply to a question-viewed send with no members of its own. Both constructors forward to
 * SendResponseBase only: server-assigned id, cancellation flag, item GUID.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendQuestionViewedRequestResponse : SendResponseBase
	{
		public SendQuestionViewedRequestResponse()
			:base()
		{
		}

		public SendQuestionViewedRequestResponse(int svrAssignedId,
		                                         bool wasCancelled,
		                                         Guid itemGuid)
			:base(svrAssignedId,wasCancelled,itemGuid)
		{
		}
	}
}
