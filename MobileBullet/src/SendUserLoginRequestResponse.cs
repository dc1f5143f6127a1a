/*
 * Reply to a login send with no members of its own. Both constructors forward to SendResponseBase
 * only: server-assigned id, cancellation flag and item GUID.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendUserLoginRequestResponse : SendResponseBase
	{
		public SendUserLoginRequestResponse()
			:base()
		{
		}

		public SendUserLoginRequestResponse(int svrAssignedId,
		                                    bool wasCancelled,
		                                    Guid itemGuid)
			:base(svrAssignedId,wasCancelled,itemGuid)
		{
		}
	}
}
