// The screens the main screen opens and what their results do: change URL, association
// with photo, review, RFP and the face search reason.
using System;
using System.IO;
using System.Linq;
using Android.Host;
using Xunit;

namespace MobileID.Tests
{
    /// <summary>
    /// Several tests check what reached the server by reading its stored search JSON, and some
    /// restart the app to see which choices were kept.
    /// </summary>
    public class ScreensTests
    {
        /// <summary>The server's stored searches of one kind (FP or FR), as their JSON text.</summary>
        private static string searches(TestApp app, string kind)
        {
            string dir = Path.Combine(app.ServerData, "searches");
            // Joins the text of every file named kind*.json in ServerData/searches with newlines.
            // It returns an empty string while the folder does not exist yet, so callers can poll
            // with Contains before any search has been stored.
            return Directory.Exists(dir) ? string.Join("\n", Directory.GetFiles(dir, kind + "*.json").Select(File.ReadAllText)) : "";
        }

        [Fact]
        public void ChangedUrlWipesTheRecordsAndDisablesCaptureUntilRestart()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                // CaptureFP is given two prints, and the test waits for the DOE, JOHN hit so that
                // a record exists before the URL is changed.
                app.CaptureFP("fio/FIOTestFinger2.bmp", "samples/finger_nomatch.bmp");
                app.WaitFor("DOE, JOHN");
                Assert.Contains("txtURL EditText \"" + app.Url + "\"", app.Run("menu mniChangeURL"));
                // An empty URL is refused with a dialog, which must be closed before the next try.
                app.Run("type txtURL ");
                Assert.Contains("URL cannot be empty.", app.Run("click btnOK"));
                app.Run("dialog OK");

                // The new URL differs only in case from the current one, and it still counts as a
                // change: the list is emptied and Capture is disabled until a restart.
                string sNewUrl = app.Url.ToLower();
                app.Run("menu mniChangeURL");
                app.Run("type txtURL " + sNewUrl);
                string screen = app.Run("click btnOK");
                Assert.Contains("URL was changed.", screen);
                Assert.Contains("list ListView 0 rows", screen);
                Assert.Contains("btnCaptureOneFP Button \"Capture\" (disabled)", screen);
                AndroidHost.Stop();

