// The fingerprint capture screen with the scanner stand-in: a two-finger scanner's one-capture record,
// the NFIQ refusal, and a scanner whose serial differs from the registered one.
using System;
using System.IO;
using Android.Host;
using Microsoft.Data.Sqlite;
using Xunit;

namespace MobileID.Tests
{
    public class ScannerTests
    {
        private static string asset(string name) { return Path.Combine(TestApp.RepoDir, "002_MobileID", "Assets", name); }

        private static string record(TestApp app, string column)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(app.DataDir, "databases", "MobileID.db") + ";Pooling=False"))
            {
                c.Open();
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = "SELECT " + column + " FROM Transactions ORDER BY PKID DESC LIMIT 1";
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        [Fact]
        public void TwoFingerScannerTakesTheSlapInOneCaptureAndTheRecordGetsBothPrints()
        {
            using (TestApp app = new TestApp())
            {
                app.Settings.ScannerSerial = "1225-00507";
                File.AppendAllText(Path.Combine(app.ServerData, "devices.txt"), Environment.NewLine + "1225-00507|APPROVED|MOBILE1|||" + Environment.NewLine);
                app.FirstRun();
                app.Launch();
                AndroidHost.Stop();
                app.Launch();
                app.Login();

                app.Run("click btnCaptureOneFP");
                Assert.Contains("spinFinger Spinner: Right Hand | *Left Hand", app.Run("select spinFinger 1"));
                app.Run("click btnCapture");
                Assert.Contains("imgPreview ImageView 128x64", app.Run("finger " + asset("finger2.bmp") + " " + asset("finger7.bmp")));
                Assert.Contains("activity MainActivity", app.Run("click btnOK"));

                Assert.Equal("7", record(app, "Finger1"));
                Assert.Equal("8", record(app, "Finger2"));
                Assert.Equal(File.ReadAllBytes(asset("finger2.bmp")), File.ReadAllBytes(record(app, "Finger1FileNameBMP")));
                Assert.Equal(File.ReadAllBytes(asset("finger7.bmp")), File.ReadAllBytes(record(app, "Finger2FileNameBMP")));
                Assert.Equal(20 + 64 * 64, File.ReadAllBytes(record(app, "Finger2FileNameWSQ")).Length);
            }
        }

        [Fact]
        public void NfiqScoreRefusesAPrintWorseThanTheThresholdAndTakesAGoodOne()
        {
            using (TestApp app = TestApp.LoggedIn("NFIQ Threshold: 3"))
            {
                // The same print with its grey palette squeezed to a tenth of the contrast.
                byte[] faint = File.ReadAllBytes(asset("finger2.bmp"));
                for (int i = 0; i < 256; i++)
                    faint[54 + 4 * i] = faint[55 + 4 * i] = faint[56 + 4 * i] = (byte)(128 + (i - 128) / 10);
                string faintFile = Path.Combine(app.DataDir, "faint.bmp");
                File.WriteAllBytes(faintFile, faint);

                app.Run("click btnCaptureOneFP");
                app.Run("click btnCapture");
                string refused = app.Run("finger " + faintFile);
                Assert.Contains("Fingerprint quality too low (NFIQ score 5, 3 or better required)", refused);
                Assert.Contains("btnOK Button \"OK\" (disabled)", refused);

                app.Run("dialog OK");
                app.Run("click btnCapture");
                Assert.Contains("Fingerprint captured. NFIQ score: 1.", app.Run("finger " + asset("finger2.bmp")));
            }
        }

        [Fact]
        public void ScannerWithAnotherSerialMakesTheAppRegisterTheNewDevice()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                AndroidHost.Stop();
                app.Settings.ScannerSerial = "1225-00200";
                app.Launch();
                app.Login();

                app.Run("click btnCaptureOneFP");
                app.Run("click btnCapture");
                app.Run("finger " + asset("finger2.bmp"));
                app.Run("click btnOK");
                app.Run("click btnCapture");
                app.Run("finger " + asset("finger7.bmp"));
                string screen = app.Run("click btnOK");

                Assert.Contains("Device Registration is pending", screen);
                Assert.Contains("DeviceId: 1225-00200", screen);
                Assert.Contains("1225-00200|PENDING|MOBILE1", File.ReadAllText(Path.Combine(app.ServerData, "devices.txt")));
            }
        }
    }
}
