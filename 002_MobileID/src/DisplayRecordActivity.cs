/*
 * Shows one search transaction's returned hits on screen, one hit at a time, for either of two
 * transaction kinds chosen by the "FR" intent flag. OnCreate reads the transaction and settings
 * from the intent, fills the fixed header, then calls refreshHits. refreshHits cancels any running
 * DisplayHitTask, resets the hit views and starts a new task. The task's background step writes
 * the hit's name, data rows, image and score straight into this activity's fields through clsFPS
 * or clsFRSU; OnPostExecute then builds the views from them through setData or setError. Next,
 * Prev and Refresh only change m_iHitId, m_bImageDone or m_bFirst before running the same
 * refreshHits path.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;
using Android.Widget;
using Android.Views;

using FPS;
using FIO;
using FRSU;

using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;

namespace MobileID
{
    /// <summary>
    /// Orientation and ScreenSize are listed in ConfigurationChanges, so rotating the device does
    /// not recreate the activity: OnCreate does not run again, and the loaded hit fields and any
    /// running DisplayHitTask are kept across the rotation.
    /// </summary>
    [Activity(Label = "DisplayRecordActivity", ParentActivity = typeof(MainActivity), Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class DisplayRecordActivity : Activity
    {
        /// <summary>
        /// Built in OnCreate; only its year-display setting is read, to choose the date format of
        /// the header.
        /// </summary>
        private AppPreferences m_oAppPreferences = null;

        /// <summary>
        /// Service address from the "URL" extra; each DisplayHitTask passes it to a new clsFPS or
        /// clsFRSU.
        /// </summary>
        private string m_sURL = "";

        /// <summary>
        /// Chooses between the two transaction kinds. Only the matching field, m_oTransactionFR or
        /// m_oTransaction, is filled in OnCreate, and every later branch reads this flag before it
        /// touches either one.
        /// </summary>
        private bool m_bFR = false;
        /// <summary>
        /// When true, data rows are not drawn, the name is not taken from the data rows, and an
        /// empty name is not replaced with "Unknown".
        /// </summary>
        private bool m_bNoCJISData = false;
        private Transaction m_oTransaction = null;

        private TransactionFR m_oTransactionFR = null;

        /// <summary>
        /// One-based index of the hit being shown. setButtons enables Prev only above 1 and Next
        /// only below the total hit count, which keeps Next and Prev inside 1 to that count.
        /// </summary>
        private int m_iHitId = 1;
        /// <summary>
        /// Filled only by the FR retrieval and shown as "Score: " plus this text in setData.
        /// </summary>
        private string m_sScore = string.Empty;

        /// <summary>
        /// When true, the next retrieval first asks the service for the hit summary and stores it
        /// on the transaction, then clears the flag. Next and Prev leave it false so they reuse the
        /// stored counts; the Refresh menu sets it true again.
        /// </summary>
        bool m_bFirst = true;

        /// <summary>
        /// When true, doRetrieve skips the thumbnail request and keeps m_oImage. Next and Prev
        /// reset it because the image belongs to the previous hit; Refresh leaves it set, so a
        /// refreshed hit keeps the image already held.
        /// </summary>
        private bool m_bImageDone = false;
        /// <summary>
        /// These flags record whether a Click handler is attached, so setData and OnCreate can
        /// detach it before they may attach it again; without them, each load would add one more
        /// handler and one tap would open several screens.
        /// </summary>
        private bool m_bAssociationImageClickHandlerDone = false;
        private bool m_bHitImageClickHandlerDone = false;
        private bool m_bNameClickHandlerDone = false;

        /// <summary>
        /// Text of the most recent failure; set by the retrieval methods or the click helpers and
        /// shown by setError or an alert.
        /// </summary>
        private string m_sLastError = "";

        /// <summary>
        /// Name of the current hit, taken from the data row whose prompt is "Name" or "Name:", or
        /// the no-hit status text when there are no hits.
        /// </summary>
        private string m_sName = "";

        LinearLayout m_llAssociationInformation = null;
        TextView m_lblAssociationPhoto = null;
        ImageView m_imgAssociationPhoto = null;
        TextView m_lblHitPhoto = null;
        ImageView m_imgHitPhoto = null;
        TextView m_txtHitCount = null;
        TextView m_txtName = null;
        TextView m_txtScore = null;
        TextView m_txtAssociationNameGiven = null;
        TextView m_txtAssociationDescription = null;
        TextView m_txtDatePrinted = null;
        ProgressBar m_pbProgressBar = null;
        ImageView m_imgPrev = null;
        ImageView m_imgNext = null;
        ScrollView m_svScrollView = null;
        LinearLayout m_llDataControl = null;

        /// <summary>
        /// Parallel arrays filled by the service calls through ref: entry i of the prompts goes
        /// with entry i of the values, and m_iNumDataItems says how many entries setData and the
        /// name search read.
        /// </summary>
        string[] m_sDataPrompts;
        string[] m_sDataVals;
        /// <summary>
        /// Photo bytes of the current hit, from the thumbnail call or, in FR mode, from
        /// SearchResultReturn; setData decodes it and the hit-photo click passes it on unchanged.
        /// </summary>
        byte[] m_oImage;
        int m_iNumDataItems = 0;

        /// <summary>
        /// Read from the intent in OnCreate. setData colours a value's background only when its
        /// prompt is in the prompts list, and then by whether the value is in the hit, no-hit or
        /// possible-hit list.
        /// </summary>
        string[] m_sResultTypesColored;
        string[] m_sResultTypesColoredPrompts;
        string[] m_sResultTypesColoredHitValues;
        string[] m_sResultTypesColoredNoHitValues;
        string[] m_sResultTypesColoredPossibleHitValues;

        /// <summary>
        /// The load now running, or null. refreshHits cancels it before it starts a new one, and
        /// OnPostExecute and OnCancelled clear it.
        /// </summary>
        private DisplayHitTask m_oDisplayHitTask = null;

        /// <summary>
        /// Runs once per activity instance, since rotation is handled in place. The intent must
        /// carry the transaction JSON matching the "FR" flag; the header is filled from the
        /// transaction alone, and the first hit is then loaded through refreshHits.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);

            // Create your application here
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.activity_displayrecord);

            m_oAppPreferences = new AppPreferences(this);

            // A missing "FR" or "No CJIS Data" extra counts as false, so a transaction without the
            // flag is treated as the non-FR kind.
            m_bFR = Intent.GetBooleanExtra("FR", false);
            m_sURL = Intent.GetStringExtra("URL");
            m_bNoCJISData = Intent.GetBooleanExtra("No CJIS Data", false);

            // Only the transaction of the chosen kind is deserialized; the other field stays null.
            if (m_bFR)
            {
                m_oTransactionFR = JsonConvert.DeserializeObject<TransactionFR>(Intent.GetStringExtra("TransactionFR"));
            }
            else
            {
                m_oTransaction = JsonConvert.DeserializeObject<Transaction>(Intent.GetStringExtra("Transaction"));
            }

            // These five string arrays drive the colouring of data values in setData.
            Bundle oBundle = Intent.Extras;
            m_sResultTypesColored = oBundle.GetStringArray("ResultTypesColored");
            m_sResultTypesColoredPrompts = oBundle.GetStringArray("ResultTypesColoredPrompts");
            m_sResultTypesColoredHitValues = oBundle.GetStringArray("ResultTypesColoredHitValues");
            m_sResultTypesColoredNoHitValues = oBundle.GetStringArray("ResultTypesColoredNoHitValues");
            m_sResultTypesColoredPossibleHitValues = oBundle.GetStringArray("ResultTypesColoredPossibleHitValues");

            m_bImageDone = false;

            m_llAssociationInformation = FindViewById<LinearLayout>(Resource.Id.llAssociationInformation);
            m_lblAssociationPhoto = FindViewById<TextView>(Resource.Id.lblAssociationPhoto);
            m_imgAssociationPhoto = FindViewById<ImageView>(Resource.Id.imgAssociationPhoto);
            m_lblHitPhoto = FindViewById<TextView>(Resource.Id.lblHitPhoto);
            m_imgHitPhoto = FindViewById<ImageView>(Resource.Id.imgHitPhoto);
            m_txtHitCount = FindViewById<TextView>(Resource.Id.txtHitCount);
            m_txtName = FindViewById<TextView>(Resource.Id.txtName);
            m_txtScore = FindViewById<TextView>(Resource.Id.txtScore);
            m_txtAssociationNameGiven = FindViewById<TextView>(Resource.Id.txtAssociationNameGiven);
            m_txtAssociationDescription = FindViewById<TextView>(Resource.Id.txtAssociationDescription);
            m_txtDatePrinted = FindViewById<TextView>(Resource.Id.txtDatePrinted);
            m_pbProgressBar = FindViewById<ProgressBar>(Resource.Id.pbProgressBar);
            m_imgPrev = FindViewById<ImageView>(Resource.Id.imgPrev);
            m_imgNext = FindViewById<ImageView>(Resource.Id.imgNext);
            m_svScrollView = FindViewById<ScrollView>(Resource.Id.svScrollView);
            m_llDataControl = FindViewById<LinearLayout>(Resource.Id.llDataControl);

            // Name and score start blank; the status lines below may set the name before the first
            // hit is loaded.
            Common.setText(this, m_txtName, "");
            Common.setText(this, m_txtScore, "");

            // Detaches the association-photo handler if the flag says one is attached, so the
            // handler attached below is the only one.
            if (m_bAssociationImageClickHandlerDone)
            {
                m_imgAssociationPhoto.Click -= imgAssociationPhotoClick;
                m_bAssociationImageClickHandlerDone = false;
            }

            // FR mode hides the association block, shows the score line and labels the two photos
            // as probe and candidate.
            if (m_bFR)
            {
                Common.setVisible(this, m_llAssociationInformation, false);
                Common.setVisible(this, m_txtScore, true);
                Common.setText(this, m_lblAssociationPhoto, "Probe Photo");
                Common.setText(this, m_lblHitPhoto, "Candidate Photo");
                // A transaction not yet sent shows "Waiting for Send"; a sent one that failed
                // shows "Error"; otherwise the name stays blank until a hit is loaded.
                if (!m_oTransactionFR.getSent())
                {
                    Common.setText(this, m_txtName, "Waiting for Send");
                }
                else if (m_oTransactionFR.getError())
                {
                    Common.setText(this, m_txtName, "Error");
                }

                // The year-display preference picks between "M/d/yyyy HH:mm" and "M/d HH:mm".
                if (m_oAppPreferences.getDisplayYear())
                {
                    Common.setText(this, m_txtDatePrinted, "Taken on: " + m_oTransactionFR.getDTCaptured().ToString("M/d/yyyy HH:mm"));
                }
                else
                {
                    Common.setText(this, m_txtDatePrinted, "Taken on: " + m_oTransactionFR.getDTCaptured().ToString("M/d HH:mm"));
                }

                // The probe photo is shown, and made tappable, only when a file name is set and
                // the file exists on the device; if not, the view keeps its layout content and has
                // no click handler.
                if (!string.IsNullOrEmpty(m_oTransactionFR.getProbeFileName()))
                {
                    Java.IO.File oFile = new Java.IO.File(m_oTransactionFR.getProbeFileName());
                    if (oFile.Exists())
                    {
                        Bitmap oBM = BitmapFactory.DecodeFile(oFile.AbsolutePath);
                        Common.setBitmap(this, m_imgAssociationPhoto, oBM);
                        m_imgAssociationPhoto.SetScaleType(ImageView.ScaleType.FitCenter);
                        // A tap reloads this file, shrunk, through imgAssociationPhotoClick and
                        // opens it in DisplayImageActivity.
                        m_imgAssociationPhoto.Click += imgAssociationPhotoClick;
                        m_bAssociationImageClickHandlerDone = true;
                    }
                }
            }
            else
            {
                // The non-FR mode shows the association block and hides the score, which only the
                // FR retrieval fills.
                Common.setVisible(this, m_llAssociationInformation, true);
                Common.setVisible(this, m_txtScore, false);
                Common.setText(this, m_lblAssociationPhoto, "Assoc. Photo");
                if (!m_oTransaction.getSent())
                {
                    Common.setText(this, m_txtName, "Waiting for Send");
                }
                else if (m_oTransaction.getError())
                {
                    Common.setText(this, m_txtName, "Error");
                }

                // Moniker and description come straight from the deserialized transaction.
                Common.setText(this, m_txtAssociationNameGiven, "Name Given:  " + m_oTransaction.getMoniker());
                Common.setText(this, m_txtAssociationDescription, "Description: " + m_oTransaction.getDescription());

                if (m_oAppPreferences.getDisplayYear())
                {
                    Common.setText(this, m_txtDatePrinted, "Printed on: " + m_oTransaction.getDTCaptured().ToString("M/d/yyyy HH:mm"));
                }
                else
                {
                    Common.setText(this, m_txtDatePrinted, "Printed on: " + m_oTransaction.getDTCaptured().ToString("M/d HH:mm"));
                }

                // Same rule as for the probe photo: the front-view file must be named and must
                // exist before it is drawn and made tappable.
                if (!string.IsNullOrEmpty(m_oTransaction.getAssociationFrontViewFileName()))
                {
                    Java.IO.File oFile = new Java.IO.File(m_oTransaction.getAssociationFrontViewFileName());
                    if (oFile.Exists())
                    {
                        Bitmap oBM = BitmapFactory.DecodeFile(oFile.AbsolutePath);
                        Common.setBitmap(this, m_imgAssociationPhoto, oBM);
                        m_imgAssociationPhoto.SetScaleType(ImageView.ScaleType.FitCenter);
                        m_imgAssociationPhoto.Click += imgAssociationPhotoClick;
                        m_bAssociationImageClickHandlerDone = true;
                    }
                }
            }

            // Loads hit m_iHitId, which is 1 on a new activity, on a background task.
            refreshHits();
        }

        /// <summary>
        /// Attached by setData only when the shown name is not "Unknown"; a tap shows the full name
        /// in an alert.
        /// </summary>
        private void txtNameClick(object sender, EventArgs e)
        {
            txtOnClick(m_sName);
        }

        /// <summary>
        /// Reads the same file name OnCreate used to draw the photo, in the current mode, and opens
        /// it at reduced size.
        /// </summary>
        private void imgAssociationPhotoClick(object sender, EventArgs e)
        {
            if (m_bFR)
            {
                imgOnClick(m_oTransactionFR.getProbeFileName(), "Probe");
            }
            else
            {
                imgOnClick(m_oTransaction.getAssociationFrontViewFileName(), m_sName);
            }
        }

        /// <summary>
        /// Passes the bytes of the hit now shown; the handler is attached only when m_oImage holds
        /// more than two bytes.
        /// </summary>
        private void imgHitPhotoClick(object sender, EventArgs e)
        {
            imgOnClick(m_oImage, m_sName);
        }

        /// <summary>
        /// The menu holds the items handled in OnOptionsItemSelected.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.action_displayrecord, menu);
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // View all photos only works with the non-FR transaction, which ViewPrintsActivity
            // receives as JSON, so it is hidden in FR mode where m_oTransaction is null.
            menu.FindItem(Resource.Id.menuViewAllPhotos).SetVisible(!m_bFR);

            return true;
        }

        /// <summary>
        /// Handles Home, View All Photos, Times and Refresh; any other item goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Handle item selection
            switch (item.ItemId)
            {
                // The Up button is routed to btnCancel_Click, which finishes this activity and
                // returns to the one below on the back stack.
                case Android.Resource.Id.Home:
                    btnCancel_Click(null);
                    return true;
                case Resource.Id.menuViewAllPhotos:
                    Intent oViewPhotosActivity = new Intent(this, typeof(ViewPrintsActivity));
                    // m_oTransaction is serialized again, so any hit summary set by the retrieval
                    // is passed along too.
                    oViewPhotosActivity.PutExtra("Transaction", JsonConvert.SerializeObject(m_oTransaction));
                    StartActivity(oViewPhotosActivity);
                    return true;

                // Builds a list of the transaction's timestamps and elapsed times and shows it in
                // one alert.
                case Resource.Id.menuTimesClicked:
                    string sTimes;
                    TimeSpan oTimeSpan;
                    //for end to end time
                    long endToEndSeconds = 0;
                    long endToEndMinutes = 0;
                    long endToEndHours = 0;
                    string sEndToEndTime = "";

                    // A timestamp equal to new DateTime() is read as never set and is left out of
                    // the list.
                    if (m_bFR)
                    {

                        sTimes = "Captured: " + m_oTransactionFR.getDTCaptured().ToString("M/d HH:mm");
                        if (m_oTransactionFR.getDTSendStart() != new DateTime())
                        {
                            sTimes = sTimes + "\r\nSend start: " + m_oTransactionFR.getDTSendStart().ToString("M/d HH:mm");
                        }
                        if (m_oTransactionFR.getDTSendComplete() != new DateTime())
                        {
                            sTimes = sTimes + "\r\nSend done: " + m_oTransactionFR.getDTSendComplete().ToString("M/d HH:mm");
                        }
                        // The first-response time and its elapsed time are shown only once at
                        // least one result is no longer pending and the response time is set.
                        if (m_oTransactionFR.areAnyNotPending() && m_oTransactionFR.getDTResponse() != new DateTime())
                        {
                            sTimes = sTimes + "\r\nFirst Response: " + m_oTransactionFR.getDTResponse().ToString("M/d HH:mm");

                            //then compute end to end times
                            oTimeSpan = m_oTransactionFR.getDTResponse().Subtract(m_oTransactionFR.getDTSendStart());

                            // Hours come from TotalHours cast to long, so days roll into hours;
                            // Minutes and Seconds are already within 0 to 59. Example: a span of 1
                            // h 5 min 30 s gives hours 1 and minutes 5, so the text is "1 hour 5
                            // minute(s) end-to-end".
                            endToEndSeconds = oTimeSpan.Seconds % 60;
                            endToEndMinutes = oTimeSpan.Minutes % 60;
                            endToEndHours = (long)oTimeSpan.TotalHours;

                            //H-M-S formatting
                            if (endToEndHours > 0)
                            {
                                // Only the two largest units are shown. Example: 90 s gives hours
                                // 0, minutes 1, seconds 30, so the text is "1 minute 30 second(s)
                                // end-to-end"; 45 s gives "45 seconds end-to-end".
                                if (endToEndHours == 1)
                                {
                                    sEndToEndTime = endToEndHours.ToString() + " hour " + endToEndMinutes.ToString() + " minute(s) end-to-end";
                                }
                                else
                                {
                                    sEndToEndTime = endToEndHours.ToString() + " hours " + endToEndMinutes.ToString() + " minute(s) end-to-end";
                                }
                                
                            }
                            else if (endToEndMinutes > 0)
                            {
                                if (endToEndMinutes == 1)
                                {
                                    sEndToEndTime = endToEndMinutes.ToString() + " minute " + endToEndSeconds.ToString() + " second(s) end-to-end";
                                }
                                else
                                {
                                    sEndToEndTime = endToEndMinutes.ToString() + " minutes " + endToEndSeconds.ToString() + " second(s) end-to-end";
                                }
                                
                            }
                            else
                            {
                                // Spans under one minute show seconds only, with no singular form,
                                // so 1 s reads "1 seconds end-to-end".
                                sEndToEndTime = endToEndSeconds.ToString() + " seconds end-to-end";
                            }

                            // The elapsed time goes on its own indented line under the response
                            // time it belongs to.
                            sTimes = sTimes + "\r\n  * " + sEndToEndTime;
                        }
                    }
                    else
                    {
                        // The non-FR branch builds the same captured, send and first-response
                        // lines from m_oTransaction.
                        sTimes = "Captured: " + m_oTransaction.getDTCaptured().ToString("M/d HH:mm");
                        if (m_oTransaction.getDTSendStart() != new DateTime())
                        {
                            sTimes = sTimes + "\r\nSend start: " + m_oTransaction.getDTSendStart().ToString("M/d HH:mm");
                        }
                        if (m_oTransaction.getDTSendComplete() != new DateTime())
                        {
                            sTimes = sTimes + "\r\nSend done: " + m_oTransaction.getDTSendComplete().ToString("M/d HH:mm");
                        }
                        // Elapsed time is measured from the send start, not from capture.
                        if (m_oTransaction.areAnyNotPending() && m_oTransaction.getDTResponse() != new DateTime())
                        {
                            sTimes = sTimes + "\r\nFirst Response: " + m_oTransaction.getDTResponse().ToString("M/d HH:mm");

                            //compute end to end times
                            oTimeSpan = m_oTransaction.getDTResponse().Subtract(m_oTransaction.getDTSendStart());

                            // Same hour, minute and second split as in the FR branch.
                            endToEndSeconds = oTimeSpan.Seconds % 60;
                            endToEndMinutes = oTimeSpan.Minutes % 60;
                            endToEndHours = (long)oTimeSpan.TotalHours;

                            //HR-MIN-SEC Formatting
                            if (endToEndHours > 0)
                            {
                                if (endToEndHours == 1)
                                {
                                    sEndToEndTime = endToEndHours.ToString() + " hour " + endToEndMinutes.ToString() + " minute(s) end-to-end";
                                }
                                else
                                {
                                    sEndToEndTime = endToEndHours.ToString() + " hours " + endToEndMinutes.ToString() + " minute(s) end-to-end";
                                }
                                
                            }
                            else if (endToEndMinutes > 0)
                            {
                                if(endToEndMinutes == 1)
                                {
                                    sEndToEndTime = endToEndMinutes.ToString() + " minute " + endToEndSeconds.ToString() + " second(s) end-to-end";
                                }
                                else 
                                {
                                    sEndToEndTime = endToEndMinutes.ToString() + " minutes " + endToEndSeconds.ToString() + " second(s) end-to-end";
                                }
                                
                            }
                            else
                            {
                                sEndToEndTime = endToEndSeconds.ToString() + " seconds end-to-end";

                            }
                            //add a newline (\r\n) and then add the data to the previous pulled times String
                            sTimes = sTimes + "\r\n  * " + sEndToEndTime;
                        }

                        // A last-response line is added only when the transaction has more than
                        // one result type, all responses are complete and the completion time is
                        // set; with a single result type it would repeat the first response.
                        if (m_oTransaction.getNumResultTypes() > 1 && m_oTransaction.getResponseComplete() && m_oTransaction.getDTResponseComplete() != new DateTime())
                        {
                            sTimes = sTimes + "\r\n\r\nLast Response: " + m_oTransaction.getDTResponseComplete().ToString("M/d HH:mm");

                            //compute end to end times
                            oTimeSpan = m_oTransaction.getDTResponseComplete().Subtract(m_oTransaction.getDTSendStart());

                            // The elapsed time again starts from send start, so it covers the
                            // whole wait for the last result.
                            endToEndSeconds = oTimeSpan.Seconds % 60;
                            endToEndMinutes = oTimeSpan.Minutes % 60;
                            endToEndHours = (long)oTimeSpan.TotalHours;

                            //time stands in seconds,minutes,hours
                            //only show the largest applicable time range
                            if (endToEndHours > 0)
                            {
                                if (endToEndHours == 1)
                                {
                                    sEndToEndTime = endToEndHours.ToString() + " hour " + endToEndMinutes.ToString() + " minute(s) end-to-end";
                                }
                                else
                                {
                                    sEndToEndTime = endToEndHours.ToString() + " hours " + endToEndMinutes.ToString() + " minute(s) end-to-end";
                                }

                            }
                            else if (endToEndMinutes > 0)
                            {
                                if (endToEndMinutes == 1)
                                {
                                    sEndToEndTime = endToEndMinutes.ToString() + " minute " + endToEndSeconds.ToString() + " second(s) end-to-end";
                                }
                                else
                                {
                                    sEndToEndTime = endToEndMinutes.ToString() + " minutes " + endToEndSeconds.ToString() + " second(s) end-to-end";
                                }

                            }
                            else
                            {
                                sEndToEndTime = endToEndSeconds.ToString() + " seconds end-to-end";

                            }
                            //add the computed end-to-end time values to the times string
                            sTimes = sTimes + "\r\n  * " + sEndToEndTime;
                        }
                    }
                    // All lines are joined with "\r\n" into one message.
                    Common.makeAlert(this, Common.getAppName(this), sTimes);
                    return true;
                // Refresh sets m_bFirst so the new load asks the service for the hit summary again
                // before loading the current hit.
                case Resource.Id.menuRefresh:
                    m_bFirst = true;
                    refreshHits();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Shows the given text in an alert; a failure while showing it is reported in a second
        /// alert and kept in m_sLastError.
        /// </summary>
        private void txtOnClick(string sText)
        {
            try
            {
                Common.makeAlert(this, Common.getAppName(this), sText);
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (txt.Click): " + ex.Message;
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
            }
        }

        /// <summary>
        /// Opens DisplayImageActivity with the caption under "Name" and the image bytes under
        /// "Image"; a failure to start it is shown as an alert.
        /// </summary>
        private void imgOnClick(byte[] oData, string sText)
        {
            try
            {
                Intent oIntent = new Intent(this, typeof(DisplayImageActivity));
                oIntent.PutExtra("Name", sText);
                oIntent.PutExtra("Image", oData);
                this.StartActivity(oIntent);
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (img.Click): " + ex.Message;
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
            }
        }

        /// <summary>
        /// Turns an image file into PNG bytes for the byte-array overload, so both photo kinds
        /// reach DisplayImageActivity the same way.
        /// </summary>
        private void imgOnClick(string sFileName, string sText)
        {
            try
            {
                byte[] fileByte = new byte[0];
                // The bitmap is loaded through Common.LoadAndResizeBitmap with 250 by 250, so the
                // intent carries a reduced image rather than the full file.
                var oBMOriginal = Common.LoadAndResizeBitmap(sFileName, 250, 250);

                var stream = new MemoryStream();
                // PNG is lossless, so the quality argument of 100 does not change the output.
                oBMOriginal.Compress(Bitmap.CompressFormat.Png, 100, stream);
                fileByte = stream.ToArray();

                // Any exception from loading or compressing is caught below and shown, and the
                // image screen is not opened.
                imgOnClick(fileByte, sText);
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (img.Click): " + ex.Message;
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
            }
        }

        /// <summary>
        /// Export makes this method callable by name from Java, as needed for a layout's onClick
        /// attribute.
        /// </summary>
        [Java.Interop.Export("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {
            Finish();
        }

        /// <summary>
        /// Used at start, by Next, Prev and Refresh. The hit is chosen by m_iHitId and whether the
        /// summary is fetched again by m_bFirst, both set before this call.
        /// </summary>
        private void refreshHits()
        {
            // Cancel(true) stops an earlier load so its result is not applied over the hit now
            // being requested. A cancelled AsyncTask gets OnCancelled instead of OnPostExecute,
            // and OnCancelled clears the reference only while it still names that load.
            if (m_oDisplayHitTask != null)
            {
                m_oDisplayHitTask.Cancel(true);
                m_oDisplayHitTask = null;
            }

            // Clears the old hit and shows the spinner in place of the hit count until
            // OnPostExecute swaps them back.
            Common.setText(this, m_txtName, "");
            Common.setText(this, m_txtScore, "");
            Common.setVisible(this, m_txtHitCount, false);
            Common.setVisible(this, m_pbProgressBar, true);
            // Called here against the counts the transaction already holds, so the arrows match
            // the new m_iHitId while loading; setData calls it again after the load.
            setButtons();

            // The data rows are added by setData each time, so old rows are removed before a new
            // load.
            if (m_llDataControl.ChildCount > 0)
            {
                m_llDataControl.RemoveAllViews();
            }

            // A fresh task is needed each time because an AsyncTask can run only once; Execute is
            // called without arguments.
            m_oDisplayHitTask = new DisplayHitTask(this);
            m_oDisplayHitTask.Execute();
        }

        /// <summary>
        /// Sets arrows, hit-count text and status from the transaction's stored counts. Example:
        /// hit 1 of 3 shows both arrows, Prev disabled, Next enabled, and "Hit 1 of 3" (or
        /// "Candidate 1 of 3" in FR mode).
        /// </summary>
        private void setButtons()
        {
            if (m_bFR)
            {
                if (m_oTransactionFR.getTotalHitCount() > 0)
                {
                    Common.setVisible(this, m_imgNext, true);
                    // Next is enabled only below the total and Prev only above 1, which keeps
                    // m_iHitId between 1 and the hit count.
                    Common.setEnabled(this, m_imgNext, m_iHitId < m_oTransactionFR.getTotalHitCount());
                    Common.setVisible(this, m_imgPrev, true);
                    Common.setEnabled(this, m_imgPrev, m_iHitId > 1);
                    Common.setText(this, m_txtHitCount, "Candidate " + m_iHitId + " of " + m_oTransactionFR.getTotalHitCount());
                }
                else if (m_oTransactionFR.getPending())
                {
                    // With no hits yet, a pending FR search shows the waiting status in both the
                    // name and the hit-count line and hides both arrows.
                    Common.setText(this, m_txtName, m_oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.WaitingForResponse));
                    Common.setVisible(this, m_imgNext, false);
                    Common.setVisible(this, m_imgPrev, false);
                    Common.setText(this, m_txtHitCount, m_oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.WaitingForResponse));
                }
                else if (m_oTransactionFR.getTotalHitCount() == 0)
                {
                    Common.setText(this, m_txtName, m_oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.NoHit));
                    Common.setVisible(this, m_imgNext, false);
                    Common.setVisible(this, m_imgPrev, false);
                    Common.setText(this, m_txtHitCount, m_oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.NoHit));
                }
            }
            else
            {
                // For the non-FR kind the waiting state is any response not yet complete, not the
                // pending flag.
                if (m_oTransaction.getTotalHitCount() > 0)
                {
                    Common.setVisible(this, m_imgNext, true);
                    Common.setEnabled(this, m_imgNext, m_iHitId < m_oTransaction.getTotalHitCount());
                    Common.setVisible(this, m_imgPrev, true);
                    Common.setEnabled(this, m_imgPrev, m_iHitId > 1);
                    Common.setText(this, m_txtHitCount, "Hit " + m_iHitId + " of " + m_oTransaction.getTotalHitCount());
                }
                else if (!m_oTransaction.getResponseComplete())
                {
                    // Waiting status text from the transaction, shown in both name and hit-count
                    // line with the arrows hidden.
                    Common.setText(this, m_txtName, m_oTransaction.getStringForStatus(Transaction.TransactionStatus.WaitingForResponse));
                    Common.setVisible(this, m_imgNext, false);
                    Common.setVisible(this, m_imgPrev, false);
                    Common.setText(this, m_txtHitCount, m_oTransaction.getStringForStatus(Transaction.TransactionStatus.WaitingForResponse));
                }
                else if (m_oTransaction.getTotalHitCount() == 0)
                {
                    // Response complete with zero hits: the no-hit status replaces the name and
                    // the hit count.
                    Common.setText(this, m_txtName, m_oTransaction.getStringForStatus(Transaction.TransactionStatus.NoHit));
                    Common.setVisible(this, m_imgNext, false);
                    Common.setVisible(this, m_imgPrev, false);
                    Common.setText(this, m_txtHitCount, m_oTransaction.getStringForStatus(Transaction.TransactionStatus.NoHit));
                }
            }

        }

        /// <summary>
        /// Runs on the UI thread after a successful load and draws the fields the background step
        /// filled: name, score, hit photo and one row per data item.
        /// </summary>
        private void setData()
        {
            string sNewLine = System.Environment.NewLine;
            // Flips after each plain prompt/value pair so their backgrounds alternate between
            // white and the border colour.
            bool js = true;
            string sName = m_sName;
            string sPrompt = "";
            string sData = "";

            bool bImageDone = false;

            // An empty name is shown as "Unknown" unless CJIS data is off, in which case it stays
            // blank.
            if (string.IsNullOrEmpty(sName))
            {
                if (!m_bNoCJISData)
                {
                    sName = "Unknown";
                }
            }

            // Refreshes arrows and the hit-count text against the counts the load may have just
            // stored.
            setButtons();
            Common.setText(this, m_txtName, sName);
            Common.setText(this, m_txtScore, "Score: " + m_sScore);

            // Any name handler from the previous hit is removed first so only one stays attached.
            if (m_bNameClickHandlerDone)
            {
                m_txtName.Click -= txtNameClick;
                m_bNameClickHandlerDone = false;
            }

            // A name of "Unknown" is not made tappable; any other name, blank included, gets the
            // handler.
            if (!sName.Equals("Unknown"))
            {
                m_txtName.Click += txtNameClick;
                m_bNameClickHandlerDone = true;
            }

            // The old hit-photo handler is removed before the new image decides whether a new one
            // is attached.
            if (m_bHitImageClickHandlerDone)
            {
                m_imgHitPhoto.Click -= imgHitPhotoClick;
                m_bHitImageClickHandlerDone = false;
            }

            if (m_oImage != null)
            {
                // An image of two bytes or fewer is treated as no photo: it is not decoded, gets
                // no click handler, and the NoPhoto drawable is shown.
                if (m_oImage.Length > 2)
                {
                    bImageDone = true;
                    Bitmap oBM = BitmapFactory.DecodeByteArray(m_oImage, 0, m_oImage.Length);
                    Common.setBitmap(this, m_imgHitPhoto, oBM);
                    m_imgHitPhoto.SetScaleType(ImageView.ScaleType.FitCenter);
                    m_imgHitPhoto.Click += imgHitPhotoClick;
                    m_bHitImageClickHandlerDone = true;
                }
            }

            // Also covers a null m_oImage, so a hit without a photo never keeps the previous hit's
            // picture.
            if (!bImageDone)
            {
                m_imgHitPhoto.SetImageDrawable(this.Resources.GetDrawable(Resource.Drawable.NoPhoto));
            }

            // Rows are drawn only when CJIS data is allowed; with it off the data section stays
            // empty.
            if (!m_bNoCJISData)
            {
                for (int i = 0; i < m_iNumDataItems; i++)
                {
                    sPrompt = m_sDataPrompts[i];
                    // Colons are stripped from each prompt before it is shown and compared.
                    sPrompt = sPrompt.Replace(":", "");
                    sData = m_sDataVals[i];

                    // A value with a newline gets a one-line tappable row showing the prompt and
                    // ">", which opens TextBlobActivity with the full text, instead of drawing the
                    // value inline.
                    if (sData.Contains(sNewLine))
                    {
                        LinearLayout textBlobLayout = new LinearLayout(this);
                        textBlobLayout.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                        textBlobLayout.Orientation = Orientation.Horizontal;
                        // The title and text are stored as tags on the row so the shared click
                        // delegate reads them from the tapped view.
                        textBlobLayout.SetTag(Resource.Id.tag_title, sPrompt);
                        textBlobLayout.SetTag(Resource.Id.tag_textblob, sData);
                        textBlobLayout.Clickable = true;

                        TextView oTVPrompt = new TextView(this);
                        Common.setText(this, oTVPrompt, sPrompt);
                        oTVPrompt.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        oTVPrompt.SetBackgroundColor(this.Resources.GetColor(Resource.Color.br_name_evenrow));
                        oTVPrompt.SetPadding(20, 0, 20, 5);
                        oTVPrompt.TextSize = (20);

                        TextView oTVMore2 = new TextView(this);
                        Common.setText(this, oTVMore2, ">");
                        oTVMore2.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        oTVMore2.SetBackgroundColor(this.Resources.GetColor(Resource.Color.br_name_evenrow));
                        oTVMore2.SetPadding(20, 0, 20, 5);
                        oTVMore2.TextSize = (20);
                        oTVMore2.Gravity = GravityFlags.Right;

                        // Reads the tags of the sender, so each row opens its own title and text.
                        textBlobLayout.Click += delegate (object sender, EventArgs e)
                        {
                            var textBox = sender as LinearLayout;
                            Intent oIntent = new Intent(this, typeof(TextBlobActivity));
                            oIntent.PutExtra("Title", (string)textBox.GetTag(Resource.Id.tag_title));
                            oIntent.PutExtra("TextBlob", (string)textBox.GetTag(Resource.Id.tag_textblob));
                            this.StartActivity(oIntent);
                        };

                        textBlobLayout.AddView(oTVPrompt);
                        textBlobLayout.AddView(oTVMore2);
                        m_llDataControl.AddView(textBlobLayout);

                        // A separator line follows each text row; these rows do not flip js, so
                        // the alternating colours of the plain rows continue past them.
                        drawLineSeparator(m_llDataControl);
                    }
                    else if (!sPrompt.Equals("Name", StringComparison.InvariantCultureIgnoreCase) && !sPrompt.Equals("Name:", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Name rows skip this branch because the name already heads the screen.
                        // Other rows add a prompt line and an indented value line.
                        TextView oTVPrompt = new TextView(this);
                        Common.setText(this, oTVPrompt, sPrompt);
                        oTVPrompt.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        if (js)
                        {
                            oTVPrompt.SetBackgroundColor(Android.Graphics.Color.White);
                        }
                        else
                        {
                            oTVPrompt.SetBackgroundColor(this.Resources.GetColor(Resource.Color.border));
                        }
                        oTVPrompt.SetPadding(20, 0, 20, 0);
                        oTVPrompt.TextSize = (20);

                        m_llDataControl.AddView(oTVPrompt);

                        TextView oTVData = new TextView(this);
                        Common.setText(this, oTVData, sData);
                        oTVData.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        if (js)
                        {
                            oTVData.SetBackgroundColor(Android.Graphics.Color.White);
                        }
                        else
                        {
                            oTVData.SetBackgroundColor(this.Resources.GetColor(Resource.Color.border));
                        }
                        oTVData.SetPadding(70, 0, 20, 5);
                        oTVData.TextSize = (16);
                        // The value view is made clickable, but no handler is attached to it here.
                        oTVData.Clickable = true;
                        m_llDataControl.AddView(oTVData);

                        // Colouring applies only when the prompt is in the coloured-prompt list,
                        // compared without case.
                        if (this.m_sResultTypesColoredPrompts.Contains(sPrompt.Replace(":", ""), StringComparer.InvariantCultureIgnoreCase))
                        {
                            // The checks run in order hit, no-hit, possible-hit, then TIMEOUT, and
                            // each match sets the colour again, so a value found in more than one
                            // list ends with the colour of the last match.
                            if (this.m_sResultTypesColoredHitValues.Contains(sData, StringComparer.InvariantCultureIgnoreCase))
                            {
                                oTVData.SetBackgroundColor(this.Resources.GetColor(Resource.Color.ei_hit));
                            }
                            if (this.m_sResultTypesColoredNoHitValues.Contains(sData, StringComparer.InvariantCultureIgnoreCase))
                            {
                                oTVData.SetBackgroundColor(this.Resources.GetColor(Resource.Color.ei_nohit));
                            }
                            if (this.m_sResultTypesColoredPossibleHitValues.Contains(sData, StringComparer.InvariantCultureIgnoreCase))
                            {
                                oTVData.SetBackgroundColor(this.Resources.GetColor(Resource.Color.ei_possible));
                            }
                            // A "TIMEOUT" value under a coloured prompt gets the possible-hit
                            // colour even when it is in none of the lists.
                            if (sData.Equals("TIMEOUT", StringComparison.InvariantCultureIgnoreCase))
                            {
                                oTVData.SetBackgroundColor(this.Resources.GetColor(Resource.Color.ei_possible));
                            }
                        }

                        // Flipped only for pairs that were drawn, so the alternation counts shown
                        // rows, not data items.
                        js = !js;
                    }
                }
            }
        }

        private void drawLineSeparator(LinearLayout llLayout)
        {
            View oVLine = new View(this);
            oVLine.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 4);
            oVLine.SetBackgroundColor(this.Resources.GetColor(Resource.Color.sep_color));
            llLayout.AddView(oVLine);
        }

        /// <summary>
        /// Runs after a failed load: the name shows "Error" and the data section gets one line with
        /// m_sLastError.
        /// </summary>
        private void setError()
        {
            Common.setText(this, m_txtName, "Error");

            TextView oTV = new TextView(this);
            Common.setText(this, oTV, m_sLastError);
            m_llDataControl.AddView(oTV);
        }

        /// <summary>
        /// Exported for the layout's onClick. setButtons disables Next on the last hit, so the
        /// increment stays within the hit count.
        /// </summary>
        [Java.Interop.Export("btnNext_Click")]
        public void btnNext_Click(View view)
        {
            // The image flag is reset so the next load fetches the new hit's thumbnail instead of
            // reusing the current one.
            m_iHitId++;
            m_bImageDone = false;
            refreshHits();
        }

        /// <summary>
        /// Prev is disabled on hit 1, so the decrement does not go below 1.
        /// </summary>
        [Java.Interop.Export("btnPrev_Click")]
        public void btnPrev_Click(View view)
        {
            m_iHitId--;
            m_bImageDone = false;
            refreshHits();
        }

        /// <summary>
        /// A tap on the name view in the layout scrolls the data section back to the top.
        /// </summary>
        [Java.Interop.Export("txtName_Click")]
        public void txtName_Click(View view)
        {
            m_svScrollView.ScrollTo(0, 0);
        }

        #region Search Result Task Class

        /// <summary>
        /// Loads one hit on a background thread and applies it on the UI thread. It holds the
        /// activity and writes its results directly into the activity's fields, so setData in
        /// OnPostExecute reads what this load produced.
        /// </summary>
        public class DisplayHitTask : AsyncTask<string, int, int>
        {

            private DisplayRecordActivity m_oActivity;

            public DisplayHitTask(DisplayRecordActivity oActivity)
            {
                m_oActivity = oActivity;
            }

            /// <summary>
            /// Returns 0 on success or when the transaction has no search key, so a transaction
            /// without a key skips the service and setData draws whatever the fields already hold;
            /// any failed retrieval returns 1, which leads to setError.
            /// </summary>
            protected override int RunInBackground(params string[] @params)
            {
                int iStatusTask = 0;

                // The activity's mode picks clsFRSU or clsFPS; only the transaction of that mode
                // is read.
                if (m_oActivity.m_bFR)
                {
                    if (!string.IsNullOrEmpty(m_oActivity.m_oTransactionFR.getSearchKey()))
                    {
                        iStatusTask = doRetrieveFR();
                        if (iStatusTask != 0)
                        {
                            return 1;
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(m_oActivity.m_oTransaction.getSearchKey()))
                    {
                        iStatusTask = doRetrieve();
                        if (iStatusTask != 0)
                        {
                            return 1;
                        }
                    }
                }

                return 0;
            }

            /// <summary>
            /// Non-FR load: on a first call it stores the summary for each result type on the
            /// transaction, then fetches hit m_iHitId's data rows and, when needed, its thumbnail.
            /// Returns 0 on success, the service's status on a failed call, or 1 on an exception,
            /// with m_sLastError set on failure.
            /// </summary>
            private int doRetrieve()
            {
                clsFPS oFPS;
                int iNumHits = 0;
                string[] sTransNbr = new string[] { };
                bool[] bPending = new bool[] { };
                int[] iNHits = new int[] { };
                bool[] bResultTypesSuccess = new bool[] { };
                string[] sResultTypesErrorStr = new string[] { };

                string sPrompt = "";
                string sData = "";
                byte[] oImage = null;
                int iStatus = 0;

                try
                {
                    // A new client is made for each load, built from the URL and 0.
                    oFPS = new clsFPS(m_oActivity.m_sURL, 0);

                    // The summary is fetched only when m_bFirst is set; later loads use the counts
                    // already stored on the transaction.
                    if (m_oActivity.m_bFirst)
                    {
                        iStatus = oFPS.SearchResultsMulti(m_oActivity.m_oTransaction.getSearchKey(), ref iNumHits, ref sTransNbr, ref bPending, ref iNHits, ref bResultTypesSuccess, ref sResultTypesErrorStr);
                        if (iStatus != 0)
                        {
                            m_oActivity.m_sLastError = "Search Results Error: " + oFPS.LastError();
                            return iStatus;
                        }
                        else
                        {
                            // Pending flags, hit counts, success flags and error strings are
                            // stored per result type; getTotalHitCount and getResponseComplete
                            // then answer from them.
                            m_oActivity.m_oTransaction.setPending(bPending);
                            m_oActivity.m_oTransaction.setNumHits(iNHits);
                            m_oActivity.m_oTransaction.setResultTypeSuccess(bResultTypesSuccess);
                            m_oActivity.m_oTransaction.setResultTypeErrorStr(sResultTypesErrorStr);
                        }
                        // Cleared only after a successful summary, so a failed call leaves
                        // m_bFirst set and the next load asks again.
                        m_oActivity.m_bFirst = false;
                    }

                    // With no hits, no data is requested and the no-hit status text becomes the
                    // name.
                    if (m_oActivity.m_oTransaction.getTotalHitCount() == 0)
                    {
                        m_oActivity.m_sName = m_oActivity.m_oTransaction.getStringForStatus(Transaction.TransactionStatus.NoHit);
                    }
                    else
                    {
                        // The service fills the prompt and value arrays and the item count on the
                        // activity directly through ref.
                        iStatus = oFPS.SearchResultDataReturn(m_oActivity.m_oTransaction.getSearchKey(), m_oActivity.m_iHitId, ref m_oActivity.m_sDataPrompts, ref m_oActivity.m_sDataVals, ref m_oActivity.m_iNumDataItems);
                        if (iStatus != 0)
                        {
                            m_oActivity.m_sLastError = "Search Result Data Return Error: " + oFPS.LastError();
                            return iStatus;
                        }

                        // The name is reset so the previous hit's name cannot stay when this hit
                        // has no Name row; with CJIS data off it stays empty.
                        m_oActivity.m_sName = "";
                        if (!m_oActivity.m_bNoCJISData)
                        {
                            // If several rows have a Name prompt, the last one wins.
                            for (int i = 0; i < m_oActivity.m_iNumDataItems; i++)
                            {
                                sPrompt = m_oActivity.m_sDataPrompts[i];
                                sData = m_oActivity.m_sDataVals[i];

                                if (sPrompt.Equals("Name", StringComparison.InvariantCultureIgnoreCase) || sPrompt.Equals("Name:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    m_oActivity.m_sName = sData;
                                }
                            }
                        }

                        // Skipped when the image is already held, which is the case on Refresh of
                        // the same hit.
                        if (!m_oActivity.m_bImageDone)
                        {
                            iStatus = oFPS.SearchResultThumbnailReturn(m_oActivity.m_oTransaction.getSearchKey(), m_oActivity.m_iHitId, ref oImage);
                            if (iStatus != 0)
                            {
                                m_oActivity.m_sLastError = "Search Result Image Return Error: " + oFPS.LastError();
                                return iStatus;
                            }
                            // A load cancelled by Next or Prev keeps the image of its own hit out.
                            if (!IsCancelled)
                            {
                                m_oActivity.m_oImage = oImage;
                                m_oActivity.m_bImageDone = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from the service client, becomes status 1 with
                    // its message kept for setError.
                    m_oActivity.m_sLastError = "Error (doRetrieve): " + ex.Message;
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// FR load: on a first call it stores the pending flag and hit count, then fetches the
            /// hit's image, score and data rows in one call. Returns 0, the service status, or 1 on
            /// an exception, with m_sLastError set on failure.
            /// </summary>
            private int doRetrieveFR()
            {
                clsFRSU oFRSU;
                bool blPending = false;
                int iNumHits = 0;
                string sPrompt = "";
                string sData = "";
                int iStatus = 0;

                try
                {
                    oFRSU = new clsFRSU(m_oActivity.m_sURL, 0);

                    if (m_oActivity.m_bFirst)
                    {
                        // The FR summary has one pending flag and one hit count rather than one
                        // per result type.
                        iStatus = oFRSU.SearchResults(m_oActivity.m_oTransactionFR.getSearchKey(), ref blPending, ref iNumHits);
                        if (iStatus != 0)
                        {
                            m_oActivity.m_sLastError = "Search Results Error: " + oFRSU.LastError();
                            return iStatus;
                        }
                        else
                        {
                            m_oActivity.m_oTransactionFR.setPending(blPending);
                            m_oActivity.m_oTransactionFR.setNumHits(iNumHits);
                        }
                        m_oActivity.m_bFirst = false;
                    }

                    // With no hits, the no-hit status text becomes the name and nothing else is
                    // requested.
                    if (m_oActivity.m_oTransactionFR.getTotalHitCount() == 0)
                    {
                        m_oActivity.m_sName = m_oActivity.m_oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.NoHit);
                    }
                    else
                    {
                        // One call fills the image, score, data arrays and item count on the
                        // activity through ref, so m_bImageDone plays no part in FR mode.
                        iStatus = oFRSU.SearchResultReturn(m_oActivity.m_oTransactionFR.getSearchKey(), m_oActivity.m_iHitId, ref m_oActivity.m_oImage, ref m_oActivity.m_sScore, ref m_oActivity.m_sDataPrompts, ref m_oActivity.m_sDataVals, ref m_oActivity.m_iNumDataItems);
                        if (iStatus != 0)
                        {
                            m_oActivity.m_sLastError = "Search Result Return Error: " + oFRSU.LastError();
                            return iStatus;
                        }

                        // The name is cleared and searched for as in doRetrieve; with CJIS data
                        // off it stays empty.
                        m_oActivity.m_sName = "";
                        if (!m_oActivity.m_bNoCJISData)
                        {
                            for (int i = 0; i < m_oActivity.m_iNumDataItems; i++)
                            {
                                sPrompt = m_oActivity.m_sDataPrompts[i];
                                sData = m_oActivity.m_sDataVals[i];
                                if (sPrompt.Equals("Name", StringComparison.InvariantCultureIgnoreCase) || sPrompt.Equals("Name:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    m_oActivity.m_sName = sData;
                                }
                            }
                        }
                        // Set after every FR hit load; the FR path never reads the flag, but Next
                        // and Prev reset it anyway.
                        m_oActivity.m_bImageDone = true;
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is kept with the method name for setError to show.
                    m_oActivity.m_sLastError = "Error (doRetrieveFR): " + ex.Message;
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Runs on the UI thread when the load was not cancelled; a cancelled load goes to
            /// OnCancelled instead, so the views are drawn only by the load that was not replaced.
            /// </summary>
            protected override void OnPostExecute(int result)
            {
                // Cleared first so refreshHits will not cancel a load that has already finished.
                m_oActivity.m_oDisplayHitTask = null;
                Common.setVisible(m_oActivity, m_oActivity.m_pbProgressBar, false);
                Common.setVisible(m_oActivity, m_oActivity.m_txtHitCount, true);
                // 0 means the fields hold a loaded hit, or a no-hit or no-key state, and are
                // drawn; any other value shows m_sLastError.
                if (result == 0)
                {
                    m_oActivity.setData();
                }
                else
                {
                    m_oActivity.setError();
                }
            }

            /// <summary>
            /// Only the reference is cleared, and only while it still names this load; the views are
            /// left for the load that replaced this one.
            /// </summary>
            protected override void OnCancelled()
            {
                if (m_oActivity.m_oDisplayHitTask == this)
                    m_oActivity.m_oDisplayHitTask = null;
            }

        }
        #endregion
    }
}
