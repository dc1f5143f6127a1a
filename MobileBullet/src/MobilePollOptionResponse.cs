/*
 * Represents one answer to a poll by linking a poll option, through PollOptionId, to the message
 * it is attached to, whose id is the base class's AttachTargetId. The related objects are not kept
 * on the instance: PollOption and Message look them up through GlobalState.DOS on every read. A
 * response counts as pending because of its runtime type, not because of a flag.
 */
using System;
using System.Runtime.Serialization;
using static MobileBullet.IPending;
using ZenraRix;

namespace MobileBullet
{
    [DataContract( Name = "MPOR", Namespace = "mbws" )]
    public class MobilePollOptionResponse : MobileAttachableData, IHasPendingType, IPollOptionResponse
    {
        /// <summary>
        /// Prefixing the Id keeps keys of different types apart; for example, Id 42 gives "mpor42".
        /// </summary>
        public override string CacheKey
        {
            get { return ( "mpor" + Id ); }
        }


        public Type PendingType { get { return typeof( PendingPollOptionResponse ); } }


        /// <summary>
        /// True only when this object is a PendingPollOptionResponse or a type derived from it.
        /// </summary>
        public bool IsPending { get { return ( this is PendingPollOptionResponse ); } }


        /// <summary>
        /// The poll option the response was given for
        /// </summary>
        [DataMember( Name = "POId" )]
        public int PollOptionId { get; set; }


        /// <summary>
        /// The MobilePollOption associated with the response
        /// </summary>
        public MobilePollOption PollOption
        {
            get { return GlobalState.DOS.Get<MobilePollOption>( PollOptionId ); }
        }
        IPollOption IPollOptionResponse.PollOption { get { return PollOption; } }


        /// <summary>
        /// The MobileMessage (PostedMessage or StagedMessage) the response is attached to
        /// </summary>
        public MobileMessage Message
        {
            // MessageId returns AttachTargetId, so this looks up whatever the response is attached
            // to as a MobileMessage.
            get { return GlobalState.DOS.Get<MobileMessage>( MessageId ); }
        }


        /// <summary>
        /// Convenience property to get the id of the message
        /// </summary>
        public int MessageId { get { return AttachTargetId; } }


        IMessage IPollOptionResponse.Message { get { return Message; } }


        public MobilePollOptionResponse()
            : base( -1 )
        {
            PollOptionId = -1;
        }


        /// <summary>
        /// The base receives the source's AttachTargetId, so MessageId on the copy equals the
        /// source's attach target.
        /// </summary>
        public MobilePollOptionResponse( IPollOptionResponse pollOptionResponse )
            : base( pollOptionResponse.AttachedTo,
                    pollOptionResponse.AttachTargetId,
                    pollOptionResponse )
        {
            PollOptionId = pollOptionResponse.PollOptionId;
        }


        public override string ToString()
        {
            return string.Format( "[{0}] MessageId:{1} PollOptionId:{2}",
                                            Id,
                                            MessageId,
                                            PollOptionId );
        }
    }
}
