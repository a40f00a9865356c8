/*
 * The launcher activity that owns the transaction lists and drives the app. OnCreate wires the
 * views, asks for a server URL and device type on first use, obtains the scanner serial and then
 * starts MUTask, which starts InitTask. InitTask loads settings and data and leads to login, whose
 * result in OnActivityResult calls StartTimer. From then on TimerProcess runs once a second,
 * starting a SearchTask per pass, refreshing adapters when list flags are set and signalling new
 * responses. Captures, reviews and configuration changes are launched with request codes and
 * resumed in OnActivityResult, which turns scratch capture files and camera images into stored
 * transactions.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Provider;
using Android.Bluetooth;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Net;
using Newtonsoft.Json;

using Java.Util;
using Scanner = Java.Util.Scanner;
using System.Text.RegularExpressions;

using Com.Quarobex.Ibscanultimate;


namespace MobileID
{
    [Activity (Label = "MobileID"
        , MainLauncher = true
        , Icon = "@drawable/ic_launcher"
        , Theme = "@style/AppTheme"
        , ScreenOrientation = ScreenOrientation.FullUser
        , ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public partial class MainActivity : ListActivity, IDismissCallbacks
    {
        /// <summary>
        /// Request codes for StartActivityForResult. OnActivityResult switches on them, so each
        /// value must be unique.
        /// </summary>
        private const int ACTIVITYLOGIN = 1;
        private const int ACTIVITYPASSWORDCHANGE = 2;
        private const int ACTIVITYASSOCIATION = 3;
        private const int ACTIVITYASSOCIATIONPHOTO = 4;
        private const int ACTIVITYPROBEPHOTO = 5;
        /// <summary>
        /// Single-finger capture runs FP1 and then FP2. FPS is the combined two-finger capture, and
        /// FPSN runs the same scanner activity only to read the scanner serial.
        /// </summary>
        private const int ACTIVITYCAPTUREFP1 = 61;
        private const int ACTIVITYCAPTUREFP2 = 62;
        private const int ACTIVITYCAPTUREFPS = 63;
        private const int ACTIVITYCAPTUREFPSN = 64;
        private const int ACTIVITYDISPLAYRECORD = 7;
        private const int ACTIVITYCHECKURL = 8;
        private const int ACTIVITYRETENTION = 10;
        private const int ACTIVITYREVIEW = 11;
        /// <summary>
        /// Also used by MUTask when it opens the update prompt.
        /// </summary>
        private const int ACTIVITYMUUPDATE = 12;
        private const int ACTIVITYRFP = 13;
        private const int ACTIVITYFIRSTURL = 14;
        private const int ACTIVITYTESTSCANNER = 15;
        private const int ACTIVITYCHANGEDEVICETYPE = 16;
        private const int ACTIVITYFRREASON = 17;

        /// <summary>
        /// FPS web service URL. OnCreate loads it from preferences, and the FIO URL is derived from
        /// it.
        /// </summary>
        private string m_sURL = "";
        private String m_sUsername = "";
        /// <summary>
        /// Fixed scratch paths the scanner activity writes to. After a capture they are renamed to
        /// names built from the transaction key, which frees them for the next capture.
        /// </summary>
        private string m_sFP1FileNameBMP = "";
        private string m_sFP1FileNameWSQ = "";
        private string m_sFP2FileNameBMP = "";
        private string m_sFP2FileNameWSQ = "";
        /// <summary>
        /// Default finger numbers, used until a Fingers settings line or a capture result replaces
        /// them.
        /// </summary>
        private int m_iFinger1 = 2;  // init defaults here
        private int m_iFinger2 = 7;  // init defaults here
        /// <summary>
        /// Passed to the scanner activity as the fingers the user may choose.
        /// </summary>
        private String m_sAllowedFingers = "RT,RI,RM,LT,LI,LM"; // init defaults here
        private string m_sSkipLoginUsername = "";
        private String m_sUserAllowedFingers = "RI,LI"; // init defaults here
        private AppPreferences m_oAppPreferences;
        private bool m_bMUUpdateRequired;
        /// <summary>
        /// Set by InitTask on success; menu items that need a signed-in session check it.
        /// </summary>
        private bool m_bInited;
        /// <summary>
        /// Set when login or a capture reports a new scanner serial. It pauses polling and makes
        /// the next InitTask rebuild the screen instead of logging in again.
        /// </summary>
        private bool m_bReInitForRegistration;
        /// <summary>
        /// Set before the Change URL menu cancels InitTask, so InitTask's OnCancelled does not show
        /// its alert.
        /// </summary>
        private bool m_bCheckInit;
        /// <summary>
        /// Set by SearchTask when a polling step fails and cleared when its OnPostExecute shows the
        /// error.
        /// </summary>
        private bool m_bError;
        /// <summary>
        /// List-changed flags are raised by inserts, updates and retention. TimerProcess refreshes
        /// the matching adapter on the UI thread and clears the flag. New-response flags trigger
        /// vibration, sound and the tab marker.
        /// </summary>
        private bool m_bListChanged;
        private bool m_bNewResponse;
        private bool m_bListChangedFR;
        private bool m_bNewResponseFR;
        Java.IO.File m_oFilesDir;
        /// <summary>
        /// Set in OnCreate for one specific scanner serial; it switches capture to the combined
        /// two-finger activity.
        /// </summary>
        private bool m_bTwoFinger;
        /// <summary>
        /// Minutes of inactivity before TimerProcess closes the activity. Zero or a negative value
        /// disables the check.
        /// </summary>
        private int m_iAutoLogoffMinutes = -1;
        /// <summary>
        /// With skip login, m_sSkipLoginUsername is used instead of LoginActivity, and SearchTask
        /// polls even without a user name.
        /// </summary>
        private bool m_bSkipLogin;
        private bool m_bRememberLastUsername = false;
        private bool m_bNoPassword;
        private bool m_bPasswordForEnrollOnly;
        private bool m_bRequireUserFinger;
        private bool m_bAllowUserFingerEnroll;
        private bool m_bRegisterMachineOnly;
        /// <summary>
        /// Queue-then-activate submission instead of a single search call.
        /// </summary>
        private bool m_bSearchQueue;
        /// <summary>
        /// Keeps names from hit data off the transactions and is passed on to the record display.
        /// </summary>
        private bool m_bNoCJISData;
        private bool m_bHideNameColumn;
        private bool m_bShowDateColumn;
        private bool m_bShowFRScoreColumn;
        /// <summary>
        /// Updated by every user action handled here and compared by the auto logoff check.
        /// </summary>
        private DateTime m_dLastActivity;
        /// <summary>
        /// Built-in defaults, overwritten by the 'Result Types Colored' settings lines. The prompts
        /// and possible-hit values drive the possible-hit count in SearchTask, and all five lists
        /// are passed to the record display.
        /// </summary>
        private string[] m_sResultTypesColored = new string[] { "RISC", "FBI" }; //init defaults here
        private string[] m_sResultTypesColoredPrompts = new string[] { "RISCResult", "RISC Result", "FBIResult", "FBI Result" }; //init defaults here
        private string[] m_sResultTypesColoredHitValues = new string[] { "HIT", "IDENTIFIED" }; //init defaults here
        private string[] m_sResultTypesColoredNoHitValues = new string[] { "NO HIT", "NOT IDENTIFIED" }; //init defaults here
        private string[] m_sResultTypesColoredPossibleHitValues = new string[] { "AMBIGUOUS", "POSSIBLE" }; //init defaults here
        /// <summary>
        /// Result type count and names from the server. They size the FP columns, each FP
        /// transaction and the possible-hit counts.
        /// </summary>
        private int m_iNumResultTypes;
        private string[] m_sResultTypes;
        /// <summary>
        /// Review mode from settings. With it off, InitTask installs fixed review values and the
        /// review menu item stays hidden.
        /// </summary>
        private bool m_bReviewStatus;
        private bool m_bReviewStatusActiveMode;
        private int[] m_iReviewStatusVals;
        private string[] m_sReviewStatusDescriptions;
        private int m_iNumReviewStatusValues;
        /// <summary>
        /// The list entry being reviewed. ReviewActivity receives a serialized copy, so its answer
        /// is copied back into this object under ACTIVITYREVIEW.
        /// </summary>
        private Transaction m_oTransactionReview;
        private bool m_bRFP;
        private int m_iNumRFPs;
        /// <summary>
        /// RFP choices with an empty first entry added by readServerRFPs.
        /// </summary>
        private String[] m_sRFPs;
        private String m_sRFP = string.Empty;
        /// <summary>
        /// Time of the last 'select an RFP' reminder. Together with m_iEmptyRFPMessageSeconds it
        /// limits the reminder to one per interval.
        /// </summary>
        private DateTime m_dLastEmptyRFPMessage;
        private int m_iEmptyRFPMessageSeconds = 30;
        private bool m_bIncludeRegistrationIMEI;
        /// <summary>
        /// Joins the device id and telephony id when registering with the IMEI option.
        /// </summary>
        private string m_sIncludeRegistrationIMEISplitter = ";";
        private bool m_bFRUserAcknowledgement = false;
        /// <summary>
        /// Defaults for the FR acknowledgement dialog, replaced by the matching settings lines.
        /// </summary>
        private string m_sFRUserAcknowledgementTitle = "User Aknowledgement";
        private string m_sFRUserAcknowledgementMessage =
            "- Facial recognition is not a form of positive identification of a subject. Images returned as a result of a facial recognition search may be considered investigative lead information only and are not probable cause to arrest, without further investigation." + System.Environment.NewLine +
            "- All facial recognition searches are subject to audit and require case numbers and file class/crime types. Misuse may result in administrative and/or criminal penalties.";
        private bool m_bFRReasons;
        private bool m_bFRReasonsFreeText;
        /// <summary>
        /// Appended as the last reason when free-text reasons are enabled.
        /// </summary>
        private string m_sFRReasonsFreeTextPrompt = "OTHER";
        private int m_iNumFRReasons;
        private string[] m_sFRReasons;
        private ListView m_lvTransactions;
        private LinearLayout m_oLayoutColHeaders;
        /// <summary>
        /// Transaction being captured. It is created when a capture starts and then inserted or
        /// disposed when the capture flow ends in OnActivityResult.
        /// </summary>
        private Transaction m_oTransactionNew;
        private TransactionFR m_oTransactionNewFR;
        private ProgressBar m_oProgressBar;
        private TextView m_txtStatusMessage;
        private TextView m_txtRFP;
        private TextView m_txtRFPPrompt;
        private Spinner m_spinRFP;
        private Button m_btnCaptureOneFP;
        private Button m_btnCaptureOneFR;

        /// <summary>
        /// Path of the file the camera writes the FR probe to. doCaptureFRProbe sets it, and it is
        /// read when ACTIVITYPROBEPHOTO returns.
        /// </summary>
        private string m_sCacheName = string.Empty;
        /// <summary>
        /// Bounds for resizing a new probe image before it is stored.
        /// </summary>
        private int m_iNewProbeMaxWidth = 800;
        private int m_iNewProbeMaxHeight = 1600;

        /// <summary>
        /// In-memory lists shown by the adapters. Index 0 is the newest entry, because inserts go
        /// to the front.
        /// </summary>
        List<Transaction> m_oTransactionsFP = new List<Transaction>();
        List<TransactionFR> m_oTransactionsFR = new List<TransactionFR>();
        string m_sLastError = "";
        /// <summary>
        /// The tabs exist only with FR on. TimerProcess marks the tab that is not showing when a
        /// response arrives for its list.
        /// </summary>
        Android.App.ActionBar.Tab m_oFRTab;
        Android.App.ActionBar.Tab m_oFPTab;
        /// <summary>
        /// m_bTimerRunning gates the work in TimerProcess, and m_bTimerProcessing keeps a slow pass
        /// from overlapping the next tick.
        /// </summary>
        bool m_bTimerRunning;
        bool m_bTimerProcessing;
        /// <summary>
        /// Created in OnCreate after the URL check and disposed in OnDestroy.
        /// </summary>
        System.Threading.Timer m_oTimer;
        MUTask m_oMUTask;
        InitTask m_oInitTask;
        /// <summary>
        /// Serial number of the fingerprint scanner, used as the device id.
        /// </summary>
        string m_sDeviceSerialNumber = "";
        /// <summary>
        /// Placeholder serial meaning no scanner serial has been acquired. OnCreate then fetches
        /// one, and doDeviceRegistration skips registration for it.
        /// </summary>
        string m_sDEFAULTDeviceSerialNumber = "noscanner";
        SearchTask m_oSearchTask;
        /// <summary>
        /// Face recognition service URL from settings; InitTask requires it when FR is on.
        /// </summary>
        string m_sFRSUURL = string.Empty;
        /// <summary>
        /// Texts for the FR header, the tabs and the capture buttons, replaced by settings lines
        /// and applied in doScreenSetup.
        /// </summary>
        string m_sFRColumnHeader = "FR Result";
        string m_sSwitchToFPText = "MobileID";
        string m_sFRCaptureButtonText = "Capture Face";
        string m_sSwitchToFRText = "Face Rec";
        string m_sFPCaptureButtonText = "Capture";
        /// <summary>
        /// InitTask creates the adapters and opens the data sources; before that they are null.
        /// </summary>
        TransactionAdapter m_oAdapterFP;
        TransactionDataSrc m_oDataSrcFP;
        TransactionFRAdapter m_oAdapterFR;
        TransactionFRDataSrc m_oDataSrcFR;
        bool m_bUIB301Connected;
        bool m_bFR = false;

        /// <summary>
        /// Sets up global networking options, preferences, the optional FR tabs, the views and the
        /// list handlers, then decides how startup continues. FirstURLActivity runs when no URL or
        /// device type is stored. The scanner serial activity runs when no usable serial is known.
        /// Otherwise MUTask starts. The early returns after SetContentView keep an instance that is
        /// already initialized or signed in from repeating setup.
        /// </summary>
        protected override void OnCreate( Bundle bundle )
        {
            System.String tempURL;
            SwipeDismissListViewTouchListener touchListener;
            Intent intent;

            base.OnCreate( bundle );
            // ServicePointManager settings apply to every web request in the process, including
            // the service clients the tasks create.
            ServicePointManager.Expect100Continue = false; //avoid server bug
            m_dLastActivity = System.DateTime.Now;
            // Set a day back, so the first empty-RFP reminder in PollForSubmissions is not
            // suppressed.
            m_dLastEmptyRFPMessage = System.DateTime.Now.AddDays(-1);

            // An instance that is not the root of its task closes at once, so only the root
            // instance runs startup, polling and the timer.
            if( !IsTaskRoot )
            {
                Finish();
                return;
            }

            // Certificate check for all HTTPS calls in the process: a connection is accepted only
            // when the platform reported no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (message, cert, chain, errors ) => 
                {
                return errors == System.Net.Security.SslPolicyErrors.None;
                };
            
            // Preferences are created once. An empty app name falls back to the fingerprint title
            // resource, and the action bar shows whatever Common.getAppName returns.
            if( m_oAppPreferences == null )
            {
                m_oAppPreferences = new AppPreferences(this);
                if (string.IsNullOrEmpty(m_oAppPreferences.getAppName()))
                    m_oAppPreferences.putAppName(Resources.GetString(Resource.String.FPAppTitle));
                ActionBar.Title = Common.getAppName(this);
            }

            // m_bFR is set by the settings parser, which only runs later in InitTask.
            // doScreenSetup builds the same tabs when m_oFPTab is still null, so the tabs exist
            // whichever path runs first with FR on.
            if (m_bFR)
            {
                ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Tabs;

                m_oFPTab = ActionBar.NewTab();
                m_oFPTab.SetText(m_sSwitchToFPText);
                // A tab selection acts only when it changes the stored view. It stores the choice,
                // removes the icon and text padding that TimerProcess added, and rebuilds the
                // screen.
                m_oFPTab.TabSelected += delegate(object sender, Android.App.ActionBar.TabEventArgs args) {
                    if (m_oAppPreferences.getFRView())
                    {
                        m_oAppPreferences.putFRView(false);
                        m_oFPTab.SetIcon (null);
                        m_oFPTab.SetText(m_sSwitchToFPText);
                        doScreenSetup();
                    }
                };
                ActionBar.AddTab(m_oFPTab);

                m_oFRTab = ActionBar.NewTab ();
                m_oFRTab.SetText(m_sSwitchToFRText);
                m_oFRTab.TabSelected += delegate(object sender, Android.App.ActionBar.TabEventArgs args) {
                    if (!m_oAppPreferences.getFRView())
                    {
                        m_oAppPreferences.putFRView(true);
                        m_oFRTab.SetIcon (null);
                        m_oFRTab.SetText(m_sSwitchToFRText);
                        doScreenSetup();
                    }
                };
                ActionBar.AddTab(m_oFRTab);
            }

            SetContentView( Resource.Layout.main );
            // An instance that finished init or already has a user does not redo views, handlers
            // and the startup chain.
            if( m_bInited )
                return;

            if (!string.IsNullOrEmpty(m_sUsername))
                return;

            // The files directory holds the settings copies, the scratch capture files and the
            // per-transaction images.
            m_oFilesDir = this.FilesDir;
            if (!m_oFilesDir.Exists ())
                m_oFilesDir.Mkdirs ();
            m_sFP1FileNameBMP = new Java.IO.File (m_oFilesDir, "fp1.bmp").AbsolutePath;
            m_sFP2FileNameBMP = new Java.IO.File (m_oFilesDir, "fp2.bmp").AbsolutePath;
            m_sFP1FileNameWSQ = new Java.IO.File (m_oFilesDir, "fp1.wsq").AbsolutePath;
            m_sFP2FileNameWSQ = new Java.IO.File (m_oFilesDir, "fp2.wsq").AbsolutePath;

            // A stored URL wins over the field's initial value. The result is written back so
            // preferences hold the URL in use, which may be empty and then leads to
            // FirstURLActivity below.
            tempURL = m_oAppPreferences.getURL();
            if (!string.IsNullOrEmpty(tempURL))
            {
                if (!tempURL.Equals(m_sURL))
                    m_sURL = tempURL;
            }
            m_oAppPreferences.putURL(m_sURL);
            m_oAppPreferences.putMachineType("Android");
            // The Bluetooth adapter name serves as the machine name sent with registrations and
            // searches.
            m_oAppPreferences.putMachine(BluetoothAdapter.DefaultAdapter.Name);

            m_lvTransactions = ListView;
            m_oLayoutColHeaders = FindViewById<LinearLayout>(Resource.Id.layoutColHeaders);
            m_txtStatusMessage = FindViewById<TextView>( Resource.Id.txtStatusMessage );
            m_txtRFP = FindViewById<TextView>(Resource.Id.txtRFP);
            m_txtRFPPrompt = FindViewById<TextView>(Resource.Id.txtRFPPrompt );
            m_spinRFP = FindViewById<Spinner>(Resource.Id.spinRFP);
            // A spinner selection updates m_sRFP; see spinnerRFP_ItemSelected.
            m_spinRFP.ItemSelected += new EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(spinnerRFP_ItemSelected);
            m_oProgressBar = FindViewById<ProgressBar>( Resource.Id.progressring );
            m_btnCaptureOneFP = FindViewById<Button>(Resource.Id.btnCaptureOneFP);
            m_btnCaptureOneFR = FindViewById<Button>(Resource.Id.btnCaptureOneFR);

            m_txtStatusMessage.Touch += new EventHandler<View.TouchEventArgs>(txtStatusMessageOnTouch);
            Common.setText(this, m_txtStatusMessage, "Initializing ...");
            showProgress(true);

            // The swipe-to-dismiss listener calls canDismiss and onDismiss on this activity, which
            // delete the swiped transactions.
            touchListener = new SwipeDismissListViewTouchListener(m_lvTransactions, this);
            m_lvTransactions.SetOnTouchListener(touchListener);
            // Long-press menu for one row. The stored view decides which list the row position
            // refers to. Review, prints and view items are shown by view and settings, and the
            // error item only for transactions with an error.
            m_lvTransactions.ItemLongClick += delegate(object sender, AdapterView.ItemLongClickEventArgs e) { 
                PopupMenu menu = new PopupMenu(this, e.View);
                menu.Inflate(Resource.Menu.main_contextmenu);
                menu.Menu.FindItem(Resource.Id.mnuReview).SetVisible((!m_oAppPreferences.getFRView()) && m_bReviewStatus);
                menu.Menu.FindItem(Resource.Id.mnuViewPrints).SetVisible(!m_oAppPreferences.getFRView());
                menu.Menu.FindItem(Resource.Id.mnuView).SetVisible(m_oAppPreferences.getFRView()); 
                if (m_oAppPreferences.getFRView())
                {
                    TransactionFR oTransactionFR = null;
                    oTransactionFR = m_oTransactionsFR[e.Position];
                    menu.Menu.FindItem(Resource.Id.mnuTransactionError).SetVisible(oTransactionFR.getError() || oTransactionFR.areAnyError());
                }
                else
                {
                    Transaction oTransaction = null;
                    oTransaction = m_oTransactionsFP[e.Position];
                    menu.Menu.FindItem(Resource.Id.mnuTransactionError).SetVisible(oTransaction.getError() || oTransaction.areAnyError());
                }
                menu.MenuItemClick += new EventHandler<PopupMenu.MenuItemClickEventArgs>( (s, a) => {
                    Android.Content.Intent intentProbeImagePopup;
                    byte[] probeImage = new byte[ 0 ];
                    // Choosing a menu item counts as user activity for auto logoff.
                    m_dLastActivity = System.DateTime.Now;

                    if (m_oAppPreferences.getFRView())
                        {
                        TransactionFR oTransactionFR = null;
                        oTransactionFR = m_oTransactionsFR[e.Position];
                    switch( a.Item.ItemId )
                    {
                        case Resource.Id.mnuTransactionError:
                            if (oTransactionFR.getError())
                                Common.makeAlert(this, Common.getAppName(this), "Error (*): " + oTransactionFR.getErrorMsg());
                            else if (oTransactionFR.areAnyError())
                                Common.makeAlert(this, Common.getAppName(this), "Error (**): " + oTransactionFR.getAllErrorStr());
                            break;
                        case Resource.Id.mnuInfo:
                            long hours = 0;
                            long minutes = 0;
                            long seconds = 0;
                            string timeStr = "";
                            // Times are shown as month/day hour:minute.
                            string info = "Captured: " + oTransactionFR.getDTCaptured().ToString("M/d HH:mm");
                            // new DateTime(0) marks a time that was never set, so unset send times
                            // are left out.
                            if (oTransactionFR.getDTSendStart() != new DateTime(0))
                                info += "\r\nSend start: " + oTransactionFR.getDTSendStart().ToString("M/d HH:mm");
                            if (oTransactionFR.getDTSendComplete() != new DateTime(0))
                                info += "\r\nSend done: " + oTransactionFR.getDTSendComplete().ToString("M/d HH:mm");

                            // The elapsed time runs from send start to the first response and is
                            // shown only once some result has arrived.
                            if (oTransactionFR.areAnyNotPending() && oTransactionFR.getDTResponse() != new DateTime(0))
                            {
                                info += "\r\nFirst Response: " + oTransactionFR.getDTResponse().ToString("M/d HH:mm");
                                DateTime d = oTransactionFR.getDTResponse();
                                TimeSpan t = d.Subtract(oTransactionFR.getDTSendStart());

                                // The whole hours (TotalHours) are used, so a gap of a day or
                                // more keeps the days. For example, 25h 3m 10s shows as
                                // "25 hours 3 minute(s)".
                                seconds = t.Seconds % 60;
                                minutes = t.Minutes % 60;
                                hours = (long)t.TotalHours;
                                if (hours > 0)
                                {
                                    if (hours == 1)
                                        timeStr = hours.ToString() + " hour " + minutes.ToString() + " minute(s) end-to-end";
                                    else
                                        timeStr = hours.ToString() + " hours " + minutes.ToString() + " minute(s) end-to-end";
                                }
                                else if (minutes > 0)
                                {
                                    if (minutes == 1)
                                        timeStr = minutes.ToString() + " minute " + seconds.ToString() + " second(s) end-to-end";
                                    else
                                        timeStr = minutes.ToString() + " minutes " + seconds.ToString() + " second(s) end-to-end";
                                }
                                else
                                    timeStr = seconds.ToString() + " seconds end-to-end";

                                info += "\r\n  * " + timeStr;
                            }
                            Common.makeAlert(this, Common.getAppName(this), info);
                            break;
                          // Shows the probe image, loaded at most 250 by 250 and PNG-encoded, in
                          // DisplayImageActivity.
                          case Resource.Id.mnuView:
                            Bitmap decoded = Common.LoadAndResizeBitmap( oTransactionFR.getProbeFileName(), 250, 250 );
                            System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
                            decoded.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, outputStream);
                            probeImage = outputStream.ToArray();
                            intentProbeImagePopup = new Android.Content.Intent(this, typeof(DisplayImageActivity));
                            intentProbeImagePopup.PutExtra("Name", "Probe");
                            intentProbeImagePopup.PutExtra("Image", probeImage);
                            StartActivity(intentProbeImagePopup);
                            break;
                        // FR resend only resets the sent and error flags; the next
                        // PollForSubmissionsFR pass submits the transaction again.
                        case Resource.Id.mnuTransactionResend:
                            oTransactionFR.setSent(false);
                            oTransactionFR.setError(false);
                            TransactionFRUpdate( oTransactionFR );
                            break;
                        }
                    }
                    else
                    {
                        Transaction oTransaction = null;
                        oTransaction = m_oTransactionsFP[e.Position];
                    switch( a.Item.ItemId )
                    {
                        case Resource.Id.mnuTransactionError:
                            if (oTransaction.getError())
                                Common.makeAlert(this, Common.getAppName(this), "Error (*): " + oTransaction.getErrorMsg());
                            else if (oTransaction.areAnyError())
                                Common.makeAlert(this, Common.getAppName(this), "Error (**): " + oTransaction.getAllErrorStr());
                            break;
                        case Resource.Id.mnuInfo:
                            long hours = 0;
                            long minutes = 0;
                            long seconds = 0;
                            string timeStr = "";
                            string info = "Captured: " + oTransaction.getDTCaptured().ToString("M/d HH:mm");
                            if (oTransaction.getDTSendStart() != new DateTime(0))
                                info += "\r\nSend start: " + oTransaction.getDTSendStart().ToString("M/d HH:mm");
                            if (oTransaction.getDTSendComplete() != new DateTime(0))
                                info += "\r\nSend done: " + oTransaction.getDTSendComplete().ToString("M/d HH:mm");

                            if (oTransaction.areAnyNotPending() && oTransaction.getDTResponse() != new DateTime(0))
                            {
                                info += "\r\nFirst Response: " + oTransaction.getDTResponse().ToString("M/d HH:mm");
                                DateTime d = oTransaction.getDTResponse();
                                TimeSpan t = d.Subtract(oTransaction.getDTSendStart());

                                // Examples: 1 minute 5 seconds gives '1 minute 5 second(s)
                                // end-to-end', and 45 seconds gives '45 seconds end-to-end'.
                                seconds = t.Seconds % 60;
                                minutes = t.Minutes % 60;
                                hours = (long)t.TotalHours;
                                if (hours > 0)
                                {
                                    if (hours == 1)
                                        timeStr = hours.ToString() + " hour " + minutes.ToString() + " minute(s) end-to-end";
                                    else
                                        timeStr = hours.ToString() + " hours " + minutes.ToString() + " minute(s) end-to-end";
                                }
                                else if (minutes > 0)
                                {
                                    if (minutes == 1)
                                        timeStr = minutes.ToString() + " minute " + seconds.ToString() + " second(s) end-to-end";
                                    else
                                        timeStr = minutes.ToString() + " minutes " + seconds.ToString() + " second(s) end-to-end";
                                }
                                else
                                    timeStr = seconds.ToString() + " seconds end-to-end";

                                info += "\r\n  * " + timeStr;
                            }
                            // With more than one result type, a second line reports the time until
                            // the last type answered, computed the same way from
                            // DTResponseComplete.
                            if (oTransaction.getNumResultTypes() > 1 && oTransaction.getResponseComplete() && oTransaction.getDTResponseComplete() != new DateTime(0))
                            {
                                info += "\r\n\r\nLast Response: " + oTransaction.getDTResponseComplete().ToString("M/d HH:mm");
                                TimeSpan t = oTransaction.getDTResponseComplete().Subtract(oTransaction.getDTSendStart());

                                seconds = t.Seconds % 60;
                                minutes = t.Minutes % 60;
                                hours = (long)t.TotalHours;
                                if (hours > 0)
                                {
                                    if (hours == 1)
                                        timeStr = hours.ToString() + " hour " + minutes.ToString() + " minute(s) end-to-end";
                                    else
                                        timeStr = hours.ToString() + " hours " + minutes.ToString() + " minute(s) end-to-end";
                                }
                                else if (minutes > 0)
                                {
                                    if (minutes == 1)
                                        timeStr = minutes.ToString() + " minute " + seconds.ToString() + " second(s) end-to-end";
                                    else
                                        timeStr = minutes.ToString() + " minutes " + seconds.ToString() + " second(s) end-to-end";
                                }
                                else
                                    timeStr = seconds.ToString() + " seconds end-to-end";

                                info += "\r\n  * " + timeStr;
                            }
                            Common.makeAlert(this, Common.getAppName(this), info);
                            break;
                        case Resource.Id.mnuViewPrints:
                            intent = new Intent(this, typeof(ViewPrintsActivity));
                            // The prints screen receives a JSON copy of the transaction, so
                            // nothing changed there reaches this list.
                            intent.PutExtra("Transaction", Newtonsoft.Json.JsonConvert.SerializeObject(oTransaction));
                            StartActivity(intent);
                            break;
                        case Resource.Id.mnuTransactionResend:
                            // Clearing sent and error makes the next PollForSubmissions pass send
                            // it again. The result type count and completion flag are reset to the
                            // current configuration.
                            oTransaction.setSent(false);
                            oTransaction.setError(false);
                            oTransaction.setNumResultTypes(m_iNumResultTypes);
                            oTransaction.setResponseComplete(false);
                            TransactionUpdate( oTransaction );
                            break;
                        case Resource.Id.mnuReview:
                            // Review is allowed only for sent transactions with at least one hit.
                            // Otherwise the message says either to wait or that review needs a
                            // hit.
                            if( !oTransaction.getSent() )
                            {
                                Common.makeAlert( this, Common.getAppName( this ), "Please wait for a complete response before reviewing.");
                                return;
                            }
                            if( oTransaction.getTotalHitCount() == 0 )
                            {
                                if( !oTransaction.getResponseComplete() )
                                    Common.makeAlert( this, Common.getAppName( this ), "Please wait for a complete response before reviewing." );
                                else
                                    Common.makeAlert( this, Common.getAppName( this ), "Review is only allowed for transactions that result in a HIT." );
                                return;
                            }
                            if( oTransaction.getTotalHitCount() > 0 )
                            {
                                // Kept so ACTIVITYREVIEW can write the answer back into this list
                                // entry.
                                m_oTransactionReview = oTransaction;
                                intent = new Intent( this, typeof( ReviewActivity ) );
                                intent.PutExtra("Transaction", Newtonsoft.Json.JsonConvert.SerializeObject(oTransaction)); 
                                intent.PutExtra("ReviewStatusVals", m_iReviewStatusVals );
                                intent.PutExtra("ReviewStatusDescriptions", m_sReviewStatusDescriptions );
                                intent.PutExtra("NumReviewStatusValues", m_iNumReviewStatusValues );
                                StartActivityForResult(intent, ACTIVITYREVIEW );
                            }
                            break;
                    }
                    }
                });
                menu.Show();
            };
            // Tap on a row. Unsent rows report their error or that they are sending, and rows
            // without hits report errors or that they are waiting. Any other row clears its
            // new-hit mark, is saved and opens in the record display.
            m_lvTransactions.ItemClick += delegate(object sender, AdapterView.ItemClickEventArgs e) {
                if (m_oAppPreferences.getFRView())
                {
                    // fr
                    TransactionFR oTransactionFR = m_oTransactionsFR[e.Position];
                    if (!oTransactionFR.getSent())
                    {
                        if (oTransactionFR.getError())
                            Common.makeAlert(this, Common.getAppName(this), "Error (*): " + oTransactionFR.getErrorMsg());
                        else
                            Common.makeAlert(this, Common.getAppName(this), "Record is sending.");
                        return;
                    }
                    if (oTransactionFR.getTotalHitCount() == 0 && oTransactionFR.getError())
                        Common.makeAlert(this, Common.getAppName(this), "Error (**): " + oTransactionFR.getErrorMsg());
                    else if (oTransactionFR.getTotalHitCount() == 0 && oTransactionFR.areAnyError())
                        Common.makeAlert(this, Common.getAppName(this), "Error (***): " + oTransactionFR.getAllErrorStr());
                    else if (oTransactionFR.getPending() && oTransactionFR.getTotalHitCount() == 0)
                        Common.makeAlert(this, Common.getAppName(this), "Waiting for response.");
                    else
                    {
                        // The new-hit mark is cleared and saved before the display opens.
                        if( oTransactionFR.getNewHit() )
                        {
                            oTransactionFR.setNewHit( false );
                            TransactionFRUpdate( oTransactionFR );
                        }
                        doDisplayRecord( m_oTransactionsFR[e.Position] );
                    }
                }
                else
                {
                    // fp
                    Transaction oTransaction = m_oTransactionsFP[e.Position];
                    if( !oTransaction.getSent() )
                        Common.makeAlert( this, Common.getAppName( this ), "Record is sending." );
                    else if( oTransaction.getTotalHitCount() == 0 && oTransaction.getError() )
                        Common.makeAlert( this, Common.getAppName( this ), "Error (*): " + oTransaction.getErrorMsg() );
                    else if( oTransaction.getTotalHitCount() == 0 && oTransaction.areAnyError() )
                        Common.makeAlert( this, Common.getAppName( this ), "Error (**): " + oTransaction.getAllErrorStr() );
                    else if( !oTransaction.getResponseComplete() && oTransaction.getTotalHitCount() == 0 )
                        Common.makeAlert( this, Common.getAppName( this ), "Waiting for response." );
                    else
                    {
                        if( oTransaction.getNewHit() )
                        {
                            oTransaction.setNewHit( false );
                            TransactionUpdate( oTransaction );
                        }
                        doDisplayRecord( m_oTransactionsFP[e.Position] );
                    }
                }
            };

            // Without a URL or device type the app can reach neither the server nor the scanner.
            // FirstURLActivity collects both, and its result only saves them and asks for a
            // restart, so startup ends here without a timer.
            if( string.IsNullOrEmpty( m_sURL ) || string.IsNullOrEmpty(m_oAppPreferences.getDeviceType()))
            {
                intent = new Intent( this, typeof( FirstURLActivity ) );
                StartActivityForResult(intent, ACTIVITYFIRSTURL );
                return;
            }
            
            // The timer fires at once and then every second, but TimerProcess does nothing until
            // StartTimer sets m_bTimerRunning after login.
            m_oTimer = new System.Threading.Timer( TimerProcess, null, 0, 1000 );

            Common.logMsg( "test devicetype: " + m_oAppPreferences.getDeviceType());
            m_sDeviceSerialNumber = m_oAppPreferences.getDeviceId();
            // A missing serial, the placeholder or '?' means the scanner serial must be fetched
            // before the update check, registration or the device settings file can use it.
            if( string.IsNullOrEmpty( m_sDeviceSerialNumber ) || m_sDeviceSerialNumber.Equals( m_sDEFAULTDeviceSerialNumber ) || m_sDeviceSerialNumber.Equals("?") )
            {
                switch( m_oAppPreferences.getDeviceType())
                {
                    case "Evolution":
                    case "Evolution G2":
                        Common.logMsg( "Connecting to scanner to get serial number" );
                        Common.makeToast( this, "Connecting to scanner to acquire serial number...", ToastLength.Short );
                        // Two machine names receive a fixed serial without contacting the scanner,
                        // which is then stored as the device id.
                        if (m_oAppPreferences.getMachine().Equals("TESTDEVICE4"))
                        {
                            m_sDeviceSerialNumber = "1504-00039";
                            m_oAppPreferences.putDeviceId(m_sDeviceSerialNumber);
                        }
                        else if (m_oAppPreferences.getMachine().Equals("TESTDEVICE6"))
                        {
                            m_sDeviceSerialNumber = "1504-00039";
                            m_oAppPreferences.putDeviceId(m_sDeviceSerialNumber);
                        }
                        else
                        {
                            // The scanner activity runs in serial-number mode. Its result under
                            // ACTIVITYCAPTUREFPSN stores the id and starts MUTask, so OnCreate
                            // stops here.
                            intent = new Intent( this, typeof( ScannerCaptureIBActivity ) );
                            intent.PutExtra("GetSerialNumber", true);
                            intent.PutExtra("AllowedFingers", "RI,LI");
                            intent.PutExtra("FPFileNameWSQ", m_sFP1FileNameWSQ);
                            intent.PutExtra("FPFileNameBMP", m_sFP1FileNameBMP);
                            intent.PutExtra("Finger", 2.ToString());
                            StartActivityForResult(intent, ACTIVITYCAPTUREFPSN );
                            return;
                        }
                        break;
                    default:
                        // Other device types have no serial source, so startup stops with an
                        // alert.
                        Common.makeAlert(this, Common.getAppName(this),"Unhandled DeviceType (MainActivity.OnCreate): " + m_oAppPreferences.getDeviceType());
                        return;
                }
            }

            // One specific scanner serial switches capture to the combined two-finger activity.
            if( m_sDeviceSerialNumber.Equals("1225-00507")) 
                m_bTwoFinger = true;

            // Startup continues with the update check, which then starts InitTask.
            m_oMUTask = new MUTask( this );
            m_oMUTask.Execute();

            return;
        }

        /// <summary>
        /// Touching the status line shows its full text as a long toast and counts as activity.
        /// </summary>
        private void txtStatusMessageOnTouch(object sender, View.TouchEventArgs e)
        {
            m_dLastActivity = System.DateTime.Now;
            Common.makeToast(this, m_txtStatusMessage.Text, ToastLength.Long);
        }

        /// <summary>
        /// The first RFP entry is empty, and choosing it does not clear the current RFP; the
        /// spinner is moved back to it instead. With current RFP 'A', picking the blank entry keeps
        /// m_sRFP as 'A' and returns the selection to 'A'. Picking 'B' sets m_sRFP to 'B'. The
        /// hidden RFP label is updated either way.
        /// </summary>
        private void spinnerRFP_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            String sValue = String.Empty;
            m_dLastActivity = System.DateTime.Now;

            if (m_spinRFP.SelectedItem != null)
                sValue = m_spinRFP.SelectedItem.ToString( );
            else
                sValue = String.Empty;
            if (!string.IsNullOrEmpty(sValue))
                m_sRFP = sValue;
            else if (!string.IsNullOrEmpty(m_sRFP))
                m_spinRFP.SetSelection(((ArrayAdapter<String>)(m_spinRFP).Adapter).GetPosition(m_sRFP));

            Common.setText(this, m_txtRFP, "RFP: " + m_sRFP);
        }

        void showProgress( bool show )
        {
            Common.setVisible( this, m_oProgressBar, show );
        }

        /// <summary>
        /// Every row may be swiped away.
        /// </summary>
        public bool canDismiss( int position )
        {
            return true;
        }

        /// <summary>
        /// Deletes swiped rows from the data source and from the list of the current view.
        /// Positions arrive sorted high to low, so removing one does not shift those still to come:
        /// 5 and 2 remove index 5 first and then index 2.
        /// </summary>
        public void onDismiss( ListView listView, int[] reverseSortedPositions )
        {
            if (m_oAppPreferences.getFRView())
            {
                foreach( int position in reverseSortedPositions )
                {
                    m_oDataSrcFR.Delete( m_oTransactionsFR[ position ] );
                    m_oTransactionsFR.RemoveAt(position);
                }
                m_oAdapterFR.updateData( m_oTransactionsFR );
                m_oAdapterFR.NotifyDataSetChanged();
            }
            else
            {
                foreach (int position in reverseSortedPositions)
                {
                    m_oDataSrcFP.Delete(m_oTransactionsFP[position]);
                    m_oTransactionsFP.RemoveAt(position);
                }
                m_oAdapterFP.updateData(m_oTransactionsFP);
                m_oAdapterFP.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Back asks for confirmation before closing; Cancel leaves everything as it is.
        /// </summary>
        public override void OnBackPressed() 
        {
            new AlertDialog.Builder(this)
                .SetTitle("Exit " + Common.getAppName(this) + "?")
                .SetPositiveButton("OK", (senderAlert, args) => {
                    Finish();
                })
	            .SetNegativeButton("Cancel", (senderAlert, args) => {
                })
	            .Show();
        }

        /// <summary>
        /// Stopping the timer flag first keeps TimerProcess from starting a new SearchTask while
        /// the running tasks are cancelled. The timer itself is disposed so that it stops firing.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopTimer();
            if( m_oTimer != null )
                m_oTimer.Dispose();
            
            // Each task still running is cancelled; their OnCancelled handlers clear the
            // references.
            if( m_oMUTask != null )
                m_oMUTask.Cancel( true );
            if( m_oInitTask != null )
                m_oInitTask.Cancel( true );
            if( m_oSearchTask != null )
                m_oSearchTask.Cancel( true );
        }

        /// <summary>
        /// Menu items depend on settings: password change is hidden with the no-password setting,
        /// and RFP is shown only in RFP mode. InitTask invalidates the menu after parsing settings,
        /// so these are evaluated with the loaded values.
        /// </summary>
        public override bool OnCreateOptionsMenu( IMenu menu )
        {
            MenuInflater.Inflate( Resource.Menu.main, menu );

            menu.FindItem(Resource.Id.mniPasswordChange).SetVisible(!m_bNoPassword);
            menu.FindItem(Resource.Id.mniRFP).SetVisible(m_bRFP);

            return true;
        }

        /// <summary>
        /// The check marks reflect the stored toggles each time the menu is prepared.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            menu.FindItem(Resource.Id.mniCaptureAssociation).SetChecked(m_oAppPreferences.getCaptureAssociation());
            menu.FindItem(Resource.Id.mniResponseBeep).SetChecked(m_oAppPreferences.getResponseBeep());
            menu.FindItem(Resource.Id.mniResponseVibrate).SetChecked(m_oAppPreferences.getResponseVibrate());

            return true;
        }
        
        /// <summary>
        /// Each selection counts as user activity. Password change, retention and RFP need a
        /// completed init and otherwise show 'User not currently logged in'.
        /// </summary>
        public override bool OnOptionsItemSelected( IMenuItem item )
        {
            m_dLastActivity = System.DateTime.Now;
            Intent intent;

            switch( item.ItemId )
            {
                case Resource.Id.mniDeviceInfo:
                    intent = new Intent( this, typeof( DeviceInfoActivity ) );
                    StartActivity( intent );
                    return true;

                case Resource.Id.mniTestScanner:
                    // The scanner test is available only for the two supported device types; its
                    // result only triggers garbage collection.
                    switch( m_oAppPreferences.getDeviceType())
                    {
                        case "Evolution":
                        case "Evolution G2":
                            intent = new Intent( this, typeof( ScannerCaptureIBActivity ) );
                            intent.PutExtra("URL", m_sURL);
                            intent.PutExtra("AllowedFingers", "RI,LI");
                            intent.PutExtra("FPFileNameWSQ", m_sFP1FileNameWSQ);
                            intent.PutExtra("FPFileNameBMP", m_sFP1FileNameBMP);
                            intent.PutExtra("Finger", 2.ToString());
                            StartActivityForResult(intent, ACTIVITYTESTSCANNER );
                            break;
                        default:
                        Common.makeAlert(this, Common.getAppName(this), "Unhandled DeviceType (MainActivity.TestScanner): " + m_oAppPreferences.getDeviceType());
                        break;
                    }
                    return true;

                case Resource.Id.mniPasswordChange:
                    if( !m_bInited )
                        Common.makeAlert( this, Common.getAppName( this ), "User not currently logged in.");
                    else
                    {
                        intent = new Intent( this, typeof( PasswordChangeActivity ) );
                        intent.PutExtra("URL", m_sURL);
                        intent.PutExtra("Username", m_sUsername);
                        StartActivityForResult(intent, ACTIVITYPASSWORDCHANGE);						
                    }
                    return true;

                case Resource.Id.mniRetention:
                    if( !m_bInited )
                        Common.makeAlert( this, Common.getAppName( this ), "User not currently logged in.");
                    else
                    {
                        // The retention screen receives the stored retention text, and its answer
                        // comes back under ACTIVITYRETENTION.
                        intent = new Intent( this, typeof( RetentionActivity ) );
                        intent.PutExtra("Retention", m_oAppPreferences.getRetention());
                        StartActivityForResult(intent, ACTIVITYRETENTION);
                    }
                    return true;

                case Resource.Id.mniRFP:
                    if (!m_bInited)
                        Common.makeAlert(this, Common.getAppName(this), "User not currently logged in.");
                    else
                    {
                        // The RFP list and the current choice go to RFPActivity, and ACTIVITYRFP
                        // applies the answer.
                        intent = new Intent(this, typeof(RFPActivity));
                        intent.PutExtra("NumRFPs", m_iNumRFPs);
                        intent.PutExtra("RFPs", m_sRFPs);
                        intent.PutExtra("RFP", m_sRFP);
                        StartActivityForResult(intent, ACTIVITYRFP);
                    }
                    return true;

                case Resource.Id.mniChangeURL:
                    // A running init is cancelled before the URL dialog opens; m_bCheckInit keeps
                    // InitTask's OnCancelled from showing its alert.
                    if( m_oInitTask != null )
                    {
                        m_bCheckInit = true;
                        m_oInitTask.Cancel( true );
                    }

                    intent = new Intent( this, typeof( CheckURLActivity ) );
                    intent.PutExtra("URL", m_sURL);
                    StartActivityForResult(intent, ACTIVITYCHECKURL);
                    return true;

                case Resource.Id.mniCaptureAssociation:
                    // Each toggle flips the stored preference and then sets the check mark from
                    // the value actually stored.
                    m_oAppPreferences.putCaptureAssociation(!m_oAppPreferences.getCaptureAssociation());
                    item.SetChecked(m_oAppPreferences.getCaptureAssociation());
                    return true;

                case Resource.Id.mniResponseBeep:
                    m_oAppPreferences.putResponseBeep(!m_oAppPreferences.getResponseBeep());
                    item.SetChecked(m_oAppPreferences.getResponseBeep());
                    return true;

                case Resource.Id.mniResponseVibrate:
                    m_oAppPreferences.putResponseVibrate(!m_oAppPreferences.getResponseVibrate());
                    item.SetChecked(m_oAppPreferences.getResponseVibrate());
                    return true;
             
                default:
                    return base.OnOptionsItemSelected( item );
            }
        }

        /// <summary>
        /// Click handler bound by name from the layout; it does the same as the RFP menu item.
        /// </summary>
        [Java.Interop.Export( "txtRFP_Click" )]
        public void txtRFP_Click( View view )
        {
            Intent intent;

            m_dLastActivity = System.DateTime.Now;
            if (!m_bInited)
                Common.makeAlert(this, Common.getAppName(this), "User not currently logged in.");
            else
            {
                intent = new Intent(this, typeof(RFPActivity));
                intent.PutExtra("NumRFPs", m_iNumRFPs);
                intent.PutExtra("RFPs", m_sRFPs);
                intent.PutExtra("RFP", m_sRFP);
                StartActivityForResult(intent, ACTIVITYRFP);
            }
        }

        /// <summary>
        /// Only sets the flag that TimerProcess checks; the timer itself keeps firing from OnCreate
        /// until OnDestroy.
        /// </summary>
        int StartTimer()
        {
            m_bTimerRunning = true;

            return Common.ERROR_CODE_SUCCESS;
        }

        int StopTimer()
        {
            m_bTimerRunning = false;

            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread once a second. It returns at once while a
        /// previous pass is still running or before StartTimer. Each pass applies auto logoff and
        /// starts a SearchTask when none is running and no registration re-init is pending. It also
        /// pushes list changes to the adapters on the UI thread and signals new responses. sTraceID
        /// names the last step reached, so an exception message shows where it failed.
        /// </summary>
        void TimerProcess( object state )
        {
            string sTraceID = "a";
            
            if( m_bTimerProcessing )
                return;
            if (!m_bTimerRunning)
                return;
            m_bTimerProcessing = true;
            try
            {
                sTraceID = "b";
                if (m_iAutoLogoffMinutes > 0)
                {
                    // With 5 minutes and the last activity at 10:00, a tick at 10:06 finds 10:01
                    // later than 10:00 and closes the activity; a tick at 10:04 does not.
                    if (System.DateTime.Now.AddMinutes(-m_iAutoLogoffMinutes) > m_dLastActivity)
                        Finish();
                }

                sTraceID = "c";
                // SearchTask clears m_oSearchTask when it ends, so at most one polling pass runs
                // at a time. During a registration re-init, polling waits until InitTask finishes.
                if (!m_bReInitForRegistration && m_oSearchTask == null)
                {
                    m_oSearchTask = new SearchTask(this);
                    m_oSearchTask.Execute();
                }

                sTraceID = "d";
                if (m_bListChanged)
                {
                    sTraceID = "d1";
                    // Adapters belong to the UI, so their updates are posted to the UI thread, and
                    // the flag is cleared without waiting for them.
                    RunOnUiThread(() => m_oAdapterFP.updateData(m_oTransactionsFP));
                    sTraceID = "d2";
                    RunOnUiThread(() => m_oAdapterFP.NotifyDataSetChanged());
                    sTraceID = "d3";
                    m_bListChanged = false;
                }
                sTraceID = "d2";
                if (m_bListChangedFR)
                {
                    sTraceID = "d1";
                    RunOnUiThread(() => m_oAdapterFR.updateData(m_oTransactionsFR));
                    sTraceID = "d2";
                    RunOnUiThread(() => m_oAdapterFR.NotifyDataSetChanged());
                    sTraceID = "d3";
                    m_bListChangedFR = false;
                }
                sTraceID = "f";
                // A new FP response vibrates or beeps as set in preferences. While the FR view is
                // showing, the FP tab gets an exclamation icon and padded text until the user
                // selects it.
                if (m_bNewResponse)
                {
                    m_bNewResponse = false;
                    if (m_oAppPreferences.getResponseVibrate())
                        Common.doVibrate(this, 500);
                    if (m_oAppPreferences.getResponseBeep())
                        Common.doNotificationSound(this);
                    if (m_oAppPreferences.getFRView())
                    {
                        RunOnUiThread(() => m_oFPTab.SetIcon(Resource.Drawable.exclamation));
                        RunOnUiThread(() => m_oFPTab.SetText("  " + m_sSwitchToFPText));
                    }
                }
                sTraceID = "f2";
                if (m_bNewResponseFR)
                {
                    m_bNewResponseFR = false;
                    if (m_oAppPreferences.getResponseVibrate())
                        Common.doVibrate(this, 500);
                    if (m_oAppPreferences.getResponseBeep())
                        Common.doNotificationSound(this);

                    if (!m_oAppPreferences.getFRView())
                    {
                        RunOnUiThread(() => m_oFRTab.SetIcon(Resource.Drawable.exclamation));
                        RunOnUiThread(() => m_oFRTab.SetText("  " + m_sSwitchToFRText));
                    }
                }
            }
            catch (System.Exception e)
            {
                // The guard flag is cleared on the error path too; otherwise every later tick
                // would return at once.
                m_sLastError = "Error (TimerProcess." + sTraceID + "): " + e.Message;
                Common.setText(this, m_txtStatusMessage, m_sLastError);
                m_bTimerProcessing = false;
                return;
            }
            m_bTimerProcessing = false;
            return;
        }

        /// <summary>
        /// FP capture button, bound by name from the layout. It switches to the FP view if needed
        /// and starts the capture flow through doCaptureAssociation. A failure to start is shown as
        /// an alert, and an exception in the status line.
        /// </summary>
        [Java.Interop.Export("btnCaptureOneFP_Click")]
        public void btnCaptureOneFP_Click( View view )
        {
            string sTraceID = "a";
            int iRetVal = 0;
            try
            {
                m_dLastActivity = System.DateTime.Now;
                Common.setText(this, m_txtStatusMessage, "");
                Common.doGC();
                if (m_oAppPreferences.getFRView())
                {
                    m_oAppPreferences.putFRView(false);
                    doScreenSetup();
                }
                iRetVal = doCaptureAssociation();
                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                {
                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                    return;
                }
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (btnCaptureOneFP." + sTraceID + "): " + e.Message;
                Common.setText(this, m_txtStatusMessage, m_sLastError);
            }
        }

        /// <summary>
        /// FR capture button. It switches to the FR view, then starts either reason selection or,
        /// without reasons, the probe photo directly. A chosen reason later reaches
        /// doCaptureFRProbe through ACTIVITYFRREASON.
        /// </summary>
        [Java.Interop.Export("btnCaptureOneFR_Click")]
        public void btnCaptureOneFR_Click( View view )
        {
            string sTraceID = "a";
            int iRetVal = 0;
            try
            {
                m_dLastActivity = System.DateTime.Now;
                Common.setText(this, m_txtStatusMessage, "");
                Common.doGC();
                if (!m_oAppPreferences.getFRView())
                {
                    m_oAppPreferences.putFRView(true);
                    doScreenSetup();
                }
                if (m_bFRReasons)
                {
                    iRetVal = doSelectFRReason();
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }
                }
                else
                {
                    iRetVal = doCaptureFRProbe();
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }
                }
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (btnCaptureOneFR." + sTraceID + "): " + e.Message;
                Common.setText(this, m_txtStatusMessage, m_sLastError);
            }
        }

        /// <summary>
        /// Rebuilds the screen for the current view. It creates the FR tabs on first use, selects
        /// the tab matching the stored view, rebuilds the column header row and attaches the
        /// matching adapter. It also fills the RFP spinner and sets button texts and visibility,
        /// and the list is hidden while the header is rebuilt. Called after login, after a re-init
        /// and whenever the view changes.
        /// </summary>
        private int doScreenSetup()
        {
            TextView txtText;
            View v;
            LinearLayout.LayoutParams layoutParamsS;
            int layoutParamsH;
            int layoutParamsW;
            int iCol = 0;
            ArrayAdapter<String> a;

            try
            {
                // Separators use a fixed width of 4 pixels at full height. Text columns get width
                // 0 and weight 1, so they share the remaining width equally.
                layoutParamsW = 0;
                layoutParamsH = 4;
                m_dLastActivity = System.DateTime.Now;
                ActionBar.Title = Common.getAppName(this);

                if (m_bFR)
                {
                    if (m_oFPTab == null)
                    {
                        ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Tabs;

                        m_oFPTab = ActionBar.NewTab();
                        m_oFPTab.SetText(m_sSwitchToFPText);
                        m_oFPTab.TabSelected += delegate(object sender, Android.App.ActionBar.TabEventArgs args) {
                            if (m_oAppPreferences.getFRView())
                            {
                                m_oAppPreferences.putFRView(false);
                                m_oFPTab.SetIcon (null);
                                m_oFPTab.SetText(m_sSwitchToFPText);
                                doScreenSetup();
                            }
                        };
                        ActionBar.AddTab(m_oFPTab);

                        m_oFRTab = ActionBar.NewTab ();
                        m_oFRTab.SetText(m_sSwitchToFRText);
                        m_oFRTab.TabSelected += delegate(object sender, Android.App.ActionBar.TabEventArgs args) {
                            if (!m_oAppPreferences.getFRView())
                            {
                                m_oAppPreferences.putFRView(true);
                                m_oFRTab.SetIcon (null);
                                m_oFRTab.SetText(m_sSwitchToFRText);
                                doScreenSetup();
                            }
                        };
                        ActionBar.AddTab(m_oFRTab);
                    }

                    // Tab texts are reset on every call, which also removes the padding that
                    // TimerProcess adds with the new-response icon.
                    m_oFPTab.SetText(m_sSwitchToFPText);
                    m_oFRTab.SetText(m_sSwitchToFRText);

                    // SelectTab fires TabSelected, whose handler does nothing when the stored view
                    // already matches, so this call does not rebuild the screen again.
                    if (m_oAppPreferences.getFRView())
                    {
                        if (ActionBar.SelectedTab != m_oFRTab)
                           ActionBar.SelectTab(m_oFRTab);
                    }
                    else
                    {
                        if (ActionBar.SelectedTab != m_oFPTab)                        
                            ActionBar.SelectTab(m_oFPTab);
                    }
                }

                Common.setVisible(this, m_lvTransactions, false);

                // Header example: two result types with the name column shown and the date hidden
                // give separator, type 1, separator, type 2, separator, Name, separator, which is
                // seven views.
                m_oLayoutColHeaders.RemoveAllViews();

                v = new View( this );
                layoutParamsS = new LinearLayout.LayoutParams( layoutParamsH, -1 );
                v.LayoutParameters = layoutParamsS;
                v.SetBackgroundColor( Android.Graphics.Color.LightGray );
                m_oLayoutColHeaders.AddView( v );

                if (m_oAppPreferences.getFRView())
                {
                    txtText = new TextView(this);
                    layoutParamsS = new LinearLayout.LayoutParams(layoutParamsW, ViewGroup.LayoutParams.WrapContent);
                    layoutParamsS.Weight = 1;
                    txtText.LayoutParameters = layoutParamsS;
                    m_oLayoutColHeaders.AddView(txtText);
                    Common.setText(this, txtText, m_sFRColumnHeader);

                    // The FR view has a single result column, plus a score column when that
                    // setting is on.
                    if (m_bShowFRScoreColumn)
                    {
                        v = new View(this);
                        layoutParamsS = new LinearLayout.LayoutParams(layoutParamsH, -1);
                        v.LayoutParameters = layoutParamsS;
                        v.SetBackgroundColor(Android.Graphics.Color.LightGray);
                        m_oLayoutColHeaders.AddView(v);

                        txtText = new TextView(this);
                        layoutParamsS = new LinearLayout.LayoutParams(layoutParamsW, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsS.Weight = 1;
                        txtText.LayoutParameters = layoutParamsS;
                        m_oLayoutColHeaders.AddView(txtText);
                        Common.setText(this, txtText, "Score");
                    }
                }
                else
                {
                    // The FP view has one column per server result type, named from
                    // m_sResultTypes, with separators only between them.
                    for( iCol = 0; iCol < m_iNumResultTypes; iCol++ )
                    {
                        txtText = new TextView(this);
                        layoutParamsS = new LinearLayout.LayoutParams(layoutParamsW, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsS.Weight = 1;
                        txtText.LayoutParameters = layoutParamsS;
                        m_oLayoutColHeaders.AddView(txtText);
                        Common.setText(this, txtText, m_sResultTypes[iCol]);

                        if (iCol < m_iNumResultTypes - 1)
                        {
                            v = new View( this );
                            layoutParamsS = new LinearLayout.LayoutParams( layoutParamsH, -1 );
                            v.LayoutParameters = layoutParamsS;
                            v.SetBackgroundColor( Android.Graphics.Color.LightGray );
                            m_oLayoutColHeaders.AddView( v );
                        }
                    }
                }

                // The name and date columns each bring their own leading separator.
                if (!m_bHideNameColumn)
                {
                    v = new View( this );
                    layoutParamsS = new LinearLayout.LayoutParams( layoutParamsH, -1 );
                    v.LayoutParameters = layoutParamsS;
                    v.SetBackgroundColor( Android.Graphics.Color.LightGray );
                    m_oLayoutColHeaders.AddView( v );

                    txtText = new TextView(this);
                    layoutParamsS = new LinearLayout.LayoutParams( layoutParamsW, ViewGroup.LayoutParams.WrapContent);
                    layoutParamsS.Weight = 1;
                    txtText.LayoutParameters = layoutParamsS;
                    m_oLayoutColHeaders.AddView( txtText );
                    Common.setText(this, txtText, "Name");
                }

                if (m_bShowDateColumn)
                {
                    v = new View( this );
                    layoutParamsS = new LinearLayout.LayoutParams( layoutParamsH, -1 );
                    v.LayoutParameters = layoutParamsS;
                    v.SetBackgroundColor( Android.Graphics.Color.LightGray );
                    m_oLayoutColHeaders.AddView( v );

                    txtText = new TextView(this);
                    layoutParamsS = new LinearLayout.LayoutParams( layoutParamsW, ViewGroup.LayoutParams.WrapContent);
                    layoutParamsS.Weight = 1;
                    txtText.LayoutParameters = layoutParamsS;
                    m_oLayoutColHeaders.AddView( txtText );
                    Common.setText(this, txtText, "Date");
                }

                // A closing separator ends the header row in every layout.
                v = new View( this );
                layoutParamsS = new LinearLayout.LayoutParams( layoutParamsH, -1 );
                v.LayoutParameters = layoutParamsS;
                v.SetBackgroundColor( Android.Graphics.Color.LightGray );
                m_oLayoutColHeaders.AddView( v );

                if (m_oAppPreferences.getFRView())
                {
                    m_lvTransactions.Adapter = m_oAdapterFR;
                }
                else
                {
                    m_lvTransactions.Adapter = m_oAdapterFP;
                }

                Common.setVisible(this, m_lvTransactions, true);

                // The spinner lists m_sRFPs, including its empty first entry. The current RFP is
                // reselected only when it is still in the list.
                if (m_bRFP)
                {
                    a = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, m_sRFPs);
                    a.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    m_spinRFP.Adapter = a;
                    if (m_sRFPs.Contains<String>(m_sRFP))
                        m_spinRFP.SetSelection(((ArrayAdapter<String>)(m_spinRFP).Adapter).GetPosition(m_sRFP));
                }

                // The RFP text label stays hidden. The prompt and spinner appear only in the FP
                // view with RFP mode on, and the FR capture button only with FR on.
                Common.setVisible(this, m_txtRFP, false);
                Common.setText(this, m_txtRFP, "RFP: " + m_sRFP);
                Common.setVisible(this, m_txtRFPPrompt, (m_bRFP && !m_oAppPreferences.getFRView()));
                Common.setVisible(this, m_spinRFP, (m_bRFP && !m_oAppPreferences.getFRView()));

                Common.setText(this, m_btnCaptureOneFP, m_sFPCaptureButtonText);
                Common.setText(this, m_btnCaptureOneFR, m_sFRCaptureButtonText);
                Common.setVisible(this, m_btnCaptureOneFR, m_bFR);
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doScreenSetup): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Continues startup after InitTask. With skip login, the configured user name is used, the
        /// screen is built, the FR acknowledgement is shown when enabled, and capture and polling
        /// start here. Otherwise LoginActivity receives the server URL, device data and login
        /// settings, and OnActivityResult completes the sign-in under ACTIVITYLOGIN.
        /// </summary>
        private int doLogin()
        {
            try
            {
                if (m_bSkipLogin)
                {
                    Common.setText(this, m_txtStatusMessage, "");
                    m_sUsername = m_sSkipLoginUsername;
                    int iRetVal = 0;
                    iRetVal = doScreenSetup();
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        return Common.ERROR_CODE_GENERAL;
                    // Shown with each sign-in when FR and the acknowledgement setting are on; only
                    // OK is offered.
                    if (m_bFR && m_bFRUserAcknowledgement)
                    {
                        string sMessage = m_sFRUserAcknowledgementMessage;
                        Android.App.Dialog dialog = new Android.App.Dialog(this);
                        dialog.SetContentView(Resource.Layout.frackdialog);
                        dialog.SetTitle(m_sFRUserAcknowledgementTitle);
                        TextView text = (TextView)dialog.FindViewById(Resource.Id.TextView09);
                        text.SetText(sMessage, TextView.BufferType.Normal);
                        Button dlgButtonOK = (Button)dialog.FindViewById(Resource.Id.DialogButtonOK);

                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle(m_sFRUserAcknowledgementTitle);
                        alert.SetMessage(sMessage);
                        alert.SetPositiveButton("OK", (senderAlert, args) =>
                            {
                            }
                        );
                        alert.Show();
                    }
                    // The capture buttons are enabled only once a user is known, and polling
                    // starts with StartTimer.
                    Common.setEnabled(this, m_btnCaptureOneFP, true);
                    Common.setEnabled(this, m_btnCaptureOneFR, true);
                    StartTimer();
                }
                else
                {
                    // The login screen receives device data and every login-related setting, since
                    // the settings were parsed in this activity.
                    Intent intent = new Intent(this, typeof(LoginActivity));
                    intent.PutExtra("URL", m_sURL);
                    intent.PutExtra("Machine", m_oAppPreferences.getMachine());
                    intent.PutExtra("MachineType", m_oAppPreferences.getMachineType());
                    intent.PutExtra("DeviceId", m_oAppPreferences.getDeviceId());
                    intent.PutExtra("DeviceType", m_oAppPreferences.getDeviceType());
                    intent.PutExtra("RequireUserFinger", m_bRequireUserFinger);
                    intent.PutExtra("AllowUserFingerEnroll", m_bAllowUserFingerEnroll);
                    intent.PutExtra("UserAllowedFingers", m_sUserAllowedFingers);
                    intent.PutExtra("RememberLastUsername", m_bRememberLastUsername);
                    intent.PutExtra("NoPassword", m_bNoPassword);
                    intent.PutExtra("PasswordForEnrollOnly", m_bPasswordForEnrollOnly);
                    intent.PutExtra("RFP", m_bRFP);
                    StartActivityForResult(intent, ACTIVITYLOGIN);
                }
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doLogin): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Starts an FP capture. With association capture on, AssociationActivity asks for a
        /// moniker and description first, and OnActivityResult creates the transaction. Otherwise a
        /// transaction with a random key and empty labels is created here and the scanner is
        /// started. Two-finger mode uses one activity for both fingers; otherwise finger 1 is
        /// captured, and its result starts finger 2. The new transaction stays in m_oTransactionNew
        /// until the capture results insert or dispose it.
        /// </summary>
        private int doCaptureAssociation()
        {
            int iRetVal = Common.ERROR_CODE_SUCCESS;

            try
            {
                if (m_oAppPreferences.getCaptureAssociation())
                {
                    Intent intent = new Intent(this, typeof(AssociationActivity));
                    intent.PutExtra("CaptureAssociationPhoto", m_oAppPreferences.getCaptureAssociationPhoto());
                    StartActivityForResult(intent, ACTIVITYASSOCIATION);
                }
                else
                {
                    // The random key names the stored image files and identifies the transaction
                    // locally.
                    m_oTransactionNew = new Transaction();
                    m_oTransactionNew.setKey(Java.Util.UUID.RandomUUID().ToString());
                    m_oTransactionNew.setDTCaptured(System.DateTime.Now);
                    m_oTransactionNew.setMoniker("");
                    m_oTransactionNew.setDescription("");
                    m_oTransactionNew.setSent(false);
                    m_oTransactionNew.setError(false);
                    m_oTransactionNew.setNumResultTypes(m_iNumResultTypes);
                    m_oTransactionNew.setResponseComplete(false);

                    if (m_bTwoFinger)
                    {
                        iRetVal = doCaptureFPs();
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                            return Common.ERROR_CODE_GENERAL;
                        }
                    }
                    else
                    {
                        iRetVal = doCaptureFP1();
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                            return Common.ERROR_CODE_GENERAL;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doCaptureAssociation): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Camera intent without an output file. The result then carries a small bitmap in its
        /// 'data' extra, which is read under ACTIVITYASSOCIATIONPHOTO.
        /// </summary>
        private int doCaptureAssociationPhoto()
        {
            try
            {
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                StartActivityForResult(intent, ACTIVITYASSOCIATIONPHOTO);
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doCaptureAssociationPhoto): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Opens the reason picker with the server reasons. Its result arrives under
        /// ACTIVITYFRREASON and continues in doCaptureFRProbe.
        /// </summary>
        private int doSelectFRReason()
        {
            try
            {
                Intent intent = new Intent(this, typeof(FRReasonActivity));
                intent.PutExtra("FRReasons", m_sFRReasons);
                intent.PutExtra("FRReasonsFreeText", m_bFRReasonsFreeText);
                intent.PutExtra("FRReasonFreeTextPrompt", m_sFRReasonsFreeTextPrompt);
                StartActivityForResult(intent, ACTIVITYFRREASON);
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doSelectFRReason): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Creates the FR transaction and opens the camera with an output URI, so the full image is
        /// written to the file at m_sCacheName, which is read when ACTIVITYPROBEPHOTO returns. The
        /// reason is stored only when reasons are enabled.
        /// </summary>
        private int doCaptureFRProbe(string sFRReason = "")
        {
            try
            {
                m_oTransactionNewFR = new TransactionFR();
                m_oTransactionNewFR.setKey( Java.Util.UUID.RandomUUID().ToString() );
                m_oTransactionNewFR.setDTCaptured( System.DateTime.Now );
                m_oTransactionNewFR.setSent( false );
                m_oTransactionNewFR.setError( false );
                if (m_bFRReasons)
                    m_oTransactionNewFR.setReason(sFRReason);

                m_sCacheName = System.IO.Path.Combine(CacheDir.AbsolutePath, System.IO.Path.GetTempFileName());
                var file = new Java.IO.File(m_sCacheName);

                // Obtain URI for the file using the FileProvider
                var uri = Android.Support.V4.Content.FileProvider.GetUriForFile(this, PackageName + ".fileprovider", file);

                // FileProvider grants a URI only for an authority declared for the app; here the
                // authority is the package name plus '.fileprovider'. The camera writes the image
                // through that URI.
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, uri);
                StartActivityForResult(intent, ACTIVITYPROBEPHOTO);
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doCaptureFRProbe): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Two-finger capture in one scanner activity. Both scratch file pairs are passed, and the
        /// result returns under ACTIVITYCAPTUREFPS. For an unsupported device type an alert is
        /// shown and success is still returned.
        /// </summary>
        private int doCaptureFPs()
        {
            try
            {
                switch( m_oAppPreferences.getDeviceType())
                {
                    case "Evolution":
                    case "Evolution G2":
                        Intent intent = new Intent( this, typeof( ScannerCaptureIBActivity ) );
                        intent.PutExtra("URL", m_sURL);
                        intent.PutExtra("AllowedFingers", m_sAllowedFingers);
                        intent.PutExtra("FPFileNameWSQ", m_sFP1FileNameWSQ);
                        intent.PutExtra("FPFileNameBMP", m_sFP1FileNameBMP);
                        intent.PutExtra("FPFileNameWSQ2", m_sFP2FileNameWSQ);
                        intent.PutExtra("FPFileNameBMP2", m_sFP2FileNameBMP);
                        intent.PutExtra("TwoFinger", m_bTwoFinger);
                        intent.PutExtra("Finger", m_iFinger1.ToString( ) );
                        StartActivityForResult(intent, ACTIVITYCAPTUREFPS );
                        break;
                    default:
                        Common.makeAlert(this, Common.getAppName(this), "Unhandled DeviceType (MainActivity.doCaptureFPs): " + m_oAppPreferences.getDeviceType());
                        break;
                }
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doCaptureFPs): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// First step of the single-finger flow. It captures into the finger 1 scratch files
        /// starting from m_iFinger1, and ACTIVITYCAPTUREFP1 then calls doCaptureFP2.
        /// </summary>
        private int doCaptureFP1()
        {
            try
            {
                switch( m_oAppPreferences.getDeviceType())
                {
                    case "Evolution":
                    case "Evolution G2":
                        Intent intent = new Intent( this, typeof( ScannerCaptureIBActivity ) );
                        intent.PutExtra("URL", m_sURL);
                        intent.PutExtra("AllowedFingers", m_sAllowedFingers);
                        intent.PutExtra("FPFileNameWSQ", m_sFP1FileNameWSQ);
                        intent.PutExtra("FPFileNameBMP", m_sFP1FileNameBMP);
                        intent.PutExtra("Finger", m_iFinger1.ToString( ) );
                        StartActivityForResult(intent, ACTIVITYCAPTUREFP1 );
                        break;
                    default:
                        Common.makeAlert(this, Common.getAppName(this), "Unhandled DeviceType (MainActivity.doCaptureFP1): " + m_oAppPreferences.getDeviceType());
                        break;
                }
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doCaptureFP1): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Second step. It captures into the finger 2 scratch files starting from m_iFinger2, and
        /// ACTIVITYCAPTUREFP2 builds the transaction.
        /// </summary>
        private int doCaptureFP2()
        {
            try
            {
                switch( m_oAppPreferences.getDeviceType())
                {
                    case "Evolution":
                    case "Evolution G2":
                        Intent intent = new Intent( this, typeof( ScannerCaptureIBActivity ) );
                        intent.PutExtra("URL", m_sURL);
                        intent.PutExtra("AllowedFingers", m_sAllowedFingers);
                        intent.PutExtra("FPFileNameWSQ", m_sFP2FileNameWSQ);
                        intent.PutExtra("FPFileNameBMP", m_sFP2FileNameBMP);
                        intent.PutExtra("Finger", m_iFinger2.ToString( ) );
                        StartActivityForResult( intent, ACTIVITYCAPTUREFP2 );
                        break;
                    default:
                        Common.makeAlert(this, Common.getAppName(this), "Unhandled DeviceType (MainActivity.doCaptureFP2): " + m_oAppPreferences.getDeviceType());
                        break;
                }
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doCaptureFP2): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Opens the record display with a JSON copy of the FP transaction and all five
        /// colored-result lists in one bundle.
        /// </summary>
        private int doDisplayRecord(Transaction oTransaction)
        {
            try
            {
                Intent intent = new Intent(this, typeof(DisplayRecordActivity));
                intent.PutExtra("URL", m_sURL);
                intent.PutExtra("No CJIS Data", m_bNoCJISData);
                intent.PutExtra("Username", m_sUsername);
                intent.PutExtra("Transaction", Newtonsoft.Json.JsonConvert.SerializeObject(oTransaction));
                Bundle b = new Bundle();
                b.PutStringArray("ResultTypesColored", m_sResultTypesColored);
                b.PutStringArray("ResultTypesColoredPrompts", m_sResultTypesColoredPrompts);
                b.PutStringArray("ResultTypesColoredHitValues", m_sResultTypesColoredHitValues);
                b.PutStringArray("ResultTypesColoredNoHitValues", m_sResultTypesColoredNoHitValues);
                b.PutStringArray("ResultTypesColoredPossibleHitValues", m_sResultTypesColoredPossibleHitValues);
                intent.PutExtras(b);
                StartActivityForResult(intent, ACTIVITYDISPLAYRECORD);
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doDisplayRecord): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// FR variant. It marks the intent as FR and passes the FRSU URL in place of the FPS URL.
        /// </summary>
        private int doDisplayRecord(TransactionFR oTransactionFR)
        {
            try
            {
                Intent intent = new Intent(this, typeof(DisplayRecordActivity));
                intent.PutExtra("FR", true);
                intent.PutExtra("URL", m_sFRSUURL);
                intent.PutExtra("No CJIS Data", m_bNoCJISData);
                intent.PutExtra("Username", m_sUsername);
                intent.PutExtra("TransactionFR", Newtonsoft.Json.JsonConvert.SerializeObject(oTransactionFR));
                Bundle b = new Bundle();
                b.PutStringArray("ResultTypesColored", m_sResultTypesColored);
                b.PutStringArray("ResultTypesColoredPrompts", m_sResultTypesColoredPrompts);
                b.PutStringArray("ResultTypesColoredHitValues", m_sResultTypesColoredHitValues);
                b.PutStringArray("ResultTypesColoredNoHitValues", m_sResultTypesColoredNoHitValues);
                b.PutStringArray("ResultTypesColoredPossibleHitValues", m_sResultTypesColoredPossibleHitValues);
                intent.PutExtras(b);
                StartActivityForResult(intent, ACTIVITYDISPLAYRECORD);
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doDisplayRecord): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Adds a new FP transaction at the front of the list, so index 0 is the newest, saves it,
        /// and applies retention, which trims from the end. Raising m_bListChanged makes
        /// TimerProcess refresh the adapter.
        /// </summary>
        private int TransactionInsert( Transaction oTransaction )
        {
            int iRetVal = 0;

            if( oTransaction == null )
            {
                m_sLastError = "oTransaction object is null (TransactionInsert).";
                return Common.ERROR_CODE_GENERAL;
            }

            m_oTransactionsFP.Insert( 0, oTransaction );
            m_bListChanged = true;

            iRetVal = m_oDataSrcFP.Insert( oTransaction );
            if( iRetVal != Common.ERROR_CODE_SUCCESS )
            {
                m_sLastError = "Error inserting transaction: " + m_oDataSrcFP.getLastError();
                return iRetVal;
            }

            iRetVal = applyTransactionRetention();
            if( iRetVal != Common.ERROR_CODE_SUCCESS )
                return iRetVal;

            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Saves changes to an FP transaction already in the list. The list holds the same object,
        /// so only the refresh flag and the database need updating.
        /// </summary>
        private int TransactionUpdate( Transaction oTransaction )
        {
            int iRetVal = 0;

            if( oTransaction == null )
            {
                m_sLastError = "oTransaction object is null (TranasctionUpdate).";
                return Common.ERROR_CODE_GENERAL;
            }

            m_bListChanged = true;
            iRetVal = m_oDataSrcFP.Update( oTransaction );
            if( iRetVal != Common.ERROR_CODE_SUCCESS )
            {
                m_sLastError = "Error updating transaction: " + m_oDataSrcFP.getLastError();
                return iRetVal;
            }

            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Trims the FP list and database by the stored retention text, 'N Hours' or 'N
        /// Transactions'. With hours, every transaction captured at least N hours ago is removed;
        /// otherwise the list is cut from its oldest end down to the record count, 10 by default.
        /// '12 Hours' removes entries 12 or more hours old. '25 Transactions' with 30 entries
        /// removes the last 5, and 'abc Hours' parses to 0 and keeps 10.
        /// </summary>
        private int applyTransactionRetention()
        {
            String sRetention;
            int iRetentionRecords = 10;
            int iRetentionHours = -1;
            bool bModified = false;
            Transaction oTransaction;

            sRetention = m_oAppPreferences.getRetention( );
            if( sRetention.Contains( "Hours" ) )
            {
                sRetention = sRetention.Replace( "Hours", "" ).Trim();
                Int32.TryParse( sRetention, out iRetentionHours );
                if( iRetentionHours < 0 )
                    iRetentionHours = 12;
            }
            else if( sRetention.Contains( "Transactions" ) )
            {
                sRetention = sRetention.Replace( "Transactions", "" ).Trim();
                Int32.TryParse( sRetention, out iRetentionRecords );
                if( iRetentionRecords < 0 )
                    iRetentionHours = 10;
            }
            
            if( iRetentionHours > 0 )
            {
                TimeSpan oDiff;
                // The index advances only when nothing was removed, because RemoveAt moves the
                // next entry into the current slot.
                for( int i = 0; i < m_oTransactionsFP.Count; )
                {
                    oTransaction = m_oTransactionsFP[ i ];
                    oDiff = System.DateTime.Now.Subtract( oTransaction.getDTCaptured() );
                    if( oDiff.TotalHours >= iRetentionHours )
                    {
                        m_oDataSrcFP.Delete( oTransaction );
                        m_oTransactionsFP.RemoveAt( i );
                        bModified = true;
                    }
                    else
                        i++;
                }
            }
            else
            {
                // The list is newest first, so removing from the end drops the oldest
                // transactions.
                while( m_oTransactionsFP.Count > iRetentionRecords )
                {
                    m_oDataSrcFP.Delete( m_oTransactionsFP[ m_oTransactionsFP.Count - 1] );
                    m_oTransactionsFP.RemoveAt( m_oTransactionsFP.Count - 1 );
                    bModified = true;
                }
            }

            if( bModified )
                m_bListChanged = true;

            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// FR counterpart of TransactionInsert: newest first, saved, then FR retention applied.
        /// </summary>
        private int TransactionFRInsert(TransactionFR oTransactionFR)
        {
            int iRetVal = 0;

            if (oTransactionFR == null)
            {
                m_sLastError = "oTransactionFR object is null (TransactionInsert).";
                return Common.ERROR_CODE_GENERAL;
            }

            m_oTransactionsFR.Insert(0, oTransactionFR);
            m_bListChangedFR = true;

            iRetVal = m_oDataSrcFR.Insert(oTransactionFR);
            if (iRetVal != Common.ERROR_CODE_SUCCESS)
            {
                m_sLastError = "Error inserting fr transaction: " + m_oDataSrcFR.getLastError();
                return iRetVal;
            }

            iRetVal = applyTransactionFRRetention();
            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                return iRetVal;

            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// FR counterpart of TransactionUpdate.
        /// </summary>
        private int TransactionFRUpdate(TransactionFR oTransactionFR)
        {
            int iRetVal = 0;

            if (oTransactionFR == null)
            {
                m_sLastError = "oTransactionFR object is null (TranasctionFRUpdate).";
                return Common.ERROR_CODE_GENERAL;
            }

            m_bListChangedFR = true;
            iRetVal = m_oDataSrcFR.Update(oTransactionFR);
            if (iRetVal != Common.ERROR_CODE_SUCCESS)
            {
                m_sLastError = "Error updating transaction: " + m_oDataSrcFR.getLastError();
                return iRetVal;
            }

            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Applies the same retention rules and the same stored setting as
        /// applyTransactionRetention to the FR list and database.
        /// </summary>
        private int applyTransactionFRRetention()
        {
            String sRetention;
            int iRetentionRecords = 10;
            int iRetentionHours = -1;
            bool bModified = false;
            TransactionFR oTransaction;

            sRetention = m_oAppPreferences.getRetention();
            if (sRetention.Contains("Hours"))
            {
                sRetention = sRetention.Replace("Hours", "").Trim();
                Int32.TryParse(sRetention, out iRetentionHours);
                if (iRetentionHours < 0)
                    iRetentionHours = 12;
            }
            else if (sRetention.Contains("Transactions"))
            {
                sRetention = sRetention.Replace("Transactions", "").Trim();
                Int32.TryParse(sRetention, out iRetentionRecords);
                if (iRetentionRecords < 0)
                    iRetentionHours = 10;
            }

            if (iRetentionHours > 0)
            {
                TimeSpan oDiff;
                for (int i = 0; i < m_oTransactionsFR.Count; )
                {
                    oTransaction = m_oTransactionsFR[i];
                    oDiff = System.DateTime.Now.Subtract(oTransaction.getDTCaptured());
                    if (oDiff.TotalHours >= iRetentionHours)
                    {
                        m_oDataSrcFR.Delete(oTransaction);
                        m_oTransactionsFR.RemoveAt(i);
                        bModified = true;
                    }
                    else
                        i++;
                }
            }
            else
            {
                while (m_oTransactionsFR.Count > iRetentionRecords)
                {
                    m_oDataSrcFR.Delete(m_oTransactionsFR[m_oTransactionsFR.Count - 1]);
                    m_oTransactionsFR.RemoveAt(m_oTransactionsFR.Count - 1);
                    bModified = true;
                }
            }

            if (bModified)
                m_bListChangedFR = true;

            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// Resumes every flow started with StartActivityForResult, chosen by request code. Most
        /// cases ignore a cancelled result, and the capture-related cases dispose the pending
        /// transaction on cancel. Cases that return skip the base call at the end.
        /// </summary>
        protected override void OnActivityResult( int requestCode, Result resultCode, Intent data )
        {
            string sTemp = string.Empty;
            Transaction oTransaction;
            bool bBoolTemp = false;
            bool bBoolTempPasswordExpired = false;
            bool bBoolTempPasswordExpireWarning = false;
            bool bBoolTempWarning = false;
            string sTempPasswordExpiredMessage = string.Empty;
            string sTempPasswordExpireWarningMessage = string.Empty;
            string sTempWarningMessage = string.Empty;
            string sMoniker = string.Empty;
            string sDescription = string.Empty;
            bool bCapturePhoto = false;
            string sURLToCheck = string.Empty;
            byte[] imageByteArray = new byte[ 0 ];
            int iRetVal = 0;

            Common.setText( this, m_txtStatusMessage, "" );
            m_dLastActivity = System.DateTime.Now;
            sTemp = "";
            bBoolTemp = false;
            bBoolTempPasswordExpired = false;
            bBoolTempPasswordExpireWarning = false;
            bBoolTempWarning = false;
            sTempPasswordExpiredMessage = "";
            sTempPasswordExpireWarningMessage = "";
            sTempWarningMessage = "";
            sMoniker = "";
            sDescription = "";
            bCapturePhoto = false;
            // FIO URL derived the same way as in InitTask; the FIOTestFingers path below uses it.
            sURLToCheck = m_sURL.ToLower().Replace("fps/fps.asmx", "fio/fio.asmx");
            string sFileNameToCheck = "";
            bool bFileExists = false;
            MemoryStream memoryStream = null;
            byte[] fileByteArray = null;
            Bitmap bitmap;
            string sFP1OutputFileName;
            string sFP2OutputFileName;
            string sFP1OutputFileNameClone;
            string sFP2OutputFileNameClone;

            switch( requestCode)
            {
                // Update prompt result. After an update the user is told to restart, and init is
                // not started. A declined mandatory update closes the app; otherwise startup
                // continues with InitTask.
                case ACTIVITYMUUPDATE:
                    if( resultCode == Result.Canceled)
                        bBoolTemp = false;
                    else
                        bBoolTemp = data.GetBooleanExtra("Updated", false);

                    if( bBoolTemp)
                    {
                        Common.makeAlert( this, Common.getAppName( this ), "Application was updated; please restart.");
                        break;
                    }

                    if( m_bMUUpdateRequired )
                    {
                        Common.makeAlert( this, Common.getAppName( this ), "The application update is mandatory to continue using this app.");
                        Finish();
                        return;
                    }

                    m_oInitTask = new InitTask( this );
                    m_oInitTask.Execute();
                    break;

                // First-use setup: both URL and device type are required. They are saved with
                // registration unchecked, and the user must restart, since no timer or init has
                // been started.
                case ACTIVITYFIRSTURL:
                    if( resultCode == Result.Canceled)
                    {
                        Common.makeAlert( this, Common.getAppName( this ),"Cancelled.");
                        return;
                    }

                    sTemp = data.GetStringExtra("URL");
                    if( String.IsNullOrEmpty( sTemp ) )
                    {
                        Common.makeAlert( this, Common.getAppName( this ),"URL cannot be empty.");
                        return;
                    }

                    if (string.IsNullOrEmpty(data.GetStringExtra("DeviceType")))
                    {
                        Common.makeAlert(this, Common.getAppName(this), "DeviceType cannot be empty.");
                        return;
                    }

                    m_oAppPreferences.putRegistrationChecked(false);
                    m_oAppPreferences.putURL(data.GetStringExtra("URL"));
                    m_oAppPreferences.putDeviceType(data.GetStringExtra("DeviceType"));
                    Common.makeAlert( this, Common.getAppName( this ), "URL saved." + System.Environment.NewLine + System.Environment.NewLine + "Close the app and login for changes to take effect.");
                    break;

                // URL change. An unchanged URL does nothing. A new URL clears the registration
                // flag and both local transaction stores and lists, and disables capture until the
                // app is restarted.
                case ACTIVITYCHECKURL:
                    if( resultCode == Result.Canceled)
                        return;

                    sTemp = data.GetStringExtra("URL");
                    if( String.IsNullOrEmpty( sTemp ) )
                    {
                        Common.makeAlert( this, Common.getAppName( this ),"URL cannot be empty.");
                        return;
                    }
                    if( m_sURL.Equals( sTemp ) )
                        return;

                    m_oAppPreferences.putRegistrationChecked(false);
                    m_oAppPreferences.putURL( sTemp );
                    m_oDataSrcFP.Truncate();
                    m_oTransactionsFP.Clear();
                    m_bListChanged = true;
                    m_oAdapterFP.updateData(m_oTransactionsFP);
                    m_oAdapterFP.NotifyDataSetChanged();
                    m_oDataSrcFR.Truncate();
                    m_oTransactionsFR.Clear();
                    m_bListChangedFR = true;
                    m_oAdapterFR.updateData(m_oTransactionsFR);
                    m_oAdapterFR.NotifyDataSetChanged();
                    Common.makeAlert( this, Common.getAppName( this ), "URL was changed." + System.Environment.NewLine + System.Environment.NewLine + "Close the app and login again for the URL change to take effect.");
                    Common.setEnabled( this, m_btnCaptureOneFP, false );
                    Common.setEnabled( this, m_btnCaptureOneFR, false );
                    break;

                // Device type change, handled like a URL change.
                case ACTIVITYCHANGEDEVICETYPE:
                    if( resultCode == Result.Canceled)
                        return;

                    sTemp = data.GetStringExtra("DeviceType");
                    if (string.IsNullOrEmpty(sTemp))
                        return;
                    if( m_oAppPreferences.getDeviceType().Equals( sTemp ) )
                        return;

                    m_oAppPreferences.putRegistrationChecked(false);
                    m_oAppPreferences.putDeviceType(sTemp );
                    m_oDataSrcFP.Truncate();
                    m_oTransactionsFP.Clear();
                    m_bListChanged = true;
                    m_oAdapterFP.updateData(m_oTransactionsFP);
                    m_oAdapterFP.NotifyDataSetChanged();
                    m_oDataSrcFR.Truncate();
                    m_oTransactionsFR.Clear();
                    m_bListChangedFR = true;
                    m_oAdapterFR.updateData(m_oTransactionsFR);
                    m_oAdapterFR.NotifyDataSetChanged();
                    Common.makeAlert( this, Common.getAppName( this ), "Device Type was changed." + System.Environment.NewLine + System.Environment.NewLine + "Close the app and login again for the change to take effect.");
                    Common.setEnabled( this, m_btnCaptureOneFP, false );
                    Common.setEnabled( this, m_btnCaptureOneFR, false );
                    break;

                // Serial-number run of the scanner activity. The returned id is stored and startup
                // continues with MUTask; a cancel leaves startup stopped.
                case ACTIVITYCAPTUREFPSN:
                    Common.doGC();
                    if( resultCode == Result.Canceled)
                        return;

                    m_sDeviceSerialNumber = data.GetStringExtra("DeviceId");
                    m_oAppPreferences.putDeviceId( m_sDeviceSerialNumber );
                    m_oMUTask = new MUTask( this );
                    m_oMUTask.Execute();
                    break;

                // An empty answer falls back to '10 Transactions'. Only the FP list is trimmed
                // here; FR retention applies at the next FR insert or init.
                case ACTIVITYRETENTION:
                    if( resultCode == Result.Canceled)
                        return;

                    sTemp = data.GetStringExtra("Retention");
                    if( string.IsNullOrEmpty( sTemp ) )
                        sTemp = "10 Transactions";

                    m_oAppPreferences.putRetention( sTemp );
                    iRetVal = applyTransactionRetention();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        Common.makeAlert( this, Common.getAppName( this ), m_sLastError);
                        return;
                    }

                    break;

                // RFP picked in RFPActivity; the hidden label and the spinner are updated to
                // match.
                case ACTIVITYRFP:
                    if (resultCode == Result.Canceled)
                        return;

                    sTemp = data.GetStringExtra("RFP");
                    if (string.IsNullOrEmpty(sTemp))
                        return;
                    m_sRFP = sTemp;
                    Common.setText(this, m_txtRFP, "RFP: " + m_sRFP);
                    m_spinRFP.SetSelection(((ArrayAdapter<String>)(m_spinRFP).Adapter).GetPosition(m_sRFP));
                    break;

                // The review result is a serialized transaction. Only its status and comment are
                // copied onto the stored entry, which is flagged so PollForReviewsToSend sends it
                // on a later pass.
                case ACTIVITYREVIEW:
                    if( resultCode == Result.Canceled)
                        return;
                    
                    oTransaction = (Transaction)data.GetSerializableExtra("Transaction"); 
                    m_oTransactionReview.setReviewStatusVal( oTransaction.getReviewStatusVal());
                    m_oTransactionReview.setReviewComment( oTransaction.getReviewComment( ) );
                    m_oTransactionReview.setSendReviewToServer( true );
                    iRetVal = TransactionUpdate( m_oTransactionReview );
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }
                    break;

                // Login result. A cancel or an empty user closes the app, and two special user
                // names are handled without signing in. A new device id reported by login marks a
                // registration re-init and stops polling. Then the screen is built, password
                // expiry and warnings are handled, and either InitTask reruns for the re-init or
                // capture and polling start.
                case ACTIVITYLOGIN:
                    if( resultCode == Result.Canceled)
                    {
                        Finish();
                        return;
                    }
                    m_sUsername = data.GetStringExtra("Username");
                    if( string.IsNullOrEmpty( m_sUsername ) )
                    {
                        Finish();
                        return;
                    }

                    // User names are compared ignoring case. This one clears the name and stops
                    // after an alert.
                    if( m_sUsername.Equals("TRAIN", StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_sUsername = "";
                        Common.makeAlert(this, Common.getAppName(this), "Training mode currently not supported.");
                        return;
                    }

                    // This name opens the URL change dialog instead of signing in.
                    if (m_sUsername.Equals("DWPCHANGEURL", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Intent intent = new Intent(this, typeof(CheckURLActivity));
                        intent.PutExtra("URL", m_sURL);
                        StartActivityForResult(intent, ACTIVITYCHECKURL);
                        return;
                    }

                    // Login can report a scanner serial different from the one in use. The new
                    // serial is kept for the re-init, and polling is stopped until then.
                    if (data.GetBooleanExtra("NewDeviceId", false))
                    {
                        sTemp = data.GetStringExtra("DeviceId");
                        m_sDeviceSerialNumber = sTemp;
                        m_bReInitForRegistration = true;
                        if (m_oSearchTask != null)
                            m_oSearchTask.Cancel(true);
                    }
                    
                    // An RFP remembered by the login screen is used only when it is still in the
                    // server list. Otherwise none is selected, and submissions wait for a choice.
                    if (m_bRFP)
                    {
                        m_sRFP = data.GetStringExtra("RFP");
                        if (!string.IsNullOrEmpty(m_sRFP))
                        {
                            if( !m_sRFPs.Contains( m_sRFP ))
                                m_sRFP = string.Empty;
                        }
                    }

                    // The screen is built before any password handling, so a failure here stops
                    // before any dialog.
                    iRetVal = doScreenSetup();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        Common.makeAlert( this, Common.getAppName( this ), m_sLastError);
                        return;
                    }

                    bBoolTempPasswordExpired = data.GetBooleanExtra("PasswordExpired", false);
                    bBoolTempPasswordExpireWarning = data.GetBooleanExtra("PasswordExpireWarning", false);
                    bBoolTempWarning = data.GetBooleanExtra("Warning", false);
                    // An expired password forces the change screen and returns;
                    // ACTIVITYPASSWORDCHANGE then starts polling or the re-init. A warning offers
                    // the change but falls through, so login completes either way.
                    if( bBoolTempPasswordExpired)
                    {
                        sTempPasswordExpiredMessage = data.GetStringExtra("PasswordExpiredMsg");
                        Common.makeToast( this, sTempPasswordExpiredMessage, ToastLength.Short );
                        Intent oIntentTemp = new Intent( this, typeof( PasswordChangeActivity ) );
                        oIntentTemp.PutExtra("URL", m_sURL);
                        oIntentTemp.PutExtra("Username", m_sUsername);
                        StartActivityForResult( oIntentTemp, ACTIVITYPASSWORDCHANGE );
                        return;
                    }
                    else if( bBoolTempPasswordExpireWarning)
                    {
                        // Warning dialog: YES opens the password change, and NO simply continues.
                        sTempPasswordExpireWarningMessage = data.GetStringExtra("PasswordExpireWarningMsg");
                        Android.App.Dialog oDialog = new Android.App.Dialog( this );
                        oDialog.SetContentView(Resource.Layout.passwordattemptsdialog);
                        oDialog.SetTitle("Password Expiration");
                        TextView oText = (TextView)oDialog.FindViewById(Resource.Id.TextView09);
                        oText.SetText(sTempPasswordExpireWarningMessage, TextView.BufferType.Normal);
                        Button oDialogButtonOK = (Button)oDialog.FindViewById(Resource.Id.DialogButtonOK);
                        Button oDialogButtonCancel = (Button)oDialog.FindViewById(Resource.Id.DialogButtonCancel);

                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Password Expiration");
                        alert.SetMessage( sTempPasswordExpireWarningMessage );
                        alert.SetPositiveButton("YES", (senderAlert, args) =>
                            {
                                Intent oIntentTemp = new Intent( this, typeof( PasswordChangeActivity ) );
                                oIntentTemp.PutExtra("URL", m_sURL);
                                oIntentTemp.PutExtra("Username", m_sUsername);
                                StartActivityForResult( oIntentTemp, ACTIVITYPASSWORDCHANGE );
                            }
                        );
                        alert.SetNegativeButton("NO", (senderAlert, args) =>
                            {
                            }
                        );
                        alert.Show();
                    }
                    else if( bBoolTempWarning)
                    {
                        sTempWarningMessage = data.GetStringExtra("WarningMsg");
                        Common.makeAlert(this, Common.getAppName(this), sTempWarningMessage );
                        Common.makeToast(this, sTempWarningMessage, ToastLength.Short);
                    }

                    // InitTask reruns with the new device id. Its OnPostExecute rebuilds the
                    // screen and starts the timer instead of logging in again.
                    if( m_bReInitForRegistration )
                    {
                        m_oInitTask = new InitTask( this );
                        m_oInitTask.Execute();
                        return;
                    }
                    
                    // Same acknowledgement as the skip-login path, shown after every sign-in with
                    // FR and acknowledgement on.
                    if (m_bFR && m_bFRUserAcknowledgement)
                    {
                        string sMessage = m_sFRUserAcknowledgementMessage;
                        Android.App.Dialog dialog = new Android.App.Dialog(this);
                        dialog.SetContentView(Resource.Layout.frackdialog);
                        dialog.SetTitle(m_sFRUserAcknowledgementTitle);
                        TextView text = (TextView)dialog.FindViewById(Resource.Id.TextView09);
                        text.SetText(sMessage, TextView.BufferType.Normal);
                        Button dlgButtonOK = (Button)dialog.FindViewById(Resource.Id.DialogButtonOK);

                        AlertDialog.Builder alert = new AlertDialog.Builder(this);
                        alert.SetTitle(m_sFRUserAcknowledgementTitle);
                        alert.SetMessage(sMessage);
                        alert.SetPositiveButton("OK", (senderAlert, args) =>
                            {
                            }
                        );
                        alert.Show();
                    }

                    // The end of a normal login: capture is enabled and polling starts.
                    Common.setEnabled( this, m_btnCaptureOneFP, true );
                    Common.setEnabled( this, m_btnCaptureOneFR, true );
                    StartTimer();
                    break;

                // After a password change the flow continues like the end of login: a pending
                // re-init runs, otherwise capture is enabled and polling starts.
                case ACTIVITYPASSWORDCHANGE:
                    if( resultCode == Result.Canceled)
                        return;

                    Common.makeToast(this, "Password successfully changed.", ToastLength.Short);

                    if( m_bReInitForRegistration )
                    {
                        Common.setEnabled( this, m_btnCaptureOneFP, false );
                        Common.setEnabled( this, m_btnCaptureOneFR, false );
                        m_oInitTask = new InitTask( this );
                        m_oInitTask.Execute();
                        return;
                    }

                    Common.setEnabled( this, m_btnCaptureOneFP, true );
                    Common.setEnabled( this, m_btnCaptureOneFR, true );
                    StartTimer();
                    break;

                // Association result: a transaction is created with the moniker and description.
                // With a photo requested, the camera runs next. Otherwise three moniker and
                // description pairs act as commands: two test-capture loaders and an app data
                // reset. Anything else starts the scanner.
                case ACTIVITYASSOCIATION:
                    if (resultCode == Result.Canceled)
                        return;

                    sMoniker = data.GetStringExtra("Moniker");
                    sDescription = data.GetStringExtra("Description");
                    bCapturePhoto = data.GetBooleanExtra("CapturePhoto", false);

                    // Same initial values as doCaptureAssociation, but with the entered moniker
                    // and description.
                    m_oTransactionNew = new Transaction();
                    m_oTransactionNew.setKey(Java.Util.UUID.RandomUUID().ToString());
                    m_oTransactionNew.setDTCaptured(System.DateTime.Now);
                    m_oTransactionNew.setMoniker(sMoniker);
                    m_oTransactionNew.setDescription(sDescription);
                    m_oTransactionNew.setSent(false);
                    m_oTransactionNew.setError(false);
                    m_oTransactionNew.setNumResultTypes(m_iNumResultTypes);
                    m_oTransactionNew.setResponseComplete(false);

                    if (bCapturePhoto)
                    {
                        // The photo choice is remembered and passed back to AssociationActivity
                        // next time.
                        m_oAppPreferences.putCaptureAssociationPhoto(true);
                        iRetVal = doCaptureAssociationPhoto();
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                            Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                            return;
                        }
                    }
                    else
                    {
                        m_oAppPreferences.putCaptureAssociationPhoto(false);

                        try
                        {
                            // Both the moniker and the description must equal the command word,
                            // ignoring case and surrounding spaces.
                            if (m_oTransactionNew.getMoniker().Trim().Equals("TestFingers", StringComparison.InvariantCultureIgnoreCase) &&
                                m_oTransactionNew.getDescription().Trim().Equals("TestFingers", StringComparison.InvariantCultureIgnoreCase))
                            {
                                byte[] wsqByteArray = null;
                                fileByteArray = null;

                                Java.IO.File file;

                                // Scratch files are removed first, so only the freshly written
                                // test images are renamed below.
                                file = new Java.IO.File(m_sFP1FileNameBMP);
                                if (file.Exists())
                                    file.Delete();
                                file = new Java.IO.File(m_sFP1FileNameWSQ);
                                if (file.Exists())
                                    file.Delete();
                                file = new Java.IO.File(m_sFP2FileNameBMP);
                                if (file.Exists())
                                    file.Delete();
                                file = new Java.IO.File(m_sFP2FileNameWSQ);
                                if (file.Exists())
                                    file.Delete();

                                try
                                {
                                    // Two bundled bitmaps are written as the finger 1 and finger 2
                                    // scratch files. Each is also compressed to WSQ, and both are
                                    // then moved under the transaction key like a real capture.
                                    iRetVal = Common.readAsset(this, "finger2.bmp", ref fileByteArray, ref m_sLastError);
                                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                    {
                                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                        return;
                                    }

                                    Common.writeFile(m_sFP1FileNameBMP, fileByteArray, ref m_sLastError);

                                    BitmapFactory.Options opt = new BitmapFactory.Options();
                                    bitmap = BitmapFactory.DecodeByteArray(fileByteArray, 0, fileByteArray.Length, opt);
                                    wsqByteArray = Com.Quarobex.NbisUtilities.WsqUtilities.Compress(bitmap, 2f);
                                    Common.writeFile(m_sFP1FileNameWSQ, wsqByteArray, ref m_sLastError);
                                    bitmap.Dispose();
                                    bitmap = null;
                                    wsqByteArray = null;

                                    iRetVal = Common.readAsset(this, "finger7.bmp", ref fileByteArray, ref m_sLastError);
                                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                    {
                                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                        return;
                                    }

                                    Common.writeFile(m_sFP2FileNameBMP, fileByteArray, ref m_sLastError);

                                    opt = new BitmapFactory.Options();
                                    bitmap = BitmapFactory.DecodeByteArray(fileByteArray, 0, fileByteArray.Length, opt);
                                    wsqByteArray = Com.Quarobex.NbisUtilities.WsqUtilities.Compress(bitmap, 2f);
                                    Common.writeFile(m_sFP2FileNameWSQ, wsqByteArray, ref m_sLastError);
                                    bitmap.Dispose();
                                    bitmap = null;
                                    wsqByteArray = null;
                                }
                                catch (System.Exception e)
                                {
                                    m_sLastError = "Error (TestFingers): " + e.Message;
                                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                    return;
                                }

                                // The same key-based file names a real capture produces.
                                sFP1OutputFileName = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp1.BMP").AbsolutePath;
                                sFP2OutputFileName = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp2.BMP").AbsolutePath;
                                sFP1OutputFileNameClone = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp1.WSQ").AbsolutePath;
                                sFP2OutputFileNameClone = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp2.WSQ").AbsolutePath;

                                new Java.IO.File(m_sFP1FileNameBMP).RenameTo(new Java.IO.File(sFP1OutputFileName));
                                new Java.IO.File(m_sFP1FileNameWSQ).RenameTo(new Java.IO.File(sFP1OutputFileNameClone));
                                new Java.IO.File(m_sFP2FileNameBMP).RenameTo(new Java.IO.File(sFP2OutputFileName));
                                new Java.IO.File(m_sFP2FileNameWSQ).RenameTo(new Java.IO.File(sFP2OutputFileNameClone));

                                // Finger numbers 2 and 7 are recorded for the test images, the
                                // same values as the field defaults.
                                m_oTransactionNew.setFinger1( 2 );
                                m_oTransactionNew.setFinger1FileNameBMP(sFP1OutputFileName);
                                m_oTransactionNew.setFinger1FileNameWSQ(sFP1OutputFileNameClone);
                                m_oTransactionNew.setFinger2( 7 );
                                m_oTransactionNew.setFinger2FileNameBMP(sFP2OutputFileName);
                                m_oTransactionNew.setFinger2FileNameWSQ(sFP2OutputFileNameClone);

                                // The test transaction is inserted directly, without the scanner,
                                // and polling submits it like any other.
                                iRetVal = TransactionInsert(m_oTransactionNew);
                                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                {
                                    m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                    return;
                                }
                                return;
                            }
                            else if (m_oTransactionNew.getMoniker().Trim().Equals("FIOTestFingers", StringComparison.InvariantCultureIgnoreCase) &&
                                m_oTransactionNew.getDescription().Trim().Equals("FIOTestFingers", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Same as the bundled test above, but both bitmaps are downloaded
                                // through the FIO service; a missing file or a failed call stops
                                // with an alert.
                                byte[] workFileByteArray = new byte[0];
                                fileByteArray = new byte[0];

                                Java.IO.File file;

                                file = new Java.IO.File(m_sFP1FileNameBMP);
                                if (file.Exists())
                                    file.Delete();
                                file = new Java.IO.File(m_sFP1FileNameWSQ);
                                if (file.Exists())
                                    file.Delete();
                                file = new Java.IO.File(m_sFP2FileNameBMP);
                                if (file.Exists())
                                    file.Delete();
                                file = new Java.IO.File(m_sFP2FileNameWSQ);
                                if (file.Exists())
                                    file.Delete();

                                try
                                {
                                    FIO.clsFIO oFIO;
                                    oFIO = new FIO.clsFIO(sURLToCheck, 0);

                                    sFileNameToCheck = "FIOTestFinger2.bmp";
                                    string sFPFileNameBMP = new Java.IO.File(m_oFilesDir, sFileNameToCheck).AbsolutePath;

                                    iRetVal = oFIO.Exists(true, sFileNameToCheck, ref bFileExists);
                                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                    {
                                        m_sLastError = "Error reading " + sFileNameToCheck + " from server (x): " + oFIO.LastError();
                                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                        return;
                                    }

                                    if (bFileExists)
                                    {
                                        iRetVal = oFIO.Read(true, sFileNameToCheck, ref fileByteArray);
                                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                        {
                                            m_sLastError = "Error reading " + sFileNameToCheck + " from server: " + oFIO.LastError();
                                            Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        m_sLastError = sFileNameToCheck + " file not found on server.";
                                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                        return;
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    m_sLastError = "Error (FIOTestFingers): " + e.Message;
                                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                    return;
                                }

                                // The downloaded bitmap becomes the finger 1 scratch file, and its
                                // WSQ copy is written next to it.
                                Common.writeFile(m_sFP1FileNameBMP, fileByteArray, ref m_sLastError);

                                BitmapFactory.Options opt = new BitmapFactory.Options();
                                bitmap = BitmapFactory.DecodeByteArray(fileByteArray, 0, fileByteArray.Length, opt);
                                workFileByteArray = Com.Quarobex.NbisUtilities.WsqUtilities.Compress(bitmap, 2f);
                                Common.writeFile(m_sFP1FileNameWSQ, workFileByteArray, ref m_sLastError);
                                bitmap.Dispose();
                                bitmap = null;
                                workFileByteArray = null;

                                try
                                {
                                    FIO.clsFIO oFIO;
                                    oFIO = new FIO.clsFIO(sURLToCheck, 0);

                                    sFileNameToCheck = "FIOTestFinger7.bmp";
                                    string sFPFileNameBMP = new Java.IO.File(m_oFilesDir, sFileNameToCheck).AbsolutePath;

                                    iRetVal = oFIO.Exists(true, sFileNameToCheck, ref bFileExists);
                                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                    {
                                        m_sLastError = "Error reading " + sFileNameToCheck + " from server (x): " + oFIO.LastError();
                                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                        return;
                                    }

                                    if (bFileExists)
                                    {
                                        iRetVal = oFIO.Read(true, sFileNameToCheck, ref fileByteArray);
                                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                        {
                                            m_sLastError = "Error reading " + sFileNameToCheck + " from server: " + oFIO.LastError();
                                            Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        m_sLastError = sFileNameToCheck + " file not found on server.";
                                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                        return;
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    m_sLastError = "Error (FIOTestFingers): " + e.Message;
                                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                    return;
                                }

                                Common.writeFile(m_sFP2FileNameBMP, fileByteArray, ref m_sLastError);

                                opt = new BitmapFactory.Options();
                                bitmap = BitmapFactory.DecodeByteArray(fileByteArray, 0, fileByteArray.Length, opt);
                                workFileByteArray = Com.Quarobex.NbisUtilities.WsqUtilities.Compress(bitmap, 2f);
                                Common.writeFile(m_sFP2FileNameWSQ, workFileByteArray, ref m_sLastError);
                                bitmap.Dispose();
                                bitmap = null;
                                workFileByteArray = null;

                                sFP1OutputFileName = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp1.BMP").AbsolutePath;
                                sFP2OutputFileName = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp2.BMP").AbsolutePath;
                                sFP1OutputFileNameClone = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp1.WSQ").AbsolutePath;
                                sFP2OutputFileNameClone = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp2.WSQ").AbsolutePath;

                                new Java.IO.File(m_sFP1FileNameBMP).RenameTo(new Java.IO.File(sFP1OutputFileName));
                                new Java.IO.File(m_sFP1FileNameWSQ).RenameTo(new Java.IO.File(sFP1OutputFileNameClone));
                                new Java.IO.File(m_sFP2FileNameBMP).RenameTo(new Java.IO.File(sFP2OutputFileName));
                                new Java.IO.File(m_sFP2FileNameWSQ).RenameTo(new Java.IO.File(sFP2OutputFileNameClone));

                                m_oTransactionNew.setFinger1( 2 );
                                m_oTransactionNew.setFinger1FileNameBMP(sFP1OutputFileName);
                                m_oTransactionNew.setFinger1FileNameWSQ(sFP1OutputFileNameClone);
                                m_oTransactionNew.setFinger2( 7 );
                                m_oTransactionNew.setFinger2FileNameBMP(sFP2OutputFileName);
                                m_oTransactionNew.setFinger2FileNameWSQ(sFP2OutputFileNameClone);

                                iRetVal = TransactionInsert(m_oTransactionNew);
                                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                {
                                    m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                    return;
                                }
                                return;
                            }
                            else if (m_oTransactionNew.getMoniker().Trim().Equals("ClearAppData", StringComparison.InvariantCultureIgnoreCase) &&
                                m_oTransactionNew.getDescription().Trim().Equals("ClearAppData", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Clears all of the app's data through ActivityManager; the system
                                // then ends the app's process.
                                ActivityManager am = (ActivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ActivityService);
                                am.ClearApplicationUserData();
                                return;
                            }
                        }
                        catch (System.Exception e)
                        {
                            m_sLastError = "Error: " + e.Message;
                            Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                            return;
                        }

                        // A regular capture after an association without a photo.
                        if (m_bTwoFinger)
                        {
                            iRetVal = doCaptureFPs();
                            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                            {
                                m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                return;
                            }
                        }
                        else
                        {
                            iRetVal = doCaptureFP1();
                            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                            {
                                m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                                return;
                            }
                        }
                    }
                    break;

                // Camera result for the association photo. The thumbnail from the 'data' extra is
                // PNG-encoded and written under the transaction key, and then fingerprint capture
                // starts.
                case ACTIVITYASSOCIATIONPHOTO:
                    if (resultCode == Result.Canceled)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        return;
                    }

                    // The photo file name is the transaction key plus '.jpg' in the files
                    // directory.
                    sTemp = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + ".jpg").AbsolutePath;

                    bitmap = (Android.Graphics.Bitmap)data.Extras.Get("data");
                    memoryStream = new MemoryStream();
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, memoryStream);
                    imageByteArray = memoryStream.ToArray();

                    iRetVal = Common.writeFile( sTemp, imageByteArray, ref m_sLastError );
                    if( iRetVal != Common.ERROR_CODE_SUCCESS )
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }

                    memoryStream.Dispose();
                    memoryStream = null;

                    m_oTransactionNew.setAssociationFrontViewFileName(sTemp);

                    if (m_bTwoFinger)
                    {
                        iRetVal = doCaptureFPs();
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                            Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                            return;
                        }
                    }
                    else
                    {
                        iRetVal = doCaptureFP1();
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                            Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                            return;
                        }
                    }
                    break;

                // Reason chosen; the probe photo capture starts with it.
                case ACTIVITYFRREASON:
                    if (resultCode == Result.Canceled)
                        return;

                    string sFRReason;
                    string sFRReasonOther;

                    sFRReason = data.GetStringExtra("FRReason");
                    sFRReasonOther = data.GetStringExtra("FRReasonOther");

                    iRetVal = doCaptureFRProbe(sFRReason);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }
                    break;

                // Probe photo result. The camera output must exist. It is resized to at most
                // m_iNewProbeMaxWidth by m_iNewProbeMaxHeight, PNG-encoded and saved under the
                // transaction key. The camera file is then deleted and the transaction inserted,
                // so the next SearchTask pass submits it.
                case ACTIVITYPROBEPHOTO:
                    if (resultCode == Result.Canceled)
                    {
                        m_oTransactionNewFR.Dispose(); m_oTransactionNewFR = null;
                        return;
                    }
                    // A missing camera file leaves m_oTransactionNewFR in place without inserting
                    // it.
                    if (!File.Exists(m_sCacheName))
                    {
                        Common.makeAlert(this, Common.getAppName(this), "Captured image does not exist: " + m_sCacheName);
                        return;
                    }

                    sTemp = new Java.IO.File(m_oFilesDir, m_oTransactionNewFR.getKey() + ".jpg").AbsolutePath;

                    Bitmap decoded = Common.LoadAndResizeBitmap( m_sCacheName, m_iNewProbeMaxWidth, m_iNewProbeMaxHeight );
                    memoryStream = new MemoryStream();
                    decoded.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, memoryStream);
                    imageByteArray = memoryStream.ToArray();

                    iRetVal = Common.writeFile(sTemp, imageByteArray, ref m_sLastError);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oTransactionNewFR.Dispose(); m_oTransactionNewFR = null;
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }

                    memoryStream.Dispose();
                    memoryStream = null;

                    m_oTransactionNewFR.setProbeFileName(sTemp);

                    // The camera's full-size file is deleted once the resized copy is stored.
                    File.Delete(m_sCacheName);

                    iRetVal = TransactionFRInsert(m_oTransactionNewFR);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oTransactionNewFR.Dispose(); m_oTransactionNewFR = null;
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }
                    break;

                case ACTIVITYTESTSCANNER:
                    Common.doGC();
                    break;

                // Finger 1 result. The scanner reports 'Captured' as text, parsed with bool.Parse,
                // and the finger actually used, which replaces m_iFinger1. A failed capture
                // restores the previous finger, and a success starts finger 2.
                case ACTIVITYCAPTUREFP1:
                    Common.doGC();
                    if (resultCode == Result.Canceled)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        return;
                    }
                    bool bCaptured = bool.Parse(data.GetStringExtra("Captured"));
                    int iFinger1 = m_iFinger1;
                    m_iFinger1 = int.Parse(data.GetStringExtra("Finger"));
                    if (!bCaptured)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        m_iFinger1 = iFinger1;
                        return;
                    }
                    else
                    {
                        iRetVal = doCaptureFP2();
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                            m_iFinger1 = iFinger1;
                            Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                            return;
                        }
                    }
                    break;

                case ACTIVITYCAPTUREFP2:
                    Common.doGC();
                    if (resultCode == Result.Canceled)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        return;
                    }
                    // Finger 2 result, handled like finger 1 for cancel and failure.
                    bCaptured = bool.Parse(data.GetStringExtra("Captured"));
                    int iFinger2 = m_iFinger2;
                    m_iFinger2 = int.Parse(data.GetStringExtra("Finger"));
                    if (!bCaptured)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        m_iFinger2 = iFinger2;
                        return;
                    }
                    // The two captures must be different fingers; on a repeat the previous second
                    // finger is restored.
                    if (m_iFinger1 == m_iFinger2)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        m_iFinger2 = iFinger2;
                        Common.makeAlert(this, Common.getAppName(this), "You may not capture the same finger twice.");
                        return;
                    }

                    // The scanner may report a serial different from the one in use. This marks a
                    // registration re-init after the transaction is stored.
                    if (data.GetBooleanExtra("NewDeviceId", false))
                    {
                        sTemp = data.GetStringExtra("DeviceId");
                        m_sDeviceSerialNumber = sTemp;
                        m_bReInitForRegistration = true;
                        if (m_oSearchTask != null)
                            m_oSearchTask.Cancel(true);
                    }

                    string sUserAllowedFingers;
                    // The fingers used are stored as two-letter labels such as 'RI,LI'.
                    sUserAllowedFingers = Common.getFingerLabelTwoCharacter(m_iFinger1) + "," + Common.getFingerLabelTwoCharacter(m_iFinger2);
                    m_oAppPreferences.putFingers(sUserAllowedFingers);

                    // Scratch files are moved to key-based names such as '<key>_fp1.BMP' and
                    // '<key>_fp1.WSQ'. This ties the files to the transaction and frees the
                    // scratch paths for the next capture.
                    sFP1OutputFileName = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp1.BMP").AbsolutePath;
                    sFP2OutputFileName = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp2.BMP").AbsolutePath;
                    sFP1OutputFileNameClone = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp1.WSQ").AbsolutePath;
                    sFP2OutputFileNameClone = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp2.WSQ").AbsolutePath;

                    new Java.IO.File(m_sFP1FileNameBMP ).RenameTo(new Java.IO.File(sFP1OutputFileName));
                    new Java.IO.File(m_sFP1FileNameWSQ ).RenameTo(new Java.IO.File(sFP1OutputFileNameClone));
                    new Java.IO.File(m_sFP2FileNameBMP ).RenameTo(new Java.IO.File(sFP2OutputFileName));
                    new Java.IO.File(m_sFP2FileNameWSQ ).RenameTo(new Java.IO.File(sFP2OutputFileNameClone));

                    m_oTransactionNew.setFinger1( m_iFinger1 );
                    m_oTransactionNew.setFinger1FileNameBMP(sFP1OutputFileName);
                    m_oTransactionNew.setFinger1FileNameWSQ(sFP1OutputFileNameClone);
                    m_oTransactionNew.setFinger2( m_iFinger2 );
                    m_oTransactionNew.setFinger2FileNameBMP(sFP2OutputFileName);
                    m_oTransactionNew.setFinger2FileNameWSQ(sFP2OutputFileNameClone);

                    iRetVal = TransactionInsert(m_oTransactionNew);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }
                    // With a new device id, the capture buttons stay off until InitTask finishes
                    // the re-init.
                    if (m_bReInitForRegistration)
                    {
                        Common.setEnabled( this, m_btnCaptureOneFP, false );
                        Common.setEnabled( this, m_btnCaptureOneFR, false );
                        m_oInitTask = new InitTask( this );
                        m_oInitTask.Execute();
                        return;
                    }
                    break;

                // Two-finger result. It is handled like the finger 2 case, except that the
                // returned finger decides both fingers as described below.
                case ACTIVITYCAPTUREFPS:
                    Common.doGC();
                    if (resultCode == Result.Canceled)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        return;
                    }
                    bool bCaptured1 = bool.Parse(data.GetStringExtra("Captured"));
                    int iFinger1s = m_iFinger1;
                    m_iFinger1 = int.Parse(data.GetStringExtra("Finger"));
                    // When the returned finger equals the number for the label 'LS' or 'RS', both
                    // fingers are set to a fixed pair; otherwise m_iFinger2 keeps its value.
                    if (m_iFinger1 == Common.getFingerNumberByLabelTwoCharacter("LS"))
                    {
                        m_iFinger1 = 7;
                        m_iFinger2 = 8;
                    }
                    else if (m_iFinger1 == Common.getFingerNumberByLabelTwoCharacter("RS"))
                    {
                        m_iFinger1 = 2;
                        m_iFinger2 = 3;
                    }
                    if (!bCaptured1)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        m_iFinger1 = iFinger1s;
                        return;
                    }

                    if (data.GetBooleanExtra("NewDeviceId", false))
                    {
                        sTemp = data.GetStringExtra("DeviceId");
                        m_sDeviceSerialNumber = sTemp;
                        m_bReInitForRegistration = true;
                        if (m_oSearchTask != null)
                            m_oSearchTask.Cancel(true);
                    }

                    // From here on the steps match the finger 2 case: labels stored, files
                    // renamed, transaction inserted, re-init when needed.
                    sUserAllowedFingers = Common.getFingerLabelTwoCharacter(m_iFinger1) + "," + Common.getFingerLabelTwoCharacter(m_iFinger2);
                    m_oAppPreferences.putFingers(sUserAllowedFingers);

                    sFP1OutputFileName = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp1.BMP").AbsolutePath;
                    sFP2OutputFileName = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp2.BMP").AbsolutePath;
                    sFP1OutputFileNameClone = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp1.WSQ").AbsolutePath;
                    sFP2OutputFileNameClone = new Java.IO.File(m_oFilesDir, m_oTransactionNew.getKey() + "_" + "fp2.WSQ").AbsolutePath;

                    new Java.IO.File(m_sFP1FileNameBMP).RenameTo(new Java.IO.File(sFP1OutputFileName));
                    new Java.IO.File(m_sFP1FileNameWSQ).RenameTo(new Java.IO.File(sFP1OutputFileNameClone));
                    new Java.IO.File(m_sFP2FileNameBMP).RenameTo(new Java.IO.File(sFP2OutputFileName));
                    new Java.IO.File(m_sFP2FileNameWSQ).RenameTo(new Java.IO.File(sFP2OutputFileNameClone));

                    m_oTransactionNew.setFinger1(m_iFinger1);
                    m_oTransactionNew.setFinger1FileNameBMP(sFP1OutputFileName);
                    m_oTransactionNew.setFinger1FileNameWSQ(sFP1OutputFileNameClone);
                    m_oTransactionNew.setFinger2(m_iFinger2);
                    m_oTransactionNew.setFinger2FileNameBMP(sFP2OutputFileName);
                    m_oTransactionNew.setFinger2FileNameWSQ(sFP2OutputFileNameClone);

                    iRetVal = TransactionInsert(m_oTransactionNew);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oTransactionNew.Dispose(); m_oTransactionNew = null;
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                        return;
                    }
                    if (m_bReInitForRegistration)
                    {
                        Common.setEnabled( this, m_btnCaptureOneFP, false );
                        Common.setEnabled( this, m_btnCaptureOneFR, false );
                        m_oInitTask = new InitTask( this );
                        m_oInitTask.Execute();
                        return;
                    }
                    break;

                default:
                    break;
            }
            // Reached only through break; cases that return skip it.
            base.OnActivityResult( requestCode, resultCode, data );
        }
    }
}
