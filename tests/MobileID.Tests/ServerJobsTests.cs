/*
 * Drives sign-in, password change, device registration and searches through the host, and checks
 * both the screens and the server's data files. Each test starts either from a new TestApp, with
 * settings written before FirstRun, or from TestApp.LoggedIn, and steps the UI with Run commands
 * whose returned screen text is asserted. Server effects are read from devices.txt, the fingers
 * folder and the search results; tests also edit devices.txt and a records file to change what the
 * server answers. AndroidHost.Stop followed by Launch restarts the app, to show what survives.
 */
using System.IO;
using System.Linq;
using Android.Host;
using Xunit;

namespace MobileID.Tests
{
    /// <summary>
    /// The app's calls to the FPS, FIO and FRSU services (clsFPS, clsFIO, clsFRSU) against the
    /// server stand-in, run through the host as a user would.
    /// </summary>
    public class ServerJobsTests
    {
        [Fact]
        public void ANewScannerSerialRegistersTheDeviceWhichStaysPendingUntilApproved()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                // The serial is changed while the app is stopped, and it takes effect on the
                // relaunch.
                AndroidHost.Stop();
                app.Settings.ScannerSerial = "1225-00200";
                app.Launch();
                app.Login();
                // A capture from an unknown serial adds it to devices.txt as PENDING, and the
                // pending message also shows on the next launch, before any login.
                string screen = app.CaptureFP("fio/FIOTestFinger2.bmp", "samples/finger_nomatch.bmp");
                Assert.Contains("Device Registration is pending.", screen);
                Assert.Contains("DeviceId: 1225-00200", screen);
                string devices = Path.Combine(app.ServerData, "devices.txt");
                Assert.Contains("1225-00200|PENDING|MOBILE1|", File.ReadAllText(devices));
                AndroidHost.Stop();
                Assert.Contains("Device Registration is pending.", app.Launch());
                AndroidHost.Stop();

