// Stands in for Android's android.util.Log (logcat): lines go to the debug trace, not to the screen.
namespace Android.Util
{
    public sealed partial class Log : Java.Lang.Object
    {
        public static int Debug(string tag, string msg)
        {
            string sLine = "D/" + tag + ": " + msg;
            System.Diagnostics.Debug.WriteLine(sLine);
            return sLine.Length;
        }
    }
}
