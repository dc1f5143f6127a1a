/*
 * Holds a private message draft to a fixed set of recipients and implements IEditableMessage
 * without attachments, polls or question checks. The constructor copies the recipient ids and
 * composes an empty draft. Post queues it through GlobalState.DOS when the body is non-empty, and
 * Discard at once composes a fresh draft for the same recipients, so the instance can be reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Peltadex.Mobile;

namespace MobileBullet
{
    class EditablePrivateMessage : IEditableMessage
    {
        PendingPrivateMessage m_Msg;
        /// <summary>
        /// Copied once at construction, so later changes to the caller's sequence do not affect
        /// drafts; every ComposeReply reuses it.
        /// </summary>
        readonly List<int> m_RecipientIds;

        public EditablePrivateMessage(IEnumerable<int> recipientIds)
        {
            m_RecipientIds = new List<int>(recipientIds);
            ComposeReply();
        }

        public bool CheckPrerequisites()
        {
            return true;
        }

        public bool IsNewMessage { get { return true; } }

        public bool SendEnabled
        {
            get
            {
                // Handle weird edge cases
                if (m_Msg == null)
                {
                    return false;
                }
                // Unlike EditableMessage, whitespace-only text counts as content here.
                return !string.IsNullOrEmpty(m_Msg.Body);
            }
        }

        public event EventHandler ModelChanged;
        void RaiseModelChanged() { if (ModelChanged != null) ModelChanged(this, EventArgs.Empty); }

        public string Body
        {
            get { return m_Msg.Body; }
            set
            {
                var oldSendEnabled = SendEnabled;
                m_Msg.Body = value;
                if (oldSendEnabled != SendEnabled) RaiseModelChanged();
            }
        }

        public int AttachmentCount { get { return 0; } }
        public IEnumerable<string> AttachmentUrls { get { return Enumerable.Empty<string>(); } }

        public void ComposeReply()
        {
            m_Msg = new PendingPrivateMessage
            {
                Id = -1,
                AuthorId = GlobalState.DOS.CurrentBoardParticipant.ParticipantId,
                Subject = "",
                Body = "",
                BoardId = GlobalState.DOS.CurrentBoard.Id,
                CreatedOn = DateTimeOffset.UtcNow,
            };
            // Appends the recipients to whatever RecipientIds the new PendingPrivateMessage starts
            // with.
            m_Msg.RecipientIds = m_Msg.RecipientIds.Concat(m_RecipientIds).ToArray();
        }

        public event Action<bool> OnPost;
        void RaiseOnPostEvent(bool isPosted) { if (OnPost != null) OnPost(isPosted); }

        public void Post(IView view)
        {
            // This event is a hack, but is better than would otherwise happen
            RaiseOnPostEvent(false);

            if (SendEnabled)
            {
                GlobalState.DOS.AddPendingPrivateMessage(m_Msg);
            }

            // This event is a hack, but is better than would otherwise happen
            RaiseOnPostEvent(true);

            Discard();
        }

        public void Discard()
        {
            // SendEnabled is compared across the reset so that ModelChanged fires only when a
            // draft with a body is replaced by an empty one.
            var oldSendEnabled = SendEnabled;
            m_Msg = null;
            ComposeReply();
            if (oldSendEnabled != SendEnabled) RaiseModelChanged();
        }
    }
}
