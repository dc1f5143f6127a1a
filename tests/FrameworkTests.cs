using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using AndroidHost;
using Peltadex.Mobile;
using Peltadex.Mobile.Droid;
using Xunit;

namespace Zenvotro.Tests
{
	/// <summary>
	/// The framework's navigation rules: NavTarget parameters, the NavigationStack, and DroidAppBase
	/// showing the stack as fragments in the host's activity.
	/// </summary>
	[Collection("AndroidHost")]
	public class FrameworkTests
	{
		[DataContract]
		class Target : NavTarget
		{
			public Target(string viewId) : base(viewId) {}
		}

		[Fact]
		public void NavTargetParametersAreNamed()
		{
			var nt = new Target("Question");
			Assert.False(nt.HasParm("QuestionId"));
			Assert.Equal(0, nt.GetParm<int>("QuestionId"));          // an unset parameter reads as default
			Assert.Null(nt.GetParm<string>("Username"));

			nt.SetParm("QuestionId", 7);
			nt.SetParm("QuestionId", 8);                              // the last value set wins
			nt.SetParm("Done", true);
			Assert.Equal(8, nt.GetParm<int>("QuestionId"));
			nt.RemoveParm("Done");
			Assert.False(nt.HasParm("Done"));
		}

		[Fact]
		public void WithoutTheProfilingSymbolProfileInstGivesADummyInstance()
		{
			// Server.Init is compiled away, so there is no profile server to keep the instance.
			Assert.Equal("dummy", Profile.Inst("block").Name);
		}

		[Fact]
		public void NavigationStackIsLastInFirstOutAndRemovesEveryMatch()
		{
			var stack = new NavigationStack();
			Assert.Null(stack.Top);
			Assert.Throws<InvalidOperationException>(() => stack.Pop());

			NavTarget home = new Target("Home"), conv1 = new Target("Conversation"), nav = new Target("BoardNavigation"), conv2 = new Target("Conversation");
			foreach (var nt in new[] { home, conv1, nav, conv2 })
				stack.Push(nt);
			Assert.Same(conv2, stack.Top);
			Assert.Equal(new[] { "Home", "Conversation", "BoardNavigation", "Conversation" }, stack.Select(nt => nt.ViewId));  // bottom first

			stack.Remove(nt => nt.ViewId == "Conversation");
			Assert.Equal(new[] { home, nav }, stack.ToArray());
			Assert.Same(nav, stack.Pop());
			Assert.Same(home, stack.Top);
		}

		public class StackState {}

		public class StackApp : DroidAppBase<StackState>
		{
			public StackApp(Context context) : base(context) {}
		}

		public class StackActivity : FragmentActivity, IView {}

		/// <summary>A screen that shows its view id; it notes the target the app gives it while it is constructed.</summary>
		public abstract class Page : DroidView
		{
			public static readonly List<Page> Made = new List<Page>();
			public readonly NavTarget TargetWhileConstructed;

			protected Page()
			{
				TargetWhileConstructed = AppBase<StackState>.Instance.FindNavTarget(this);
				Made.Add(this);
			}

			public override IDroidApp App { get { return (StackApp)AppBase<StackState>.Instance; } }

			public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
			{
				return new TextView(Activity) { Text = "page " + NavTarget.ViewId };
			}
		}
		public class HomePage : Page {}
		public class QuestionPage : Page {}
		public class ToDoPage : Page {}

		[Fact]
		public void DroidAppBaseFollowsTheActivityAndShowsTheViewStack()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zenvotro-nav-" + Guid.NewGuid().ToString("N"));
			try
			{
				using (var host = new AppHost(dir, null))
				{
					host.Start(typeof(StackActivity).FullName);
					var act = (StackActivity)Device.CurrentActivity;
					StackApp app = Device.Invoke(() =>
					{
						var a = new StackApp(act.ApplicationContext);
						AppBase<StackState>.SetInstance(a);
						a.MapViewType("Home", typeof(HomePage));
						a.MapViewType("Question", typeof(QuestionPage));
						a.MapViewType("ToDo", typeof(ToDoPage), ViewKind.PopOver);
						return a;
					});
					Page.Made.Clear();
					Action<Action> onMain = action => { Device.Invoke(action); host.Wait(-1); };

					// Resuming the activity foregrounds the app; a pause backgrounds it only when no resume follows within a second.
					int foregrounding = 0, backgrounding = 0;
					app.Foregrounding += (s, a) => foregrounding++;
					app.Backgrounding += (s, a) => backgrounding++;
					onMain(() => app.ActivityResumed());
					Assert.True(app.IsForegrounded);
					onMain(() => { app.ActivityPaused(); app.ActivityResumed(); });
					host.Wait(1200);
					Assert.Equal((1, 0), (foregrounding, backgrounding));
					onMain(() => app.ActivityPaused());
					host.Wait(1200);
					Assert.False(app.IsForegrounded);
					Assert.Equal((1, 1), (foregrounding, backgrounding));

					Func<string> pages = () => string.Join(", ", host.Screen().Split('\n').Where(l => l.Contains("\"page ")).Select(l => l.Trim()));

					NavTarget home = new Target("Home"), question = new Target("Question"), todo = new Target("ToDo");
					onMain(() => { app.NavStack.Push(home); app.DisplayViewStack(act, AnimationStyle.None); });
					Assert.Equal("TextView \"page Home\"", pages());

					// A regular view replaces the one below it.
					onMain(() => { app.NavStack.Push(question); app.DisplayViewStack(act, AnimationStyle.Forward); });
					Assert.Equal("TextView \"page Question\"", pages());

					// A pop-over lies above the view under it, which stays the same fragment.
					onMain(() => { app.NavStack.Push(todo); app.DisplayViewStack(act, AnimationStyle.OpenPopup); });
					Assert.Equal("TextView \"page Question\", TextView \"page ToDo\"", pages());
					Assert.Equal(new[] { "HomePage", "QuestionPage", "ToDoPage" }, Page.Made.Select(p => p.GetType().Name));
					// Each view found its own target while it was being constructed.
					Assert.Equal(new[] { home, question, todo }, Page.Made.Select(p => p.TargetWhileConstructed));

					// Back pops the top entry: the pop-over goes, the view below is kept; then the view before it comes back.
					onMain(() => app.NavigateBack(Page.Made[2], AnimationStyle.ClosePopup));
					Assert.Equal("TextView \"page Question\"", pages());
					Assert.Equal(3, Page.Made.Count);
					onMain(() => app.NavigateBack(Page.Made[1], AnimationStyle.Back));
					Assert.Equal("TextView \"page Home\"", pages());
					Assert.Same(home, app.NavStack.Top);

					// A pop-over can not be the bottom view.
					Device.Invoke(() =>
					{
						app.NavStack.Clear();
						app.NavStack.Push(todo);
						Assert.ThrowsAny<Exception>(() => app.DisplayViewStack(act, AnimationStyle.None));
						app.NavStack.Pop();
						app.NavStack.Push(home);
					});

					// Back from the last entry closes the app.
					onMain(() => app.NavigateBack(Page.Made[3], AnimationStyle.Back));
					Assert.Equal(0, app.NavStack.Count);
					Assert.True(act.IsFinishing);
					Assert.Empty(Device.Errors);
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
