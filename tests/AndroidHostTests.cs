using System;
using System.IO;
using Android.Content;
using Android.Host;
using AndroidHost;
using Xunit;

namespace Zenvotro.Tests
{
    /// <summary>
    /// Tests that run the app in the Android host. The device stand-in is one per process, so they share
    /// this collection and never run at the same time.
    /// </summary>
    [CollectionDefinition("AndroidHost", DisableParallelization = true)]
    public class AndroidHostCollection
    {
    }

    /// <summary>
    /// The framework's demo activities, started by name in the host: the activity lifecycle with
    /// preferences kept on disk across a restart, fragments added by transactions, list rows built by the
    /// adapter, and a fragment's context menu.
    /// </summary>
    [Collection("AndroidHost")]
    public class AndroidHostTests
    {
        /// <summary>DemoView's counter as its preferences (named after the activity) hold it.</summary>
        private static int DemoCounter()
        {
            return Device.Application.GetSharedPreferences("DemoView", FileCreationMode.Private).GetInt("m_int", -1);
        }

        [Fact]
        public void DemoActivitiesRunAndKeepTheirStateAcrossARestart()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zenvotro-host-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var host = new AppHost(dir, null))
                {
                    host.Start("Peltadex.Template.DemoView");
                    Assert.Contains("activity Peltadex.Template.DemoView", host.Screen());
                    host.Wait(500);
                }

                int first, second;
                using (var host = new AppHost(dir, null))
                {
                    host.Start("Peltadex.Template.DemoView");
                    first = DemoCounter();
                    host.Start("Peltadex.Template.DemoFragmentView");
                    second = DemoCounter();

                    string screen = host.Screen();
                    Assert.Contains("activity Peltadex.Template.DemoFragmentView", screen);
                    Assert.Contains("row 0\n          FrameLayout tag=\"Item 1\"", screen);
                    Assert.Contains("row 1\n          FrameLayout tag=\"Item 2\"", screen);
                    Assert.Contains("TextView \"Fragment 0\"", screen);

                    host.Hold("Fragment 0");
                    Assert.Contains("dialog: Menu for Fragment 0\n  [Option 1]", host.Screen());
                    host.Dialog("Option 1");
                    screen = host.Screen();
                    Assert.Contains("toast: Option 1 for Fragment 0 selected", screen);
                    Assert.DoesNotContain("dialog:", screen);
                    Assert.Empty(Device.Errors);
                }
                // The first run's ticks were saved when it paused; the second run went on from them.
                Assert.True(first > 0, "counter saved by the first run: " + first);
                Assert.True(second > first, "counter after the second run: " + second + ", first " + first);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
