/*
 * Drives a question page rendered in a web view: the rows are the question header followed by each
 * visible message, and they are turned into HTML. The constructor reuses or creates the editable
 * message, builds the nav bar and the question bottom bar, and registers link handlers, including
 * poll option selection. For non-observers, it records the previous view and queues a new viewed
 * record. Scrolling to a target message happens only until the web view first finishes loading,
 * which is tracked with a NavTarget parameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Peltadex.Mobile;
using ZenraRix;
using System.Linq.Expressions;
using System.Text;
using Action = System.Action;

namespace MobileBullet
{
    public sealed class QuestionViewModel : ModelBaseWithWebView
    {
        #region Private Fields
        
        /// <summary>
        /// This NavTarget parameter is set after the first load so that later renders do not scroll
        /// to the target again.
        /// </summary>
        private const string NavTargetParam_ScrollToTargetDone = "ScrollToTargetDone";
        
        readonly EditableMessage m_EditableMessage;
        readonly int m_QuestionId;
        /// <summary>
        /// This also stays null for observers, because the constructor assigns it only for other
        /// roles.
        /// </summary>
        readonly MobileQuestionViewed m_LastViewed; // null if not yet viewed
        
        #endregion Private Fields
        
        #region Constructor

        public QuestionViewModel(IViewWithWebView ownerView)
            : base(ownerView)
        {
            m_QuestionId = NavTarget.QuestionId;
            // A message already carried by NavTarget is reused, so its in-progress content is
            // kept. Otherwise a new one is created and written back to NavTarget.
            m_EditableMessage = (NavTarget.HasParm<EditableMessage>(x => x.EditableMessage)
                ? NavTarget.EditableMessage
                : new EditableMessage(this.Question));
            NavTarget.EditableMessage = m_EditableMessage;

            var barParts = NavBarSubModel.AdjustPartsForRole(NavBarSubModel.Part.HomeView, GlobalState.DOS.CurrentParticipant.ProjectRoleId);
            this.NavBarModel = new NavBarSubModel(this, barParts);         
                   
            this.BottomBarModel = new QuestionBottomBarSubModel( this, m_QuestionId, m_EditableMessage);

            // Each model change resets the profile picture cache before the page re-renders.
            this.ModelChanged += (s,a) => { HtmlUtil.ProfilePicCache.Reset(); };
            AddLinkHandler(HtmlLinkHandlers.HandleMessageLink);
            AddLinkHandler(HtmlLinkHandlers.HandleAttachmentLink);
            AddLinkHandler(HtmlLinkHandlers.HandlePollOptionLink(PollOptionSelected));
            
            // Student must view the question before model things it has been viewed.
            // Might want to do this on a failure to post timer as well.
            if (GlobalState.DOS.CurrentParticipant.ProjectRoleId != RoleTypes.Observer)
            {
                // The last view is read before the new viewed record is queued, so CacheRows marks
                // messages as new relative to the earlier visit.
                m_LastViewed = GlobalState.DOS.QuestionLastViewed(m_QuestionId);
                GlobalState.DOS.AddPendingQuestionViewed(new PendingQuestionViewed
                {
                    ParticipantId = GlobalState.DOS.CurrentParticipant.Id,
                    QuestionId = m_QuestionId,
                    RoleId = GlobalState.DOS.CurrentParticipant.ProjectRoleId,
                    LastAccessTime = DateTimeOffset.UtcNow
                });
            }
            
        }
        #endregion Constructor
        
        #region Methods

        public override string ViewDescription 
        {
            get { return "QuestionView: qid={0}".Fmt(m_QuestionId); }
        }

        protected override MBBoardState ImplicitBoardState
        {
            get { return MBBoardState.BoardIsVisible; }
        }

        protected override bool CheckPrerequisites()
        {
            // The checks short-circuit: the question is confirmed with Find before Question, which
            // uses Get, is read for its section id.
            return base.CheckPrerequisites()  &&
                m_EditableMessage.CheckPrerequisites()  &&
                GlobalState.DOS.Find<MobileQuestion>(m_QuestionId) != null  &&
                GlobalState.DOS.Find<MobileSection>(this.Question.SectionId) != null;
        }

        public BottomBarSubModel BottomBarModel { get; private set; }

        public bool DisplayLoadingSpinner
        {
            get
            {
                // The spinner appears only for non-information questions that are answered or
                // open-access, have no visible messages, and have a data update running.
                if( this.Question.AnswerTypeId != AnswerTypes.Information  &&
                    ( this.Question.IsAnswered  ||  IQuestionExtns.AccessType(Question) == AccessTypes.Open ) )
                {
                    if (!VisibleMessages.Any())
                        return GlobalState.DOS.UpdateInProgress();
                }

                return false;
            }
        }

        public void UserHasViewedQuestion()
        {
            // If the question has not yet been answered and the user is responsible for it, create an empty unsent
            // message.  The unsent empty message has the purpose of generating a Qualtrics URL. That is done here,
            // because knowing the student has seen the question is a pre-requisite for getting the URL.
            if(Question.AnswerTypeId == AnswerTypes.Information  &&  !Question.IsAnswered  &&
               GlobalState.DOS.CurrentParticipant.ProjectRoleId == RoleTypes.Respondent)
            {
                // Discarding first drops any draft, so the posted placeholder message carries only
                // the single-space body.
                m_EditableMessage.Discard();
                m_EditableMessage.ComposeAnswer();
                m_EditableMessage.Body = " ";
                m_EditableMessage.Post(View);
            }
            
            // UserHasViewedQuestion must be called rather than over-reaching to a Cache call so
            // that informational access questions with no answer controls become marked as viewed.
            if(!Question.IsAnswerableOnMobile())
            {
                // The flag is set on the local object and also persisted through DOS.
                Question.UnanswerableViewed = true;
                GlobalState.DOS.SetQuestionUnanswerableViewed(Question);
            }
        }
        
        protected override void RenderHtml(StringBuilder html, Vector2 scrollPosition)
        {
            try
            {
                // Scrolling is done only until WebViewHasFinishedLoading sets the parameter.
                var doScrolling = !NavTarget.HasParm(NavTargetParam_ScrollToTargetDone);
                var targetMessageId = NavTarget.HasParm<int>(x => x.TargetMessageId) ? NavTarget.TargetMessageId : (int?) null;
                var pollOptionIds = m_EditableMessage.PollOptionIds;
                // Rows[0] must be the question row, which CacheRows adds first. Every later row is
                // cast to ICommentReplyRow, and the cast throws if any row is not one.
                HtmlUtil.RenderQuestion(html, (IQuestionHeaderRow)Rows[0], Rows.Skip(1).Cast<ICommentReplyRow>(), targetMessageId, doScrolling, pollOptionIds, scrollPosition);
            }
            catch (Exception e)
            {
                Log.Exception(this,
                              "Error generating HTML content for Question {0}".Fmt(m_QuestionId),
                              e);
                // The exception is logged with the question id and then rethrown unchanged.
                throw;
            }
        }
        
        void PollOptionSelected(int pollOptionId, bool state)
        {
            Log.Debug(this, "Poll option {0} {1}".Fmt(pollOptionId, state ? "selected" : "deselected"));
            if (state)
                m_EditableMessage.AddPollOptionId(pollOptionId);
            else
                m_EditableMessage.RemovePollOptionId(pollOptionId);
            
            // The HTML is rebuilt so the page reflects the changed poll selection.
            InvalidateHtml();
        }

        IEnumerable<MobileMessage> VisibleMessages
        {
            get { return GlobalState.DOS.GetVisibleMessages( m_QuestionId) ; }
        }

        public override int RowTypeCount
        {
            // There are two row types: the question row and the message row.
            get { return 2; }
        }

        protected override List<IRowBase> CacheRows()
        {
            int? targetMessageId = NavTarget.HasParm<int>(x => x.TargetMessageId) ? NavTarget.TargetMessageId : (int?) null;
            // With no earlier view, messages are compared against Constants.SqlMaxTime.
            var lastViewed = (m_LastViewed != null   ?   m_LastViewed.LastAccessTime   :   Constants.SqlMaxTime);
            var rows = new List<IRowBase>();
            rows.Add(new MobileQuestionRow(this, this.Question));
            foreach (var message in VisibleMessages)
            {
                // A message counts as new when it was created after the last view and was not
                // written by the current user.
                bool isNew = message.CreatedOn > lastViewed  &&  !message.AuthoredByUser;
                var row = new MobileMessageRow(this, message, message.Id == targetMessageId, isNew);
                rows.Add(row);
            }
            return rows;
        }

        public override bool IsTypeOfInterest(Type type)
        {
            // Changes to any of these six types can affect this page's rows or bars.
            return type == typeof(MobileSection) || type == typeof(MobileQuestion) || type == typeof(QuestionVisibility) 
                || type == typeof(MobileMessage) || type == typeof(MobileAttachment) || type == typeof(MobilePollOptionResponse);
        }
        
        public override void WebViewHasFinishedLoading()
        {
            // After the first load, later renders skip scrolling to the target message.
            NavTarget.SetParm(NavTargetParam_ScrollToTargetDone, true);
        }
        
        #endregion Methods

        #region Properties

        MobileQuestion Question
        {
            // Each read fetches the question from DOS again rather than holding a reference.
            get { return GlobalState.DOS.Get<MobileQuestion>( m_QuestionId); }
        }

        #endregion Properties
    }
}
