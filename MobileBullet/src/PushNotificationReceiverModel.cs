using System;
using System.Collections.Generic;
using System.Linq;
using Peltadex.Mobile;
using PushNotificationDomainModel;

namespace MobileBullet
{
	/// <summary>
	/// A push message from the server, read from its fields (PushNotificationFields). It is shown
	/// only to the user it names by hashkey, and the board is then updated so what it tells of is
	/// there when the user looks.
	/// </summary>
	public class PushNotificationReceiverModel
	{
		readonly Dictionary<string, string> m_Fields;

		public PushNotificationReceiverModel(IEnumerable<KeyValuePair<string, string>> data)
		{
			m_Fields = data.ToDictionary(x => x.Key, x => x.Value);
		}

		string Field(string name)
		{
			string value;
			return m_Fields.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>
		/// Calls showNotification with a title and the message's alert text, unless the message is
		/// for another user or has no text.
		/// </summary>
		public void HandleNotificationReceived(Action<string, string> showNotification)
		{
			var alert = Field(PushNotificationFields.Alert);
			if (Field(PushNotificationFields.Hashkey) != GlobalState.GetUser() || alert.IsNullOrEmpty())
			{
				Log.Info(this, "Push notification ignored: not for the current user or without text");
				return;
			}

			var board = GlobalState.DOS.CurrentBoard;
			showNotification(board != null ? board.PublicName : Localized.Notifications, alert);
			GlobalState.AppBase.BeginInvokeOnMainThread(() => GlobalState.DOS.UpdateEverything());
		}
	}
}
