/*
 * Runs a login screen that signs a user in against the service whose URL arrives in the launching
 * intent, optionally after a fingerprint capture, and returns the outcome to the caller as an
 * activity result. OnCreate reads the intent flags and wires the controls. The sign-in button
 * either calls attemptLogin directly or, when a finger is required, starts a scanner capture
 * activity; OnActivityResult then loads the captured WSQ file and calls attemptLogin.
 * UserLoginTask logs on, checks enrollment and verifies the print in the background, then finishes
 * the activity or shows the error, or offers enrollment handled by EnrollFingerTask. Both tasks
 * read and write the activity's fields, and showProgress cross-fades the form and a status view
 * while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android.Content.Res;
using Java.IO;
using Android.Graphics;

namespace MobileID
{
    /// <summary>
    /// The ConfigurationChanges setting keeps the activity from being recreated on rotation or a
    /// screen size change, so the fields and a running task's back reference stay with the same
    /// instance.
    /// </summary>
    [Activity(Label = "LoginActivity", ParentActivity = typeof(MainActivity), Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class LoginActivity : Activity, Animator.IAnimatorListener
    {
        /// <summary>
        /// Request code for the fingerprint capture activity; OnActivityResult acts only on results
        /// carrying this code.
        /// </summary>
        static int ACTIVITYCAPTUREFP = 61;

        private AppPreferences m_oAppPreferences;
        /// <summary>
        /// Non-null while a login task runs; attemptLogin returns early when it is set, and the
        /// task clears it in OnPostExecute or OnCancelled.
        /// </summary>
        private UserLoginTask m_oAuthTask;
        /// <summary>
        /// Set when enrollment starts and cleared by the task when it ends.
        /// </summary>
        private EnrollFingerTask m_oEnrollFingerTask;
        /// <summary>
        /// Last value passed to showProgress, read by OnAnimationEnd to decide which view stays
        /// visible.
        /// </summary>
        private bool m_bShow;
        /// <summary>
        /// Copies of the form values taken by attemptLogin for the background tasks; doLogin may
        /// shorten the username before it is used and returned.
        /// </summary>
        private string m_sUsername;
        private string m_sPassword;
        private bool m_bNewDeviceId;
        private string m_sNewDeviceId = string.Empty;
        /// <summary>
        /// Set from the RFP intent extra; when true doLogin fetches a value into m_sRFP and the
        /// success result carries it under the RFP key.
        /// </summary>
        private bool m_bRFP;
        private string m_sRFP = string.Empty;

        // UI references.
        private EditText m_txtUsername;
        private EditText m_txtPassword;
        private TextView m_txtPasswordPeek;
        /// <summary>
        /// True while the password is shown through the text link; the press-and-hold image changes
        /// only the input type and leaves this flag alone.
        /// </summary>
        private bool m_bPasswordPeek;
        private ImageView m_imgPasswordPeek;
        /// <summary>
        /// The form and the status view that showProgress fades against each other.
        /// </summary>
        private View m_oLoginFormView;
        private View m_oLoginStatusView;
        private Button m_btnSignIn;
        /// <summary>
        /// Hidden when finger sign-in starts and shown only when the login task reports that the
        /// captured finger can be enrolled.
        /// </summary>
        private TextView m_btnEnrollFinger;
        private TextView m_txtInstructions;

        // Others
        private string m_sURL = "";
        private bool m_bRememberLastUsername;
        /// <summary>
        /// Hides the password field and skips the password logon in doLogin.
        /// </summary>
        private bool m_bNoPassword;
        /// <summary>
        /// Hides the password field until enrollment is offered; EnrollFingerTask then logs on with
        /// the password before enrolling.
        /// </summary>
        private bool m_bPasswordForEnrollOnly;
        /// <summary>
        /// The expiry and warning values are derived from the logon's error and warning text in
        /// doLogin and doEnrollFinger and passed back in the result intent.
        /// </summary>
        private bool m_bPasswordExpired = false;
        private bool m_bPasswordExpireWarning = false;
        private string m_sPasswordExpiredMsg = "";
        private string m_sPasswordExpireWarningMsg = "";
        private bool m_bWarning = false;
        private string m_sWarningMsg = "";
        /// <summary>
        /// Re-read from the intent on each sign-in click, since that click and doLogin turn it off
        /// for the test usernames.
        /// </summary>
        private bool m_bRequireUserFinger;
        private bool m_bAllowUserFingerEnroll;
        /// <summary>
        /// Passed unchanged to the capture activity as AllowedFingers.
        /// </summary>
        private string m_sUserAllowedFingers = "";
        /// <summary>
        /// Filled by GetUserEnrolledFingers; only the count is read here, to choose the error
        /// message.
        /// </summary>
        private int[] m_iUserEnrolledFingers;
        private int m_iNumUserEnrolledFingers;
        /// <summary>
        /// Finger number returned by the capture activity; used for the enrollment check,
        /// verification and enrollment, and saved as the logon finger after a verified login.
        /// </summary>
        private int m_iUserFinger;
        /// <summary>
        /// m_sLastError holds the latest failure text from any step; the tasks copy it into
        /// m_sLoginError, which OnPostExecute shows.
        /// </summary>
        private string m_sLastError = "";
        private string m_sLoginError = "";
        /// <summary>
        /// Contents of the WSQ file written by the capture activity, read in OnActivityResult and
        /// sent for verification or enrollment.
        /// </summary>
        private byte[] m_oWSQ;
        /// <summary>
        /// Reset at the start of each login task and set by doLogin when the finger is not enrolled
        /// and enrollment is allowed; OnPostExecute then shows the enroll prompt instead of
        /// finishing.
        /// </summary>
        private bool m_bPromptToEnrollFinger;
        /// <summary>
        /// Set whenever an error is put on a field, so the next attemptLogin clears the username
        /// and password errors first.
        /// </summary>
        private bool m_bClearError;
        /// <summary>
        /// Paths in the app's files directory that are handed to the capture activity for the BMP
        /// and WSQ output.
        /// </summary>
        private string m_sFP1FileNameBMP = "";
        private string m_sFP1FileNameWSQ = "";
        private Java.IO.File m_oFilesDir;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ActionBar.Title = Common.getAppName(this);
            // The up arrow arrives as Android.Resource.Id.Home in OnOptionsItemSelected and
            // cancels the login.
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.activity_login);

            m_oAppPreferences = new AppPreferences(this);

            // Get all control references
            m_sURL = Intent.GetStringExtra("URL");
            // Every flag defaults to false when its extra is absent; the URL and
            // UserAllowedFingers strings are null when absent.
            m_bRequireUserFinger = Intent.GetBooleanExtra("RequireUserFinger", false);
            m_bAllowUserFingerEnroll = Intent.GetBooleanExtra("AllowUserFingerEnroll", false);
            m_sUserAllowedFingers = Intent.GetStringExtra("UserAllowedFingers");
            m_bRememberLastUsername = Intent.GetBooleanExtra("RememberLastUsername", false);
            m_bNoPassword = Intent.GetBooleanExtra("NoPassword", false);
            m_bPasswordForEnrollOnly = Intent.GetBooleanExtra("PasswordForEnrollOnly", false);
            m_bRFP = Intent.GetBooleanExtra("RFP", false);
            m_oFilesDir = this.FilesDir;
            // The capture activity writes the print to these paths and OnActivityResult reads the
            // WSQ one back, so both sides must use the same names.
            m_sFP1FileNameBMP = new Java.IO.File(m_oFilesDir, "fp1.bmp").AbsolutePath;
            m_sFP1FileNameWSQ = new Java.IO.File(m_oFilesDir, "fp1.wsq").AbsolutePath;

            m_txtUsername = (EditText)FindViewById(Resource.Id.txtUsername);
            m_txtPassword = (EditText)FindViewById(Resource.Id.txtPassword);
            // Pressing Done on the keyboard in the password field acts like the sign-in button.
            m_txtPassword.EditorAction += HandleEditorAction;

            m_txtPasswordPeek = (TextView)FindViewById(Resource.Id.txtPasswordPeek);
            // The peek link starts in the hidden state, with underlined text so it reads as a
            // link.
            Common.setText(this, m_txtPasswordPeek, "Show Password");
            m_bPasswordPeek = false;
            m_txtPasswordPeek.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
            m_imgPasswordPeek = (ImageView)FindViewById(Resource.Id.imgPasswordPeek);
            // The hold-to-show image starts hidden.
            Common.setVisible(this, m_imgPasswordPeek, false);

            m_btnSignIn = (Button)FindViewById(Resource.Id.btnSignIn);
            m_btnEnrollFinger = (Button)FindViewById(Resource.Id.btnEnrollFinger);
            m_txtInstructions = (TextView)FindViewById(Resource.Id.txtInstructions);
            m_oLoginFormView = FindViewById(Resource.Id.login_form);
            m_oLoginStatusView = FindViewById(Resource.Id.login_status);

            m_txtPasswordPeek.Click += (s, e) =>
            {
                // Changing InputType can move the cursor, so its position is saved first and
                // restored after the switch.
                int iPos = m_txtPassword.SelectionStart;

                // Toggles between the masked and visible password input types and updates the link
                // text to match.
                if (m_bPasswordPeek == true)
                {
                    m_txtPassword.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                    Common.setText(this, m_txtPasswordPeek, "Show Password");
                    m_bPasswordPeek = false;
                }
                else
                {
                    m_txtPassword.InputType = Android.Text.InputTypes.TextVariationVisiblePassword | Android.Text.InputTypes.ClassText;
                    Common.setText(this, m_txtPasswordPeek, "Hide Password");
                    m_bPasswordPeek = true;
                }
                m_txtPassword.SetSelection(iPos);
            };

            m_imgPasswordPeek.Touch += (s, e) =>
            {
                // Treats the touch as released once it leaves the image bounds, so sliding off
                // masks the password just as lifting does.
                bool bOutside = (e.Event.GetX() < 0 || e.Event.GetX() > m_imgPasswordPeek.Width || e.Event.GetY() < 0 || e.Event.GetY() > m_imgPasswordPeek.Height);
                int iPos = m_txtPassword.SelectionStart;

                // The password is visible only while the touch is held inside the image; Up or
                // leaving the bounds masks it again.
                if (bOutside || e.Event.Action == MotionEventActions.Up)
                {
                    m_txtPassword.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                }
                else
                {
                    m_txtPassword.InputType = Android.Text.InputTypes.TextVariationVisiblePassword | Android.Text.InputTypes.ClassText;
                }
                m_txtPassword.SetSelection(iPos);
                // Consuming the event keeps the following move and up events of the gesture coming
                // to this handler.
                e.Handled = true;
            };

            if (m_bRequireUserFinger == true)
            {
                Common.setText(this, m_btnSignIn, "Sign in w/ Finger");
            }

            // Prefills the saved username only when remembering is on and a non-empty name was
            // stored; focus moves to the password unless the password field is hidden.
            if (m_bRememberLastUsername == true && !string.IsNullOrEmpty(m_oAppPreferences.getLastUsername()))
            {
                Common.setText(this, m_txtUsername, m_oAppPreferences.getLastUsername());
                if ((m_bNoPassword == false) && (m_bPasswordForEnrollOnly == false))
                {
                    m_txtPassword.RequestFocus();
                }
            }

            // Either flag hides the password field from the start.
            if ((m_bNoPassword == true) || (m_bPasswordForEnrollOnly == true))
            {
                Common.setVisible(this, m_txtPassword, false);
            }
        }

        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Other editor actions stay unhandled so the keyboard's default behavior applies.
            e.Handled = false;
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                // Passes null for the view, which btnSignIn_Click does not read.
                btnSignIn_Click(null);
                e.Handled = true;
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.login, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent oIntent;

            switch (item.ItemId)
            {
                // The up arrow cancels the login just like the cancel button.
                case Android.Resource.Id.Home:
                    btnCancel_Click(null);
                    return true;
                case Resource.Id.mnuDeviceInfo:
                    oIntent = new Intent(this, typeof(DeviceInfoActivity));
                    StartActivity(oIntent);
                    return true;
                // Test scanner opens the capture activity with finger 2 and the allowed list
                // RI,LI; it is started without a request code, so OnActivityResult does not act on
                // it and no login follows.
                case Resource.Id.mnuTestScanner:
                    switch (m_oAppPreferences.getDeviceType())
                    {
                        case "Evolution":
                        case "Evolution G2":
                            oIntent = new Intent(this, typeof(ScannerCaptureIBActivity));
                            oIntent.PutExtra("URL", m_sURL);
                            oIntent.PutExtra("AllowedFingers", "RI,LI");
                            oIntent.PutExtra("FPFileNameWSQ", m_sFP1FileNameWSQ);
                            oIntent.PutExtra("FPFileNameBMP", m_sFP1FileNameBMP);
                            oIntent.PutExtra("Finger", 2.ToString());
                            StartActivity(oIntent);
                            break;
                        case "IdentiFI-45":
                            Common.makeAlert(this, Common.getAppName(this), "TODO - Unhandled DeviceType (MainActivity.TestScanner): " + m_oAppPreferences.getDeviceType());
                            break;
                        // Other device types only show an alert and no capture starts.
                        default:
                            Common.makeAlert(this, Common.getAppName(this), "Unhandled DeviceType (MainActivity.TestScanner): " + m_oAppPreferences.getDeviceType());
                            break;
                    }
                    return true;
                default:
                    // Unknown items fall back to the base handling.
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// ExportAttribute exposes the method to Java under this name, which lets an onClick
        /// setting in the layout reach it.
        /// </summary>
        [Java.Interop.ExportAttribute("btnEnrollFinger_Click")]
        public void btnEnrollFinger_Click(View view)
        {
            // Relies on m_sUsername, m_iUserFinger and m_oWSQ left by the login flow that showed
            // this button.
            showProgress(true);
            Common.setText(this, m_txtInstructions, "");
            // A new task is created per click because an AsyncTask instance can run only once.
            m_oEnrollFingerTask = new EnrollFingerTask(this);
            m_oEnrollFingerTask.Execute();
        }

        [Java.Interop.ExportAttribute("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {
            // Returns an empty Username with Result.Canceled so the caller sees no signed-in user.
            Intent intent = new Intent();
            intent.PutExtra("Username", string.Empty);
            this.SetResult(Result.Canceled, intent);
            this.Finish();
        }

        [Java.Interop.ExportAttribute("btnSignIn_Click")]
        public void btnSignIn_Click(View view)
        {
            int iRc = 0;
            // Re-read each time because the branch below and doLogin may have set it to false on
            // an earlier attempt.
            m_bRequireUserFinger = Intent.GetBooleanExtra("RequireUserFinger", false);
            // For these three usernames, trimmed and compared ignoring case, the finger step is
            // skipped and the password login runs.
            if (m_txtUsername.Text.ToString().Trim().Equals("TESTANOFP", StringComparison.OrdinalIgnoreCase) || m_txtUsername.Text.ToString().Trim().Equals("TESTBBNOFP", StringComparison.OrdinalIgnoreCase) || m_txtUsername.Text.ToString().Trim().Equals("TESTCCCNOFP", StringComparison.OrdinalIgnoreCase))
            {
                m_bRequireUserFinger = false;
            }
            // With a finger required the click only starts the capture; login resumes in
            // OnActivityResult.
            if (m_bRequireUserFinger == true)
            {
                Common.setText(this, m_txtInstructions, "");
                Common.setVisible(this, m_btnEnrollFinger, false);
                // The username is checked before capture so the scanner is not opened for an empty
                // name.
                if (string.IsNullOrEmpty(m_txtUsername.Text.ToString()))
                {
                    m_bClearError = true;
                    m_txtUsername.SetError("Username is required to login.", null);
                    m_txtUsername.RequestFocus();
                    return;
                }
                else
                {
                    // A nonzero code means an exception while preparing the capture; an
                    // unsupported device type returns 0 after its own alert.
                    iRc = doCaptureFP();
                    if (iRc != 0)
                    {
                        Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                    }
                }
                return;
            }
            else
            {
                attemptLogin();
            }
        }

        /// <summary>
        /// Starts the scanner capture activity for the saved logon finger and returns 0, or returns
        /// 1 with m_sLastError set if anything throws.
        /// </summary>
        private int doCaptureFP()
        {
            Intent oIntent;
            int iFinger;
            try
            {
                // The saved two-character label is turned into a finger number for the capture
                // activity; the finger actually used comes back in the Finger result extra.
                iFinger = Common.getFingerNumberByLabelTwoCharacter(m_oAppPreferences.getLogonFinger().ToString());
                switch (m_oAppPreferences.getDeviceType())
                {
                    case "Evolution":
                    case "Evolution G2":
                        oIntent = new Intent(this, typeof(ScannerCaptureIBActivity));
                        oIntent.PutExtra("URL", m_sURL);
                        oIntent.PutExtra("AllowedFingers", m_sUserAllowedFingers);
                        oIntent.PutExtra("FPFileNameWSQ", m_sFP1FileNameWSQ);
                        oIntent.PutExtra("FPFileNameBMP", m_sFP1FileNameBMP);
                        oIntent.PutExtra("Finger", iFinger.ToString());
                        // Started under ACTIVITYCAPTUREFP, so completion returns through
                        // OnActivityResult.
                        StartActivityForResult(oIntent, ACTIVITYCAPTUREFP);
                        break;
                    case "IdentiFI-45":
                        Common.makeAlert(this, Common.getAppName(this), "TODO - Unhandled DeviceType (MainActivity.TestScanner): " + m_oAppPreferences.getDeviceType());
                        break;
                    default:
                        Common.makeAlert(this, Common.getAppName(this), "Unhandled DeviceType (MainActivity.TestScanner): " + m_oAppPreferences.getDeviceType());
                        break;
                }

            }
            catch (Exception ex)
            {
                m_sLastError = "Error (doCaptureFP): " + ex.Message;
                return 1;
            }
            return 0;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            bool bCaptured = false;
            int iRc = 0;
            // Only results for the capture request code are acted on.
            if (requestCode == ACTIVITYCAPTUREFP)
            {
                // Canceling the scanner leaves the login screen open for another try.
                if (resultCode == Result.Canceled)
                {
                    return;
                }
                // Both extras are parsed directly, so any non-canceled capture result must carry
                // Captured as a bool string and Finger as an integer string, or the parse throws.
                bCaptured = bool.Parse(data.GetStringExtra("Captured"));
                m_iUserFinger = int.Parse(data.GetStringExtra("Finger"));
                // A completed capture without a print ends the whole login as canceled and returns
                // to the caller.
                if (!bCaptured)
                {
                    Intent intent = new Intent();
                    this.SetResult(Result.Canceled, intent);
                    this.Finish();
                    return;
                }
                // Loads the WSQ bytes into m_oWSQ for the tasks; a read failure shows the error
                // and stays on the screen.
                iRc = Common.readFile(m_sFP1FileNameWSQ, ref m_oWSQ, ref m_sLastError);
                if (iRc != 0)
                {
                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                    return;
                }
                // The username was already checked non-empty in btnSignIn_Click, so this normally
                // goes straight to the login task.
                attemptLogin();
                base.OnActivityResult(requestCode, resultCode, data);
                return;
            }
        }

        /// <summary>
        /// Validates the form, copies username and password into the fields the background task
        /// reads, and starts UserLoginTask; it returns at once while a login task is still running.
        /// </summary>
        public void attemptLogin()
        {
            if (m_oAuthTask != null)
            {
                return;
            }

            // Clears errors left by an earlier attempt before new checks may set them again.
            if (m_bClearError)
            {
                m_txtUsername.SetError(null, null);
                m_txtPassword.SetError(null, null);
                m_bClearError = false;
            }

            Common.setText(this, m_txtInstructions, "");
            // Writes the trimmed username back into the field so the value sent and the value
            // shown match.
            Common.setText(this, m_txtUsername, m_txtUsername.Text.ToString().Trim());
            m_sUsername = m_txtUsername.Text.ToString();
            m_sPassword = m_txtPassword.Text.ToString();

            bool cancel = false;
            View focusView = null;

            // Only the username is required here; an empty password is passed on as is.
            if (string.IsNullOrEmpty(m_sUsername))
            {
                m_bClearError = true;
                m_txtUsername.SetError("Username is required to login.", null);
                focusView = m_txtUsername;
                cancel = true;
            }

            if (cancel)
            {
                // There was an error; don't attempt login and focus the first
                // form field with an error.
                focusView.RequestFocus();
            }
            else
            {
                // Show a progress spinner, and kick off a background task to
                // perform the user login attempt.
                showProgress(true);
                m_oAuthTask = new UserLoginTask(this);
                m_oAuthTask.Execute();
            }
        }

        /// <summary>
        /// Runs the login off the UI thread and reports back through the activity's fields;
        /// RunInBackground returns 0 for success or 1 for failure, which picks the branch in
        /// OnPostExecute.
        /// </summary>
        public class UserLoginTask : AsyncTask<string, int, int>
        {
            private LoginActivity m_oActivity;
            public UserLoginTask(LoginActivity oActivity)
            {
                m_oActivity = oActivity;
            }

            protected override int RunInBackground(params string[] @params)
            {
                int iRc = 0;

                // Cleared up front so an enroll prompt from an earlier attempt does not carry
                // over.
                m_oActivity.m_bPromptToEnrollFinger = false;
                // Two fixed usernames succeed without contacting the service when the password
                // equals the username, ignoring case, and fail otherwise; no finger check or RFP
                // fetch runs for them.
                if (m_oActivity.m_sUsername.Equals("TRAIN", StringComparison.OrdinalIgnoreCase))
                {
                    if (m_oActivity.m_sPassword.Equals("TRAIN", StringComparison.OrdinalIgnoreCase))
                    {
                        return 0;
                    }
                    else
                    {
                        m_oActivity.m_sLoginError = "Invalid password.  Login failed.";
                        return 1;
                    }
                }
                else if (m_oActivity.m_sUsername.Equals("DWPCHANGEURL", StringComparison.OrdinalIgnoreCase))
                {
                    if (m_oActivity.m_sPassword.Equals("DWPCHANGEURL", StringComparison.OrdinalIgnoreCase))
                    {
                        return 0;
                    }
                    else
                    {
                        m_oActivity.m_sLoginError = "Invalid password.  Login failed.";
                        return 1;
                    }
                }

                // Every other username goes through doLogin; any nonzero code becomes 1 and its
                // message is copied into m_sLoginError for display.
                iRc = doLogin();
                if (iRc != 0)
                {
                    m_oActivity.m_sLoginError = m_oActivity.m_sLastError;
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Makes the service calls in order: password logon when the password is used,
            /// enrollment check and verification when a finger is required, then the RFP fetch when
            /// requested. It returns early with a nonzero code and m_sLastError set on failure; a 0
            /// return with m_bPromptToEnrollFinger set means stop and offer enrollment.
            /// </summary>
            private int doLogin()
            {
                FPS.clsFPS oFPS;
                bool bEnrolled = false;
                bool bVerified = false;
                int iRc = 0;

                // Each test username is cut to its leading characters before any service call,
                // e.g. TESTANOFP becomes TESTA with Substring(0, 5), and the finger steps are
                // turned off.
                if (m_oActivity.m_sUsername.Equals("TESTANOFP", StringComparison.OrdinalIgnoreCase))
                {
                    m_oActivity.m_sUsername = m_oActivity.m_sUsername.Substring(0, 5);
                    m_oActivity.m_bRequireUserFinger = false;
                }
                else if (m_oActivity.m_sUsername.Equals("TESTBBNOFP", StringComparison.OrdinalIgnoreCase))
                {
                    m_oActivity.m_sUsername = m_oActivity.m_sUsername.Substring(0, 6);
                    m_oActivity.m_bRequireUserFinger = false;
                }
                else if (m_oActivity.m_sUsername.Equals("TESTCCCNOFP", StringComparison.OrdinalIgnoreCase))
                {
                    m_oActivity.m_sUsername = m_oActivity.m_sUsername.Substring(0, 7);
                    m_oActivity.m_bRequireUserFinger = false;
                }

                // Reset so flags from an earlier attempt do not reach this result.
                m_oActivity.m_bWarning = false;
                m_oActivity.m_bPasswordExpired = false;
                m_oActivity.m_bPasswordExpireWarning = false;
                try
                {
                    oFPS = new FPS.clsFPS(m_oActivity.m_sURL, 0);
                    if ((m_oActivity.m_bNoPassword == false) && (m_oActivity.m_bPasswordForEnrollOnly == false))
                    {

                        // UserLogon fills m_bWarning and m_sWarningMsg through out parameters; a
                        // nonzero code is a failure whose text comes from LastError.
                        iRc = oFPS.UserLogon(m_oActivity.m_sUsername, m_oActivity.m_sPassword, out m_oActivity.m_bWarning, out m_oActivity.m_sWarningMsg);
                        if (iRc != 0)
                        {
                            m_oActivity.m_sLastError = oFPS.LastError();
                            // A failure whose text contains both PASSWORD and EXPIRED, in any
                            // case, does not stop the login; the caller is told to force a
                            // password change. Any other failure returns at once. The appended
                            // sentence follows the server text with no separator added.
                            m_oActivity.m_bPasswordExpired = (m_oActivity.m_sLastError.ToUpper().Contains("PASSWORD") && m_oActivity.m_sLastError.ToUpper().Contains("EXPIRED"));
                            if (m_oActivity.m_bPasswordExpired)
                            {
                                m_oActivity.m_sPasswordExpiredMsg = m_oActivity.m_sLastError + "You must change your password now.";
                            }
                            else
                            {
                                return iRc;
                            }
                        }
                        if (m_oActivity.m_bWarning)
                        {
                            // A warning mentioning PASSWORD and EXPIRE becomes an expire warning
                            // with a question appended, and the generic warning is cleared so the
                            // caller sees only one of the two.
                            m_oActivity.m_bPasswordExpireWarning = (m_oActivity.m_sWarningMsg.ToUpper().Contains("PASSWORD") && m_oActivity.m_sWarningMsg.ToUpper().Contains("EXPIRE"));
                            if (m_oActivity.m_bPasswordExpireWarning)
                            {
                                m_oActivity.m_sPasswordExpireWarningMsg = m_oActivity.m_sWarningMsg + "  Do you want to change your password now?";
                                m_oActivity.m_bWarning = false;
                                m_oActivity.m_sWarningMsg = "";
                            }
                        }
                    }

                    if (m_oActivity.m_bRequireUserFinger)
                    {
                        // The captured finger is checked first; only if it is not enrolled are all
                        // ten fingers queried.
                        iRc = oFPS.UserEnrollCheck(m_oActivity.m_sUsername, m_oActivity.m_iUserFinger, out bEnrolled);
                        if (iRc != 0)
                        {
                            m_oActivity.m_sLastError = oFPS.LastError();
                            return iRc;
                        }
                        if (!bEnrolled)
                        {
                            iRc = GetUserEnrolledFingers();
                            if (iRc != 0)
                            {
                                return iRc;
                            }
                            // Without enrollment rights the message depends on the count: zero
                            // enrolled fingers means no finger login is possible, otherwise
                            // another finger should be tried.
                            if (!m_oActivity.m_bAllowUserFingerEnroll)
                            {
                                if (m_oActivity.m_iNumUserEnrolledFingers == 0)
                                {
                                    m_oActivity.m_sLastError = "You do not have any fingers enrolled to login.  Login failed.";
                                    return 1;
                                }
                                else
                                {
                                    m_oActivity.m_sLastError = "That finger is not enrolled.  Try another finger.";
                                    return 1;
                                }
                            }
                            // With enrollment allowed, success is returned without verification;
                            // OnPostExecute sees m_bPromptToEnrollFinger and shows the Enroll
                            // Finger button instead of finishing.
                            if (m_oActivity.m_bAllowUserFingerEnroll)
                            {
                                m_oActivity.m_bPromptToEnrollFinger = true;
                                return 0;
                            }
                        }

                        // Verifies the captured WSQ bytes for the user's finger; a call error and
                        // a failed match are reported separately.
                        iRc = oFPS.UserVerifyAndCheck(m_oActivity.m_sUsername, m_oActivity.m_iUserFinger, m_oActivity.m_oWSQ, out bVerified);
                        if (iRc != 0)
                        {
                            m_oActivity.m_sLastError = oFPS.LastError();
                            return iRc;
                        }
                        if (!bVerified)
                        {
                            m_oActivity.m_sLastError = "User finger not verified.  Login failed.";
                            return 1;
                        }

                        // After a verified login, the finger just used becomes the default for the
                        // next capture, stored as its two-character label.
                        m_oActivity.m_oAppPreferences.putLogonFinger(Common.getFingerLabelTwoCharacter(m_oActivity.m_iUserFinger));
                    }

                    //RFP
                    if (m_oActivity.m_bRFP)
                    {
                        m_oActivity.m_sRFP = string.Empty;
                        // Requested with the saved device id and the username; the out parameter
                        // writes straight into m_sRFP for the result intent.
                        iRc = oFPS.RFPGetDU(m_oActivity.m_oAppPreferences.getDeviceId(), m_oActivity.m_sUsername, out m_oActivity.m_sRFP);
                        if (iRc != 0)
                        {
                            m_oActivity.m_sLastError = oFPS.LastError();
                            return iRc;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from the service calls, becomes return code 1
                    // with the message prefixed.
                    m_oActivity.m_sLastError = "Error (doLogin): " + ex.Message;
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Asks the service about each finger number from 1 to 10 and stores the enrolled ones
            /// and their count on the activity; the first failing call returns its code before the
            /// stored list and count are replaced.
            /// </summary>
            private int GetUserEnrolledFingers()
            {
                FPS.clsFPS oFPS;
                List<int> oEnrolledFingers;
                bool bEnrolled = false;
                int iRc = 0;

                try
                {
                    oFPS = new FPS.clsFPS(m_oActivity.m_sURL, 0);
                    oEnrolledFingers = new List<int>();
                    for (int i = 1; i <= 10; i++)
                    {
                        iRc = oFPS.UserEnrollCheck(m_oActivity.m_sUsername, i, out bEnrolled);
                        if (iRc != 0)
                        {
                            m_oActivity.m_sLastError = oFPS.LastError();
                            return iRc;
                        }
                        if (bEnrolled)
                        {
                            oEnrolledFingers.Add(i);
                        }
                    }
                    m_oActivity.m_iUserEnrolledFingers = new int[oEnrolledFingers.Count];
                    m_oActivity.m_iUserEnrolledFingers = oEnrolledFingers.ToArray();
                    m_oActivity.m_iNumUserEnrolledFingers = oEnrolledFingers.Count;
                }
                catch (Exception ex)
                {
                    m_oActivity.m_sLastError = "Error (GetUserEnrolledFingers): " + ex.Message;
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// Runs on the UI thread after the background work; clearing m_oAuthTask first lets
            /// attemptLogin start a new task.
            /// </summary>
            protected override void OnPostExecute(int result)
            {
                m_oActivity.m_oAuthTask = null;
                m_oActivity.showProgress(false);

                if (result == 0)
                {
                    // The screen stays open here; the next step is the user's click on Enroll
                    // Finger, which reuses the captured print and finger.
                    if (m_oActivity.m_bPromptToEnrollFinger)
                    {
                        // When the password is needed only for enrollment, the hidden password
                        // field is shown now, since EnrollFingerTask logs on with it.
                        if (m_oActivity.m_bPasswordForEnrollOnly)
                        {
                            Common.setText(m_oActivity, m_oActivity.m_txtInstructions, "This finger is not enrolled.  Enter your password and click 'Enroll Finger' to enroll now.");
                            Common.setVisible(m_oActivity, m_oActivity.m_txtPassword, true);
                        }
                        else
                        {
                            Common.setText(m_oActivity, m_oActivity.m_txtInstructions, "This finger is not enrolled.  Click 'Enroll Finger' to enroll now.");
                        }
                        Common.setVisible(m_oActivity, m_oActivity.m_txtInstructions, true);
                        Common.setVisible(m_oActivity, m_oActivity.m_btnEnrollFinger, true);
                        return;
                    }

                    // The username saved and returned is the one doLogin may have shortened.
                    if (m_oActivity.m_bRememberLastUsername)
                    {
                        m_oActivity.m_oAppPreferences.putLastUsername(m_oActivity.m_sUsername);
                    }

                    // The caller reads the expiry and warning values from these extras; RFP is
                    // added only when it was requested.
                    Intent intent = new Intent();
                    intent.PutExtra("Username", m_oActivity.m_sUsername);
                    if (m_oActivity.m_bRFP)
                    {
                        intent.PutExtra("RFP", m_oActivity.m_sRFP);
                    }
                    intent.PutExtra("PasswordExpired", m_oActivity.m_bPasswordExpired);
                    intent.PutExtra("PasswordExpiredMsg", m_oActivity.m_sPasswordExpiredMsg);
                    intent.PutExtra("PasswordExpireWarning", m_oActivity.m_bPasswordExpireWarning);
                    intent.PutExtra("PasswordExpireWarningMsg", m_oActivity.m_sPasswordExpireWarningMsg);
                    intent.PutExtra("Warning", m_oActivity.m_bWarning);
                    intent.PutExtra("WarningMsg", m_oActivity.m_sWarningMsg);
                    if (m_oActivity.m_bNewDeviceId)
                    {
                        intent.PutExtra("NewDeviceId", m_oActivity.m_bNewDeviceId);
                        intent.PutExtra("DeviceId", m_oActivity.m_sNewDeviceId);
                    }
                    m_oActivity.SetResult(Result.Ok, intent);
                    m_oActivity.Finish();
                }
                else
                {
                    // With a visible password field the error is attached to it and the field is
                    // cleared for retyping; otherwise the message goes to the instructions text
                    // and a long toast.
                    if (!m_oActivity.m_bNoPassword && !m_oActivity.m_bPasswordForEnrollOnly)
                    {
                        m_oActivity.m_bClearError = true;
                        m_oActivity.m_txtPassword.SetError(m_oActivity.m_sLoginError, null);
                        Common.setText(m_oActivity, m_oActivity.m_txtPassword, "");
                        m_oActivity.m_txtPassword.RequestFocus();
                    }
                    else
                    {
                        Common.setText(m_oActivity, m_oActivity.m_txtInstructions, m_oActivity.m_sLoginError);
                        Common.setVisible(m_oActivity, m_oActivity.m_txtInstructions, true);
                        Common.makeToast(m_oActivity, m_oActivity.m_sLoginError, ToastLength.Long);
                    }
                }
            }

            /// <summary>
            /// A canceled task releases the guard and restores the form so another attempt can
            /// start.
            /// </summary>
            protected override void OnCancelled()
            {
                m_oActivity.m_oAuthTask = null;
                m_oActivity.showProgress(false);
            }
        }

        /// <summary>
        /// Enrolls the previously captured print for the current user in the background, then
        /// finishes the activity with the same result extras as a login.
        /// </summary>
        public class EnrollFingerTask : AsyncTask<string, int, int>
        {
            private LoginActivity m_oActivity;

            public EnrollFingerTask(LoginActivity oActivity)
            {
                m_oActivity = oActivity;
            }

            protected override int RunInBackground(params string[] @params)
            {
                int iRc = 0;
                iRc = doEnrollFinger();
                if (iRc != 0)
                {
                    m_oActivity.m_sLoginError = m_oActivity.m_sLastError;
                    return 1;
                }
                return 0;
            }

            /// <summary>
            /// When PasswordForEnrollOnly is set it first logs on with the password now typed,
            /// using the same expiry and warning rules as doLogin; then it calls UserEnroll with
            /// the finger and WSQ bytes from the last capture. Returns 0 or a nonzero code with
            /// m_sLastError set.
            /// </summary>
            private int doEnrollFinger()
            {
                FPS.clsFPS oFPS;
                int iRc = 0;

                try
                {
                    oFPS = new FPS.clsFPS(m_oActivity.m_sURL, 0);

                    if (m_oActivity.m_bPasswordForEnrollOnly)
                    {
                        // m_sPassword was taken while the field was still hidden, so the text
                        // typed since then is read here.
                        m_oActivity.m_sPassword = m_oActivity.m_txtPassword.Text.ToString();
                        iRc = oFPS.UserLogon(m_oActivity.m_sUsername, m_oActivity.m_sPassword, out m_oActivity.m_bWarning, out m_oActivity.m_sWarningMsg);
                        if (iRc != 0)
                        {
                            m_oActivity.m_sLastError = oFPS.LastError();
                            m_oActivity.m_bPasswordExpired = (m_oActivity.m_sLastError.ToUpper().Contains("PASSWORD") && m_oActivity.m_sLastError.ToUpper().Contains("EXPIRED"));
                            if (m_oActivity.m_bPasswordExpired)
                            {
                                m_oActivity.m_sPasswordExpiredMsg = m_oActivity.m_sLastError + "You must change your password now.";
                            }
                            else
                            {
                                return iRc;
                            }
                        }
                        if (m_oActivity.m_bWarning)
                        {
                            m_oActivity.m_bPasswordExpireWarning = (m_oActivity.m_sWarningMsg.ToUpper().Contains("PASSWORD") && m_oActivity.m_sWarningMsg.ToUpper().Contains("EXPIRE"));
                            if (m_oActivity.m_bPasswordExpireWarning)
                            {
                                m_oActivity.m_sPasswordExpireWarningMsg = m_oActivity.m_sWarningMsg + "  Do you want to change your password now?";
                                m_oActivity.m_bWarning = false;
                                m_oActivity.m_sWarningMsg = "";
                            }
                        }
                    }

                    // Enrollment uses the finger and print from the capture that the login task
                    // found unenrolled.
                    iRc = oFPS.UserEnroll(m_oActivity.m_sUsername, m_oActivity.m_iUserFinger, m_oActivity.m_oWSQ);
                    if (iRc != 0)
                    {
                        m_oActivity.m_sLastError = oFPS.LastError();
                        return iRc;
                    }
                }
                catch (Exception ex)
                {
                    m_oActivity.m_sLastError = "Error (doEnrollFinger): " + ex.Message;
                    return 1;
                }

                return 0;
            }

            /// <summary>
            /// On success the activity finishes with Result.Ok like a login; the RFP extra is not
            /// added on this path.
            /// </summary>
            protected override void OnPostExecute(int result)
            {
                m_oActivity.m_oEnrollFingerTask = null;
                m_oActivity.showProgress(false);

                if (result == 0)
                {
                    Common.makeToast(m_oActivity, "Finger is now enrolled for logging in.", ToastLength.Short);
                    if (m_oActivity.m_bRememberLastUsername)
                    {
                        m_oActivity.m_oAppPreferences.putLastUsername(m_oActivity.m_sUsername);
                    }
                    Intent intent = new Intent();
                    intent.PutExtra("Username", m_oActivity.m_sUsername);
                    intent.PutExtra("PasswordExpired", m_oActivity.m_bPasswordExpired);
                    intent.PutExtra("PasswordExpiredMsg", m_oActivity.m_sPasswordExpiredMsg);
                    intent.PutExtra("PasswordExpireWarning", m_oActivity.m_bPasswordExpireWarning);
                    intent.PutExtra("PasswordExpireWarningMsg", m_oActivity.m_sPasswordExpireWarningMsg);
                    intent.PutExtra("Warning", m_oActivity.m_bWarning);
                    intent.PutExtra("WarningMsg", m_oActivity.m_sWarningMsg);
                    if (m_oActivity.m_bNewDeviceId)
                    {
                        intent.PutExtra("NewDeviceId", m_oActivity.m_bNewDeviceId);
                        intent.PutExtra("DeviceId", m_oActivity.m_sNewDeviceId);
                    }
                    m_oActivity.SetResult(Result.Ok, intent);
                    m_oActivity.Finish();
                }
                else
                {
                    // Only NoPassword decides where the error goes, so with PasswordForEnrollOnly
                    // the error lands on the now-visible password field.
                    if (!m_oActivity.m_bNoPassword)
                    {
                        m_oActivity.m_bClearError = true;
                        m_oActivity.m_txtPassword.SetError(m_oActivity.m_sLoginError, null);
                        Common.setText(m_oActivity, m_oActivity.m_txtPassword, "");
                        m_oActivity.m_txtPassword.RequestFocus();
                    }
                    else
                    {
                        Common.setText(m_oActivity, m_oActivity.m_txtInstructions, m_oActivity.m_sLoginError);
                        Common.setVisible(m_oActivity, m_oActivity.m_txtInstructions, true);
                        Common.makeToast(m_oActivity, m_oActivity.m_sLoginError, ToastLength.Long);
                    }
                }
            }

            protected override void OnCancelled()
            {
                // A canceled task releases its reference and restores the form.
                m_oActivity.m_oEnrollFingerTask = null;
                m_oActivity.showProgress(false);
            }
        }

        /// <summary>
        /// Cross-fades the status view and the form over the system's short animation time. Both
        /// views are made visible before fading so either can fade in, and OnAnimationEnd later
        /// hides whichever one faded out, based on m_bShow.
        /// </summary>
        private void showProgress(bool bShow)
        {
            int iAnimTime = (int)Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);
            // Stored for OnAnimationEnd, which runs after this method has returned.
            m_bShow = bShow;

            Common.setVisible(this, m_oLoginStatusView, true);
            m_oLoginStatusView.Animate()
               .SetDuration(iAnimTime)
               .Alpha(bShow ? 1 : 0)
               .SetListener(this);

            Common.setVisible(this, m_oLoginFormView, true);
            // The activity listens to both animations, so OnAnimationEnd runs twice per call; both
            // runs apply the same visibility.
            m_oLoginFormView.Animate()
               .SetDuration(iAnimTime)
               .Alpha(bShow ? 0 : 1)
               .SetListener(this);
        }

        /// <summary>
        /// Required by IAnimatorListener; nothing happens on start, repeat or cancel.
        /// </summary>
        public void OnAnimationStart(Animator animation)
        {
        }

        public void OnAnimationRepeat(Animator animation)
        {
        }

        public void OnAnimationCancel(Animator animation)
        {
        }

        /// <summary>
        /// Applies the final visibility after a fade: m_bShow true leaves only the status view
        /// shown, false leaves only the form.
        /// </summary>
        public void OnAnimationEnd(Animator animation)
        {
            Common.setVisible(this, m_oLoginStatusView, m_bShow);
            Common.setVisible(this, m_oLoginFormView, !m_bShow);
        }
    }
}
