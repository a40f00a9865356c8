// Stands in for Java's java.util Scanner, UUID and Arrays as Xamarin.Android binds them.
using System.Text.RegularExpressions;

namespace Java.Util
{
    public sealed partial class Scanner : Java.Lang.Object
    {
        readonly string m_sInput;
        int m_iPos;
        Regex m_oDelim = new Regex(@"\s+");

        /// <summary>
        /// A null source reads as empty text here, where Java's Scanner throws
        /// NullPointerException.
        /// </summary>
        public Scanner(string source) { m_sInput = source ?? ""; }
        public Scanner(Java.IO.File source)
        {
            try { m_sInput = System.IO.File.ReadAllText(source.Path); }
            catch (System.IO.IOException e) { throw new Java.IO.FileNotFoundException(source.Path + " (" + e.Message + ")"); }
        }

        public Scanner UseDelimiter(string pattern) { m_oDelim = new Regex(pattern); return this; }

        // Like Java: skip one delimiter at the position, then the token runs to the next delimiter or the end.
        bool FindToken(out int iStart, out int iEnd)
        {
            iStart = m_iPos;
            Match m = m_oDelim.Match(m_sInput, iStart);
            if (m.Success && m.Index == iStart && m.Length > 0) { iStart += m.Length; m = m_oDelim.Match(m_sInput, iStart); }
            iEnd = m.Success ? m.Index : m_sInput.Length;
            return iStart < m_sInput.Length;
        }

        public bool HasNext { get { return FindToken(out _, out _); } }

        public string Next()
        {
            if (!FindToken(out int iStart, out int iEnd)) throw new NoSuchElementException();
            m_iPos = iEnd;
            return m_sInput.Substring(iStart, iEnd - iStart);
        }

        /// <summary>
        /// After Close, Java's Scanner throws IllegalStateException on later calls; this stub keeps
        /// returning tokens.
        /// </summary>
        public void Close() { }
    }

    public partial class NoSuchElementException : Java.Lang.RuntimeException
    {
        public NoSuchElementException() : base(null) { }
    }

    public sealed partial class UUID : Java.Lang.Object
    {
        readonly System.Guid m_oGuid;
        UUID(System.Guid g) { m_oGuid = g; }
        public static UUID RandomUUID() { return new UUID(System.Guid.NewGuid()); }
        public override string ToString() { return m_oGuid.ToString("D"); }
    }

    public partial class Arrays : Java.Lang.Object
    {
        public static void Fill(int[] a, int val) { System.Array.Fill(a, val); }
        public static void Fill(bool[] a, bool val) { System.Array.Fill(a, val); }
    }
}
