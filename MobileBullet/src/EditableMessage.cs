/*
 * Holds the draft of one answer or reply to a MobileQuestion while the user edits it, and hands it
 * to GlobalState.DOS when it is posted. A constructor or one of ComposeAnswer, ComposeReply and
 * ModifyReply builds the PendingMessage in m_Msg. Body, the attachment methods and the poll option
 * methods then edit that draft. SendEnabled weighs those edits against the superseded message and
 * the question's answer type. Post queues the message first, then new attachments, deletions and
 * poll responses, and finishes with Discard, which clears m_Msg and every list. The question is
 * serialized only as its id and is looked up again when the draft is read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

using Magic = ZenraRix;

using Peltadex.Mobile;

namespace MobileBullet
{
    /// <summary>
    /// Only DataMember members are serialized: the draft, the question id, the three attachment
    /// lists and the poll selections. m_Question is rebuilt through the m_QuestionId setter.
    /// </summary>
    [DataContract]
    class EditableMessage : IEditableMessage
    {
        /// <summary>
        /// The draft being edited. It is null before composing, after Discard, and when the message
        /// passed to the constructor is neither editable nor replyable.
        /// </summary>
        [DataMember]
        PendingMessage m_Msg;

        /// <summary>
        /// Not serialized directly; m_QuestionId stores its Id and reloads it. SendEnabled,
        /// AttachmentsAllowed, AddPollOptionId and ComposeAnswer read it without a null check, so
        /// those members need a question.
        /// </summary>
        MobileQuestion m_Question;

        /// <summary>
        /// Creates the four empty lists that the public constructors rely on through this().
        /// </summary>
        private EditableMessage()
        {
            ExistingAttachments = new List<MobileAttachment>();
            NewAttachments = new List<PendingAttachment>();
            DeletedAttachments = new List<MobileAttachment>();
            PollOptionIds = new List<int>();
        }

        /// <summary>
        /// Starts a fresh top-level answer to the question.
        /// </summary>
        public EditableMessage(MobileQuestion question)
            : this()
        {
            m_Question = question;
            ComposeAnswer();
        }

        /// <summary>
        /// The message's flags choose the draft: an editable message is loaded for modification,
        /// and otherwise a replyable one gets an empty reply. If neither flag is set, m_Msg stays
        /// null, so SendEnabled is false and Post throws.
        /// </summary>
        public EditableMessage(MobileQuestion question, MobileMessage message)
            : this()
        {
            m_Question = question;
            if (message.IsEditable)
            {
                ModifyReply(message);
            }
            else if (message.IsReplyable)
            {
                ComposeReply(message);
            }
        }

        /// <summary>
        /// Serialization proxy for m_Question. The getter stores only the Id, and the setter, run
        /// when the object is read back, looks the question up again through GlobalState.DOS.Get. A
        /// null id leaves no question.
        /// </summary>
        [DataMember]
        private int? m_QuestionId
        {
            get { return m_Question == null ? (int?)null : m_Question.Id; }
            set { m_Question = value == null ? null : GlobalState.DOS.Get<MobileQuestion>(value.Value, true); }
        }

        /// <summary>
        /// True when there is no question at all, or when Find returns both the question and its
        /// section. A read-back draft whose question or section Find cannot return fails the check.
        /// </summary>
        public bool CheckPrerequisites()
        {
            return m_Question == null
                || GlobalState.DOS.Find<MobileQuestion>(m_Question.Id, true) != null
                    && GlobalState.DOS.Find<MobileSection>(m_Question.SectionId, true) != null;
        }

        /// <summary>
        /// Set to true by ComposeAnswer and ComposeReply, and to false by ModifyReply. It is not a
        /// DataMember, so a read-back draft reads false and SendEnabled applies the edit rule to
        /// it.
        /// </summary>
        public bool IsNewMessage { get; private set; }

        /// <summary>
        /// Decides whether Post will queue anything. Replies and Text answers need only some body
        /// or attachment change. Other types first work out whether their own requirement is met,
        /// then combine that with the body text below.
        /// </summary>
        public bool SendEnabled
        {
            get
            {
                // Handle weird edge cases
                if (m_Msg == null)
                {
                    return false;
                }

                // Work out if the user has made any changes
                bool hasChanges = HasMessageBodyChanges || HasAttachmentChanges;

                // Have a different rule if we are replying to a message. Always enable the
                // Send state as long as any changes have been made. The rule is because here
                // we are asking a question, rather than capturing an answer, so any response
                // is valid.
                if (Magic.IMessageExtns.IsReplyToMessage(m_Msg))
                {
                    return (hasChanges);
                }

                // Text answers are decided here, before the switch, so only body and attachment
                // changes matter for them.
                if (m_Question.AnswerTypeId == Magic.AnswerTypes.Text)
                {
                    return hasChanges;
                }

                // The switch sets this to whether the answer type's own requirement is met: a
                // video for Webcam and Video, a changed selection for polls, and true for
                // Information.
                bool hasValidImageAttachment = false;

                // Every answer type except Text must be listed here; an unlisted one throws from a
                // property getter, which Body's setter and Post both read.
                switch (m_Question.AnswerTypeId)
                {
                    case Magic.AnswerTypes.Webcam:
                    case Magic.AnswerTypes.Video:
                        // For webcam and video answer types this is true only when attachments changed and at
                        // least one attachment, new or existing, is a video.
                        hasValidImageAttachment = HasAttachmentChanges && Attachments.Any<MobileAttachment>(x => x.MediaType == Magic.MediaFileTypes.Video);
                        break;

                    case Magic.AnswerTypes.Text:
                        hasValidImageAttachment = false;
                        break;

                    case Magic.AnswerTypes.Poll:                // A poll response is valid when the selected options have changed
                    case Magic.AnswerTypes.MultiAnswerPoll:
                    case Magic.AnswerTypes.SingleAnswerPoll:
                        hasValidImageAttachment = HasPollOptionChanges;
                        break;

                    case Magic.AnswerTypes.Information:
                        // Information answers count as satisfied without looking at attachments or poll
                        // selections.
                        hasValidImageAttachment = true;
                        break;

                    default:
                        throw new Exception("Unknown answer type"); 
                }
                
                // Answer based on if text answer is required
                if (m_Question.RequiresAdditionalTextAnswer)
                {
                    // When extra text is required, a blank body blocks sending. A new message then
                    // needs both the type requirement and a change, while an edit needs either
                    // one. Example: editing a poll answer whose text and attachments are unchanged
                    // returns true only if the poll selection changed.
                    if (Extensions.IsNullOrWhitespace(this.Body))
                        return false;
                    if (IsNewMessage)
                        return (hasValidImageAttachment ? hasChanges : false);
                    return hasValidImageAttachment ? true : hasChanges;
                } 
                // Without a text requirement, the result is the type requirement when the body is
                // blank and false otherwise. Example: an Information question with an empty body
                // returns true even with no changes.
                return Extensions.IsNullOrWhitespace(this.Body) ? hasValidImageAttachment : false;
            }
        }

        /// <summary>
        /// Raised after every attachment and poll edit and after Discard, but by the Body setter
        /// only when SendEnabled flips.
        /// </summary>
        public event EventHandler ModelChanged;
        void RaiseModelChanged() { if (ModelChanged != null) ModelChanged(this, EventArgs.Empty); }

        /// <summary>
        /// When IPending.GetSuperseded yields a message, the raw HTML bodies of the draft and that
        /// message are compared. Otherwise any non-empty body counts as a change.
        /// </summary>
        private bool HasMessageBodyChanges
        {
            get
            {
                if (m_Msg == null) return false;

                var original = (MobileMessage)IPending.GetSuperseded(m_Msg);
                if (original != null) return m_Msg.Body != original.Body;

                return !string.IsNullOrEmpty(m_Msg.Body);
            }
        }

        /// <summary>
        /// Counts only additions and removals made in this draft. After Discard both lists are
        /// empty, so this is false.
        /// </summary>
        private bool HasAttachmentChanges
        {
            get
            {
                return NewAttachments.Any() || DeletedAttachments.Any();
            }
        }

        /// <summary>
        /// Compares the ids read from m_Msg with PollOptionIds, both sorted, so the order in which
        /// options were picked does not matter. Example: {3,1} against {1,3} is no change, while
        /// {1} against {1,2} is.
        /// </summary>
        private bool HasPollOptionChanges
        {
            get
            {
                if (m_Msg == null)
                    return false;

                if (Magic.IQuestionExtns.IsPollQuestion(m_Question) == false)
                    return false;

                var original = Magic.IMessageExtns.PollOptionIds(m_Msg).OrderBy(x => x);
                var pending = PollOptionIds.OrderBy(x => x);

                return !original.SequenceEqual(pending);
            }
        }

        /// <summary>
        /// Converts between plain text for the user and the simple HTML stored on m_Msg. With no
        /// draft it reads as empty and ignores writes.
        /// </summary>
        public string Body
        {
            get { return m_Msg == null ? string.Empty : HtmlUtil.SimpleHtmlToPlainText(m_Msg.Body); }
            set
            {
                if (m_Msg == null) return;
                // SendEnabled is read before and after the write so that ModelChanged fires only
                // when the send state flips, not on every edit.
                var oldSendEnabled = SendEnabled;
                m_Msg.Body = HtmlUtil.PlainTextToSimpleHtml(value);
                if (oldSendEnabled != SendEnabled) RaiseModelChanged();
            }
        }

        /// <summary>
        /// Observers may attach nothing, whatever the question allows. Everyone else gets the
        /// question's flags, which the Allows properties below test one bit at a time.
        /// </summary>
        public Magic.AttachmentTypesAllowed AttachmentsAllowed
        {
            get
            {
                if (GlobalState.DOS.CurrentBoardParticipant.RoleId == Magic.RoleTypes.Observer)
                {
                    return Magic.AttachmentTypesAllowed.None;
                }

                return m_Question.ReplyAttachmentTypesAllowed;
            }
        }

        /// <summary>
        /// True only when no flag is set at all.
        /// </summary>
        public bool AllowsNoAttachment
        {
            get { return AttachmentsAllowed == Magic.AttachmentTypesAllowed.None; }
        }

        public bool AllowsImageAttachment
        {
            get { return (AttachmentsAllowed & Magic.AttachmentTypesAllowed.Image) != Magic.AttachmentTypesAllowed.None; }
        }

        public bool AllowsVideoAttachment
        {
            get { return (AttachmentsAllowed & Magic.AttachmentTypesAllowed.Video) != Magic.AttachmentTypesAllowed.None; }
        }

        public bool AllowsAudioAttachment
        {
            get { return (AttachmentsAllowed & Magic.AttachmentTypesAllowed.Audio) != Magic.AttachmentTypesAllowed.None; }
        }

        public bool AllowsDocumentAttachment
        {
            get { return (AttachmentsAllowed & Magic.AttachmentTypesAllowed.Document) != Magic.AttachmentTypesAllowed.None; }
        }

        /// <summary>
        /// True if any of the image, video or audio flags is set; the document flag is ignored
        /// here.
        /// </summary>
        public bool AllowsImageOrVideoOrAudioAttachment
        {
            get { return (AttachmentsAllowed & (Magic.AttachmentTypesAllowed.Image | Magic.AttachmentTypesAllowed.Video | Magic.AttachmentTypesAllowed.Audio)) != Magic.AttachmentTypesAllowed.None; }
        }

        /// <summary>
        /// Existing plus new attachments; deleted ones are excluded. AddNewAttachment and
        /// RemoveAttachment copy this value onto m_Msg.AttachmentCount.
        /// </summary>
        public int AttachmentCount
        {
            get { return ExistingAttachments.Count + NewAttachments.Count; }
        }

        /// <summary>
        /// Existing URLs come first and new ones after them, the reverse of the order that
        /// Attachments yields.
        /// </summary>
        public IEnumerable<string> AttachmentUrls
        {
            get { return ExistingAttachments.Select(x => x.FileUrl).Concat(NewAttachments.Select(x => x.FileUrl)); }
        }

        /// <summary>
        /// Attachments already on an edited message. Removing one moves it to DeletedAttachments
        /// rather than dropping it.
        /// </summary>
        [DataMember]
        internal List<MobileAttachment> ExistingAttachments { get; set; }

        /// <summary>
        /// Attachments added in this draft. Post retargets each one at the message and queues it.
        /// </summary>
        [DataMember]
        internal List<PendingAttachment> NewAttachments { get; set; }

        /// <summary>
        /// Removed existing attachments, stamped with DeletedOn, which Post deletes through
        /// GlobalState.DOS.
        /// </summary>
        [DataMember]
        internal List<MobileAttachment> DeletedAttachments { get; set; }

        /// <summary>
        /// Yields new attachments first, then existing ones, and reads the lists only when
        /// enumerated. Deleted attachments are not included.
        /// </summary>
        IEnumerable<MobileAttachment> Attachments
        {
            get
            {
                foreach (var pendingAttachment in NewAttachments)
                    yield return pendingAttachment;

                foreach (var attachment in ExistingAttachments)
                    yield return attachment;
            }
        }

        /// <summary>
        /// The draft, the file and the media type are all checked against the allowed flags before
        /// anything changes, so a failing call leaves the lists untouched.
        /// </summary>
        public MobileAttachment AddNewAttachment(string filePath, Magic.MediaFileTypes mediaType, Image thumbnail, bool ownFile)
        {
            if (m_Msg == null)
                throw new Exception("A pending message must be created before attachments can be added");
            if (false == File.Exists(filePath))
                throw new ArgumentException("Attachment filepath doesn't exist", "filePath");

            long fileSize;
            // A size that cannot be read, for example because the file vanished after the exists
            // check, is recorded as 0 instead of failing the add.
            try
            {
                fileSize = new FileInfo(filePath).Length;
            }
            catch
            {
                fileSize = 0;
            }

            switch (mediaType)
            {
                case Magic.MediaFileTypes.Image:
                    if (AllowsImageAttachment == false)
                        throw new ArgumentOutOfRangeException("mediaType", "Attaching image not allowed for the particular question");
                    break;

                case Magic.MediaFileTypes.Video:
                    if (AllowsVideoAttachment == false)
                        throw new ArgumentOutOfRangeException("mediaType", "Attaching video not allowed for the particular question");
                    break;

                case Magic.MediaFileTypes.Audio:
                    if (AllowsAudioAttachment == false)
                        throw new ArgumentOutOfRangeException("mediaType", "Attaching audio not allowed for the particular question");
                    break;

                case Magic.MediaFileTypes.Document:
                    if (AllowsDocumentAttachment == false)
                        throw new ArgumentOutOfRangeException("mediaType", "Attaching document not allowed for the particular question");
                    break;

                // Media types other than these four are rejected whatever the question allows.
                default:
                    throw new ArgumentOutOfRangeException("mediaType", "Attaching the wrong type of media for the particular question");
            }

            // Builds a file URL with an empty host from the local path. Its string form is what
            // AttachmentUrls returns and what the log shows.
            var fileUrl = new UriBuilder()
            {
                Scheme = Uri.UriSchemeFile,
                Host = "",
                Path = filePath
            };

            // Targets the pending message with id 0 for now; Post sets the real target before
            // queuing.
            var pendingAttachment = new PendingAttachment
            {
                AttachedTo = Magic.AttachTarget.PendingMessage,
                AttachTargetId = 0,
                MediaType = mediaType,
                FileUrl = fileUrl.ToString(),
                FileSize = (int)fileSize,
                ThumbnailUrl = String.Empty,
                Thumbnail = thumbnail.Data,
                OwnFile = ownFile
            };
            // Inserted at the front, so the newest attachment comes first in Attachments and last
            // in no list.
            NewAttachments.Insert(0, pendingAttachment);

            Log.Debug(this, "Attachment added: {0}".Fmt(fileUrl.ToString()));

            // Keeps the draft's count in step with the lists.
            m_Msg.AttachmentCount = AttachmentCount;

            RaiseModelChanged();

            return pendingAttachment;
        }

        /// <summary>
        /// A new attachment is simply dropped. An existing one is stamped and moved to
        /// DeletedAttachments so that Post can delete it. Anything else throws before the count or
        /// the event changes.
        /// </summary>
        public void RemoveAttachment(MobileAttachment attachment)
        {
            if (m_Msg == null)
                throw new Exception("A pending message must be created before attachments can be removed");

            var pa = attachment as PendingAttachment;
            if (pa != null)
            {
                NewAttachments.Remove(pa);
            }
            else if (ExistingAttachments.Contains(attachment))
            {
                // If we remove an existing attachment, we need to keep
                // a copy of it to delete it on the Server when we post the message
                attachment.DeletedOn = DateTimeOffset.UtcNow;
                ExistingAttachments.Remove(attachment);
                DeletedAttachments.Add(attachment);
            }
            else
            {
                throw new ArgumentException("The attachment passed is not assigned to this message", "attachment");
            }

            m_Msg.AttachmentCount = AttachmentCount;

            RaiseModelChanged();
        }

        /// <summary>
        /// Selected poll options for this draft. ModifyReply seeds it from the edited message, and
        /// HasPollOptionChanges compares it with m_Msg.
        /// </summary>
        [DataMember]
        internal List<int> PollOptionIds { get; set; }

        /// <summary>
        /// Adds the id only once and raises ModelChanged even when it was already selected.
        /// Example: on a SingleAnswerPoll holding {2}, adding 5 leaves {5}, and adding 5 again
        /// still leaves {5}.
        /// </summary>
        public void AddPollOptionId(int pollOptionId)
        {
            // SingleAnswerPoll is a special type of poll that only allows selection of one poll type
            // We expect the user interface to enforce this, but clear just in case
            if (m_Question.AnswerTypeId == Magic.AnswerTypes.SingleAnswerPoll)
            {
                // SingleAnswerPoll keeps at most one selected option.
                PollOptionIds.Clear();
            }

            if (!PollOptionIds.Contains(pollOptionId))
            {
                PollOptionIds.Add(pollOptionId);
            }

            RaiseModelChanged();
        }

        /// <summary>
        /// Removing an id that is not selected changes nothing but still raises ModelChanged.
        /// </summary>
        public void RemovePollOptionId(int pollOptionId)
        {
            PollOptionIds.Remove(pollOptionId);
            RaiseModelChanged();
        }

        /// <summary>
        /// Replaces the current draft with an empty top-level answer. A null ParentId makes
        /// InReplyTo report Question, and the observer flag follows the current role.
        /// </summary>
        public void ComposeAnswer()
        {
            Log.Debug(this, "EditableMessage.ComposeAnswer called");
            // Compose a pending message with:
            // question id set correctly
            // empty body
            // id unknown
            m_Msg = new PendingMessage
            {
                Id = -1,
                AuthorId = GlobalState.DOS.CurrentBoardParticipant.ParticipantId,
                ParentId = null,
                Body = "",
                BoardId = GlobalState.DOS.CurrentBoard.Id,
                CreatedOn = DateTimeOffset.UtcNow,
                QuestionId = m_Question.Id,
                IsObserverComment = GlobalState.DOS.CurrentBoardParticipant.RoleId == Magic.RoleTypes.Observer
            };
            IsNewMessage = true;
        }

        /// <summary>
        /// Rejects null, editable and pending messages, then builds an empty draft whose ParentId
        /// is the given message's Id. The reply counts as an observer comment when the current user
        /// is an observer or the parent already is one.
        /// </summary>
        public void ComposeReply(MobileMessage message)
        {
            if (message == null)
                throw new ArgumentNullException("message", "A reply must be to an existing message");
            if (message.IsEditable)
                throw new Exception("Cannot reply to a message authored by the current user");

            Log.Debug(this, "EditableMessage.ComposeReply called for server message {0} ({1})".Fmt(message.Id, Extensions.Summary(message.Body, 50)));

            // This check runs after logging, so a refused pending message still appears in the
            // debug log.
            if (message.IsPending)
                throw new Exception("Cannot reply to a message that has not yet been sent to the server");

            // Compose a pending message with:
            // question id set correctly
            // empty body
            // id unknown
            bool isObserverComment = GlobalState.DOS.CurrentBoardParticipant.RoleId == Magic.RoleTypes.Observer || message.IsObserverComment;

            m_Msg = new PendingMessage
            {
                Id = -1,
                AuthorId = GlobalState.DOS.CurrentBoardParticipant.ParticipantId,
                ParentId = message.Id,
                Body = "",
                BoardId = GlobalState.DOS.CurrentBoard.Id,
                CreatedOn = DateTimeOffset.UtcNow,
                QuestionId = m_Question.Id,
                IsObserverComment = isObserverComment
            };
            IsNewMessage = true;
        }

        /// <summary>
        /// Loads an editable message: the draft is a PendingMessage built from it, its attachments
        /// become ExistingAttachments and its poll options seed PollOptionIds. IsNewMessage false
        /// selects the edit rules in SendEnabled.
        /// </summary>
        public void ModifyReply(MobileMessage message)
        {
            if (message == null)
                throw new ArgumentNullException("message", "Can only modify an existing message");
            if (!message.IsEditable)
                throw new Exception("Can only modify editable messages (e.g. those authored by the current user)");

            Log.Debug(this, "EditableMessage.ModifyReply called for {0} message {1} ({2})".Fmt(message.IsPending ? "pending" : "server", message.Id, Extensions.Summary(message.Body, 50)));

            // Clone the message into a pending reply
            m_Msg = new PendingMessage(message);
            ExistingAttachments.AddRange(message.Attachments.Cast<MobileAttachment>());
            PollOptionIds.AddRange(Magic.IMessageExtns.PollOptionIds(message));
            IsNewMessage = false;
        }

        /// <summary>
        /// A null ParentId, as ComposeAnswer sets it, means an answer to the question; otherwise
        /// the draft is a reply to a message.
        /// </summary>
        public ReplyTo InReplyTo
        {
            get
            {
                if (m_Msg == null) throw new Exception("No pending message created");
                return m_Msg.ParentId == null ? ReplyTo.Question : ReplyTo.Message;
            }
        }

        public bool IsUpdateFor(MobileMessage message)
        {
            if (m_Msg == null) throw new Exception("No pending message created");
            return m_Msg.SupersededId == message.Id && m_Msg.SupersededId != null;
        }

        /// <summary>
        /// A top-level draft from ComposeAnswer has no ParentId and so never matches.
        /// </summary>
        public bool IsReplyTo(MobileMessage message)
        {
            if (m_Msg == null) throw new Exception("No pending message created");
            return m_Msg.ParentId == message.Id && m_Msg.ParentId != null;
        }

        /// <summary>
        /// Post raises this with false before queuing and with true afterwards, even when nothing
        /// was sent.
        /// </summary>
        public event Action<bool> OnPost;
        void RaiseOnPostEvent(bool isPosted) { if (OnPost != null) OnPost(isPosted); }

        /// <summary>
        /// Queues only when SendEnabled holds; either way the draft is discarded afterwards. The
        /// message is queued before its attachments and poll responses, which target SvrAssignedId
        /// when the draft has one and the local Id otherwise.
        /// </summary>
        public void Post(IView view)
        {
            if (m_Msg == null) throw new Exception("No pending message created");

            // This event is a hack, but is better than would otherwise happen
            RaiseOnPostEvent(false);

            if (SendEnabled)
            {
                GlobalState.DOS.AddPendingMessage(m_Msg, view);

                // Deletions run only inside this check, which holds whenever an attachment was
                // added or removed.
                if (HasAttachmentChanges)
                {
                    foreach (var attachment in NewAttachments)
                    {
                        // Example: a draft without a server id targets PendingMessage with its
                        // local Id, while a draft with SvrAssignedId 42 targets Message 42.
                        attachment.AttachedTo =
                                m_Msg.SvrAssignedId == null ? Magic.AttachTarget.PendingMessage : Magic.AttachTarget.Message;
                        attachment.AttachTargetId =
                                m_Msg.SvrAssignedId == null ? m_Msg.Id : m_Msg.SvrAssignedId.Value;
                        GlobalState.DOS.AddPendingAttachment(attachment);
                    }

                    foreach (var attachment in DeletedAttachments)
                    {
                        GlobalState.DOS.DeleteAttachment(attachment);
                    }
                }

                // Only a changed selection is sent, and then every selected option is sent, not
                // just the new ones. Clearing all options sends no responses.
                if (HasPollOptionChanges)
                {
                    foreach (var optionId in PollOptionIds)
                    {
                        var pollOptionResponse = new PendingPollOptionResponse
                        {
                            AttachedTo = m_Msg.SvrAssignedId == null ? Magic.AttachTarget.PendingMessage : Magic.AttachTarget.Message,
                            AttachTargetId = m_Msg.SvrAssignedId == null ? m_Msg.Id : m_Msg.SvrAssignedId.GetValueOrDefault(),
                            PollOptionId = optionId
                        };
                        GlobalState.DOS.AddPendingPollOptionResponse(pollOptionResponse);
                    }
                }
            }

            // This event is a hack, but is better than would otherwise happen
            RaiseOnPostEvent(true);

            // Discard runs after OnPost(true), so its handlers still see the draft's state.
            Discard();
        }

        /// <summary>
        /// Drops the draft and every list. After this, the members that need m_Msg throw or return
        /// empty or false until a Compose method runs again. ModelChanged fires even if nothing was
        /// held.
        /// </summary>
        public void Discard()
        {
            m_Msg = null;
            NewAttachments.Clear();
            DeletedAttachments.Clear();
            ExistingAttachments.Clear();
            PollOptionIds.Clear();
            RaiseModelChanged();
        }

        /// <summary>
        /// The value InReplyTo returns: Question for a top-level answer, Message for a reply.
        /// </summary>
        public enum ReplyTo
        {
            Question = 0,
            Message = 1,
        }
    }
}
