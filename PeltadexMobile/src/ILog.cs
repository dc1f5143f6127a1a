/*
 * Logging contract with five severity levels, each of which tags the message with the object that
 * sent it.
 */
using System;

namespace Peltadex.Mobile
{
	public interface ILog
	{
		void Exception(object sender, string message, Exception e);
		void Error(object sender, string message);
		void Warn(object sender, string message);
		void Info(object sender, string message);
		void Debug(object sender, string message);
	}
}
