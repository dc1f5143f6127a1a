/*
 * Holds the shared logic for a screen's bottom bar: it wraps one editable message, declares which
 * controls the bar can hold in Parts, and caches the controls shown now in Visibility, which each
 * subclass computes in CalculateVisibility. The cache goes stale when the containing model changes
 * or when the editable message changes. A message change also raises VisibilityChanged. Handlers
 * for the message's ModelChanged and OnPost events are attached only while the containing model is
 * activated. ActionSend posts the message and then raises the containing model's change event,
 * which in turn marks the visibility cache stale.
 */
using System;
using ZenraRix;
using System.Collections.Generic;

namespace MobileBullet
{
    public abstract class BottomBarSubModel : ISubModel
    {
        #region Private Fields
        protected readonly IEditableMessage m_EditableMessage;
        /// <summary>
        /// Each single control is one bit, and the named bars combine them. For example,
        /// ResponseBar = 1|2|4 = 7, CommentBar = 16|8|32 = 56, and QuestionView = 63.
        /// CommentReplyView has the same bits as CommentBar, and ConversationView is 48.
        /// </summary>
        [Flags]
        public enum Part
        {
            None=0,
            CheckMark=1<<0,
            ResponseText=1<<1,
            NextBtn=1<<2,
            AttachmentsBtn=1<<3,
            CommentText=1<<4,
            SendBtn = 1<<5,
            ResponseBar = CheckMark | ResponseText |NextBtn,
            CommentBar = CommentText | AttachmentsBtn | SendBtn,
            QuestionView = ResponseBar | CommentBar,
            CommentReplyView = CommentText|SendBtn|AttachmentsBtn,
            ConversationView = CommentText|SendBtn,
        };
        #endregion
        #region Contstructor and parent access
        protected BottomBarSubModel(ModelBase containingModel, IEditableMessage editableMessage)
        {
            this.ContainingModel = containingModel;
            m_EditableMessage = editableMessage;
            
            // Attach and detach must stay paired, so that an inactive model gets no message events
            // and no handler is added twice.
            ContainingModel.ModelActivationChanged += (s,a) => {
                if (a.Activated) {
                    m_EditableMessage.ModelChanged += HandleEditableMessageChanged;
                    m_EditableMessage.OnPost += HandleEditableMessagePosted;
                } else {
                    m_EditableMessage.ModelChanged -= HandleEditableMessageChanged;
                    m_EditableMessage.OnPost -= HandleEditableMessagePosted;
                }
            };
            
            // This only marks the cache stale; the next read of Visibility recomputes it, and
            // VisibilityChanged is not raised here.
            this.ContainingModel.ModelChanged += (s,a) => {
                this.m_VisibilityValid = false;
            };
        }

        public ModelBase ContainingModel { get; private set; }
        public bool RTL { get { return ContainingModel.RTL; } }
        internal Nav Nav { get { return ContainingModel.Nav; } }
        
        /// <summary>
        /// These are the controls a subclass declares for its bar, set in its constructor.
        /// Visibility holds the ones shown at the moment.
        /// </summary>
        public Part Parts
        {
            get;
            protected set;
        }
        
        bool m_VisibilityValid = false;
        Part m_Visibility;
        /// <summary>
        /// The value is computed once and then reused until m_VisibilityValid is cleared by a model
        /// change or by RaiseVisibilityChanged.
        /// </summary>
        public Part Visibility
        {
            get
            {
                if(m_VisibilityValid)
                    return m_Visibility;
                
                m_Visibility = CalculateVisibility();
                m_VisibilityValid = true;
                return m_Visibility;
            }
        }
        protected abstract Part CalculateVisibility();

        public event EventHandler VisibilityChanged;
        /// <summary>
        /// The cache is cleared before subscribers are told, so any handler that reads Visibility
        /// gets a freshly computed value.
        /// </summary>
        protected void RaiseVisibilityChanged()
        {
            m_VisibilityValid = false;
            if(VisibilityChanged != null) VisibilityChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Control fields
        public string CommentBarText { get { return m_EditableMessage.Body; } }
        public virtual string CommentBarHintText { get { return Localized.TypeComment; } }
        public virtual string ResponseBarText { get { return ""; } }
        
        public string LabelSend { get { return Localized.SendButtonLabel; } }
        public string LabelNext { get { return Localized.NextButtonLabel; } }

        public virtual void ActionSend()
        {
            // Tagging the change with BottomBarModel lets listeners tell its source; the
            // constructor's ModelChanged handler also marks visibility stale.
            m_EditableMessage.Post(ContainingModel.View);
            ContainingModel.RaiseModelChangedEvent(EModelChangedEventSource.BottomBarModel);
        }
        public virtual void ActionAttach() { Nav.GoToEditAttachments(ContainingModel.View, m_EditableMessage as EditableMessage); }
        public virtual void ActionNext() {}

        /// <summary>
        /// Text longer than the limit is cut to exactly the limit, and true is returned so the
        /// caller knows the stored body differs from its input. A null text throws on Length.
        /// </summary>
        public bool SetCommentTextReturningIsModified(string text)
        {
            if(text.Length > Constants.MaximumCharactersAllowedInResponse)
            {
                m_EditableMessage.Body = text.Substring(0, Constants.MaximumCharactersAllowedInResponse);
                return true;
            }
            else
            {
                m_EditableMessage.Body = text;
                return false;
            }
        }

        /// <summary>
        /// The hint shows when the body is null or empty.
        /// </summary>
        public bool ShowCommentBarHintText { get { return String.IsNullOrEmpty(CommentBarText); } }
        public bool SendButtonEnabled { get { return m_EditableMessage.SendEnabled; } }

        public int AttachmentCount {
            get { return m_EditableMessage.AttachmentCount; }
        }

        public IEnumerable<string> AttachmentUrls {
            get { return m_EditableMessage.AttachmentUrls; }
        }
        #endregion

        #region Invalidation for lower bar update
        void HandleEditableMessageChanged(object sender, EventArgs args)
        {
            RaiseVisibilityChanged();
        }
        /// <summary>
        /// This hook does nothing here; it runs through OnPost only while the containing model is
        /// activated.
        /// </summary>
        protected virtual void HandleEditableMessagePosted(bool posted)
        {}
        #endregion
    }
}
