// The main screen's own jobs: FR tabs, auto logoff, the ClearAppData moniker; and the two issue-7 slips
// (end-to-end time over a day, an indented key in the server settings file).
using System;
using System.IO;
using Android.Host;
using Xunit;

namespace MobileID.Tests
{
    /// <summary>
    /// Each test builds its own TestApp in a using block, so the app and its data are disposed when
    /// the test ends, pass or fail.
    /// </summary>
    public class MainScreenTests
    {
        [Fact]
        public void TabsSwitchListAndHeadersAndMarkTheOtherTabOnAResponse()
        {
            using (TestApp app = new TestApp())
            {
                // The FR setting and the FRSU URL on the test server's port are written before
                // FirstRun and Launch, so the Face Rec tab is there at the first login.
                app.Setting("FR: ON");
                app.Setting("FRSU URL: http://127.0.0.1:" + app.Server.Port + "/FRSU/FRSU.asmx");
                app.FirstRun();
                app.Launch();
                string screen = app.Login();
                Assert.Contains("tabs: *MobileID | Face Rec", screen);
                Assert.Contains("layoutColHeaders LinearLayout: RISC | FBI | Name", screen);

                // Tab 1 swaps the column headers to the face layout before any face search has
                // been made.
                Assert.Contains("layoutColHeaders LinearLayout: FR Result | Name", app.Run("tab 1"));
                app.CaptureFP("samples/finger_nomatch.bmp");
                // The fingerprint capture is made from tab 1 and the app returns there, so the FP
                // response arrives while the face tab is in view and the exclamation drawable
                // lands on the MobileID tab.
                app.Run("tab 1");
                screen = app.Run("wait 5");
                Assert.Contains("tabs: (@drawable/exclamation)   MobileID | *Face Rec", screen);
                Assert.Contains("list ListView 0 rows", screen);

                // Returning to tab 0 clears the exclamation mark, and the FP row for the capture
                // reads No Hit.
                screen = app.Run("tab 0");
                Assert.Contains("tabs: *MobileID | Face Rec", screen);
                Assert.Contains("layoutColHeaders LinearLayout: RISC | FBI | Name", screen);
                Assert.Contains("[0] * No Hit", screen);
            }
        }

        [Fact]
        public void AutoLogoffMinutesClosesTheAppWhenNothingWasTouched()
        {
            using (TestApp app = TestApp.LoggedIn("Auto Logoff Minutes: 1"))
            {
                // With a one-minute limit, 50 s idle leaves the app running, and 15 s more (65 s
                // in all) passes the minute and ends it.
                app.Run("wait 50");
                Assert.False(AndroidHost.Ended);
                app.Run("wait 15");
                Assert.True(AndroidHost.Ended);
            }
        }

        [Fact]
        public void ClearAppDataMonikerClearsTheDataAndTheNextStartIsAFirstRun()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                // The moniker ClearAppData, typed in the association form, ends the app and leaves
                // DataDir empty, so the next Launch opens FirstURLActivity.
                app.Run("menu mniCaptureAssociation");
                app.Run("click btnCaptureOneFP");
                app.Run("type txtMoniker ClearAppData");
                app.Run("type txtDescription ClearAppData");
                app.Run("click btnOK");
                Assert.True(AndroidHost.Ended);
                Assert.Empty(Directory.GetFileSystemEntries(app.DataDir));
                Assert.Contains("activity FirstURLActivity", app.Launch());
            }
        }

        [Fact]
        public void EndToEndTimeOverADayShowsTheWholeHoursInInfoAndRecordTiming()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                app.CaptureFP("samples/finger_nomatch.bmp");
                Assert.Contains("[0] * No Hit", app.Run("wait 5"));
                // The app is stopped before the database edit and launched again after it, so the
                // record is read back from MobileID.db with the new send time.
                AndroidHost.Stop();

                // The search was answered 25 h 3 min after it was sent: the send start is moved back.
                DateTime dResponse = DateTime.Parse(app.Sql("MobileID.db", "SELECT DTResponse FROM Transactions"));
                // DTSendStart is set 25 h 3 min before DTResponse, a span longer than a day; the
                // expected text keeps all 25 hours.
                app.Sql("MobileID.db", "UPDATE Transactions SET DTSendStart = $0", dResponse.AddHours(-25).AddMinutes(-3).ToString());

                app.Launch();
                app.Login();
                // The same figure is checked in two places: the Info popup from a long click, and
                // the timing menu of the opened record.
                app.Run("longclick 0");
                Assert.Contains("* 25 hours 3 minute(s) end-to-end", app.Run("popup mnuInfo"));
                app.Run("dialog OK");
                app.Run("item 0");
                Assert.Contains("* 25 hours 3 minute(s) end-to-end", app.Run("menu menuTimesClicked"));
            }
        }

        [Fact]
        public void IndentedKeyInTheServerSettingsFileTakesEffect()
        {
            // The key has leading spaces, yet the button text still changes, so the key is read
            // without its indent.
            using (TestApp app = TestApp.LoggedIn("   FP Capture Button Text: Scan Prints"))
                Assert.Contains("btnCaptureOneFP Button \"Scan Prints\"", AndroidHost.Screen());
        }
    }
}
