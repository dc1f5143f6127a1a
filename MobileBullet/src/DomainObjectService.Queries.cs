using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using Peltadex.Mobile;
using Peltadex.Mobile.Sqlite;
using ZenraRix;
using Exception = System.Exception;

namespace MobileBullet
{
    internal partial class DomainObjectService : IDisposable, IInstanceId
    {
        public System.Collections.IEnumerable ReduceToLatest(System.Collections.IEnumerable server_objects, System.Collections.IEnumerable pending_objects)
        {
            var list_svr = (server_objects != null)
                ? server_objects.Cast<MobileBaseData>().ToList()
                : new List<MobileBaseData>();

            List<IPendingData> list_pnd;
            
            if (pending_objects == null || 0 == (list_pnd = pending_objects.Cast<IPendingData>().ToList()).Count())
            {
                return list_svr;
            }

            for (var idxOuter = list_pnd.Count; idxOuter-- != 0; )
            {
                for (var idxInner = idxOuter; idxInner-- != 0; )
                {
                    if (IPending.Supersedes(list_pnd[idxOuter], list_pnd[idxInner]))
                    {
                        list_pnd.RemoveAt(idxInner);
                        break;
                    }

                    if (IPending.Supersedes(list_pnd[idxInner], list_pnd[idxOuter]))
                    {
                        list_pnd.RemoveAt(idxOuter);
                        break;
                    }
                }
            }

            // prune server objects based on pending objects 		
            var hasSvrAssignedId = false;

            for (var idx = 0; idx != list_pnd.Count && !hasSvrAssignedId; ++idx)
            {
                hasSvrAssignedId = list_pnd[idx].SvrAssignedId.HasValue;
            }

            if (hasSvrAssignedId)
            {
                for (var idxSvr = list_svr.Count; idxSvr-- != 0; )
                {
                    for (var idxPen = list_pnd.Count; idxPen-- != 0; )
                    {
                        if (list_pnd[idxPen].SvrAssignedId == list_svr[idxSvr].Id)
                        {
                            if (IPending.Supersedes(list_pnd[idxPen], list_svr[idxSvr]))
                            {
                                list_svr.RemoveAt(idxSvr);
                                break;
                            }
                            else
                            {
                                list_pnd.RemoveAt(idxPen);
                                break;
                            }
                        }
                    }
                }
            }

            // if msg / ppm author equals, and text equals we remove pending object
            // This is for legacy interop and won't be needed when we have x -> pending replaced by x / pending

            var sendingMessages = list_pnd
                .Where(x => x.PendingDataType == IPending.PendingDataType.NewEntity && x.SendState == IPending.SendState.Sending)
                .ToList();

            foreach (var pnd in sendingMessages)
            {
                var pm = pnd as PendingMessage;
                if (pm != null)
                {
                    foreach (var msg in list_svr.Cast<MobileMessage>())
                    {
                        if (pm.AuthorId == msg.AuthorId && pm.Body == msg.Body)
                        {
                            list_pnd.Remove(pnd);
                        }
                    }
                }

                var ppm = pnd as PendingPrivateMessage;
                if (ppm != null)
                {
                    foreach (var msg in list_svr.Cast<MobilePrivateMessage>())
                    {
                        if (ppm.AuthorId == msg.AuthorId && ppm.Body == msg.Body)
                        {
                            list_pnd.Remove(pnd);
                        }
                    }
                }

                var pfv = pnd as PendingProfileFieldValue;
                if (pfv != null)
                {
                    foreach (var profileFieldValue in list_svr.Cast<MobileProfileFieldValue>())
                    {
                        if (pfv.ProfileFieldId == profileFieldValue.ProfileFieldId)
                        {
                            list_pnd.Remove(pnd);
                        }
                    }
                }
            }

            list_svr.AddRange(list_pnd.Cast<MobileBaseData>());
            return list_svr;
        }


        public IEnumerable<TDOMType> ReduceToLatest<TDOMType>(System.Collections.IEnumerable server_objects, System.Collections.IEnumerable pending_objects)
        {
            return ReduceToLatest(server_objects, pending_objects).Cast<TDOMType>();
        }


        public List<MobileQuestion> GetVisibleQuestions()
        {
            return m_CachedVisibleQuestions ?? (m_CachedVisibleQuestions = DoGetVisibleQuestions());
        }


        public List<MobileQuestion> GetAnswerableVisibleQuestions()
        {
            return m_CachedAnswerableVisibleQuestions ?? (m_CachedAnswerableVisibleQuestions = DoGetVisibleQuestions(onlyAnswerable: true));
        }


