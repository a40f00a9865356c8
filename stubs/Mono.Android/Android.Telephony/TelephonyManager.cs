// Stands in for Android's android.telephony.TelephonyManager: the device id is the host's telephony id; no SIM.
namespace Android.Telephony
{
    public partial class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId { get { return Android.Host.AndroidHost.Settings.TelephonyId; } }
        // The host device has no SIM card, so like Android without one this gives null.
        public string SimSerialNumber { get { return null; } }
    }
}
