// Stands in for Java's java.io.File (and java.io.Serializable) as Xamarin.Android binds them, over System.IO.
using System.IO;
using System.Linq;

namespace Java.IO
{
    public partial interface ISerializable : Android.Runtime.IJavaObject { }

    public partial class File : Java.Lang.Object, ISerializable
    {
        readonly string m_sPath;

        /// <summary>
        /// The path is kept as given, unlike Java, which normalises separators.
        /// </summary>
        public File(string pathname) { m_sPath = pathname; }
        /// <summary>
        /// An absolute child replaces the parent here, as Path.Combine does; Java's File puts it
        /// under the parent.
        /// </summary>
        public File(File parent, string child) { m_sPath = System.IO.Path.Combine(parent.Path, child); }

        public string Path { get { return m_sPath; } }
        public string AbsolutePath { get { return System.IO.Path.GetFullPath(m_sPath); } }

        public bool Exists() { return System.IO.File.Exists(m_sPath) || Directory.Exists(m_sPath); }

        public bool Mkdirs()
        {
            if (Exists()) return false;
            try { Directory.CreateDirectory(m_sPath); return true; } catch (IOException) { return false; }
        }

        // A directory goes only when empty, as in Java.
        public bool Delete()
        {
            try
            {
                if (System.IO.File.Exists(m_sPath)) { System.IO.File.Delete(m_sPath); return true; }
                if (Directory.Exists(m_sPath) && !Directory.EnumerateFileSystemEntries(m_sPath).Any()) { Directory.Delete(m_sPath); return true; }
            }
            catch (IOException) { }
            return false;
        }

        // Like rename(2): a file replaces an existing destination file.
        public bool RenameTo(File dest)
        {
            try
            {
                if (System.IO.File.Exists(m_sPath)) { System.IO.File.Move(m_sPath, dest.Path, true); return true; }
                if (Directory.Exists(m_sPath) && !dest.Exists()) { Directory.Move(m_sPath, dest.Path); return true; }
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }
            return false;
        }
    }
}