        private List<MobileQuestion> DoGetVisibleQuestions(bool onlyAnswerable = false)
        {
            if (CurrentBoard == null)
            {
                throw new System.Exception("Shouldn't be calling GetVisibleQuestions() when there isn't a board");
            }
            var boardId = CurrentBoard.Id;

            var now = DateTimeOffset.UtcNow;
            string sql = Sqlite.Sql("select q.* from ", m_db_board.TableMetaData<MobileQuestion>().Name, " as q, ", m_db_board.TableMetaData<MobileSection>().Name, " as s"
                , " where q.", Util<MobileQuestion>.MemberName(x => x.SectionId),   " == s.", Util<MobileSection>.MemberName(x => x.Id)
                , " and q.", Util<MobileQuestion>.MemberName(x => x.BoardId),       " == ?"
                , " and s.", Util<MobileSection>.MemberName(x => x.BoardId),        " == ?"
                , " and q.", Util<MobileQuestion>.MemberName(x => x.Visible),       " == 1"
                , " and ", Util<MobileQuestion>.MemberName(x => x.PublishDateSetOnQuestion),    " <= ?"
                , onlyAnswerable ? " and " : " and (" + Util<MobileQuestion>.MemberName(x => x.HiddenWhenEnded) + " == 0 or " 
                , Util<MobileQuestion>.MemberName(x=>x.EndDateSetOnQuestion),                   "  > ?"
                , !onlyAnswerable ? ")" : " and " + Util<MobileQuestion>.MemberName(x => x.IsAnswered) + " == 0"
                , " order by s.", Util<MobileSection>.MemberName(x => x.Position),  ", q.",  Util<MobileQuestion>.MemberName(x => x.Position));
            return m_db_board.EnumRows<MobileQuestion>(sql, new object[] { boardId, boardId, now, now }).ToList();
        }


        public int CountAnswerableVisibleQuestions()
        {
            return GetAnswerableVisibleQuestions().Count;
        }


        public IEnumerable<MobileMessage> GetMessages(int questionId)
        {
            return GetWhere<MobileMessage>(x => x.QuestionId == questionId);
        }


        public IEnumerable<MobileMessage> ThreadAndSortMessages(IEnumerable<MobileMessage> msgs, Func<MobileMessage, bool> threadRootPredicate = null)
        {
            // first thread messages so all messages that aren't off the root have indentation of 1

            var allMessages = msgs.ToListFast();
            var ret = new List<MobileMessage>(allMessages.Count);

            var nonRootMessages = new Dictionary<int?, List<MobileMessage>>();
            foreach (var msg in allMessages)
            {
                if (!msg.ParentId.HasValue)
                {
                    if (threadRootPredicate == null || threadRootPredicate(msg))
                    {
                        ret.Add(msg);
                    }
                    continue;
                }
                nonRootMessages.GetOrAdd(msg.ParentId).Add(msg);
            }


            Func<MobileMessage, MobileMessage, int> MsgOrder = (MobileMessage lhs, MobileMessage rhs) => {
                var lhsPnd = lhs as IPendingDataCore;
                var lhsIsPending = lhsPnd != null && IPending.IsUnsent(lhsPnd);
                var rhsPnd = rhs as IPendingDataCore;
                var rhsIsPending = rhsPnd != null && IPending.IsUnsent(rhsPnd);

                if (lhsIsPending && rhsIsPending)
                {
                    return lhsPnd.CreationOrderId.CompareTo(rhsPnd.CreationOrderId);
                }
                if (lhsIsPending)
                {
                    return 1;
                }
                if (rhsIsPending)
                {
                    return -1;
                }
                return lhs.CreatedOn.CompareTo(rhs.CreatedOn);
            };

            ret.Sort((lhs, rhs) => -MsgOrder(lhs, rhs));


            // insert the children of each message directly after it

            for (var ptRoot = 0; ptRoot != ret.Count; ++ptRoot)
            {
                var msg = ret[ptRoot];

                var msgId = msg.IsPending ? ((IPendingData)msg).SvrAssignedId : msg.Id;

                List<MobileMessage> children;
                if (msgId != null && nonRootMessages.TryGetValue(msgId, out children))
                {
                    ret.InsertRange(ptRoot + 1, children);
                }
            }

            if (ret.Count != 0) { 
                // add all non root elements and sort by creation order, but in ret, they will be sorted by depth

                for (var ptRoot = 0; ptRoot < ret.Count - 1;)
                {
                    ++ptRoot;

                    var ptEnd = ret.FindIndex(ptRoot, ret.Count - ptRoot, x => !x.ParentId.HasValue);
                    if (ptEnd == -1)
                    {
                        ptEnd = ret.Count;
                    }

                    ret.Sort(ptRoot, ptEnd - ptRoot, Comparer<MobileMessage>.Create((lhs, rhs) => MsgOrder(lhs, rhs)));
                    ptRoot = ptEnd;
                }
            }

            return ret;
        }


