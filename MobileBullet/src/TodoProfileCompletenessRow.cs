namespace MobileBullet
{
	/// <summary>
	/// The to-do list's reminder to complete the profile; choosing it opens the profile.
	/// </summary>
	public class TodoProfileCompletenessRow : ITodoProfileCompleteness, IRowBase
	{
		readonly ModelBase m_Model;

		public TodoProfileCompletenessRow(ModelBase model)
		{
			m_Model = model;
		}

		public int ProfileCompleteness { get { return GlobalState.DOS.GetProfileCompletenessPC(); } }
		public string CompletenessText { get { return string.Format(Localized.ProfileCompletenessFormat, ProfileCompleteness); } }
		public string EditProfileButtonText { get { return Localized.EditProfile; } }
		public bool RTL { get { return m_Model.RTL; } }

		public void DefaultAction()
		{
			m_Model.FireAction(() =>
				{
					m_Model.Nav.GoToProfile(m_Model.View);
				});
		}
	}
}
