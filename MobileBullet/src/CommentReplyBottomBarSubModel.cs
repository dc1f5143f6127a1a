/*
 * Two bar variants. The comment reply bar shows comment text and send, plus an attachment button
 * when the message allows media, but only while the message being answered can be edited or
 * replied to; otherwise it shows nothing. The conversation bar always shows its fixed comment text
 * and send controls.
 */
using ZenraRix;

namespace MobileBullet
{
    public class CommentReplyBottomBarSubModel : BottomBarSubModel
    {
        #region Fields
        readonly MobileMessage m_Message;
        #endregion

        #region Construction

        internal CommentReplyBottomBarSubModel(ModelBase containingModel, MobileMessage message, EditableMessage editableMessage)
        : base(containingModel, editableMessage)
        {
            m_Message = message;
            // The attachment button is declared only if the editable message accepts image, video
            // or audio attachments.
            this.Parts = Part.ConversationView | (((EditableMessage)m_EditableMessage).AllowsImageOrVideoOrAudioAttachment ? Part.AttachmentsBtn : Part.None);
        }
        #endregion
        
        protected override Part CalculateVisibility()
        {
            var parts = Part.None;
            // If the message is neither editable nor replyable, None is returned and the whole bar
            // is hidden.
            if(m_Message.IsEditable || m_Message.IsReplyable)
            {
                parts |= Part.ConversationView;
                if(((EditableMessage)m_EditableMessage).AllowsImageOrVideoOrAudioAttachment)
                    parts |= Part.AttachmentsBtn;
            }
            return parts;
        }

        #region Command overrides
        public override string CommentBarHintText
        {
            get {
                // The user's own messages get the edit-note hint instead of the comment hint.
                return m_Message.AuthoredByUser   ?   Localized.EditNote   :   base.CommentBarHintText;
            }
        }
        
        public override void ActionAttach() { Nav.GoToEditAttachments(ContainingModel.View, m_EditableMessage as EditableMessage); }
        #endregion
    }
    
    public class ConversationBottomBarSubModel : BottomBarSubModel
    {
        internal ConversationBottomBarSubModel(ModelBase containingModel, EditablePrivateMessage editableMessage)
        : base(containingModel, editableMessage)
        {
            Parts = Part.ConversationView;
        }
        
        protected override Part CalculateVisibility()
        {
            // Visibility never varies here; it equals the Parts set in the constructor.
            return Parts;
        }
    }
}
