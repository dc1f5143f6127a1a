/*
 * Supplies the header values for another participant's profile page. Each property reads the data
 * store again on every access, so counts and last-seen text follow the latest data without
 * caching. The name is HTML-encoded because it is placed into the rendered page.
 */
using System.Globalization;
using System.Linq;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// Top of another participant's profile: name, photo, post count, when last seen, and the
	/// button that starts a private conversation.
	/// </summary>
	public class ProfileSummaryHeaderRow : IProfileSummaryHeaderRow, IRowBase
	{
		readonly ProfileSummaryViewModel m_Model;
		readonly MobileParticipant m_Participant;

		public ProfileSummaryHeaderRow(ProfileSummaryViewModel model, MobileParticipant participant)
		{
			m_Model = model;
			m_Participant = participant;
		}

		public string ProfileTitle { get { return System.Net.WebUtility.HtmlEncode(m_Participant.DisplayName(GlobalState.DOS.CurrentBoard)); } }
		public string ProfilePicUrl { get { return MobileMessageRow.ProfilePicHtmlImgSrcFor(m_Participant.Id); } }

		public string PostCountText
		{
			get
			{
				var pid = m_Participant.Id;
				// Counts every stored message the participant wrote, including ones outside the
				// current view.
				return Localized.PostCountFormat.Fmt(GlobalState.DOS.GetWhere<MobileMessage>(m => m.AuthorId == pid).Count());
			}
		}

		public string LastSeenText
		{
			get
			{
				var pid = m_Participant.Id;
				var boardParticipant = GlobalState.DOS.GetWhere<MobileBoardParticipant>(x => x.ParticipantId == pid).FirstOrDefault();
				// A missing board record and a record with no LastSeen both give the not-seen
				// text.
				if(boardParticipant == null || boardParticipant.LastSeen == null)
					return Localized.NotSeenYet;
				return Localized.LastSeenFormat.Fmt(boardParticipant.LastSeen.Value.ToTimeRelativeString(true));
			}
		}

		/// <summary>
		/// Not for yourself nor the board's system sender; between two respondents only where
		/// the project allows it.
		/// </summary>
		public bool ShowPMButton
		{
			get
			{
				var me = GlobalState.DOS.CurrentParticipant;
				// For example, a respondent viewing another respondent sees the button only if the
				// project allows it; a moderator on either side always sees it.
				if(m_Participant.Id == me.Id || m_Participant.ProjectRoleId == RoleTypes.System)
					return false;
				return GlobalState.DOS.CurrentProject.AllowRespondentToRespondentPMs
					|| me.ProjectRoleId != RoleTypes.Respondent
					|| m_Participant.ProjectRoleId != RoleTypes.Respondent;
			}
		}

		public string LabelPMButton { get { return Localized.SendPrivateMessageButtonLabel; } }

		public string ComposePMLink
		{
			// For participant 42 the query value is "42"; the invariant culture keeps the digits
			// unlocalized in the URL.
			get { return "http://{0}/{1}?{2}={3}".Fmt(AppConstants.CommandHost, HttpPathSegments.ComposePM, HttpQueryString.ParticipantId, m_Participant.Id.ToString(CultureInfo.InvariantCulture)); }
		}

		public bool RTL { get { return m_Model.RTL; } }
	}
}