                app.Launch();
                // After the restart the list is still empty, no control is disabled, and Device
                // Info shows the lower-case URL as stored.
                screen = app.Login();
                Assert.Contains("list ListView 0 rows", screen);
                Assert.DoesNotContain("(disabled)", screen);
                Assert.Contains("URL: " + sNewUrl, app.Run("menu mniDeviceInfo"));
            }
        }

        [Fact]
        public void AssociationWithPhotoShowsOnTheRecordAndThePhotoChoiceIsKept()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                app.Run("menu mniCaptureAssociation");
                // The photo box starts unchecked. Once it is checked, OK waits for the camera, and
                // the photo is given before the fingerprint capture.
                Assert.Contains("chkCapturePhoto CheckBox [ ]", app.Run("click btnCaptureOneFP"));
                app.Run("type txtMoniker John");
                app.Run("type txtDescription Stopped on Main St");
                app.Run("check chkCapturePhoto");
                Assert.Contains("camera: waiting for a picture", app.Run("click btnOK"));
                app.Run("camera " + TestApp.Sample("faces/f001.png"));
                // CaptureFP takes a third argument, false, here, right after the camera step; the
                // other calls leave it out.
                app.CaptureFP("fio/FIOTestFinger2.bmp", "samples/finger_nomatch.bmp", false);
                app.WaitFor("DOE, JOHN");

                // The record's detail screen shows the given name, the description and a 64x64
                // photo from the association.
                string screen = app.Run("item 0");
                Assert.Contains("txtAssociationNameGiven TextView \"Name Given:  John\"", screen);
                Assert.Contains("txtAssociationDescription TextView \"Description: Stopped on Main St\"", screen);
                Assert.Contains("imgAssociationPhoto ImageView 64x64", screen);
                // Going up and opening the capture screen again shows the box checked, so the
                // photo choice carries over to the next capture.
                app.Run("up");
                Assert.Contains("chkCapturePhoto CheckBox [x]", app.Run("click btnCaptureOneFP"));
            }
        }

        [Fact]
        public void ReviewIsPresetFromTheRecordAndSentToTheServer()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                app.CaptureFP("fio/FIOTestFinger2.bmp", "samples/finger_nomatch.bmp");
                app.WaitFor("DOE, JOHN");
                app.Run("longclick 0");
                // The review spinner is preset to Unknown for a record that has no review yet.
                Assert.Contains("spinReviewStatus Spinner: Arrested YES | Arrested NO | Released | *Unknown", app.Run("popup mnuReview"));
                // Index 1 is Arrested NO, and the server's JSON below holds it as ReviewStatus 2.
                app.Run("select spinReviewStatus 1");
                app.Run("type txtComment Booked at county jail");
                app.Run("click btnOK");
                // Polls at most 10 times, one second apart, until an FP search file holds
                // ReviewStatus, since the review reaches the server only after OK.
                for (int i = 0; i < 10 && !searches(app, "FP").Contains("ReviewStatus"); i++)
                    app.Run("wait 1");
                Assert.Contains("\"ReviewStatus\": 2", searches(app, "FP"));
                Assert.Contains("\"ReviewComment\": \"Booked at county jail\"", searches(app, "FP"));

                // Opening the review again shows the sent status and comment preset from the
                // record.
                app.Run("longclick 0");
                string screen = app.Run("popup mnuReview");
                Assert.Contains("*Arrested NO", screen);
                Assert.Contains("txtComment EditText \"Booked at county jail\"", screen);
            }
        }

        [Fact]
        public void ChosenRfpShowsOnTheMainScreenAndGoesWithTheNextSearch()
        {
            using (TestApp app = TestApp.LoggedIn("RFP: ON"))
            {
                // The RFP list starts on the empty entry at index 0. Index 2, Arrest, shows on the
                // main screen after OK and is preselected when the menu opens again.
                Assert.Contains("spinRFP Spinner: *\"\" | Traffic Stop | Arrest | Investigation | Booking", app.Run("menu mniRFP"));
                app.Run("select spinRFP 2");
                Assert.Contains("spinRFP Spinner: \"\" | Traffic Stop | *Arrest", app.Run("click btnOK"));
                Assert.Contains("spinRFP Spinner: \"\" | Traffic Stop | *Arrest", app.Run("menu mniRFP"));
                app.Run("back");

                app.CaptureFP("fio/FIOTestFinger2.bmp", "samples/finger_nomatch.bmp");
                app.WaitFor("DOE, JOHN");
                // The next FP search after the choice carries RFP Arrest in its JSON.
                Assert.Contains("\"RFP\": \"Arrest\"", searches(app, "FP"));
            }
        }

        [Fact]
        public void FaceReasonNeedsAChoiceAndTheTypedFreeTextGoesToTheServer()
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
                // OK with no reason chosen shows a toast. Index 4 reveals txtOther, and OK with it
                // empty keeps FRReasonActivity open with a field error.
                Assert.Contains("toast: Please select a reason.", app.Run("click btnOK"));
                Assert.Contains("txtOther EditText", app.Run("select spinFRReason 4"));
                string screen = app.Run("click btnOK");
                Assert.Contains("field error txtOther: Please enter a reason.", screen);
                Assert.Contains("activity FRReasonActivity", screen);
                app.Run("type txtOther Welfare check");
                app.Run("click btnOK");
                app.Run("camera " + TestApp.Sample("faces/f001.png"));
                app.WaitFor("DOE, JOHN");
                // The typed text, not a spinner label, is sent as Reason in the FR search JSON.
                Assert.Contains("\"Reason\": \"Welfare check\"", searches(app, "FR"));
            }
        }
    }
}
