using System.Net;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>
	/// One field of another participant's profile, read only.
	/// </summary>
	public class ProfileSummaryRow : IProfileSummaryRow, IRowBase
	{
		readonly ProfileSummaryViewModel m_Model;
		readonly MobileProfileField m_Field;
		readonly MobileProfileFieldValue m_Value;

		public ProfileSummaryRow(ProfileSummaryViewModel model, MobileProfileField field, MobileProfileFieldValue value)
		{
			m_Model = model;
			m_Field = field;
			m_Value = value;
		}

		public string FieldName { get { return ProfileFieldRow.FieldNameText(m_Field); } }
		public string FieldValue { get { return ProfileFieldRow.ValueText(m_Value); } }

		/// <summary>
		/// Right-to-left rows put the value first, as the profile screen does.
		/// </summary>
		public string Html
		{
			get
			{
				var name = WebUtility.HtmlEncode(FieldName);
				var value = WebUtility.HtmlEncode(FieldValue);
				return RTL ? "<span>{1} <b>:{0}</b></span>".Fmt(name, value) : "<span><b>{0}:</b> {1}</span>".Fmt(name, value);
			}
		}

		public bool RTL { get { return m_Model.RTL; } }
	}
}