                // Changing that line to APPROVED in devices.txt lets the next launch reach the
                // login screen.
                File.WriteAllText(devices, File.ReadAllText(devices).Replace("1225-00200|PENDING", "1225-00200|APPROVED"));
                Assert.Contains("activity LoginActivity", app.Launch());
                Assert.Contains("activity MainActivity", app.Login());
            }
        }

        [Fact]
        public void LoginByFingerVerifiesTheEnrolledFingerRefusesAnotherAndEnrollsAUserWithNone()
        {
            using (TestApp app = new TestApp())
            {
                app.Setting("Require User Finger: ON");
                app.Setting("Allow User Finger Enroll: ON");
                app.FirstRun();
                app.Launch();
                // A test user's sign-in skips the finger; the users after it, and a finger not
                // enrolled, leave no trace on the next sign-in.
                Assert.Contains("field error txtPassword: Invalid username or password.", app.Login("TESTANOFP", "wrong"));
                // OFFICER3 has no enrolled finger, so any print leads to an Enroll Finger offer,
                // which is not taken here; OFFICER1's enrolled finger matches
                // officer1_finger2.bmp.
                Assert.Contains("btnEnrollFinger Button \"Enroll Finger\"", fingerLogin(app, "OFFICER3", "samples/finger_nomatch.bmp"));
                Assert.Contains("activity MainActivity", fingerLogin(app, "OFFICER1", "samples/officer1_finger2.bmp"));
                AndroidHost.Stop();

                app.Launch();
                // After a restart, a non-matching print for OFFICER1 fails with the error on the
                // password field, and OFFICER3 is still offered enrollment.
                Assert.Contains("field error txtPassword: User finger not verified.  Login failed.", fingerLogin(app, "OFFICER1", "samples/finger_nomatch.bmp"));
                Assert.Contains("btnEnrollFinger Button \"Enroll Finger\"", fingerLogin(app, "OFFICER3", "samples/finger_nomatch.bmp"));
                // Clicking Enroll Finger stores the print on the server as OFFICER3.2.wsq and
                // opens the main screen.
                Assert.Contains("activity MainActivity", app.Run("click btnEnrollFinger"));
                Assert.True(File.Exists(Path.Combine(app.ServerData, "fingers", "OFFICER3.2.wsq")));
                AndroidHost.Stop();

                // With the password asked only to enroll, a refused finger is told where it shows.
                app.Setting("Password For Enroll Only: ON");
                app.Launch();
                // With this setting, the refusal shows in txtInstructions instead of as a field
                // error. OFFICER3, now enrolled with finger_nomatch.bmp, signs in with that same
                // print.
                Assert.Contains("txtInstructions TextView \"User finger not verified.  Login failed.\"", fingerLogin(app, "OFFICER1", "samples/finger_nomatch.bmp"));
                Assert.Contains("activity MainActivity", fingerLogin(app, "OFFICER3", "samples/finger_nomatch.bmp"));
            }
        }

        [Fact]
        public void LoginShowsTheServerErrorAndHandlesExpiredAndNearlyExpiredPasswords()
        {
            using (TestApp app = new TestApp())
            {
                app.FirstRun();
                app.Launch();
                // The server's refusal text shows on the password field. OFFICER2's password has
                // expired, so sign-in goes straight to PasswordChangeActivity.
                Assert.Contains("field error txtPassword: Invalid username or password.", app.Login("OFFICER1", "wrong"));
                Assert.Contains("activity PasswordChangeActivity", app.Login("OFFICER2", "Pass1234"));
                AndroidHost.Stop();

                app.Launch();
                string screen = app.Login("OFFICER3", "Pass1234");
                Assert.Contains("title: MobileID 1225-00100", screen);   // the per-device settings file wins
                // OFFICER3's password expires in 3 days: NO continues to the main screen, and on
                // the next sign-in YES opens the change screen instead.
                Assert.Contains("Your password will expire in 3 day(s).  Do you want to change your password now?", screen);
                Assert.Contains("activity MainActivity", app.Run("dialog NO"));
                AndroidHost.Stop();

                app.Launch();
                app.Login("OFFICER3", "Pass1234");
                Assert.Contains("activity PasswordChangeActivity", app.Run("dialog YES"));
            }
        }

        [Fact]
        public void PasswordChangeRefusesBadInputThenLogsInWithTheNewPassword()
        {
            using (TestApp app = new TestApp())
            {
                app.FirstRun();
                app.Launch();
                app.Login("OFFICER2", "Pass1234");
                // The first OK, with no old password typed yet, reports only the new passwords'
                // mismatch.
                app.Run("type txtUsername OFFICER2");
                app.Run("type txtNewPassword New1");
                app.Run("type txtNewPasswordConfirm New2");
                Assert.Contains("field error txtNewPassword: Passwords entered do not match.", app.Run("click btnOK"));
                app.Run("type txtOldPassword wrong");
                app.Run("type txtNewPassword New1");
                app.Run("type txtNewPasswordConfirm New1");
                Assert.Contains("field error txtOldPassword: Invalid username or old password.", app.Run("click btnOK"));
                // Each retry retypes both new-password fields before OK, and the right old
                // password with matching new ones reaches the main screen.
                app.Run("type txtOldPassword Pass1234");
                app.Run("type txtNewPassword New1");
                app.Run("type txtNewPasswordConfirm New1");
                Assert.Contains("activity MainActivity", app.Run("click btnOK"));
                AndroidHost.Stop();

                app.Launch();
                Assert.Contains("activity MainActivity", app.Login("OFFICER2", "New1"));
            }
        }

        [Fact]
        public void AFingerprintSearchMatchingARecordShowsItsHitsAndData()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                // The FBI record has no Name row: its hit shows no name of its own.
                string fbi = Path.Combine(app.ServerData, "records", "FBI", "doe_john.txt");
                // Lines are filtered out rather than blanked, so the file keeps every other row of
                // the record.
                File.WriteAllLines(fbi, File.ReadAllLines(fbi).Where(l => !l.StartsWith("Name|")));
                app.CaptureFP("fio/FIOTestFinger2.bmp", "samples/finger_nomatch.bmp");
                // The row pattern expects a hit count for each result column and then the name.
                Assert.Matches(@"\[0\] \* 1 Hit.*\| 1 Hit.*\| DOE, JOHN", app.WaitFor("DOE, JOHN"));

                // Row 0 opens the RISC hit, the first of two, with its photo; Warrants opens a
                // screen that back leaves.
                string screen = app.Run("item 0");
                Assert.Contains("Hit 1 of 2", screen);
                Assert.Contains("TextView \"RISCResult\"", screen);
                Assert.Contains("imgHitPhoto ImageView 64x64", screen);
                Assert.Contains("Driving while suspended (2021)", app.Run("click Warrants"));
                app.Run("back");
                // imgNext moves to the FBI hit, whose missing name shows as Unknown.
                screen = app.Run("click imgNext");
                Assert.Contains("Hit 2 of 2", screen);
                Assert.Contains("TextView \"FBIResult\"", screen);
                Assert.Contains("txtName TextView \"Unknown\"", screen);
            }
        }

        [Fact]
        public void AFaceSearchWithAReasonReturnsScoredCandidates()
        {
            using (TestApp app = new TestApp())
            {
                app.Setting("FR: ON");
                app.Setting("FRSU URL: http://127.0.0.1:" + app.Server.Port + "/FRSU/FRSU.asmx");
                app.FirstRun();
                app.Launch();
                app.Login();
                app.Run("tab 1");
                app.Run("click btnCaptureOneFR");
                app.Run("select spinFRReason 2");
                app.Run("click btnOK");
                app.Run("camera " + TestApp.Sample("faces/f001.png"));
                // Face f001.png with reason 2 gives two candidates: DOE, JOHN first with score
                // 100, then DOE, JAMES with a score that the pattern accepts anywhere from 60 to
                // 99.
                Assert.Contains("[0] * 2 Hits | DOE, JOHN", app.WaitFor("DOE, JOHN"));

                string screen = app.Run("item 0");
                Assert.Contains("Candidate 1 of 2", screen);
                Assert.Contains("Score: 100", screen);
                screen = app.Run("click imgNext");
                Assert.Contains("txtName TextView \"DOE, JAMES\"", screen);
                Assert.Matches("Score: [6-9][0-9]\\b", screen);
            }
        }

        /// <summary>A sign-in with the finger the login screen asks for: the screen after the capture's OK.</summary>
        private static string fingerLogin(TestApp app, string user, string print)
        {
            // Login is given only the user; the print is offered before btnCapture is clicked, and
            // the returned screen is the result the caller asserts, whether main screen, error or
            // enroll offer.
            app.Login(user);
            app.Run("finger " + TestApp.Sample(print));
            app.Run("click btnCapture");
            return app.Run("click btnOK");
        }
    }
}
