/*
 * Holds one section of a board for exchange with the mobile client and implements ISection. Fields
 * travel under short wire names, and the publish and end dates are stored as nullable UTC ticks
 * behind DateTimeOffset properties. The parameterless constructor sets defaults; the other passes
 * an ISection to the base constructor, then copies its fields.
 */
using System;
using ZenraRix;
using Peltadex.Mobile.Sqlite;
using System.Runtime.Serialization;

namespace MobileBullet
{
  [DataContract(Namespace = "mbws", Name = "MS")]
  public class MobileSection : MobileBaseData, ISection
  {
		/// <summary>
		/// Id 7 gives "ms7"; the prefix keeps section keys apart from question keys.
		/// </summary>
		public override string CacheKey { get { return "ms" + Id; } }
		
    [Ignore]
    public MobileBoard Board { get { return GlobalState.DOS.CurrentBoard; } }
    [Ignore]
    IBoard ISection.Board { get { return Board; } }

		[DataMember(Name = "BId")] public int BoardId { get; set; }
		[DataMember(Name = "Seq")] public bool IsSequential { get; set; }
		[DataMember(Name = "T")] public string Title { get; set;}
		[DataMember(Name = "H")] public string SectionHeader { get; set;}
		[DataMember(Name = "Idx")] public int Position { get; set; }
		[DataMember(Name = "Acs")] public AccessTypes AccessType { get; set; }

    /// <summary>
    /// A value of 18:30 at -05:00 is saved as the ticks of 23:30 UTC and read back as 23:30 at
    /// +00:00, so the instant is kept but the offset is not; null stays null.
    /// </summary>
    public DateTimeOffset? PublishDateSetOnSection
    {
      get { return PublishDateSetOnSectionTicks != null ? new DateTimeOffset(PublishDateSetOnSectionTicks.Value, TimeSpan.Zero) : (DateTimeOffset?)null; } 
      set { var date = value; PublishDateSetOnSectionTicks = date == null ? (long?)null : date.Value.UtcTicks; }
    }
    [DataMember(Name = "Pub")]
    long? PublishDateSetOnSectionTicks { get; set; }

    public DateTimeOffset? EndDateSetOnSection
    {
      get { return EndDateSetOnSectionTicks != null ? new DateTimeOffset(EndDateSetOnSectionTicks.Value, TimeSpan.Zero) : (DateTimeOffset?)null; }
      set { var date = value; EndDateSetOnSectionTicks = date == null ? (long?)null : date.Value.UtcTicks; }
    }
    [DataMember(Name = "End")]
    long? EndDateSetOnSectionTicks { get; set; }

    /// <summary>
    /// Defaults for deserialisation; the access type falls back to Closed.
    /// </summary>
    public MobileSection()
      : base(-1 /*used for tables not copied to client*/)
    {
      BoardId = 0;
      IsSequential = false;
      Title = string.Empty;
      SectionHeader = string.Empty;
      Position = 0;
      AccessType = AccessTypes.Closed;
      PublishDateSetOnSection = null;
      EndDateSetOnSection = null;
    }

    /// <summary>
    /// Every field is copied straight across from the source section, and the dates go through the
    /// tick conversion.
    /// </summary>
    public MobileSection(ISection section) : base(section)
    {
      BoardId = section.BoardId;
      IsSequential = section.IsSequential;
      Title = section.Title;
			SectionHeader = section.SectionHeader;
      Position = section.Position;
      AccessType = section.AccessType;
      PublishDateSetOnSection = section.PublishDateSetOnSection;
      EndDateSetOnSection = section.EndDateSetOnSection;
    }

		public override string ToString()
		{
			return String.Format("[{0}] Title:{1}", Id, Title);
		}
  }
}
