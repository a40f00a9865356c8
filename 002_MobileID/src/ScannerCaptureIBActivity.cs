/*
 * Captures fingerprints from the first attached scanner and writes each print as a BMP file and a
 * WSQ file under paths the caller supplies. OnCreate reads the extras, fills the finger or hand
 * spinner, and requests an asynchronous open. ScanDeviceOpenComplete then stores the device and
 * its serial number, and in serial-number mode returns at once. Capture starts an acquisition. The
 * scanner's listener callbacks show previews and, on the final result, check the optional NFIQ
 * quality, write the files and enable OK. The UI thread and the scanner thread share m_oDevice,
 * m_bCaptured, m_iFinger and m_sLastError. doReturn packs the results, and OnDestroy closes the
 * device.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Java.Interop;

using Com.Quarobex.Ibscanultimate;

namespace MobileID
{
    /// <summary>
    /// Captures one finger, or two fingers in one go (TwoFinger), from the scanner and writes each
    /// print as BMP and WSQ to the file names the caller gives. With GetSerialNumber it only opens
    /// the scanner and returns its serial number as "DeviceId" (empty when no scanner answers).
    /// </summary>
    [Activity(Label = "ScannerCaptureIBActivity", ParentActivity = typeof(MainActivity), Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ScannerCaptureIBActivity : Activity, IBScanListener, IBScanDeviceListener
    {
        /// <summary>
        /// Holds the capture options toggled from the menu and the saved device id; callbacks read
        /// the options at the moment a result arrives.
        /// </summary>
        private AppPreferences m_oAppPreferences;
        /// <summary>
        /// This activity is registered as the scan listener, so open results arrive in
        /// ScanDeviceOpenComplete.
        /// </summary>
        private IBScan m_oIBScan;
        /// <summary>
        /// Set only after a successful open; null means no usable scanner, which btnCapture_Click
        /// and OnDestroy both check.
        /// </summary>
        private IBScanDevice m_oDevice;

        // UI references.
        private Spinner m_spinFinger;
        private Button m_btnCapture;
        private Button m_btnOK;
        private ImageView m_imgPreview;
        private TextView m_txtInstructions;

        // Others
        private List<string> m_oFingerLabels = new List<string>();
        /// <summary>
        /// True when the caller only wants the serial number; no capture screen is then used.
        /// </summary>
        private bool m_bGetSerialNumber;
        private bool m_bTwoFinger;
        /// <summary>
        /// Destination paths from the caller; the second pair is used only in two-finger mode.
        /// </summary>
        private string m_sFPFileNameBMP = "";
        private string m_sFPFileNameWSQ = "";
        private string m_sFPFileNameBMP2 = "";
        private string m_sFPFileNameWSQ2 = "";
        /// <summary>
        /// Starts from the "Finger" extra, is updated from the spinner on each Capture, and is
        /// returned as a string.
        /// </summary>
        private int m_iFinger;
        private string m_sDeviceId = "";
        /// <summary>
        /// True when the opened scanner's serial differs from the saved device id; false when no
        /// scanner opened.
        /// </summary>
        private bool m_bNewDeviceId;
        /// <summary>
        /// True only after every file of the latest capture is written; reset by Capture and by
        /// Cancel.
        /// </summary>
        private bool m_bCaptured;
        /// <summary>
        /// Written from both threads; the most recent error is the one shown.
        /// </summary>
        private string m_sLastError = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            int iRetVal = 0;

            base.OnCreate(savedInstanceState);
            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.activity_scanner_capture_ib);

            m_oAppPreferences = new AppPreferences(this);

            m_bGetSerialNumber = Intent.GetBooleanExtra("GetSerialNumber", false);
            m_bTwoFinger = Intent.GetBooleanExtra("TwoFinger", false);
            m_sFPFileNameBMP = Intent.GetStringExtra("FPFileNameBMP");
            m_sFPFileNameWSQ = Intent.GetStringExtra("FPFileNameWSQ");
            m_sFPFileNameBMP2 = Intent.GetStringExtra("FPFileNameBMP2");
            m_sFPFileNameWSQ2 = Intent.GetStringExtra("FPFileNameWSQ2");
            try
            {
                // int.Parse throws on a missing or non-numeric extra, so the finger falls back to
                // 0.
                m_iFinger = int.Parse(Intent.GetStringExtra("Finger"));
            }
            catch (System.Exception)
            {
                m_iFinger = 0;
            }

            m_spinFinger = (Spinner)FindViewById(Resource.Id.spinFinger);
            m_btnCapture = (Button)FindViewById(Resource.Id.btnCapture);
            m_btnOK = (Button)FindViewById(Resource.Id.btnOK);
            m_imgPreview = (ImageView)FindViewById(Resource.Id.imgPreview);
            m_txtInstructions = (TextView)FindViewById(Resource.Id.txtInstructions);
            // OK stays disabled until a capture's files have been written.
            Common.setEnabled(this, m_btnOK, false);

            // A failed list setup only raises an alert; the scanner is still opened.
            iRetVal = doFingerListSetup(Intent.GetStringExtra("AllowedFingers"));
            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);

            Common.setText(this, m_txtInstructions, "Connecting to scanner ...");
            // Success here means only that the open request was made; the result arrives later on
            // the scanner thread.
            iRetVal = doOpenScanner();
            if (iRetVal != Common.ERROR_CODE_SUCCESS)
            {
                // The caller reports an empty serial number itself.
                if (m_bGetSerialNumber)
                {
                    // In serial-number mode a missing scanner still returns Ok, with an empty
                    // DeviceId and NewDeviceId false.
                    doReturn(Result.Ok);
                    return;
                }
                Common.setText(this, m_txtInstructions, m_sLastError);
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
            }
        }

        /// <summary>
        /// One finger: the allowed labels ("RI,LI") in the spinner. Two fingers: a hand (slap "RS" or
        /// "LS") among the hands that have an allowed finger. Preset from the "Finger" extra.
        /// </summary>
        private int doFingerListSetup(string sAllowedFingers)
        {
            List<string> oItems = new List<string>();
            string sLabel;

            try
            {
                // With no allowed list given, the preset finger's own label becomes the only
                // choice.
                if (string.IsNullOrEmpty(sAllowedFingers))
                    sAllowedFingers = Common.getFingerLabelTwoCharacter(m_iFinger);
                m_oFingerLabels.Clear();
                foreach (string sAllowed in sAllowedFingers.Split(','))
                {
                    // Normalises entries, so " ri " becomes "RI" and empty entries between commas
                    // are skipped.
                    sLabel = sAllowed.Trim().ToUpper();
                    if (sLabel.Length == 0)
                        continue;
                    if (m_bTwoFinger)
                        sLabel = sLabel.Substring(0, 1) + "S";
                    if (m_oFingerLabels.Contains(sLabel))
                        continue;
                    m_oFingerLabels.Add(sLabel);
                    // m_oFingerLabels and oItems grow together, so a spinner position indexes
                    // m_oFingerLabels; in two-finger mode every label other than "RS" is shown as
                    // the left hand.
                    if (!m_bTwoFinger)
                        oItems.Add(sLabel);
                    else if (sLabel.Equals("RS"))
                        oItems.Add(Resources.GetString(Resource.String.scannercaptureib_righthand));
                    else
                        oItems.Add(Resources.GetString(Resource.String.scannercaptureib_lefthand));
                }

                ArrayAdapter<string> oDataAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, oItems);
                oDataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                m_spinFinger.Adapter = (ISpinnerAdapter)oDataAdapter;

                // The preset finger is mapped the same way; when it is not in the list, the
                // spinner stays on its first entry.
                sLabel = Common.getFingerLabelTwoCharacter(m_iFinger);
                if (m_bTwoFinger && !string.IsNullOrEmpty(sLabel))
                    sLabel = sLabel.Substring(0, 1) + "S";
                if (m_oFingerLabels.Contains(sLabel))
                    m_spinFinger.SetSelection(m_oFingerLabels.IndexOf(sLabel));
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doFingerListSetup): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        private int doOpenScanner()
        {
            try
            {
                m_oIBScan = IBScan.GetInstance(this);
                m_oIBScan.SetScanListener(this);
                // Fewer than one device attached means there is nothing to open.
                if (m_oIBScan.DeviceCount < 1)
                {
                    m_sLastError = "No fingerprint scanner found.";
                    return Common.ERROR_CODE_GENERAL;
                }
                // The flow continues in ScanDeviceOpenComplete.
                m_oIBScan.OpenDeviceAsync(0);
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (doOpenScanner): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_scanner_capture_ib, menu);
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            // Check marks are refreshed from the stored preferences each time the menu is
            // prepared.
            menu.FindItem(Resource.Id.action_fpcapturebeep).SetChecked(m_oAppPreferences.getFPCaptureBeep());
            menu.FindItem(Resource.Id.action_fpcapturevibrate).SetChecked(m_oAppPreferences.getFPCaptureVibrate());
            menu.FindItem(Resource.Id.action_fpcaptureautonext).SetChecked(m_oAppPreferences.getFPCaptureAutoNext());
            menu.FindItem(Resource.Id.action_fpcapturenfiqscore).SetChecked(m_oAppPreferences.getFPCaptureNFIQScore());
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    btnCancel_Click(null);
                    return true;
                case Resource.Id.action_fpcapturebeep:
                    // Each menu item flips its stored preference; the new value applies to the
                    // next capture result.
                    m_oAppPreferences.putFPCaptureBeep(!m_oAppPreferences.getFPCaptureBeep());
                    return true;
                case Resource.Id.action_fpcapturevibrate:
                    m_oAppPreferences.putFPCaptureVibrate(!m_oAppPreferences.getFPCaptureVibrate());
                    return true;
                case Resource.Id.action_fpcaptureautonext:
                    m_oAppPreferences.putFPCaptureAutoNext(!m_oAppPreferences.getFPCaptureAutoNext());
                    return true;
                case Resource.Id.action_fpcapturenfiqscore:
                    m_oAppPreferences.putFPCaptureNFIQScore(!m_oAppPreferences.getFPCaptureNFIQScore());
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        [Export("btnCapture_Click")]
        public void btnCapture_Click(View view)
        {
            try
            {
                if (m_oDevice == null)
                {
                    Common.makeAlert(this, Common.getAppName(this), "No fingerprint scanner found.");
                    return;
                }
                // Maps spinner position to label to finger number, for example "LI" to its number;
                // an out-of-range position keeps the previous m_iFinger.
                if (m_spinFinger.SelectedItemPosition >= 0 && m_spinFinger.SelectedItemPosition < m_oFingerLabels.Count)
                    m_iFinger = Common.getFingerNumberByLabelTwoCharacter(m_oFingerLabels[m_spinFinger.SelectedItemPosition]);

                // Clears the previous result first, so a recapture that fails cannot be returned
                // as captured.
                m_bCaptured = false;
                Common.setEnabled(this, m_btnOK, false);
                // Cancels a capture still in progress before starting a new one.
                if (m_oDevice.IsCaptureActive)
                    m_oDevice.CancelCaptureImage();
                if (m_bTwoFinger)
                    Common.setText(this, m_txtInstructions, "Place both fingers of the " + m_spinFinger.SelectedItem.ToString() + " on the scanner.");
                else
                    Common.setText(this, m_txtInstructions, "Place finger " + Common.getFingerLabelTwoCharacter(m_iFinger) + " on the scanner.");
                // The outcome arrives in DeviceImageResultExtendedAvailable; previews arrive in
                // DeviceImagePreviewAvailable.
                m_oDevice.BeginCaptureImage(m_bTwoFinger ? IBScanDevice.ImageType.TwoFingers : IBScanDevice.ImageType.OneFinger);
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (btnCapture_Click): " + e.Message;
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
            }
        }

        [Export("btnOK_Click")]
        public void btnOK_Click(View view)
        {
            doReturn(Result.Ok);
        }

        [Export("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {
            // Cancel always reports Captured as false, even when files were already written.
            m_bCaptured = false;
            doReturn(Result.Canceled);
        }

        private void doReturn(Result eResult)
        {
            Intent oResult = new Intent();
            // Captured and Finger are sent as strings ("True"/"False" and a number), while
            // NewDeviceId is sent as a bool, so the caller must read each extra with the matching
            // type.
            oResult.PutExtra("Captured", m_bCaptured.ToString());
            oResult.PutExtra("Finger", m_iFinger.ToString());
            oResult.PutExtra("DeviceId", m_sDeviceId);
            oResult.PutExtra("NewDeviceId", m_bNewDeviceId);
            SetResult(eResult, oResult);
            Finish();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            try
            {
                // Stops any capture and closes the scanner; errors here are only logged because
                // the activity is already going away.
                if (m_oDevice != null)
                {
                    if (m_oDevice.IsCaptureActive)
                        m_oDevice.CancelCaptureImage();
                    m_oDevice.Close();
                    m_oDevice = null;
                }
            }
            catch (System.Exception e)
            {
                Common.logMsg("Error (ScannerCaptureIBActivity.OnDestroy): " + e.Message);
            }
        }

        /// <summary>
        /// A BMP file of the grey print: 8 bits per pixel with a grey palette, rows bottom-up.
        /// </summary>
        private static byte[] makeBMP(IBScanDevice.ImageData oImage)
        {
            // Rows are padded to a multiple of 4 bytes: width 401 gives 404 and width 400 stays
            // 400.
            int iRowSize = (oImage.Width + 3) & ~3;
            // A 14-byte file header plus a 40-byte info header plus a 256-colour palette of 4
            // bytes each puts the pixels at offset 1078.
            int iOffset = 14 + 40 + 256 * 4;
            MemoryStream oStream = new MemoryStream();
            BinaryWriter oWriter = new BinaryWriter(oStream);

            oWriter.Write((byte)'B'); oWriter.Write((byte)'M');
            // File size, for example 400 x 500: 1078 + 400 * 500 = 201078; then the reserved field
            // and the pixel offset.
            oWriter.Write(iOffset + iRowSize * oImage.Height); oWriter.Write(0); oWriter.Write(iOffset);
            // The info header size, then width and height; a positive height marks the rows as
            // bottom-up.
            oWriter.Write(40); oWriter.Write(oImage.Width); oWriter.Write(oImage.Height);
            // One plane, 8 bits per pixel, no compression, then the padded pixel size.
            oWriter.Write((short)1); oWriter.Write((short)8); oWriter.Write(0); oWriter.Write(iRowSize * oImage.Height);
            // 500 dpi in pixels per metre.
            oWriter.Write(19685); oWriter.Write(19685); oWriter.Write(256); oWriter.Write(0);
            // Palette entry i is the grey (i, i, i), so each pixel byte is its own grey level.
            for (int i = 0; i < 256; i++)
            {
                oWriter.Write((byte)i); oWriter.Write((byte)i); oWriter.Write((byte)i); oWriter.Write((byte)0);
            }
            byte[] bPad = new byte[iRowSize - oImage.Width];
            // Reads the buffer as Width bytes per row, top row first, and writes the last row
            // first with padding after each row.
            for (int y = oImage.Height - 1; y >= 0; y--)
            {
                oWriter.Write(oImage.Buffer, y * oImage.Width, oImage.Width);
                oWriter.Write(bPad);
            }
            oWriter.Flush();
            return oStream.ToArray();
        }

        private int writePrint(IBScanDevice.ImageData oImage, string sFileNameBMP, string sFileNameWSQ)
        {
            int iRetVal = 0;
            Bitmap oBitmap;
            byte[] bBMP;

            try
            {
                // The BMP is written first; if that fails the WSQ is not attempted.
                bBMP = makeBMP(oImage);
                iRetVal = Common.writeFile(sFileNameBMP, bBMP, ref m_sLastError);
                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    return iRetVal;
                // The BMP bytes are decoded back into a Bitmap because the WSQ compressor takes a
                // Bitmap.
                oBitmap = BitmapFactory.DecodeByteArray(bBMP, 0, bBMP.Length);
                iRetVal = Common.writeFile(sFileNameWSQ, Com.Quarobex.NbisUtilities.WsqUtilities.Compress(oBitmap, 2f), ref m_sLastError);
                oBitmap.Dispose();
                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    return iRetVal;
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (writePrint): " + e.Message;
                return Common.ERROR_CODE_GENERAL;
            }
            return Common.ERROR_CODE_SUCCESS;
        }

        // IBScanListener: called on the scanner's thread.
        public void ScanDeviceOpenComplete(int p0, IBScanDevice p1, IBScanException p2)
        {
            // Moved to the UI thread because it changes views and may finish the activity.
            RunOnUiThread(() =>
            {
                // A reported exception and a null device are both treated as failure.
                if (p2 != null || p1 == null)
                {
                    m_sLastError = "Error opening fingerprint scanner: " + (p2 != null ? p2.Message : "no device");
                    if (m_bGetSerialNumber)
                    {
                        doReturn(Result.Ok);
                        return;
                    }
                    Common.setText(this, m_txtInstructions, m_sLastError);
                    return;
                }
                m_oDevice = p1;
                m_oDevice.SetScanDeviceListener(this);
                // The serial number is kept for doReturn in both modes.
                m_sDeviceId = m_oDevice.SerialNumber;
                // A scanner other than the one the app registered makes the caller register again.
                m_bNewDeviceId = !m_sDeviceId.Equals(m_oAppPreferences.getDeviceId());
                if (m_bGetSerialNumber)
                {
                    doReturn(Result.Ok);
                    return;
                }
                if (m_bTwoFinger)
                    Common.setText(this, m_txtInstructions, Resources.GetString(Resource.String.scannercaptureib_choose_hand));
                else
                    Common.setText(this, m_txtInstructions, "Select the finger, then press Capture.");
            });
        }

        /// <summary>
        /// These scan events need no action here.
        /// </summary>
        public void ScanDeviceAttached(int p0) { }
        public void ScanDeviceCountChanged(int p0) { }
        public void ScanDeviceDetached(int p0) { }
        public void ScanDeviceInitProgress(int p0, int p1) { }
        public void ScanDevicePermissionGranted(int p0, bool p1) { }

        // IBScanDeviceListener: called on the scanner's thread.
        public void DeviceFingerCountChanged(IBScanDevice p0, IBScanDevice.FingerCountState p1)
        {
            // Only the too-few and too-many states change the instructions; other states leave the
            // text as it is.
            if (p1 == IBScanDevice.FingerCountState.TooFewFingers)
                Common.setText(this, m_txtInstructions, m_bTwoFinger ? "Too few fingers: place both fingers on the scanner." : "No finger detected: place the finger on the scanner.");
            else if (p1 == IBScanDevice.FingerCountState.TooManyFingers)
                Common.setText(this, m_txtInstructions, "Too many fingers: place only the selected finger on the scanner.");
        }

        public void DeviceImagePreviewAvailable(IBScanDevice p0, IBScanDevice.ImageData p1)
        {
            // Every preview frame goes through the same BMP builder so the ImageView can decode
            // it.
            byte[] bBMP = makeBMP(p1);
            Common.setBitmap(this, m_imgPreview, BitmapFactory.DecodeByteArray(bBMP, 0, bBMP.Length));
        }

        public void DeviceImageResultExtendedAvailable(IBScanDevice p0, IBScanException p1, IBScanDevice.ImageData p2, IBScanDevice.ImageType p3, int p4, IBScanDevice.ImageData[] p5, IBScanDevice.SegmentPosition[] p6)
        {
            int iRetVal = 0;
            int iScore = 0;
            int iThreshold = 0;
            string sScore = "";

            try
            {
                // A capture error leaves m_bCaptured false and OK disabled.
                if (p1 != null)
                {
                    m_sLastError = "Capture error: " + p1.Message;
                    RunOnUiThread(() => Common.makeAlert(this, Common.getAppName(this), m_sLastError));
                    return;
                }
                // Two-finger mode needs at least two segment images, one per file pair.
                if (m_bTwoFinger && p5.Length < 2)
                {
                    m_sLastError = "Two fingers were expected.";
                    RunOnUiThread(() => Common.makeAlert(this, Common.getAppName(this), m_sLastError));
                    return;
                }

                // The worst finger's score counts; a score above the threshold (1 best, 5 worst)
                // refuses the capture.
                if (m_oAppPreferences.getFPCaptureNFIQScore())
                {
                    // Starts from 0 and keeps the highest score: segments scoring 2 and 4 give 4,
                    // which a threshold of 3 refuses; with no segments the score stays 0 and
                    // passes.
                    foreach (IBScanDevice.ImageData oSegment in p5)
                        iScore = Math.Max(iScore, p0.CalculateNfiqScore(oSegment));
                    iThreshold = m_oAppPreferences.getFPCaptureNFIQThreshold();
                    sScore = " NFIQ score: " + iScore + ".";
                    if (iScore > iThreshold)
                    {
                        m_sLastError = "Fingerprint quality too low (NFIQ score " + iScore + ", " + iThreshold + " or better required). Please capture again.";
                        Common.setText(this, m_txtInstructions, m_sLastError);
                        RunOnUiThread(() => Common.makeAlert(this, Common.getAppName(this), m_sLastError));
                        return;
                    }
                }

                // The first segment is written, or the whole image when there are no segments; in
                // two-finger mode the second segment goes to the second pair, and only if the
                // first succeeded.
                iRetVal = writePrint(p5.Length > 0 ? p5[0] : p2, m_sFPFileNameBMP, m_sFPFileNameWSQ);
                if (iRetVal == Common.ERROR_CODE_SUCCESS && m_bTwoFinger)
                    iRetVal = writePrint(p5[1], m_sFPFileNameBMP2, m_sFPFileNameWSQ2);
                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                {
                    RunOnUiThread(() => Common.makeAlert(this, Common.getAppName(this), m_sLastError));
                    return;
                }

                // State changes and feedback run on the UI thread; with auto-next on, btnOK_Click
                // returns Ok straight away.
                RunOnUiThread(() =>
                {
                    m_bCaptured = true;
                    Common.setText(this, m_txtInstructions, "Fingerprint captured." + sScore);
                    Common.setText(this, m_btnCapture, Resources.GetString(Resource.String.scannercaptureib_recapture));
                    Common.setEnabled(this, m_btnOK, true);
                    if (m_oAppPreferences.getFPCaptureBeep())
                        Common.doNotificationSound(this);
                    if (m_oAppPreferences.getFPCaptureVibrate())
                        Common.doVibrate(this, 200);
                    if (m_oAppPreferences.getFPCaptureAutoNext())
                        btnOK_Click(null);
                });
            }
            catch (System.Exception e)
            {
                m_sLastError = "Error (DeviceImageResultExtendedAvailable): " + e.Message;
                RunOnUiThread(() => Common.makeAlert(this, Common.getAppName(this), m_sLastError));
            }
        }

        public void DeviceWarningReceived(IBScanDevice p0, IBScanException p1)
        {
            // Scanner warnings replace the instructions text.
            Common.setText(this, m_txtInstructions, p1.Message);
        }

        /// <summary>
        /// No action on these events; results are taken from the extended callback above.
        /// </summary>
        public void DeviceCommunicationBroken(IBScanDevice p0) { }
        public void DeviceAcquisitionBegun(IBScanDevice p0, IBScanDevice.ImageType p1) { }
        public void DeviceAcquisitionCompleted(IBScanDevice p0, IBScanDevice.ImageType p1) { }
        public void DeviceFingerQualityChanged(IBScanDevice p0, IBScanDevice.FingerQualityState[] p1) { }
        public void DeviceImageResultAvailable(IBScanDevice p0, IBScanDevice.ImageData p1, IBScanDevice.ImageType p2, IBScanDevice.ImageData[] p3) { }
        public void DevicePlatenStateChanged(IBScanDevice p0, IBScanDevice.PlatenState p1) { }
        public void DevicePressedKeyButtons(IBScanDevice p0, int p1) { }
    }
}
