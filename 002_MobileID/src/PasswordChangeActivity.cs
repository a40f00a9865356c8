/*
 * Collects a username, the old password and the new password typed twice, and checks them on the
 * UI thread. It then runs the change on an AsyncTask that calls clsFPS.ChangePassword against the
 * URL passed in the starting Intent. The nested task reads the activity's fields directly and
 * writes error text back into m_sLastError and m_sChangePasswordError, so those fields are state
 * shared between the two threads. On success the activity returns Result.Ok with the username and
 * a PasswordChanged flag; Cancel or the Up button returns Result.Canceled. showProgress
 * cross-fades between the form and the status view, and the final visibility is set when the fade
 * ends.
 */
using System;
using System.Timers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Net;
using Android.Views.InputMethods;
using Android.Telephony;
using Android.Database;
using Android.Provider;

using FPS;


using Java.Interop;
using Java.Util;
using Java.Lang;
using Java.IO;

namespace MobileID
{
    [Activity (Label = "PasswordChangeActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PasswordChangeActivity : Activity, Android.Animation.Animator.IAnimatorListener
    {
        string m_sURL = "";
        string m_sUsername = "";
        string m_sOldPassword = "";
        string m_sNewPassword = "";
        string m_sNewPasswordConfirm = "";
        string m_sLastError = "";
        string m_sChangePasswordError = "";
        /// <summary>
        /// Holds a task only while a change is running. doChangePassword returns early while it is
        /// set, so a second OK tap or Done key cannot start a second task. OnPostExecute and
        /// OnCancelled set it back to null.
        /// </summary>
        ChangePasswordTask m_oChangePasswordTask = null;
        /// <summary>
        /// Holds the target state of the current fade. OnAnimationEnd reads it to decide which view
        /// stays visible, so it must be set before the animations start.
        /// </summary>
        bool m_bShow = false;

        // UI references.
        View m_oFormView;
        View m_oStatusView;
        TextView m_oStatusMessageView;
        EditText m_txtUsername;
        EditText m_txtOldPassword;
        EditText m_txtNewPassword;
        EditText m_txtNewPasswordConfirm;
        /// <summary>
        /// Set whenever an error is placed on a field, so the next attempt clears the errors on all
        /// four fields first.
        /// </summary>
        bool m_bClearError = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
 
            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            
            SetContentView(Resource.Layout.activity_pasword_change);
            // The URL is handed to clsFPS by the background task. The username only prefills the
            // form.
            m_sURL = Intent.GetStringExtra("URL");
            m_sUsername = Intent.GetStringExtra("Username");

            // Set up the password change form.
            m_oFormView = FindViewById(Resource.Id.layout_form);
            m_oStatusView = FindViewById(Resource.Id.layout_status);
            m_oStatusMessageView = (TextView)FindViewById(Resource.Id.status_message);
            m_txtUsername = (EditText)FindViewById(Resource.Id.txtUsername);
            m_txtOldPassword = (EditText)FindViewById(Resource.Id.txtOldPassword);
            m_txtNewPassword = (EditText)FindViewById(Resource.Id.txtNewPassword);
            m_txtNewPasswordConfirm = (EditText)FindViewById(Resource.Id.txtNewPasswordConfirm);
            // Pressing Done on the last field submits the form the same way the OK button does.
            m_txtNewPasswordConfirm.EditorAction += HandleEditorAction;

            Common.setText(this, m_txtUsername, m_sUsername);
        }

        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        { 
            // Only Done is consumed; other actions stay unhandled so their default processing
            // still runs.
            e.Handled = false;
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                btnOK_Click(null);
                e.Handled = true;
            }
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            int iId = item.ItemId;
            if (iId == Android.Resource.Id.Home)
            {
                // Up is treated as Cancel, so the caller receives Result.Canceled.
                btnCancel_Click(null);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }


        [Export("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {
            Intent oResult = new Intent();
            SetResult(Result.Canceled, oResult);
            Finish();
        }
	
        [Export("btnOK_Click")]
        public void btnOK_Click(View view)
        {
            int iStatus = 0;

            try
            {
                iStatus = doChangePassword();
                if (iStatus != 0)
                {
                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from validation or from starting the task end up here and are shown
                // in an alert prefixed with the method tag.
                m_sLastError = "Error (btnOK): " + ex.Message;
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
            }
        }


        public int doChangePassword()
        {
            // Prevents a second concurrent request while one is in flight.
            if (m_oChangePasswordTask != null)
            {
                return 0;
            }

            // Reset errors.
            if (m_bClearError)
            {
                m_txtUsername.SetError(null, null);
                m_txtOldPassword.SetError(null, null);
                m_txtNewPassword.SetError(null, null);
                m_txtNewPasswordConfirm.SetError(null, null);
                m_bClearError = false;
            }

            // Store values at the time of the change attempt.
            m_sUsername = m_txtUsername.Text.ToString();
            m_sOldPassword = m_txtOldPassword.Text.ToString();
            m_sNewPassword = m_txtNewPassword.Text.ToString();
            m_sNewPasswordConfirm = m_txtNewPasswordConfirm.Text.ToString();

            bool cancel = false;
            View focusView = null;

            // The checks run in order and stop at the first failure; the old password is not
            // checked here. For example, username "jdoe", new "abc" and confirm "abd" reach the
            // mismatch branch, which empties both new-password fields and focuses the first.
            if (string.IsNullOrEmpty(m_sUsername))
            {
                m_bClearError = true;
                m_txtUsername.SetError("Username is required to change password.", null);
                focusView = m_txtUsername;
                cancel = true;
            }
            else if (string.IsNullOrEmpty(m_sNewPassword))
            {
                // Error
                m_bClearError = true;
                m_txtNewPassword.SetError("New password cannot be blank.", null);
                focusView = m_txtNewPassword;
                cancel = true;
            }
            else if (!m_sNewPassword.Equals(m_sNewPasswordConfirm))
            {
                // Error
                m_bClearError = true;
                m_txtNewPassword.SetError("Passwords entered do not match.", null);
                focusView = m_txtNewPassword;
                Common.setText(this, m_txtNewPassword, "");
                Common.setText(this, m_txtNewPasswordConfirm, "");
                cancel = true;
            }

            // Every failing branch sets focusView, so it is non-null whenever cancel is true.
            if (cancel)
            {
                // There was an error; don't attempt to change password.
                focusView.RequestFocus();
            }
            else
            {
                // Show a progress spinner, and kick off a background task to perform the password change.
                showProgress(true);
                // An AsyncTask can execute only once, so each attempt creates a new task.
                m_oChangePasswordTask = new ChangePasswordTask(this);
                m_oChangePasswordTask.Execute();
            }
            return 0;
        }

        void showProgress(bool bShow)
        {
            // Animate(On some devices, the view may not be rendered properly until the next Measure / Layout pass)  
            int iShortAnimTimePAID = Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);  
            m_bShow = bShow;

            // Both views are made visible before fading so both directions of the cross-fade can
            // be seen. OnAnimationEnd then hides whichever view faded out.
            Common.setVisible(this, m_oStatusView, true);  
            // Both animators share this listener, so OnAnimationEnd runs once per view; both calls
            // apply the same visibility.
            m_oStatusView.Animate().SetDuration(iShortAnimTimePAID).Alpha(bShow ? 1 : 0).SetListener(this);

            Common.setVisible(this, m_oFormView, true);  
            m_oFormView.Animate().SetDuration(iShortAnimTimePAID).Alpha(bShow ? 0 : 1).SetListener(this);
        }

        #region IAnimatorListener
        public void OnAnimationStart(Android.Animation.Animator animation) { }
        public void OnAnimationRepeat(Android.Animation.Animator animation) {}
        public void OnAnimationCancel(Android.Animation.Animator animation) {}
        public void OnAnimationEnd(Android.Animation.Animator animation)
        {
            Common.setVisible(this, m_oStatusView, m_bShow);  
            Common.setVisible(this, m_oFormView, !m_bShow);  
        }
        #endregion IAnimatorListener

        #region ChangePasswordTask : AsyncTask<string, int, int>
        public class ChangePasswordTask : AsyncTask<string, int, int>
        {
            PasswordChangeActivity m_oActivity;

            public ChangePasswordTask(PasswordChangeActivity oActivity)
            {
                m_oActivity = oActivity;
            }

            /// <summary>
            /// Runs on a background thread, and the params are ignored. A non-zero result from the
            /// helper is reduced to 1, and the error text is copied for OnPostExecute to show.
            /// </summary>
            protected override int RunInBackground(params string[] @params)
            {
                int iStatus = 0;
                iStatus = doChangePassword();
                if (iStatus != 0)
                {
                    m_oActivity.m_sChangePasswordError = m_oActivity.m_sLastError;
                    return 1;
                }

                return 0;
            }

            /// <summary>
            /// Builds a new clsFPS for each attempt. A non-zero status stores the library's
            /// LastError text and is passed through. An exception stores its message and returns 1.
            /// </summary>
            private int doChangePassword()
            {
                clsFPS oFPS;
                int iStatus = 0;

                try
                {
                    oFPS = new clsFPS(m_oActivity.m_sURL, 0);
                    iStatus = oFPS.ChangePassword(m_oActivity.m_sUsername, m_oActivity.m_sOldPassword, m_oActivity.m_sNewPassword);
                    if (iStatus != 0)
                    {
                        m_oActivity.m_sLastError = oFPS.LastError();
                        return iStatus;
                    }
                }
                catch (System.Exception ex)
                {
                    m_oActivity.m_sLastError = "Error (doChangePassword): " + ex.Message;
                    return 1;
                }

                return 0;
            }


            // after the RunInBackground finishes, this will be called on the UI thread
            protected override void OnPostExecute(int result)
            {
                // Clearing the task first lets the user retry after a failure.
                m_oActivity.m_oChangePasswordTask = null;
                m_oActivity.showProgress(false);

                if (result == 0)
                {
                    Intent oResult = new Intent();
                    oResult.PutExtra("Username", m_oActivity.m_sUsername);
                    oResult.PutExtra("PasswordChanged", true);
                    m_oActivity.SetResult(Result.Ok, oResult);
                    m_oActivity.Finish();
                }
                else
                {
                    // A failed change shows the error on the old-password field, empties all three
                    // password fields and puts focus back on the old password.
                    m_oActivity.m_bClearError = true;
                    m_oActivity.m_txtOldPassword.SetError(m_oActivity.m_sChangePasswordError, null);
                    Common.setText(m_oActivity, m_oActivity.m_txtOldPassword, "");
                    Common.setText(m_oActivity, m_oActivity.m_txtNewPassword, "");
                    Common.setText(m_oActivity, m_oActivity.m_txtNewPasswordConfirm, "");
                    m_oActivity.m_txtOldPassword.RequestFocus();
                }
            }

            protected override void OnCancelled()
            {
                // A cancelled task also clears the guard and restores the form, without setting a
                // result.
                m_oActivity.m_oChangePasswordTask = null;
                m_oActivity.showProgress(false);
            }
        }
        #endregion ChangePasswordTask : AsyncTask<string, int, int>
    }
}
