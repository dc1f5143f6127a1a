/*
 * Static handlers for links tapped in HTML content: each one reads the link's path or query string
 * and either navigates through Nav, runs a callback, or shows a dialog. Every handler returns true
 * when it took the link and false when the link is not its kind. The LinkHandler delegate gives
 * them one shared signature, and HandlePollOptionLink builds such a delegate around a caller's
 * callback.
 */
using System;
using System.Linq;


using Peltadex.Mobile;
using ZenraRix;

namespace MobileBullet
{
	static class HtmlLinkHandlers
	{
		internal static bool HandleMessageLink(IView view, Nav nav, Uri url)
		{
			var qsParams = Util.ParseQueryString(url);
			string mess;
			// Only the presence of "mid" decides whether this handler applies; the value is then
			// read separately through GetOrDefault.
			if (!qsParams.TryGetValue("mid", out mess))
				return false;
			var mid = Util.GetOrDefault<int>(qsParams, "mid");
			var msgpending = Util.GetOrDefault<bool>(qsParams, "msgpending");
			nav.GoToCommentReply(view, mid, msgpending);
			return true;
		}
		internal static bool HandleAttachmentLink(IView view, Nav nav, Uri url)
		{
			var qsParams = Util.ParseQueryString(url);
			string atttype;
			if (!qsParams.TryGetValue("atttype", out atttype))
				return false;
			var ub = new UriBuilder(url);
			bool islocal;
			string islocalValue;
			// The scheme switches to file only when "islocal" is present and parses as true;
			// otherwise the link keeps its original scheme and host.
			if (qsParams.TryGetValue("islocal", out islocalValue) && bool.TryParse(islocalValue, out islocal))
			{
				if (islocal)
				{
					ub.Scheme = Uri.UriSchemeFile;
					ub.Host = String.Empty;
				}
			}
			// The query is stripped so the attachment address passed on carries none of the
			// handler's parameters.
			ub.Query = String.Empty;
			// The type name is matched ignoring case, and an atttype that matches no
			// MediaFileTypes name throws instead of returning false.
			nav.GoToViewAttachment(view, ub.ToString(), (MediaFileTypes)Enum.Parse(typeof(MediaFileTypes), atttype, true));
			return true;
		}

		internal static LinkHandler HandlePollOptionLink(Action<int, bool> pollOptionSelected)
		{
			return delegate(IView view, Nav nav, Uri url)
			{
				var qsParams = Util.ParseQueryString(url);
				int optionId;
				bool state;
				// Both parameters must be present and parse, otherwise the link is declined.
				if (Util.TryGetValue<int>(qsParams, "polloptionid", out optionId) && Util.TryGetValue<bool>(qsParams, "state", out state))
				{
					pollOptionSelected(optionId, state);
					return true;
				}
				return false;
			};
		}

		internal static bool HandleReportOffensiveLink(IView view, Nav nav, Uri url)
		{
			var path = url.GetComponents(UriComponents.Path, UriFormat.SafeUnescaped);
			if (path == "ReportOffensive")
			{
				// The report is built and posted only if the user picks the report action, and it
				// is addressed to every board participant with the Moderator role.
				GlobalState.AppBase.ShowMessageBox(view, Localized.ReportOffensiveTitle, Localized.ReportOffensiveMessage, Localized.ReportActionLabel, delegate
				{
					var qsParams = Util.ParseQueryString(url);
					int mid = Util.GetOrDefault<int>(qsParams, "mid");
					var message = GlobalState.DOS.Get<MobileMessage>(mid, true);
					var pidsToReport = from bp in GlobalState.DOS.GetWhere<MobileBoardParticipant>(bp => bp.RoleId == RoleTypes.Moderator, true, false) select bp.ParticipantId;
					var report = new EditablePrivateMessage(pidsToReport)
					{
						Body = Localized.ReportOffensiveBodyFormat.Fmt(message.QuestionId, mid, message.Author.DisplayName(message.Board),
							message.Question.Title)
					};
					report.Post(view);
					// The confirmation dialog is marshalled onto the main thread.
					GlobalState.AppBase.BeginInvokeOnMainThread(delegate
					{
						GlobalState.AppBase.ShowMessageBox(view, Localized.MessageReportedTitle, Localized.ReportOffensiveSentMessage, Localized.OK, delegate { }, null, null, null, null);
					});
				}, null, null, Localized.Cancel, delegate { });
				return true;
			}
			return false;
		}

		internal static bool HandleViewProfileSummary(IView view, Nav nav, Uri url)
		{
			var path = url.GetComponents(UriComponents.Path, UriFormat.SafeUnescaped);
			if (path == "ViewProfile")
			{
				var qsParams = Util.ParseQueryString(url);
				int pid = Util.GetOrDefault<int>(qsParams, "pid");
				// A link to the current participant opens their own profile rather than the
				// summary view.
				if (pid == GlobalState.DOS.CurrentParticipant.Id)
				{
					nav.GoToProfile(view);
				}
				else
				{
					nav.GoToViewProfileSummary(view, pid);
				}
				return true;
			}
			return false;
		}

		internal static bool HandlerComposePrivateMessage(IView view, Nav nav, Uri url)
		{
			var path = url.GetComponents(UriComponents.Path, UriFormat.SafeUnescaped);
			if (path == "ComposePM")
			{
				var qsParams = Util.ParseQueryString(url);
				int pid = Util.GetOrDefault<int>(qsParams, "pid");
				if (pid != GlobalState.DOS.CurrentParticipant.Id) // Do nothing if user tries to send the message to himself
				{
					nav.GoToConversation(view, pid);
					return true;
				}
			}
			// Reached both for other paths and for a link to oneself, so both count as unhandled.
			return false;
		}

		internal delegate bool LinkHandler(IView view, Nav nav, Uri url);
	}
}
