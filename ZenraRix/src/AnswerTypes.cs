/*
 * Serializable answer kinds a question accepts, each with display text in its Description; the
 * numbering skips 5 and 9, so the values are not contiguous.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum AnswerTypes
	{
		[EnumMember][Description("Text")]Text = 1,
		[EnumMember][Description("Webcam")]Webcam = 2,
		[EnumMember][Description("Video")]Video = 3,
		[EnumMember][Description("Individual Whiteboard")]IndividualWhiteboard = 4,

		[EnumMember][Description("Poll")]Poll=6,

		[EnumMember][Description("Information")]Information=7,
		[EnumMember][Description("Whiteboard 2.0")]FlexWhiteboard=8,

		/// <summary>
		/// IsPollQuestion counts only this value and MultiAnswerPoll as polls, so Poll (6) is not
		/// treated as one there.
		/// </summary>
		[EnumMember][Description("Single Answer Poll")]SingleAnswerPoll = 10,
		[EnumMember][Description("Multi Answer Poll")]MultiAnswerPoll = 11,
		[EnumMember][Description("Heatmap")]Heatmap=12,
	}
}
