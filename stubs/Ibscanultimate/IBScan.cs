// Stand-in for the fingerprint scanner SDK's IBScan (com.quarobex.ibscanultimate.IBScan): the scanners
// attached, opening one and the SDK version. The only scanner is the Android host's (AndroidHost.Settings:
// its serial number, or none when NoScanner); IBScanDevice simulates it.
using Android.Content;
using Android.Host;

namespace Com.Quarobex.Ibscanultimate
{
    public class IBScan : Java.Lang.Object
    {
        static readonly IBScan s_oInstance = new IBScan();
        IBScanListener m_oListener;

        IBScan() { }

        public static IBScan GetInstance(Context context)
        {
            return s_oInstance;
        }

        public void SetScanListener(IBScanListener listener)
        {
            m_oListener = listener;
        }

        public string SdkVersion
        {
            get { return typeof(IBScan).Assembly.GetName().Version.ToString(); }
        }

        public int DeviceCount
        {
            get { return AndroidHost.Settings.NoScanner ? 0 : 1; }
        }

        // Opens the device on a worker thread, as the SDK does, and reports it to the scan listener.
        public void OpenDeviceAsync(int deviceIndex)
        {
            IBScanListener oListener = m_oListener;
            string sSerial = AndroidHost.Settings.ScannerSerial;
            bool bPresent = deviceIndex >= 0 && deviceIndex < DeviceCount;
            IBScanDevice.RunOnDeviceThread(() =>
            {
                if (oListener == null)
                    return;
                if (bPresent)
                    oListener.ScanDeviceOpenComplete(deviceIndex, new IBScanDevice(sSerial), null);
                else
                    oListener.ScanDeviceOpenComplete(deviceIndex, null, new IBScanException("No scanner at index " + deviceIndex + "."));
            });
        }
    }
}
