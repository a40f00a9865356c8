// Stands in for Android's android.database.Cursor (ICursor), over the rows of a query read whole.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Android.Database
{
    public partial interface ICursor : Android.Runtime.IJavaObject, IDisposable
    {
        bool IsAfterLast { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        void Close();
    }

    public partial class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message) { }
    }

    // Values convert as Android's CursorWindow converts SQLite's: NULL gives null or 0, text to a number takes its leading digits.
    internal sealed class RowsCursor : Java.Lang.Object, ICursor
    {
        readonly string[] m_sColumns;
        readonly List<object[]> m_oRows;
        int m_iPos = -1;

        internal RowsCursor(string[] columns, List<object[]> rows) { m_sColumns = columns; m_oRows = rows; }

        public bool IsAfterLast { get { return m_oRows.Count == 0 || m_iPos == m_oRows.Count; } }
        public bool MoveToFirst() { m_iPos = 0; return m_oRows.Count > 0; }
        public bool MoveToNext() { if (m_iPos < m_oRows.Count) m_iPos++; return m_iPos < m_oRows.Count; }

        public int GetColumnIndex(string columnName)
        {
            return Array.FindIndex(m_sColumns, s => string.Equals(s, columnName, StringComparison.OrdinalIgnoreCase));
        }

        object Value(int i)
        {
            if (m_iPos < 0 || m_iPos >= m_oRows.Count) throw new CursorIndexOutOfBoundsException("Index " + m_iPos + " requested, with a size of " + m_oRows.Count);
            if (i < 0 || i >= m_sColumns.Length) throw new Java.Lang.IllegalStateException("Couldn't read row " + m_iPos + ", col " + i + " from CursorWindow.  Make sure the Cursor is initialized correctly before accessing data from it.");
            object o = m_oRows[m_iPos][i];
            if (o is byte[]) throw new Android.Database.Sqlite.SQLiteException("unable to convert BLOB");
            return o is DBNull ? null : o;
        }

        public string GetString(int i) { return Convert.ToString(Value(i), CultureInfo.InvariantCulture); }

        public int GetInt(int i)
        {
            object o = Value(i);
            if (o is string s) { Match m = Regex.Match(s, @"^\s*[+-]?\d+"); return m.Success && long.TryParse(m.Value, out long l) ? (int)l : 0; }
            return o == null ? 0 : (int)Convert.ToInt64(o is double d ? Math.Truncate(d) : o, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Close does nothing here, and reads still work afterwards, while on Android reading a
        /// closed cursor throws.
        /// </summary>
        public void Close() { }
    }
}
