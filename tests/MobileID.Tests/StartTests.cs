/*
 * Starts the app three times through the Android host: an empty URL is refused, then a URL and
 * device type are saved, and the third start opens login and reaches the main screen after
 * sign-in.
 */
using System.IO;
using Android.Host;
using Xunit;

namespace MobileID.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunRefusesAnEmptyUrlThenSavesUrlAndDeviceTypeAndTheNextStartLogsIn()
        {
            using (TestApp app = new TestApp())
            {
                string screen = app.Launch();
                Assert.Contains("spinDeviceType Spinner: *Evolution | Evolution G2", screen);
                Assert.Contains("URL cannot be empty.", app.Run("click btnOK"));
                AndroidHost.Stop();

                // The refused attempt saved nothing, so this start still opens the first-run
                // screen.
                Assert.Contains("activity FirstURLActivity", app.Launch());
                app.Run("type txtURL " + app.Url);
                app.Run("select spinDeviceType 1");
                Assert.Contains("URL saved.", app.Run("click btnOK"));
                AndroidHost.Stop();
                // Spinner index 1 is Evolution G2, and it is kept as that text in the first
                // shared-preferences file.
                Assert.Contains("\"Evolution G2\"", File.ReadAllText(Directory.GetFiles(Path.Combine(app.DataDir, "shared_prefs"))[0]));

                Assert.Contains("activity LoginActivity", app.Launch());
                Assert.Contains("txtDeviceInfoURL TextView \"URL: " + app.Url + "\"", app.Run("menu mnuDeviceInfo"));
                app.Run("back");
                screen = app.Login();
                Assert.Contains("activity MainActivity", screen);
                Assert.Contains("btnCaptureOneFP Button \"Capture\"", screen);
                // No control on the logged-in main screen may be shown as disabled.
                Assert.DoesNotContain("(disabled)", screen);
            }
        }
    }
}
