/*
 * Reply to a thumbnail send that adds no members of its own. Both constructors only forward to
 * SendResponseBase, the full one passing the server-assigned id, cancellation flag and item GUID.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendParticipantThumbnailRequestResponse : SendResponseBase
	{
		public SendParticipantThumbnailRequestResponse()
			:base()
		{
		}

		public SendParticipantThumbnailRequestResponse(int svrAssignedId,
		                                         bool wasCancelled,
		                                         Guid itemGuid)
			:base(svrAssignedId,wasCancelled,itemGuid)
		{
		}
	}
}
