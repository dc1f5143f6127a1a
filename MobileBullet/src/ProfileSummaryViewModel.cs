using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	/// <summary>
	/// Another participant's profile, read only: photo, post count, when last seen, and the
	/// profile fields the viewer may see. Its button starts a private conversation.
	/// </summary>
	public sealed class ProfileSummaryViewModel : ModelBaseWithWebView
	{
		readonly int m_ParticipantId;

		public ProfileSummaryViewModel(IView ownerView)
			: base(ownerView)
		{
			m_ParticipantId = NavTarget.ParticipantId;
			NavBarModel = new NavBarSubModel(this, NavBarSubModel.Part.ProfileSummaryView);

			this.ModelChanged += (s, a) => { HtmlUtil.ProfilePicCache.Reset(); };
			AddLinkHandler(HtmlLinkHandlers.HandlerComposePrivateMessage);
		}

		public override string ViewDescription
		{
			get { return "ProfileSummaryView: pid={0}".Fmt(m_ParticipantId); }
		}

		protected override MBBoardState ImplicitBoardState { get { return MBBoardState.BoardIsVisible; } }

		protected override bool CheckPrerequisites()
		{
			return base.CheckPrerequisites()
				&& GlobalState.DOS.Find<MobileParticipant>(m_ParticipantId) != null;
		}

		/// <summary>
		/// Whether the participant's role lets them see a field with this visibility.
		/// </summary>
		static bool CanSee(ProfileFieldVisibilitySettings visibility, RoleTypes viewerRole)
		{
			switch(visibility)
			{
				case ProfileFieldVisibilitySettings.Everyone: return true;
				case ProfileFieldVisibilitySettings.ModeratorsAndObservers: return viewerRole == RoleTypes.Moderator || viewerRole == RoleTypes.Observer;
				case ProfileFieldVisibilitySettings.ModeratorsOnly: return viewerRole == RoleTypes.Moderator;
				default: return false;
			}
		}

		protected override void RenderHtml(StringBuilder html, Vector2 scrollPosition)
		{
			// Rows[0] is the header and every later row a field, as CacheRows builds them.
			HtmlUtil.RenderProfileSummary(html, (IProfileSummaryHeaderRow)Rows[0], Rows.Skip(1).Cast<IProfileSummaryRow>(), scrollPosition);
		}

		public override int RowTypeCount { get { return 2; } }

		/// <summary>
		/// The header, then each field that has a value and that the viewer's role may see, in
		/// display order.
		/// </summary>
		protected override List<IRowBase> CacheRows()
		{
			var participant = GlobalState.DOS.Get<MobileParticipant>(m_ParticipantId);
			var viewerRole = GlobalState.DOS.CurrentParticipant.ProjectRoleId;
			var values = GlobalState.DOS.GetProfileFieldValues(participant).ToList();

			var rows = new List<IRowBase>();
			rows.Add(new ProfileSummaryHeaderRow(this, participant));
			foreach(var field in GlobalState.DOS.GetProfileFields().Where(f => CanSee(f.Visibility, viewerRole)).OrderBy(f => f.DisplayOrder))
			{
				var value = values.FirstOrDefault(v => v.ProfileFieldId == field.Id);
				if(value.HasValue())
					rows.Add(new ProfileSummaryRow(this, field, value));
			}
			return rows;
		}

		public override bool IsTypeOfInterest(Type type)
		{
			return type == typeof(MobileParticipant)
				|| type == typeof(MobileBoardParticipant)
				|| type == typeof(MobileProfileField)
				|| type == typeof(MobileProfileFieldValue)
				|| type == typeof(MobileMessage);
		}
	}
}