        public IEnumerable<MobileMessage> GetVisibleMessages(int questionId)
        {
            if (m_CachedVisibleMessagesQuestionId != questionId || m_CachedVisibleMessages == null)
            {

                    var question = Get<MobileQuestion>(questionId);
                    MobileBoardParticipant participant = this.CurrentBoardParticipant;


                    // can't see it if you're if you're a participant and answers are hidden

                    if (question.AnswerTypeId == AnswerTypes.Poll)
                    {
                        return new List<MobileMessage>(0);
                    }

                    if (participant.RoleId == RoleTypes.Respondent 
                     && ZenraRix.IQuestionExtns.AccessType(question) == AccessTypes.Restricted
                     && !question.IsAnswered)
                    {
                        return new List<MobileMessage>(0);
                    }

                    var all = GetMessages(questionId);

                    if (participant.RoleId == RoleTypes.Respondent)
                    {
                        all = all.Where(m => !m.IsObserverComment && !m.Censored);
                    }

                    List<MobileMessage> ret = (participant.RoleId == RoleTypes.Respondent 
                                           && ZenraRix.IQuestionExtns.AccessType(question) == AccessTypes.Closed)
                            ? ThreadAndSortMessages(all, m => m.AuthorId == participant.ParticipantId).ToListFast()
                            : ThreadAndSortMessages(all).ToListFast();

                    m_CachedVisibleMessages = ret;
                    m_CachedVisibleMessagesQuestionId = questionId;
            }

            return m_CachedVisibleMessages;
        }


        public IEnumerable<MobilePrivateMessage> GetPrivateMessages()
        {
            if (m_CachedPrivateMessages == null)
            {
                if (CurrentBoard == null)
                {
                    throw new System.Exception("Shouldn't be calling GetPrivateMessages() when there isn't a board");
                }
                var boardId = CurrentBoard.Id;
                var ordered = GetWhere<MobilePrivateMessage>(x => x.BoardId == boardId)
                    .Where(pm => !pm.IsSystemPM)
                    .OrderByDescending(x => x.CreatedOn);
                m_CachedPrivateMessages = ordered.ToList();
            }

            return m_CachedPrivateMessages;
        }

        public IEnumerable<MobileNotification> GetNotifications()
        {
            if (m_CachedNotifications == null)
            {
                if (CurrentBoard == null)
                {
                    throw new System.Exception("Shouldn't be calling GetPrivateMessages() when there isn't a board");
                }
                var boardId = CurrentBoard.Id;
                var ordered = GetWhere<MobilePrivateMessage>(x => x.BoardId == boardId)
                    .Where(pm => pm.IsSystemPM)
                    .OrderByDescending(x => x.CreatedOn);

                m_CachedNotifications = new List<MobileNotification>();
                foreach (var pm in ordered)
                {
                    try
                    {
                        m_CachedNotifications.Add(new MobileNotification(pm));
                    }
                    catch (KeyNotFoundException)
                    {
                        Peltadex.Mobile.Log.Debug(this, "Ignoring private message notification {0}, body={1}".Fmt(pm.Id, pm.Body));
                    }
                    catch (Exception e)
                    {
                        Peltadex.Mobile.Log.Exception(this, "Notification ignored due to exception. {0}, body={1}".Fmt(pm.Id, pm.Body), e);
                    }

                }
            }

            return m_CachedNotifications;
        }

        public IEnumerable<MobileAttachment> GetAttachmentsForQuestion(int questionId)
        {
            return GetWhere<MobileAttachment>(x => x.AttachedTo == AttachTarget.Question && x.AttachTargetId == questionId);
        }

        public IEnumerable<MobileAttachment> GetAttachmentsForMessage(MobileMessage message)
        {
            var pendingMsg = message as PendingMessage;
            if (pendingMsg == null)
            {
                return ReduceToLatest<MobileAttachment>(
                    server_objects: m_db_board
                        .Table<MobileAttachment>()
                        .Where(x => x.AttachedTo == AttachTarget.Message && x.AttachTargetId == message.Id),
                    pending_objects: m_db_board
                        .Table<PendingAttachment>()
                        .Where(x => x.AttachedTo == AttachTarget.Message && x.AttachTargetId == message.Id && x.SendState != IPending.SendState.SendFailed)
                    );
            }

            switch (pendingMsg.PendingDataType)
            {
                case IPending.PendingDataType.NewEntity:
                    return ReduceToLatest<MobileAttachment>(
                        server_objects: null,
                        pending_objects: m_db_board
                            .Table<PendingAttachment>()
                            .Where(x => x.AttachedTo == AttachTarget.PendingMessage && x.AttachTargetId == message.Id && x.SendState != IPending.SendState.SendFailed)
                        );
                case IPending.PendingDataType.UpdateToServer:
                    return ReduceToLatest<MobileAttachment>(
                        server_objects: m_db_board
                            .Table<MobileAttachment>()
                            .Where(x => x.AttachedTo == AttachTarget.Message && x.AttachTargetId == pendingMsg.SvrAssignedId.Value),
                        pending_objects: m_db_board
                            .Table<PendingAttachment>()
                            .Where(x => x.AttachedTo == AttachTarget.Message && x.AttachTargetId == pendingMsg.SvrAssignedId.Value && x.SendState != IPending.SendState.SendFailed)
                        );
                case IPending.PendingDataType.UpdateToPending:
                    return ReduceToLatest<MobileAttachment>(
                        server_objects: null,
                        pending_objects: m_db_board
                            .Table<PendingAttachment>()
                            .Where(x => x.AttachedTo == AttachTarget.PendingMessage && x.AttachTargetId == message.Id && x.SendState != IPending.SendState.SendFailed)
                        );
                default:
                    throw new System.Exception("unknown pending message type");
            }
        }


