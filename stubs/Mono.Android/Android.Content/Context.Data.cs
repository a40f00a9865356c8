// Stands in for the data half of Android's android.content.Context: preferences, folders, databases, package.
using System.IO;
using Android.Content.PM;

namespace Android.Content
{
    public partial class Context
    {
        static string DataPath(string sub) { return Path.Combine(Android.Host.AndroidHost.Settings.DataFolder, sub); }

        static Java.IO.File Folder(string sub)
        {
            Java.IO.File oDir = new Java.IO.File(DataPath(sub));
            Directory.CreateDirectory(oDir.Path);
            return oDir;
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferencesFile.Get(Path.GetFullPath(Path.Combine(DataPath("shared_prefs"), name + ".json")));
        }

        public virtual Java.IO.File FilesDir { get { return Folder("files"); } }
        public virtual Java.IO.File CacheDir { get { return Folder("cache"); } }
        public virtual Java.IO.File GetDatabasePath(string name) { return new Java.IO.File(Path.Combine(DataPath("databases"), name)); }

        public virtual PackageManager PackageManager { get { return new PackageManager(GetType().Assembly); } }
        public virtual string PackageName { get { return PackageManager.m_sPackageName; } }
    }
}
