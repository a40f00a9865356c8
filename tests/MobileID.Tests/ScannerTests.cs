// The fingerprint capture screen with the scanner stand-in: a two-finger scanner's one-capture record,
// the NFIQ refusal, and the login screen's Test Scanner on an Evolution G2 phone.
using System;
using System.IO;
using Android.Host;
using Xunit;

namespace MobileID.Tests
{
    /// <summary>
    /// Prints come from image files under the app project's Assets folder, and captures are driven
    /// with finger and click commands in the host.
    /// </summary>
    public class ScannerTests
    {
        /// <summary>
        /// Builds the path from RepoDir, so the tests depend on the repository layout with the
        /// 002_MobileID project folder.
        /// </summary>
        private static string asset(string name) { return Path.Combine(TestApp.RepoDir, "002_MobileID", "Assets", name); }

        [Fact]
        public void TwoFingerScannerTakesTheSlapInOneCaptureAndTheRecordGetsBothPrints()
        {
            using (TestApp app = new TestApp())
            {
                // The serial is set before FirstRun and appended to devices.txt as APPROVED on a
                // line of its own, so this scanner passes device registration.
                app.Settings.ScannerSerial = "1225-00507";
                File.AppendAllText(Path.Combine(app.ServerData, "devices.txt"), Environment.NewLine + "1225-00507|APPROVED|MOBILE1|||" + Environment.NewLine);
                app.FirstRun();
                app.Launch();
                AndroidHost.Stop();
                app.Launch();
                app.Login();

                app.Run("click btnCaptureOneFP");
                // Choosing Left Hand (index 1) makes one capture on this two-finger scanner take
                // two prints; the preview is 128x64, twice the width of one print's height.
                Assert.Contains("spinFinger Spinner: Right Hand | *Left Hand", app.Run("select spinFinger 1"));
                app.Run("click btnCapture");
                // The finger command is given two files, one for each print of the slap.
                Assert.Contains("imgPreview ImageView 128x64", app.Run("finger " + asset("finger2.bmp") + " " + asset("finger7.bmp")));
                Assert.Contains("activity MainActivity", app.Run("click btnOK"));

                // The record stores finger numbers 7 and 8 for this capture. Each stored BMP must
                // equal its asset byte for byte, with finger2.bmp first and finger7.bmp second.
                Assert.Equal("7", app.Sql("MobileID.db", "SELECT Finger1 FROM Transactions"));
                Assert.Equal("8", app.Sql("MobileID.db", "SELECT Finger2 FROM Transactions"));
                Assert.Equal(File.ReadAllBytes(asset("finger2.bmp")), File.ReadAllBytes(app.Sql("MobileID.db", "SELECT Finger1FileNameBMP FROM Transactions")));
                Assert.Equal(File.ReadAllBytes(asset("finger7.bmp")), File.ReadAllBytes(app.Sql("MobileID.db", "SELECT Finger2FileNameBMP FROM Transactions")));
            }
        }

        [Fact]
        public void NfiqScoreRefusesAPrintWorseThanTheThresholdAndTakesAGoodOne()
        {
            using (TestApp app = TestApp.LoggedIn("NFIQ Threshold: 3"))
            {
                // The same print with its grey palette squeezed to a tenth of the contrast.
                byte[] faint = File.ReadAllBytes(asset("finger2.bmp"));
                // The palette of 256 four-byte entries starts at byte 54, after the 14-byte file
                // header and 40-byte info header. Each entry's first three bytes become 128 + (i -
                // 128) / 10, so entry 0 becomes 116 and entry 255 becomes 140; the fourth byte is
                // left as it is.
                for (int i = 0; i < 256; i++)
                    faint[54 + 4 * i] = faint[55 + 4 * i] = faint[56 + 4 * i] = (byte)(128 + (i - 128) / 10);
                string faintFile = Path.Combine(app.DataDir, "faint.bmp");
                File.WriteAllBytes(faintFile, faint);

                app.Run("click btnCaptureOneFP");
                app.Run("click btnCapture");
                // The faint print scores 5 against a threshold of 3; lower is better, as the
                // unchanged print scores 1 and is taken. On refusal, the message names both
                // numbers and OK stays disabled.
                string refused = app.Run("finger " + faintFile);
                Assert.Contains("Fingerprint quality too low (NFIQ score 5, 3 or better required)", refused);
                Assert.Contains("btnOK Button \"OK\" (disabled)", refused);

                app.Run("dialog OK");
                app.Run("click btnCapture");
                Assert.Contains("Fingerprint captured. NFIQ score: 1.", app.Run("finger " + asset("finger2.bmp")));
            }
        }

        [Fact]
        public void TestScannerFromTheLoginMenuOfAnEvolutionG2PhoneCapturesAPrint()
        {
            using (TestApp app = new TestApp())
            {
                // The argument 1 to FirstRun is what sets this test apart from the other first
                // runs here; with it, the login screen's menu opens ScannerCaptureIBActivity
                // without a login.
                app.FirstRun(1);
                app.Launch();
                Assert.Contains("activity ScannerCaptureIBActivity", app.Run("menu mnuTestScanner"));
                // Here the print is offered before btnCapture is clicked, and OK goes back to the
                // login screen.
                app.Run("finger " + asset("finger2.bmp"));
                Assert.Contains("Fingerprint captured.", app.Run("click btnCapture"));
                Assert.Contains("activity LoginActivity", app.Run("click btnOK"));
            }
        }
    }
}
