using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// One field of the participant's own profile with its value; choosing it edits the field.
	/// </summary>
	public class ProfileFieldRow : IProfileFieldRow, IRowBase
	{
		readonly MobileProfileField m_Field;
		readonly MobileProfileFieldValue m_Value;
		readonly ProfileViewModel m_Model;

		/// <summary>
		/// value is null while the field has never been answered.
		/// </summary>
		public ProfileFieldRow(ProfileViewModel model, MobileProfileField field, MobileProfileFieldValue value)
		{
			m_Model = model;
			m_Field = field;
			m_Value = value;
		}

		public string FieldName { get { return FieldNameText(m_Field); } }
		public string FieldValue { get { return ValueText(m_Value); } }
		public bool Completed { get { return m_Value.HasValue(); } }
		public string ActionHintText { get { return Completed ? Localized.EditActionLabel : Localized.AddActionLabel; } }
		public bool RTL { get { return m_Model.RTL; } }

		public void DefaultAction()
		{
			m_Model.FireAction(() =>
				{
					m_Model.Nav.GoToEditProfileField(m_Model.View, m_Field);
				});
		}

		/// <summary>
		/// The field's name in the board's language, else the project's default language.
		/// </summary>
		internal static string FieldNameText(MobileProfileField field)
		{
			return field.GetName(GlobalState.DOS.CurrentBoard.LanguageId, GlobalState.DOS.CurrentProject.DefaultLanguageId);
		}

		/// <summary>
		/// The text typed, or the chosen option's name; empty when there is no value.
		/// </summary>
		internal static string ValueText(MobileProfileFieldValue value)
		{
			if(!value.HasValue())
				return string.Empty;
			if(value.ProfileFieldOptionId == null)
				return value.Value;
			return value.ProfileFieldOption.GetName(GlobalState.DOS.CurrentBoard.LanguageId, GlobalState.DOS.CurrentProject.DefaultLanguageId);
		}
	}
}
