// Stands in for Android's android.os.Vibrator: a vibration prints a host line.
namespace Android.OS
{
    public partial class Vibrator : Java.Lang.Object
    {
        public void Vibrate(long milliseconds) { Android.Host.AndroidHost.Log("VIBRATE " + milliseconds); }
    }
}
