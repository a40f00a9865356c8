// Stands in for the UI half of Android's android.content.Context: resources, starting activities, system services.
using Android.Content.Res;
using Android.Host;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity", ConnectivityService = "connectivity", TelephonyService = "phone",
            VibratorService = "vibrator";

        public virtual Resources Resources { get { return new Resources(this); } }
        public virtual Android.Content.Res.AssetManager Assets { get { return new Android.Content.Res.AssetManager(); } }
        public string GetString(int resId) { return Resources.GetString(resId); }
        public virtual void StartActivity(Intent intent) { AndroidHost.Post(() => AndroidHost.StartActivity(null, intent, -1)); }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ActivityService: return new Android.App.ActivityManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case TelephonyService: return new Android.Telephony.TelephonyManager();
                case VibratorService: return new Android.OS.Vibrator();
                default: return null;
            }
        }
    }
}
