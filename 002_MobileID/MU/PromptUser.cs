/*
 * Shows an update offer built from the launching intent's extras and reports the user's choice
 * back to the starting activity through SetResult. Update opens the installer URL with a view
 * intent and finishes with Ok and an "Updated" extra. Cancel and the action bar's up button both
 * finish with Canceled and no extras.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Java.Interop;

namespace MU
{
    /// <summary>
    /// Update prompt. It tells which version is installed and which is offered; Update hands the
    /// installer URL to the system and returns Updated, Cancel returns Canceled and the caller
    /// decides whether the app may go on (Required).
    /// </summary>
    [Activity (Label = "PromptUser", Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PromptUser : Activity
    {
        string m_sInstallerURL = "";
        string m_sLastError = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Intent.GetStringExtra("AppName");
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_prompt_user);
            m_sInstallerURL = Intent.GetStringExtra("InstallerURL");

            // Missing extras fall back to 0 for the versions and an empty string for the name,
            // giving text such as "Version 5 of X is available (installed: 4)."
            string sText = "Version " + Intent.GetIntExtra("NewVersion", 0) + " of " + Intent.GetStringExtra("AppName") + " is available (installed: " + Intent.GetIntExtra("Version", 0) + ").";
            if (Intent.GetBooleanExtra("Required", false))
                sText += System.Environment.NewLine + "This update is required.";
            ((TextView)FindViewById(Resource.Id.txtInstructions)).Text = sText;
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            int iId = item.ItemId;
            if (iId == Android.Resource.Id.Home)
            {
                // Up navigation is handled as Cancel, so the caller gets a Canceled result either
                // way.
                btnCancel_Click(null);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Export lets the layout's onClick attribute reach this method by name.
        /// </summary>
        [Export("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {
            Intent oResult = new Intent();
            SetResult(Result.Canceled, oResult);
            Finish();
        }

        [Export("btnUpdate_Click")]
        public void btnUpdate_Click(View view)
        {
            try
            {
                // If the URL cannot be opened, the exception is shown as a toast and the prompt
                // stays open with no result set.
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(m_sInstallerURL)));
            }
            catch (System.Exception ex)
            {
                m_sLastError = "Error (btnUpdate): " + ex.Message;
                Toast.MakeText(this, m_sLastError, ToastLength.Long).Show();
                return;
            }

            Intent oResult = new Intent();
            oResult.PutExtra("Updated", true);
            SetResult(Result.Ok, oResult);
            Finish();
        }
    }
}
