/*
 * Holds one question as the mobile client and service exchange it, and exposes it through
 * IQuestion. Scalar fields travel under short wire names. The related section, messages,
 * attachments and poll options are not stored on the object; they are fetched from GlobalState.DOS
 * by Id or SectionId each time a property is read. One constructor fills defaults and the other
 * copies from any IQuestion, and both finish by calling Init. Dates are kept as nullable UTC ticks
 * behind DateTimeOffset properties.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Peltadex.Mobile.Sqlite;
using ZenraRix;
using System.Runtime.Serialization;

namespace MobileBullet
{
  [DataContract(Namespace = "mbws", Name = "MQ")]
  public class MobileQuestion : MobileBaseData, IQuestion
  {
    /// <summary>
    /// The prefix plus Id, so question 42 gives "mq42", kept apart from section keys such as
    /// "ms42".
    /// </summary>
    public override string CacheKey { get { return "mq" + Id; } }
    /// <summary>
    /// Looked up by SectionId on every read; nothing is held on the question.
    /// </summary>
    public MobileSection Section { get { return GlobalState.DOS.Get<MobileSection>(SectionId, true); } }

    ISection IQuestion.Section { get { return Section; } }
		
    public IEnumerable<MobileMessage> Messages { get { return GlobalState.DOS.GetMessages(Id); } }
		/// <summary>
		/// Cast wraps the sequence lazily, so each element is cast only as it is enumerated.
		/// </summary>
		IEnumerable<IMessage> IQuestion.Messages { get { return Messages.Cast<IMessage>(); } }
		
		public IEnumerable<MobileAttachment> Attachments { get { return GlobalState.DOS.GetAttachmentsForQuestion(Id); } }
    IEnumerable<IAttachment> IQuestion.Attachments { get { return Attachments.Cast<IAttachment>(); } }

    /// <summary>
    /// Filters poll options whose QuestionId matches this Id, on every read.
    /// </summary>
    public IEnumerable<MobilePollOption> PollOptions { get { return GlobalState.DOS.GetWhere<MobilePollOption>(x => x.QuestionId == Id); } }
    IEnumerable<IPollOption> IQuestion.PollOptions { get { return PollOptions.Cast<IPollOption>(); } }

    // Not a part of IQuestion interface
    public bool IsAnswered { get; set; }
    /// <summary>
    /// These flags have no DataMember, so the data contract does not carry them; they live only on
    /// this instance.
    /// </summary>
    public bool UnanswerableViewed { get; set; }
    public bool StartDateCached { get; set; }
    public bool EndDateCached { get; set; }
    // End non-IQuestion interface stuff

    void Init()
    {
      // Only UnanswerableViewed is reset here; the other three flags keep the bool default of
      // false.
      UnanswerableViewed = false;
    }

    [DataMember(Name = "QTp")] public QuestionTypes QuestionTypeId { get; set; }
    [DataMember(Name = "ATp")] public AnswerTypes AnswerTypeId { get; set; }
    [DataMember(Name = "Ti")] public string Title { get; set; }
    [DataMember(Name = "Bd")] public string Body { get; set; }
    [DataMember(Name = "Idx")] public int Position { get; set; }
    [DataMember(Name = "Acs")] public AccessTypes? AccessTypeSetOnQuestion { get; set; }
    [DataMember(Name = "Adv")] public bool AutoAdvanceIfClosed { get; set; }

    /// <summary>
    /// The date travels as UTC ticks with the offset discarded. A value of 10:00 at +02:00 is
    /// stored as the ticks of 08:00 UTC and read back as 08:00 at +00:00, so its instant is kept
    /// but its original offset is not.
    /// </summary>
    public DateTimeOffset? PublishDateSetOnQuestion { get { return PublishDateSetOnQuestionTicks != null ? new DateTimeOffset(PublishDateSetOnQuestionTicks.Value, TimeSpan.Zero) : (DateTimeOffset?)null; } set { var date = value; PublishDateSetOnQuestionTicks = date == null ? (long?)null : date.Value.UtcTicks; } }
    [DataMember(Name = "Pub")]
    long? PublishDateSetOnQuestionTicks { get; set; }

    /// <summary>
    /// Same conversion as PublishDateSetOnQuestion: null stays null, and a value keeps its instant
    /// but comes back with a zero offset.
    /// </summary>
    public DateTimeOffset? EndDateSetOnQuestion { get { return EndDateSetOnQuestionTicks != null ? new DateTimeOffset(EndDateSetOnQuestionTicks.Value, TimeSpan.Zero) : (DateTimeOffset?)null; } set { var date = value; EndDateSetOnQuestionTicks = date == null ? (long?)null : date.Value.UtcTicks; } }
    [DataMember(Name = "End")]
    long? EndDateSetOnQuestionTicks { get; set; }

    [DataMember(Name = "Att")] public AttachmentTypesAllowed ReplyAttachmentTypesAllowed { get; set; }
    [DataMember(Name = "Hid")] public bool HiddenWhenEnded { get; set; }
    [DataMember(Name = "ReqTx")] public bool RequiresAdditionalTextAnswer { get; set; }
    [DataMember(Name = "Mul")] public bool AllowMultiSubmission { get; set; }
    [DataMember(Name = "SId")] public int SectionId { get; set; }
    [DataMember(Name = "AuId")] public int AuthorId { get; set; }
    [DataMember(Name = "BId")] public int BoardId { get; set; }
    [DataMember(Name = "ACnt")] public int AttachmentCount { get; set; }
    [DataMember(Name = "Geo")] public bool GeoTagReplies { get; set; }
    [DataMember(Name = "Live")] public bool LiveCaptureAttachmentsOnly { get; set; }
    [DataMember(Name = "Vis")] public bool Visible { get; set; }

    /// <summary>
    /// Virtual so a subclass can report another target; this class always reports Question.
    /// </summary>
    public virtual AttachTarget AttachTargetType { get { return AttachTarget.Question; } }

    /// <summary>
    /// Starts every field at an empty or zero value, with Visible false and no access type or dates
    /// set.
    /// </summary>
    public MobileQuestion()
      : base(-1 /*used for tables not copied to client*/)
    {
      QuestionTypeId = QuestionTypes.Text;
      AnswerTypeId = AnswerTypes.Text;
      Title = string.Empty;
      Body = string.Empty;
      Position = 0;
      AccessTypeSetOnQuestion = null;
      AutoAdvanceIfClosed = false;
      PublishDateSetOnQuestion = null;
      EndDateSetOnQuestion = null;
      ReplyAttachmentTypesAllowed = 0;
      HiddenWhenEnded = false;
      RequiresAdditionalTextAnswer = false;
      AllowMultiSubmission = false;
      SectionId = 0;
      AuthorId = 0;
      BoardId = 0;
      AttachmentCount = 0;
      GeoTagReplies = false;
      LiveCaptureAttachmentsOnly = false;
      Visible = false;
      Init();
    }

    /// <summary>
    /// Copies a whole question after passing it to base(question); visibility comes from the
    /// caller's argument rather than from the source.
    /// </summary>
    public MobileQuestion(IQuestion question, bool visible) : base(question)
    {
      Title = question.Title;
      // Body is run through SanitiseHtml_RemoveInlineStyle instead of being copied as is.
      Body = question.Body.SanitiseHtml_RemoveInlineStyle();
      QuestionTypeId = question.QuestionTypeId;
      AnswerTypeId = question.AnswerTypeId;
      AccessTypeSetOnQuestion = question.AccessTypeSetOnQuestion;
      Position = question.Position;
      AutoAdvanceIfClosed = question.AutoAdvanceIfClosed;
      PublishDateSetOnQuestion = question.PublishDateSetOnQuestion;
      EndDateSetOnQuestion = question.EndDateSetOnQuestion;
      ReplyAttachmentTypesAllowed = question.ReplyAttachmentTypesAllowed;
      HiddenWhenEnded = question.HiddenWhenEnded;
      RequiresAdditionalTextAnswer = question.RequiresAdditionalTextAnswer;
      AllowMultiSubmission = question.AllowMultiSubmission;
      SectionId = question.SectionId;
      AuthorId = question.AuthorId;
      // BoardId comes from a BoardId() method call on the source, not from a property.
      BoardId = question.BoardId();
      // Count() enumerates the source's attachments only to store a number; the attachments
      // themselves are not copied.
      AttachmentCount = question.Attachments.Count();
      // Both capture flags are fixed rather than copied: geotagging is on and live-only capture is
      // off for every copied question.
      GeoTagReplies = true;
      LiveCaptureAttachmentsOnly = false;
      Visible = visible;
      Init();
    }

    /// <summary>
    /// A question with Id 42 titled "Lunch" prints as "[42] Title:Lunch".
    /// </summary>
    public override string ToString()
    {
      return String.Format("[{0}] Title:{1}", Id, Title);
    }
  }
}
