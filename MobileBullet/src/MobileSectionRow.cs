namespace MobileBullet
{
	/// <summary>
	/// A section heading in the board navigation list.
	/// </summary>
	public class MobileSectionRow : IMobileSectionRow, IRowBase
	{
		readonly MobileSection m_Section;

		public MobileSectionRow(MobileSection section)
		{
			m_Section = section;
		}

		public string Title { get { return m_Section.Title; } }
	}
}
