using Android.Host;
using Xunit;

namespace MobileID.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunThenStartReachesTheLoggedInMainScreen()
        {
            using (TestApp app = new TestApp())
            {
                Assert.Contains("activity FirstURLActivity", app.Launch());
                app.Run("type txtURL " + app.Url);
                Assert.Contains("URL saved.", app.Run("click btnOK"));
                app.Run("dialog OK");
                AndroidHost.Stop();

                Assert.Contains("activity LoginActivity", app.Launch());
                string screen = app.Login();
                Assert.Contains("activity MainActivity", screen);
                Assert.Contains("btnCaptureOneFP Button \"Capture\"", screen);
                Assert.DoesNotContain("(disabled)", screen);
            }
        }
    }
}
