using System;
using System.IO;
using AndroidHost;
using Xunit;

namespace Zenvotro.Tests
{
    /// <summary>
    /// The app starts from its own start (manifest, AppGlobal, MainActivity) in the host: the licence comes
    /// first, accepting it leads to sign-in, and the acceptance holds across a restart.
    /// </summary>
    [Collection("AndroidHost")]
    public class AppStartTests
    {
        [Fact]
        public void LicenceThenSignInAndARestartSkipsTheLicence()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zenvotro-app-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var host = new AppHost(dir, AppHost.AppManifestPath))
                {
                    host.Launch(null);
                    string licence = host.Screen();
                    Assert.Contains("activity com.syvedor.mobile1.MainActivity", licence);
                    Assert.Contains("TextView #title \"Licence agreement\"", licence);

                    host.Tap("btn");
                    string signIn = host.Screen();
                    Assert.Contains("EditText #edit_email", signIn);
                    Assert.DoesNotContain("Licence agreement", signIn);
                }

                using (var host = new AppHost(dir, AppHost.AppManifestPath))
                {
                    host.Launch(null);
                    string again = host.Screen();
                    Assert.Contains("EditText #edit_email", again);
                    Assert.DoesNotContain("Licence agreement", again);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
