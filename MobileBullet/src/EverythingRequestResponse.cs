/*
 * Returns a full data snapshot to the client in one response: a single project, language and
 * board, plus arrays of related records. Through IGetResponse, callers read the record types from
 * ResultTypes and all records from Results, flattened into one sequence of MobileBaseData.
 * ResultTypes and Results list the record kinds in the same order. The contract uses shortened
 * Name values, so the wire format depends on those names, not on the property names.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using ZenraRix;

namespace MobileBullet
{
    #region Everything Request and Response
    [DataContract(Namespace = "mbws", Name = "EvResp")]
    public class EverythingRequestResponse :
        ResponseBase, IGetResponse
    {
        #region Response Properties
        /// <summary>
        /// Pj, L, B and the other Name values are the element names on the wire. Changing one
        /// breaks clients built against the old name, while renaming only the property does not.
        /// </summary>
        [DataMember(Name = "Pj")]
        public MobileProject Project { get; set; }
        [DataMember(Name = "L")]
        public MobileLanguage Language { get; set; }
        [DataMember(Name = "B")]
        public MobileBoard Board { get; set; }
        [DataMember(Name = "P")]
        public MobileParticipant[] Participants { get; set; }
        [DataMember(Name = "BP")]
        public MobileBoardParticipant[] BoardParticipants { get; set; }
        [DataMember(Name = "PF")]
        public MobileProfileField[] ProfileFields { get; set; }
        [DataMember(Name = "PFN")]
        public MobileProfileFieldName[] ProfileFieldNames { get; set; }
        [DataMember(Name = "PFV")]
        public MobileProfileFieldValue[] ProfileFieldValues { get; set; }
        [DataMember(Name = "PFO")]
        public MobileProfileFieldOption[] ProfileFieldOptions { get; set; }
        [DataMember(Name = "PFON")]
        public MobileProfileFieldOptionName[] ProfileFieldOptionNames { get; set; }
        [DataMember(Name = "S")]
        public MobileSection[] Sections { get; set; }
        [DataMember(Name = "Q")]
        public MobileQuestion[] Questions { get; set; }
        [DataMember(Name = "M")]
        public MobileMessage[] Messages { get; set; }
        [DataMember(Name = "A")]
        public MobileAttachment[] Attachments { get; set; }
        [DataMember(Name = "PO")]
        public MobilePollOption[] PollOptions { get; set; }
        [DataMember(Name = "POR")]
        public MobilePollOptionResponse[] PollOptionResponses { get; set; }
        [DataMember(Name = "PM")]
        public MobilePrivateMessage[] PrivateMessages { get; set; }
        [DataMember(Name = "CR")]
        public MobileCommunicationRecipient[] CommunicationRecipients { get; set; }
        [DataMember(Name = "MQV")]
        public MobileQuestionViewed[] QuestionViewed { get; set; }
        /// <summary>
        /// VisibleQuestionIds is serialized but appears in neither ResultTypes nor Results, because
        /// its elements are plain ints and not MobileBaseData records.
        /// </summary>
        [DataMember(Name = "Vis")]
        public int[] VisibleQuestionIds { get; set; }
        #endregion Response Properties

        #region POCO
        /// <summary>
        /// Get the expected result types.
        /// </summary>
        /// <value>The result types.</value>
        public static IEnumerable<Type> ResultTypes 
        {
            // This is an iterator, so each enumeration yields the same nineteen types again. They
            // come in the order Results emits records, from MobileProject first to
            // MobileQuestionViewed last.
            get
            {
                yield return typeof(MobileProject);
                yield return typeof(MobileLanguage);
                yield return typeof(MobileBoard);
                yield return typeof(MobileParticipant);
                yield return typeof(MobileBoardParticipant);
                yield return typeof(MobileProfileField);
                yield return typeof(MobileProfileFieldName);
                yield return typeof(MobileProfileFieldValue);
                yield return typeof(MobileProfileFieldOption);
                yield return typeof(MobileProfileFieldOptionName);
                yield return typeof(MobileSection);
                yield return typeof(MobileQuestion);
                yield return typeof(MobileMessage);
                yield return typeof(MobileAttachment);
                yield return typeof(MobilePollOption);
                yield return typeof(MobilePollOptionResponse);
                yield return typeof(MobilePrivateMessage);
                yield return typeof(MobileCommunicationRecipient);
                yield return typeof(MobileQuestionViewed);
            }
        }
        #endregion POCO

        #region IGetResponse Implementation
        /// <summary>
        /// This explicit interface member forwards to the static list. The types can therefore be
        /// read from the class without an instance, and also through an IGetResponse reference.
        /// </summary>
        IEnumerable<Type> IGetResponse.ResultTypes 
        {
            get
            {
                return ResultTypes;
            }
        }

        /// <summary>
        /// Gets an enumeration of all results.
        /// </summary>
        /// <value>The results.</value>
        public IEnumerable<MobileBaseData> Results 
        {
            // This is a lazy iterator: nothing is read until enumeration starts, and each pass
            // reads the current property values. Single objects come first, then each array's
            // items in array order. Example: with Project set, Language and Board null, two
            // Participants and every other array empty, it yields three records: the project, then
            // the two participants.
            get
            {
                // The null checks matter because DataContractSerializer does not run constructors.
                // A member missing from a received message therefore stays null instead of
                // becoming an empty array. A null element inside a non-null array is still
                // yielded.
                if (Project != null)
                    yield return Project;

                if (Language != null)
                    yield return Language;

                if (Board != null)
                    yield return Board;

                if( Participants != null)
                {
                    foreach(MobileParticipant participant in Participants)
                        yield return participant;
                }

                if( BoardParticipants != null )
                {
                    foreach(MobileBoardParticipant boardParticipant in BoardParticipants)
                        yield return boardParticipant;
                }

                if( ProfileFields != null )
                {
                    foreach(MobileProfileField profileField in ProfileFields)
                        yield return profileField;
                }

                if( ProfileFieldNames != null )
                {
                    foreach(MobileProfileFieldName profileFieldName in ProfileFieldNames)
                        yield return profileFieldName;
                }

                if( ProfileFieldValues != null )
                {
                    foreach (MobileProfileFieldValue profileFieldValue in ProfileFieldValues)
                        yield return profileFieldValue;
                }

                if( ProfileFieldOptions != null )
                {
                    foreach(MobileProfileFieldOption profileFieldOption in ProfileFieldOptions)
                        yield return profileFieldOption;
                }

                if( ProfileFieldOptionNames != null )
                {
                    foreach(MobileProfileFieldOptionName profileFieldOptionName in ProfileFieldOptionNames)
                        yield return profileFieldOptionName;
                }

                if( Sections != null )
                {
                    foreach(MobileSection section in Sections)
                        yield return section;
                }

                if( Questions != null )
                {
                    foreach(MobileQuestion question in Questions)
                        yield return question;
                }

                if (Messages != null)
                {
                    foreach (MobileMessage message in Messages)
                        yield return message;
                }

                if (Attachments != null)
                {
                    foreach (MobileAttachment attachment in Attachments)
                        yield return attachment;
                }

                if (PollOptions != null)
                {
                    foreach (MobilePollOption pollOption in PollOptions)
                        yield return pollOption;
                }

                if (PollOptionResponses != null)
                {
                    foreach (MobilePollOptionResponse pollOptionResponse in PollOptionResponses)
                        yield return pollOptionResponse;
                }

                if (PrivateMessages != null)
                {
                    foreach (MobilePrivateMessage privateMessage in PrivateMessages)
                        yield return privateMessage;
                }

                if (CommunicationRecipients != null)
                {
                    foreach (MobileCommunicationRecipient cr in CommunicationRecipients)
                        yield return cr;
                }

                // QuestionViewed records come last, matching the final entry of ResultTypes.
                if (QuestionViewed != null)
                {
                    foreach (MobileQuestionViewed qv in QuestionViewed)
                        yield return qv;
                }
            }
        }
        #endregion IGetResponse Implementation

        #region Ctor
        /// <summary>
        /// The arrays start empty instead of null, so a newly built response serializes empty
        /// collections and the caller can fill only the kinds it has. The three single objects
        /// start null, and Results skips them until they are set.
        /// </summary>
        public EverythingRequestResponse()
        {
            Project = null;
            Language = null;
            Board = null;
            Participants = new MobileParticipant[] { };
            BoardParticipants = new MobileBoardParticipant[] { };
            ProfileFields = new MobileProfileField[] { };
            ProfileFieldNames = new MobileProfileFieldName[] { };
            ProfileFieldValues = new MobileProfileFieldValue[] { };
            ProfileFieldOptions = new MobileProfileFieldOption[] { };
            ProfileFieldOptionNames = new MobileProfileFieldOptionName[] { };
            Sections = new MobileSection[] { };
            Questions = new MobileQuestion[] { };
            Messages = new MobileMessage[] { };
            Attachments = new MobileAttachment[] { };
            PollOptions = new MobilePollOption[] { };
            PollOptionResponses = new MobilePollOptionResponse[] { };
            PrivateMessages = new MobilePrivateMessage[] { };
            CommunicationRecipients = new MobileCommunicationRecipient[] { };
            QuestionViewed = new MobileQuestionViewed[] { };
            VisibleQuestionIds = new int[] { };
        }
        #endregion Ctor
    }
    #endregion Everything Request and Response
}
