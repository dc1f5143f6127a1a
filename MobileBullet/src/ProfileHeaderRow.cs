namespace MobileBullet
{
	/// <summary>
	/// Top of the participant's own profile: name, photo with its change button, and how complete
	/// the profile is.
	/// </summary>
	public class ProfileHeaderRow : IProfileHeaderRow, IRowBase
	{
		readonly ProfileViewModel m_Model;

		public ProfileHeaderRow(ProfileViewModel model)
		{
			m_Model = model;
		}

		public string ProfileTitle { get { return m_Model.ProfileTitle; } }
		public string ChangePhotoButtonText { get { return Localized.ChangePhotoButtonLabel; } }

		/// <summary>
		/// Never null; empty when there is no photo, so the view shows the default picture.
		/// </summary>
		public byte[] Thumbnail { get { return GlobalState.DOS.CurrentParticipant.ProfilePic ?? new byte[0]; } }

		public bool EditPhotoButtonVisible { get { return m_Model.EditPhotoButtonVisible; } }
		public int ProfileCompleteness { get { return GlobalState.DOS.GetProfileCompletenessPC(); } }
		public string CompletenessText { get { return string.Format(Localized.ProfileCompletenessFormat, ProfileCompleteness); } }

		public void ActionAddPhoto()
		{
			m_Model.ActionAddPhoto();
		}
	}
}
