/*
 * Builds the bottom bar for one question from the question's state, the participant's role and
 * whether the message can be sent. It chooses between the comment controls (for responding) and
 * the response bar (check mark, submitted text and next button). The flag
 * m_AwaitingQuestionVisibilityUpdate is set after a successful post, and also at construction when
 * nothing is pending. It is cleared once a full data update finishes with no pending messages, and
 * clearing it raises the containing model's change so the bar recomputes. The question and the
 * next question are looked up in GlobalState.DOS on every access.
 */
using System.Linq;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
    public class QuestionBottomBarSubModel : BottomBarSubModel
    {
        #region Fields
        readonly int m_QuestionId;
        bool m_AwaitingQuestionVisibilityUpdate;
        #endregion

        #region Construction

        internal QuestionBottomBarSubModel(ModelBase containingModel, int questionId, EditableMessage editableMessage)
        : base(containingModel, editableMessage)
        {
            m_QuestionId = questionId;
            // The flag starts true only when no PendingMessage items are queued at construction.
            m_AwaitingQuestionVisibilityUpdate = GlobalState.DOS.PendingCount<PendingMessage>(false) == 0;
            this.Parts = Part.QuestionView;
            this.ContainingModel.DataUpdatingProgress += (s,a) => {
                // Only a finished Everything update with nothing pending clears the flag. Updates
                // for other keys, updates still in progress, or updates that leave messages
                // pending all keep it set.
                if(m_AwaitingQuestionVisibilityUpdate && a.Key == UpdateKey.Everything && !a.InProgress && GlobalState.DOS.PendingCount<PendingMessage>(false) == 0) {
                    m_AwaitingQuestionVisibilityUpdate = false;
                    ContainingModel.RaiseModelChangedEvent(EModelChangedEventSource.BottomBarModel);
                }
            };
        }
        #endregion
        
        MobileQuestion Question { get { return GlobalState.DOS.Get<MobileQuestion>(m_QuestionId); } }

        protected override Part CalculateVisibility()
        {
            var question = this.Question;
            var roleId = GlobalState.DOS.CurrentBoardParticipant.RoleId;
            Part parts = Part.None;
            
            // All four conditions must hold: the question is answerable on mobile, it is within
            // its date range, it is unanswered or allows multiple submissions, and the participant
            // is a respondent.
            var isResponsable = question.IsAnswerableOnMobile()  &&  question.CurrentlyWithinStartEndDate()  &&
                ( !question.IsAnswered  ||  question.AllowMultiSubmission )  &&  roleId == RoleTypes.Respondent;
            if(isResponsable)
            {
                parts |= Part.ConversationView;
                if(((EditableMessage)m_EditableMessage).AllowsImageOrVideoOrAudioAttachment)
                    parts |= Part.AttachmentsBtn;
                
                // Poll questions don't need textual responses unless "Yes" is required
                bool isPollQ = question.IsPollQuestion();
                // A poll without a required text answer keeps only SendBtn from ConversationView.
                if( isPollQ &&  !question.RequiresAdditionalTextAnswer)
                    parts &= ~(Part.CommentText | Part.AttachmentsBtn);
            }
            
            // Respondents see the response bar once the question is answered, out of date or
            // viewed as unanswerable, and nothing is ready to send.
            var isAccomplishable = (question.IsAnswered  ||  !question.CurrentlyWithinStartEndDate()  ||  question.UnanswerableViewed)  &&
                !((EditableMessage)m_EditableMessage).SendEnabled  &&
                roleId == RoleTypes.Respondent;
            if(isAccomplishable)
            {
                // For example, an answered non-information question with a next question yields
                // CheckMark|ResponseText|NextBtn = 7, while an answered information question with
                // a next question yields NextBtn alone.
                if( (question.IsAnswered && question.AnswerTypeId != AnswerTypes.Information) || NextQuestion == null)
                    parts |= Part.CheckMark | Part.ResponseText;
                if(NextQuestion != null)
                    parts |= Part.NextBtn;
            }
            
            return parts;
        }

        /// <summary>
        /// Prefers the first available question not yet viewed as unanswerable, falls back to the
        /// first available question, and is null when the list is empty. The list is rebuilt on
        /// each read.
        /// </summary>
        MobileQuestion NextQuestion
        {
            get {
                var availableQuestions = GlobalState.DOS.GetAnswerableVisibleQuestions().ToList();
                var next = availableQuestions.FirstOrDefault(q => !q.UnanswerableViewed);
                if (next == null)
                    next = availableQuestions.FirstOrDefault();
                return next;
            }
        }
        
        #region Command overrides
        public override string CommentBarHintText { get { return this.Question.IsAnswered ? Localized.TypeAnotherComment : base.CommentBarHintText; } }
        public override string ResponseBarText
        {
            get {
                // While awaiting the post-submit update, the submitted text is shown even if no
                // next question exists yet.
                return this.NextQuestion != null || m_AwaitingQuestionVisibilityUpdate  ?  Localized.ResponseSubmitted  :   Localized.ToDosCompleted;
            }
        }
        public override void ActionSend()
        {
            base.ActionSend();
            // For multi-submission questions, a fresh answer is composed after posting so the user
            // can respond again.
            if(Question.AllowMultiSubmission)
                ((EditableMessage)m_EditableMessage).ComposeAnswer();
        }
        public override void ActionAttach() { Nav.GoToEditAttachments(ContainingModel.View, m_EditableMessage as EditableMessage); }
        
        public override void ActionNext()
        {
            // NextBtn is only shown when NextQuestion was non-null at calculation time, but the
            // list can change between that calculation and this call.
            if (NextQuestion == null)
                throw new System.Exception("Should not be navigating to the next question when the ToDo list is empty");
            Nav.GoToQuestion(ContainingModel.View, NextQuestion.Id);
        }
        
        protected override void HandleEditableMessagePosted(bool posted)
        {
            base.HandleEditableMessagePosted(posted);
            // A failed post leaves the flag unchanged.
            if(!posted)
                return;
            m_AwaitingQuestionVisibilityUpdate = true;
        }
        #endregion
    }
    
}
