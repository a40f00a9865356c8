// Stands in for Android's android.net Uri and ConnectivityManager/NetworkInfo (connected unless the host is offline).
namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object
    {
        readonly string m_sUri;
        Uri(string s) { m_sUri = s; }

        sealed class StringUri : Uri { internal StringUri(string s) : base(s) { } }

        public static Uri Parse(string uriString) { return new StringUri(uriString); }

        // scheme:[//authority]path[?query][#fragment]; the path comes back decoded.
        public string Path
        {
            get
            {
                string s = m_sUri;
                int iColon = s.IndexOf(':');
                // A Uri with no '/' after its colon, such as scheme:x, comes back whole here,
                // while Android gives a null path for opaque Uris.
                if (iColon > 0 && s.IndexOf('/') > iColon) s = s.Substring(iColon + 1);
                if (s.StartsWith("//")) { int i = s.IndexOf('/', 2); s = i < 0 ? "" : s.Substring(i); }
                int iEnd = s.IndexOfAny(new[] { '?', '#' });
                return System.Uri.UnescapeDataString(iEnd < 0 ? s : s.Substring(0, iEnd));
            }
        }

        public override string ToString() { return m_sUri; }

        internal static string Encode(string path) { return string.Join("/", System.Array.ConvertAll(path.Split('/'), System.Uri.EscapeDataString)); }
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get { return true; } }
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        // Android gives no active network when there is none.
        public NetworkInfo ActiveNetworkInfo { get { return Android.Host.AndroidHost.Settings.Offline ? null : new NetworkInfo(); } }
    }
}
