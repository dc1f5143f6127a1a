/*
 * Models a message being composed or edited: body, attachment count and URLs, a new-message flag
 * and whether sending is enabled. CheckPrerequisites returns a bool and ModelChanged signals
 * changes. Post takes the view and returns nothing, so its outcome arrives as the bool passed to
 * OnPost.
 */
using System;
using System.Collections.Generic;

using Peltadex.Mobile;

namespace MobileBullet {
	public interface IEditableMessage {

		bool CheckPrerequisites();

		bool IsNewMessage { get; }
		bool SendEnabled { get; }
		event EventHandler ModelChanged;

		string Body { get; set; }
		int AttachmentCount { get; }
		IEnumerable<string> AttachmentUrls { get; }

		void Post(IView view);
		event Action<bool> OnPost;

	}
}
