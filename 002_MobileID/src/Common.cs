/*
 * Static helpers used across the activities. getAppName picks a title from the stored preferences.
 * The set and make methods push view updates, dialogs and toasts onto an activity's UI thread and
 * log failures instead of throwing. The file and asset readers report errors through a return code
 * plus a ref message string. The rest cover bitmap downscaling, two-letter finger labels, phone
 * and network queries, vibration, sound and debug logging under one tag, and no method keeps state
 * beyond the read-only label table and that tag.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Telephony;
using Android.Views;
using Android.Widget;

namespace MobileID
{
    //============================================================================================================================
    /// <summary>
    /// Helpers shared by every screen. The view setters and the alert/toast makers go through the
    /// activity's UI thread, because the background tasks call them from worker threads.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// These are the return codes of readFile, writeFile and readAsset, which produce only
        /// these two values.
        /// </summary>
        public const int ERROR_CODE_SUCCESS = 0;
        public const int ERROR_CODE_GENERAL = 1;

        /// <summary>
        /// This is the tag on every logMsg line, so all of the helpers' log output can be filtered
        /// under one name.
        /// </summary>
        private static string m_sLogTag = "MobileID";

        // Finger position codes: RT..RL are 1..5, LT..LL are 6..10; the four-finger slaps are 13
        // (right) and 14 (left).
        private static string[] m_sFingerLabels = { "RT", "RI", "RM", "RR", "RL", "LT", "LI", "LM", "LR", "LL" };
        /// <summary>
        /// The slap codes lie outside 1..10, so the array lookup can never produce them, and both
        /// label methods test them first.
        /// </summary>
        private const int FINGER_RIGHT_SLAP = 13;
        private const int FINGER_LEFT_SLAP = 14;

        //============================================================================================================================
        /// <summary>
        /// The FR title in the FR view when one is set, else the app title, else app_name.
        /// </summary>
        public static string getAppName(Context oContext)
        {
            AppPreferences oAppPreferences;

            try
            {
                // A failure while reading the preferences or the resource drops to the fixed
                // fallback in the catch, so the method returns a string instead of throwing.
                oAppPreferences = new AppPreferences(oContext);
                // Example: with the FR view on and an empty FR name, control falls through to the
                // app title, and if that is empty too, the app_name resource is used.
                if (oAppPreferences.getFRView() && !string.IsNullOrEmpty(oAppPreferences.getFRAppName()))
                    return oAppPreferences.getFRAppName();
                if (!string.IsNullOrEmpty(oAppPreferences.getAppName()))
                    return oAppPreferences.getAppName();
                return oContext.GetString(Resource.String.app_name);
            }
            catch (Exception)
            {
                return "MobileID";
            }
        }

        //============================================================================================================================
        public static void setText(Activity oActivity, View oView, string sText)
        {
            // RunOnUiThread lets worker threads call this. oView must be a TextView or a subclass,
            // otherwise the cast throws inside the lambda and the error is only logged.
            oActivity.RunOnUiThread(() =>
            {
                try
                {
                    ((TextView)oView).Text = sText;
                }
                catch (Exception ex)
                {
                    logMsg("Error (Common.setText): " + ex.Message);
                }
            });
        }

        //============================================================================================================================
        public static void setVisible(Activity oActivity, View oView, bool bVisible)
        {
            oActivity.RunOnUiThread(() =>
            {
                try
                {
                    // Gone, rather than Invisible, makes a hidden view give up its layout space as
                    // well.
                    oView.Visibility = bVisible ? ViewStates.Visible : ViewStates.Gone;
                }
                catch (Exception ex)
                {
                    logMsg("Error (Common.setVisible): " + ex.Message);
                }
            });
        }

        //============================================================================================================================
        public static void setEnabled(Activity oActivity, View oView, bool bEnabled)
        {
            oActivity.RunOnUiThread(() =>
            {
                try
                {
                    oView.Enabled = bEnabled;
                }
                catch (Exception ex)
                {
                    logMsg("Error (Common.setEnabled): " + ex.Message);
                }
            });
        }

        //============================================================================================================================
        public static void setBitmap(Activity oActivity, ImageView oImageView, Bitmap oBitmap)
        {
            oActivity.RunOnUiThread(() =>
            {
                try
                {
                    oImageView.SetImageBitmap(oBitmap);
                }
                catch (Exception ex)
                {
                    logMsg("Error (Common.setBitmap): " + ex.Message);
                }
            });
        }

        //============================================================================================================================
        public static void makeAlert(Activity oActivity, string sTitle, string sText)
        {
            oActivity.RunOnUiThread(() =>
            {
                try
                {
                    // The builder takes the activity as its context, so the dialog belongs to that
                    // activity. The OK button's empty handler just lets the dialog close.
                    AlertDialog.Builder oAlert = new AlertDialog.Builder(oActivity);
                    oAlert.SetTitle(sTitle);
                    oAlert.SetMessage(sText);
                    oAlert.SetPositiveButton("OK", (senderAlert, args) => { });
                    oAlert.Show();
                }
                catch (Exception ex)
                {
                    logMsg("Error (Common.makeAlert): " + ex.Message);
                }
            });
        }

        //============================================================================================================================
        public static void makeToast(Activity oActivity, string sText, ToastLength oLength)
        {
            oActivity.RunOnUiThread(() =>
            {
                try
                {
                    Toast.MakeText(oActivity, sText, oLength).Show();
                }
                catch (Exception ex)
                {
                    logMsg("Error (Common.makeToast): " + ex.Message);
                }
            });
        }

        //============================================================================================================================
        public static int readFile(string sFileName, ref byte[] byData, ref string sLastError)
        {
            try
            {
                // On success byData is replaced with a new array holding the whole file. On
                // failure byData keeps its old value, only sLastError is set and the code is
                // ERROR_CODE_GENERAL.
                byData = System.IO.File.ReadAllBytes(sFileName);
            }
            catch (Exception ex)
            {
                sLastError = "Error (Common.readFile): " + ex.Message;
                return ERROR_CODE_GENERAL;
            }
            return ERROR_CODE_SUCCESS;
        }

        //============================================================================================================================
        public static int writeFile(string sFileName, byte[] byData, ref string sLastError)
        {
            try
            {
                // WriteAllBytes creates the file or completely overwrites an existing one.
                System.IO.File.WriteAllBytes(sFileName, byData);
            }
            catch (Exception ex)
            {
                sLastError = "Error (Common.writeFile): " + ex.Message;
                return ERROR_CODE_GENERAL;
            }
            return ERROR_CODE_SUCCESS;
        }

        //============================================================================================================================
        /// <summary>
        /// Reads a file shipped in the app's Assets folder.
        /// </summary>
        public static int readAsset(Context oContext, string sAssetName, ref byte[] byData, ref string sLastError)
        {
            try
            {
                // The asset stream is copied into a MemoryStream, which grows as needed, and
                // ToArray then gives an array of the exact byte count. The using blocks dispose
                // both streams even when the copy throws.
                using (Stream oStream = oContext.Assets.Open(sAssetName))
                using (MemoryStream oMemoryStream = new MemoryStream())
                {
                    oStream.CopyTo(oMemoryStream);
                    byData = oMemoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                sLastError = "Error (Common.readAsset): " + ex.Message;
                return ERROR_CODE_GENERAL;
            }
            return ERROR_CODE_SUCCESS;
        }

        //============================================================================================================================
        /// <summary>
        /// Decodes the file and scales it down, keeping its aspect ratio, until it fits in
        /// iMaxWidth by iMaxHeight; a smaller image is returned as decoded.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(string sFileName, int iMaxWidth, int iMaxHeight)
        {
            Bitmap oBitmap;
            Bitmap oResized;
            double dScale;

            // DecodeFile returns null for a file it cannot decode, and that null is passed
            // straight back to the caller.
            oBitmap = BitmapFactory.DecodeFile(sFileName);
            if (oBitmap == null)
                return null;

            // The smaller ratio fits both limits while keeping the aspect ratio. Example:
            // 4000x3000 into 1024x1024 gives min(0.256, 0.341) = 0.256, so the result is 1024x768.
            dScale = Math.Min((double)iMaxWidth / oBitmap.Width, (double)iMaxHeight / oBitmap.Height);
            // An image exactly at the limits gives 1.0 and counts as fitting, so it is not
            // rescaled.
            if (dScale >= 1.0)
                return oBitmap;

            // Truncating a very thin side could give 0, so each side is kept at least 1 pixel, and
            // true turns on filtering. The full-size bitmap is disposed only after the scaled copy
            // exists.
            oResized = Bitmap.CreateScaledBitmap(oBitmap, Math.Max(1, (int)(oBitmap.Width * dScale)), Math.Max(1, (int)(oBitmap.Height * dScale)), true);
            oBitmap.Dispose();
            return oResized;
        }

        //============================================================================================================================
        /// <summary>
        /// "RT" gives 1 ... "LL" gives 10, "RS" 13 and "LS" 14; anything else gives 0.
        /// </summary>
        public static int getFingerNumberByLabelTwoCharacter(string sLabel)
        {
            int iIdx;

            if (string.IsNullOrEmpty(sLabel))
                return 0;
            // Trimming and upper-casing make input such as " ri " match "RI" and give 2.
            sLabel = sLabel.Trim().ToUpperInvariant();
            if (sLabel.Equals("RS"))
                return FINGER_RIGHT_SLAP;
            if (sLabel.Equals("LS"))
                return FINGER_LEFT_SLAP;
            // IndexOf gives -1 for an unknown label, so adding 1 turns it into 0. A match at index
            // 0 ("RT") gives 1.
            iIdx = Array.IndexOf(m_sFingerLabels, sLabel);
            return iIdx + 1;
        }

        //============================================================================================================================
        public static string getFingerLabelTwoCharacter(int iFinger)
        {
            if (iFinger == FINGER_RIGHT_SLAP)
                return "RS";
            if (iFinger == FINGER_LEFT_SLAP)
                return "LS";
            // The range check uses the table length (10), so 0, 11, 12 and negative numbers all
            // give the empty string.
            if (iFinger >= 1 && iFinger <= m_sFingerLabels.Length)
                return m_sFingerLabels[iFinger - 1];
            return "";
        }

        //============================================================================================================================
        public static string getTelephonyDeviceId(Context oContext)
        {
            try
            {
                TelephonyManager oTelephonyManager = (TelephonyManager)oContext.GetSystemService(Context.TelephonyService);
                // A null DeviceId becomes an empty string. Any exception is logged and also gives
                // an empty string.
                return oTelephonyManager.DeviceId ?? "";
            }
            catch (Exception ex)
            {
                logMsg("Error (Common.getTelephonyDeviceId): " + ex.Message);
                return "";
            }
        }

        //============================================================================================================================
        public static bool IsNetworkConnected(Context oContext)
        {
            try
            {
                ConnectivityManager oConnectivityManager = (ConnectivityManager)oContext.GetSystemService(Context.ConnectivityService);
                // ActiveNetworkInfo is null when no network is active, which gives false. A true
                // result says nothing about whether a particular server can be reached.
                NetworkInfo oNetworkInfo = oConnectivityManager.ActiveNetworkInfo;
                return (oNetworkInfo != null && oNetworkInfo.IsConnected);
            }
            catch (Exception ex)
            {
                logMsg("Error (Common.IsNetworkConnected): " + ex.Message);
                return false;
            }
        }

        //============================================================================================================================
        public static void doVibrate(Context oContext, long lMilliseconds)
        {
            try
            {
                Vibrator oVibrator = (Vibrator)oContext.GetSystemService(Context.VibratorService);
                // The duration is in milliseconds. Failures, including a missing vibrator service,
                // are only logged.
                oVibrator.Vibrate(lMilliseconds);
            }
            catch (Exception ex)
            {
                logMsg("Error (Common.doVibrate): " + ex.Message);
            }
        }

        //============================================================================================================================
        public static void doNotificationSound(Context oContext)
        {
            try
            {
                // This plays the default notification sound. If no ringtone can be loaded, the
                // resulting exception is logged and nothing plays.
                Android.Net.Uri oUri = Android.Media.RingtoneManager.GetDefaultUri(Android.Media.RingtoneType.Notification);
                Android.Media.Ringtone oRingtone = Android.Media.RingtoneManager.GetRingtone(oContext, oUri);
                oRingtone.Play();
            }
            catch (Exception ex)
            {
                logMsg("Error (Common.doNotificationSound): " + ex.Message);
            }
        }

        //============================================================================================================================
        public static void doGC()
        {
            // GC.Collect forces a full managed collection and blocks the calling thread while it
            // runs.
            GC.Collect();
        }

        //============================================================================================================================
        public static void logMsg(string sText)
        {
            // This is a debug-level log under m_sLogTag. The UI and device helpers above report
            // the errors they catch through it.
            Android.Util.Log.Debug(m_sLogTag, sText);
        }

    }//Common
}//Namespace
