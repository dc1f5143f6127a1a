using System;
using System.Runtime.Serialization;
using Peltadex.Mobile.Sqlite;
using static MobileBullet.IPending;
using ZenraRix;

namespace MobileBullet
{
    /// <summary>
    /// Properties marked Ignore are computed and are not written to the SQLite table.
    /// </summary>
    [DataContract( Name = "MPM", Namespace = "mbws" )]
    public class MobilePrivateMessage : MobileCommunication, IHasPendingType, IPrivateMessage
    {
        public override string CacheKey
        {
            get { return ( "mpm" + Id ); }
        }


        #region Properties
        [Ignore]
        public Type PendingType { get { return typeof( PendingPrivateMessage ); } }


        /// <summary>
        /// Indicates if this private message is a pending private message
        /// </summary>
        [Ignore]
        public bool IsPending { get { return ( this is PendingPrivateMessage ); } }


        /// <summary>
        /// Property to indicate wether the logged in participant wrote this private message
        /// </summary>
        [Ignore]
        public bool AuthoredByUser { get { return ( AuthorId == GlobalState.DOS.CurrentBoardParticipant.ParticipantId ); } }


        /// <summary>
        /// Property to indicate wether the author of this private message is the system
        /// </summary>
        [Ignore]
        public bool IsSystemPM { get { return ( this.Author.ProjectRoleId == RoleTypes.System ); } }


        /// <summary>
        /// Indicate whether this message is replyable or not.
        /// A message is not replyable if and only if the logged in participant wrote it or if the system wrote it.
        /// </summary>
        [Ignore]
        public bool IsReplyable { get { return ( ! AuthoredByUser && ! IsSystemPM ); } }


        /// <summary>
        /// The subject of the private message
        /// </summary>
        [DataMember( Name = "Sub" )]
        public string Subject { get; set; }


        /// <summary>
        /// This value is fixed for the type, so attachments made to a private message always use
        /// the PrivateMessage target.
        /// </summary>
        public AttachTarget AttachTargetType
        {
            get
            {
                return AttachTarget.PrivateMessage;
            }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// Id -1 marks a message that has not yet come from the server.
        /// </summary>
        public MobilePrivateMessage() : base( -1 )
        {
            Subject = string.Empty;
        }


        public MobilePrivateMessage( IPrivateMessage message ) : base( message )
        {
            Subject = message.Subject;
        }
        #endregion
    }
}
