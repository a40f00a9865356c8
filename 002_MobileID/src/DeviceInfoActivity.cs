/*
 * Fills a read-only screen with labelled text lines once, in OnCreate, and closes on OK or the up
 * arrow. doShowDeviceInfo gathers each value from AppPreferences, the TelephonyManager, the
 * scanner SDK and the package manager, and writes it through Common.setText. An exception stops
 * the remaining lines, and its message is shown in an alert through m_sLastError.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Android.Views;
using Android.Widget;

using Java.Interop;

namespace MobileID
{
    /// <summary>
    /// Read-only screen opened from the main and login menus. Everything shown is read when the
    /// screen opens: the stored settings, the phone itself, the scanner SDK and the manifest.
    /// </summary>
    [Activity (Label = "DeviceInfoActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class DeviceInfoActivity : Activity
    {
        /// <summary>
        /// This is created in OnCreate before doShowDeviceInfo runs, which reads it for the
        /// machine, scanner serial and URL lines.
        /// </summary>
        AppPreferences m_oAppPreferences = null;
        /// <summary>
        /// This holds the message of the failure. It is set only on the path where doShowDeviceInfo
        /// returns ERROR_CODE_GENERAL, and OnCreate then shows it.
        /// </summary>
        string m_sLastError = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_device_info);
            m_oAppPreferences = new AppPreferences(this);

            int iRetVal = doShowDeviceInfo();
            if (iRetVal != Common.ERROR_CODE_SUCCESS)
            {
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
            }
        }

        private int doShowDeviceInfo()
        {
            try
            {
                string sSIM = "";
                TelephonyManager oTelephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
                // A null manager leaves the SIM line empty. If reading the serial throws, the
                // catch ends the method before any line is written, so the whole screen stays at
                // its layout text.
                if (oTelephonyManager != null)
                {
                    sSIM = oTelephonyManager.SimSerialNumber;
                }

                // Lines are written in this order. An exception part of the way through leaves the
                // earlier lines filled and the later ones at their layout text.
                Common.setText(this, FindViewById(Resource.Id.txtPhoneMachineName), "Machine Name: " + m_oAppPreferences.getMachine());
                Common.setText(this, FindViewById(Resource.Id.txtPhoneSerialNumber), "Phone Serial Number: " + Common.getTelephonyDeviceId(this));
                Common.setText(this, FindViewById(Resource.Id.txtPhoneSIM), "SIM: " + sSIM);
                Common.setText(this, FindViewById(Resource.Id.txtScannerSerialNumber), "Scanner Serial Number: " + m_oAppPreferences.getDeviceId());
                Common.setText(this, FindViewById(Resource.Id.txtScannerSDK), "Scanner SDK: " + getScannerSDKVersion());
                // GetPackageInfo with flags 0 reads only the basic package data, which is enough
                // for VersionName.
                Common.setText(this, FindViewById(Resource.Id.txtDeviceInfoAppVersion), "App Version: " + PackageManager.GetPackageInfo(PackageName, 0).VersionName);
                Common.setText(this, FindViewById(Resource.Id.txtDeviceInfoURL), "URL: " + m_oAppPreferences.getURL());
            }
            catch (System.Exception ex)
            {
                m_sLastError = "Error (doShowDeviceInfo): " + ex.Message;
                return Common.ERROR_CODE_GENERAL;
            }

            return Common.ERROR_CODE_SUCCESS;
        }

        /// <summary>
        /// The version the scanner SDK reports; an empty string when it cannot be read.
        /// </summary>
        private string getScannerSDKVersion()
        {
            try
            {
                // The SDK instance is fetched only for its version string. Its exceptions are
                // caught here, so they cannot stop the other lines.
                return Com.Quarobex.Ibscanultimate.IBScan.GetInstance(this).SdkVersion;
            }
            catch (System.Exception ex)
            {
                Common.logMsg("Error (getScannerSDKVersion): " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// The up arrow acts like OK and simply finishes, because this screen returns no result.
        /// </summary>
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            int iId = item.ItemId;
            if (iId == Android.Resource.Id.Home)
            {
                btnOK_Click(null);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        [Export("btnOK_Click")]
        public void btnOK_Click(View view)
        {
            Finish();
        }
    }
}
