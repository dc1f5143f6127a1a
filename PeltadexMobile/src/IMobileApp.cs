/*
 * Platform-neutral services that an app host supplies: device and version details, directories,
 * main-thread dispatch, the navigation stack and how it is displayed, closing the app, URL
 * streams, and callback-driven dialogs for messages, prompts and list choices. It also reports
 * foreground state, offers a wait for foregrounding, raises events for foreground, background and
 * connectivity changes, and creates timers.
 */
using System;
using System.IO;

namespace Peltadex.Mobile
{
	public interface IMobileApp
	{
		string OSVersionString { get; }
		string AppVersionString { get; }
		EPlatform Platform { get; }
		string DeviceManufacturer { get; }
		string DeviceModel { get; }
		string ApplicationDir { get; }
		string WorkingDir { get; }

		bool IsMainThread { get; }
		void BeginInvokeOnMainThread(Action task);

		NavigationStack NavStack { get; }
		void DisplayViewStack(IView fromView, AnimationStyle animation);

		// app closing
		bool SupportsCloseApp { get; }
		void CloseApp(IView view);

		Stream StreamForUrl(string url);
		void ShowMessageBox(IView view, string title, string message, string positiveBtnLabel, Action positiveHandler, string neutralBtnLabel, Action neutralHandler, string negativeBtnLabel, Action negativeHandler);
		void ShowPromptBox(IView view, string title, string message, string initialPromptText, string positiveBtnLabel, Action<string> positiveHandler, string negativeBtnLabel, Action<string> negativeHandler);
		void ChooseFromList(IView view, string[] options, Action<int> selectionHandler);
		bool IsForegrounded { get; }
		void WaitTillForegrounded();

		event EventHandler Foregrounding;
		event EventHandler Backgrounding;
		event EventHandler InternetConnectivityChanged;

		ITimer CreateTimer(double interval, bool autoReset);
	}
}