        public bool HasEditableProfileData
        {
            get { 
                if (CurrentProject == null)
                {
                    throw new System.Exception("Shouldn't be querying for profile fields when there is no project");
                }
            
                return GetProfileFields().Any() || CurrentProject.ProfileImagesVisibility == ProfileFieldVisibilitySettings.Everyone;
            }
        }

        public int GetProfileCompletenessPC()
        {
            if (CurrentBoard == null)
            {
                return 0;
            }

            var totalFields = m_db_board.Table<MobileProfileField>().Count();
            var completedFields = GetProfileFieldValues().Count(pfv => pfv.HasValue());

            if (CurrentProject.ProfileImagesVisibility == ProfileFieldVisibilitySettings.Everyone)
            {
                totalFields++;
                if (CurrentParticipant.HasUserProfilePic() || m_db_board.Find<PendingParticipantThumbnail>(CurrentParticipant.Id) != null)
                {
                    completedFields++;
                }
            }

            if (totalFields == 0)
            {
                return 100;
            }

            return completedFields * 100 / totalFields;
        }


        public IEnumerable<MobileProfileField> GetProfileFields()
        {
            return m_db_board.Table<MobileProfileField>();
        }


        public IEnumerable<MobileProfileFieldValue> GetProfileFieldValues()
        {
            return GetProfileFieldValues(CurrentParticipant);
        }

        public IEnumerable<MobileProfileFieldValue> GetProfileFieldValues(MobileParticipant participant)
        {
            if (CurrentBoard == null)
            {
                throw new System.Exception("Shouldn't be calling GetProfileFieldValues() when there isn't a board");
            }

            return GetWhere<MobileProfileFieldValue>(x => x.ParticipantId == participant.Id);
        }


        public MobileProfileFieldValue FindProfileFieldValue(int fieldId)
        {
            if (CurrentBoard == null)
            {
                throw new System.Exception("Shouldn't be calling GetProfileFieldValues() when there isn't a board");
            }
            return GetWhere<MobileProfileFieldValue>(x => x.ProfileFieldId == fieldId && x.ParticipantId == CurrentParticipant.Id).FirstOrDefault();
        }


        public bool CurrentUserProfilePicPending
        {
            get { return m_db_board.Find<PendingParticipantThumbnail>(CurrentParticipant.Id) != null; }
        }


        public int UnreadConversationsCount
        {
            get {

                if (CurrentBoard == null || CurrentParticipant == null || SystemUserParticipant == null)
                {
                    // this happens during logout
                    return 0;
                }
                var participantRowId = CurrentParticipant.Id;
                var systemUserRowId = SystemUserParticipant.Id;

                string sql = Sqlite.Sql("select pm.* from ", m_db_board.TableMetaData<MobilePrivateMessage>().Name, " as pm, ", m_db_board.TableMetaData<MobileCommunicationRecipient>().Name, " as cr"
                    , " where pm.", Util<MobilePrivateMessage>.MemberName(x => x.AuthorId),        " != ?"
                    , " and pm.", Util<MobilePrivateMessage>.MemberName(x => x.DeletedOn),         " is null"
                    , " and pm.", Util<MobilePrivateMessage>.MemberName(x => x.Id),                " == cr.", Util<MobileCommunicationRecipient>.MemberName(x => x.CommunicationId)
                    , " and cr.", Util<MobileCommunicationRecipient>.MemberName(x => x.ParticipantId),      " == ?"
                    , " and cr.", Util<MobileCommunicationRecipient>.MemberName(x => x.HasRead),            " == 0");
                
                var pms = m_db_board.EnumRows<MobilePrivateMessage>(sql, new object[] { systemUserRowId, participantRowId }).ToList();

                var authorIds = new HashSet<int>();
                foreach (var pm in pms)
                {
                    authorIds.Add(pm.AuthorId);
                }
                return authorIds.Count;
            }
        }
    }
}
