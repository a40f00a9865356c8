// Stands in for Android's android.content.pm: PackageManager answers from the app's embedded AndroidManifest.xml.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public enum ScreenOrientation { FullUser = 13 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        public partial class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string message) : base(message) { }
        }

        static readonly XNamespace s_nsAndroid = "http://schemas.android.com/apk/res/android";
        internal readonly string m_sPackageName;
        readonly string m_sVersionName;
        readonly int m_iVersionCode;

        // The manifest is the "AndroidManifest.xml" resource of the given app assembly, else of any loaded one.
        internal PackageManager(Assembly app)
        {
            Assembly oApp = new[] { app }.Concat(AppDomain.CurrentDomain.GetAssemblies()).FirstOrDefault(a => !a.IsDynamic && a.GetManifestResourceInfo("AndroidManifest.xml") != null);
            if (oApp == null) throw new InvalidOperationException("No AndroidManifest.xml resource in the app assembly");
            using (Stream s = oApp.GetManifestResourceStream("AndroidManifest.xml"))
            {
                XElement oRoot = XDocument.Load(s).Root;
                m_sPackageName = (string)oRoot.Attribute("package");
                m_sVersionName = (string)oRoot.Attribute(s_nsAndroid + "versionName");
                m_iVersionCode = (int?)oRoot.Attribute(s_nsAndroid + "versionCode") ?? 0;
            }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known here; any other name throws
            // NameNotFoundException, even one that Android would find installed.
            if (packageName != m_sPackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { VersionName = m_sVersionName, VersionCode = m_iVersionCode };
        }
    }
}
