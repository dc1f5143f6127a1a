/*
 * Reply to a profile-field send with no members of its own. Both constructors forward to
 * SendResponseBase only: server-assigned id, cancellation flag, item GUID.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendProfileFieldValueRequestResponse : SendResponseBase
	{
		public SendProfileFieldValueRequestResponse()
			:base()
		{
		}

		public SendProfileFieldValueRequestResponse(int svrAssignedId,
		                                         bool wasCancelled,
		                                         Guid itemGuid)
			:base(svrAssignedId,wasCancelled,itemGuid)
		{
		}
	}
}
