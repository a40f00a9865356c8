/*
 * Checks for an application update before initialization and then starts InitTask. The background
 * step requires a device serial and checks only when a network is connected; checkForUpdate sets
 * the newest version to 0. OnPostExecute compares that version with the installed version code.
 * When it is higher, OnPostExecute opens PromptUser, and the flow continues in OnActivityResult
 * under ACTIVITYMUUPDATE; otherwise it starts InitTask directly.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Net;
using System;
using Java.Util;
using Scanner = Java.Util.Scanner;
using Android.Provider;
using Android.Content.PM;
using MU;

namespace MobileID
{
    public partial class MainActivity : ListActivity
    {
        public class MUTask : AsyncTask<string, int, int>
        {
            MainActivity m_oActivity;
            /// <summary>
            /// Newest version found by checkForUpdate, compared with the installed package version
            /// code.
            /// </summary>
            int m_iNewVersion;
            string m_sInstallerURL = "";
            /// <summary>
            /// Passed to PromptUser and copied to m_bMUUpdateRequired, which decides in
            /// OnActivityResult whether declining the update closes the app.
            /// </summary>
            bool m_bRequired;

            public MUTask( MainActivity oActivity )
            {
                m_oActivity = oActivity;
            }

            protected override int RunInBackground( params string[] @params )
            {
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                if( string.IsNullOrEmpty( m_oActivity.m_sDeviceSerialNumber ) )
                {
                    m_oActivity.m_sLastError = "Empty serial number returned from fingerprint device.";
                    return Common.ERROR_CODE_GENERAL;
                }
                // Without a network the update check is skipped and the task still succeeds, so
                // initialization goes ahead and reports the network problem itself.
                if( Common.IsNetworkConnected( m_oActivity ) )
                {
                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "Checking for update ...");
                    iRetVal = checkForUpdate();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            private int checkForUpdate()
            {
                try
                {
                    m_iNewVersion = 0;
                }
                catch( System.Exception e )
                {
                    m_oActivity.m_sLastError = "Error (checkForUpdate): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            protected override void OnPostExecute( int result )
            {
                m_oActivity.m_oMUTask = null;
                // An error is only shown as a toast. The version comparison and the InitTask start
                // below still run.
                if( result != Common.ERROR_CODE_SUCCESS)
                {
                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "");	
                    Common.makeToast( m_oActivity, m_oActivity.m_sLastError, ToastLength.Short );
                }
                // With m_iNewVersion at 0, no positive installed version code is lower, so this
                // branch is skipped and InitTask starts.
                if( m_iNewVersion > m_oActivity.PackageManager.GetPackageInfo(m_oActivity.PackageName, 0).VersionCode)
                {
                    m_oActivity.m_bMUUpdateRequired = m_bRequired;

                    Intent intent = new Intent( m_oActivity, typeof( PromptUser ) );
                    intent.PutExtra("AppName", Common.getAppName( m_oActivity ) );
                    intent.PutExtra("MUAppName", "Android.MobileID");
                    intent.PutExtra("Version", m_oActivity.PackageManager.GetPackageInfo( m_oActivity.PackageName, 0 ).VersionCode );
                    intent.PutExtra("InstallerURL", m_sInstallerURL );
                    intent.PutExtra("NewVersion", m_iNewVersion );
                    intent.PutExtra("Required", m_bRequired );
                    m_oActivity.StartActivityForResult(intent, MainActivity.ACTIVITYMUUPDATE );
                    return;
                }

                // Startup continues here when no update is offered. With an update,
                // OnActivityResult starts InitTask instead.
                m_oActivity.m_oInitTask = new MainActivity.InitTask( m_oActivity );
                m_oActivity.m_oInitTask.Execute();
            }

            protected override void OnCancelled()
            {
                m_oActivity.m_oMUTask = null;
                Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "");
            }
        }
    }
}
