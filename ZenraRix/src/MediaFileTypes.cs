/*
 * Serializable media kinds stored as a short; 7 is unused, and Heatmap is a separate value from
 * HeatmapImage.
 */
using System.Runtime.Serialization;

namespace ZenraRix
{
    [DataContract(Namespace = "mbws")]
	public enum MediaFileTypes : short
	{
		[EnumMember]Image = 1,
		[EnumMember]Video = 2,
		[EnumMember]Audio = 3,
		[EnumMember]Webcam = 4,
		[EnumMember]Whiteboard = 5,
		[EnumMember]Document = 6,
		[EnumMember]FlexWhiteboardSnapshot = 8,
		[EnumMember]HeatmapImage = 9,
		[EnumMember]Heatmap = 10,
	}
}
