// Stands in for Android's android.media RingtoneManager/Ringtone: playing a sound prints a host line.
namespace Android.Media
{
    public enum RingtoneType { Notification = 2 }

    public partial class RingtoneManager : Java.Lang.Object
    {
        /// <summary>
        /// type is ignored here, while Android gives each type its own default Uri.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) { return Android.Net.Uri.Parse("content://settings/system/notification_sound"); }

        public static Ringtone GetRingtone(Android.Content.Context context, Android.Net.Uri ringtoneUri) { return new Ringtone(ringtoneUri); }
    }

    public partial class Ringtone : Java.Lang.Object
    {
        readonly Android.Net.Uri m_oUri;
        internal Ringtone(Android.Net.Uri uri) { m_oUri = uri; }
        public void Play() { Android.Host.AndroidHost.Log("SOUND " + m_oUri); }
    }
}
