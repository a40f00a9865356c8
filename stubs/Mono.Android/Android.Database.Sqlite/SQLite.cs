// Stands in for Android's android.database.sqlite SQLiteOpenHelper and SQLiteDatabase, over Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Microsoft.Data.Sqlite;

namespace Android.Database.Sqlite
{
    public partial class SQLiteException : Java.Lang.RuntimeException
    {
        public SQLiteException(string message) : base(message) { }
    }

    public sealed partial class SQLiteDatabase : Java.Lang.Object
    {
        public partial interface ICursorFactory : Android.Runtime.IJavaObject { }

        readonly SqliteConnection m_oConn;
        readonly object m_oLock = new object();

        SQLiteDatabase(string path)
        {
            m_oConn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            m_oConn.Open();
            Path = path;
        }

        internal static SQLiteDatabase OpenOrCreate(string path) { return new SQLiteDatabase(path); }

        internal string Path { get; }
        internal bool IsOpen { get { return m_oConn.State == System.Data.ConnectionState.Open; } }

        internal int Version
        {
            get { return (int)(long)Run("PRAGMA user_version", null, c => c.ExecuteScalar()); }
            set { ExecSQL("PRAGMA user_version = " + value); }
        }

        // Android's "?" placeholders become @p1, @p2 ... (outside quoted text), bound in order.
        T Run<T>(string sql, object[] args, Func<SqliteCommand, T> work)
        {
            lock (m_oLock)
            {
                if (!IsOpen) throw new Java.Lang.IllegalStateException("attempt to re-open an already-closed object: SQLiteDatabase: " + Path);
                StringBuilder sb = new StringBuilder();
                char cQuote = '\0';
                int n = 0;
                foreach (char c in sql)
                {
                    if (cQuote != '\0') { if (c == cQuote) cQuote = '\0'; sb.Append(c); }
                    else if (c == '\'' || c == '"' || c == '`') { cQuote = c; sb.Append(c); }
                    else if (c == '?') sb.Append("@p" + (++n));
                    else sb.Append(c);
                }
                using (SqliteCommand cmd = m_oConn.CreateCommand())
                {
                    cmd.CommandText = sb.ToString();
                    for (int i = 0; i < n; i++)
                    {
                        // Surplus arguments are ignored here, while Android throws
                        // IllegalArgumentException when there are more bind arguments than
                        // placeholders.
                        object o = args != null && i < args.Length ? args[i] : null;
                        cmd.Parameters.AddWithValue("@p" + (i + 1), o ?? DBNull.Value);
                    }
                    // Every SQLite error becomes a plain SQLiteException here, while Android
                    // throws subclasses such as SQLiteConstraintException.
                    try { return work(cmd); }
                    catch (SqliteException e) { throw new SQLiteException(e.Message); }
                }
            }
        }

        ICursor Read(string sql, object[] args)
        {
            return Run(sql, args, cmd =>
            {
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    // The whole result is read at once here, while Android's cursor fills a window
                    // of rows as it moves.
                    string[] sCols = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                    List<object[]> oRows = new List<object[]>();
                    while (r.Read()) { object[] o = new object[r.FieldCount]; r.GetValues(o); oRows.Add(o); }
                    return (ICursor)new RowsCursor(sCols, oRows);
                }
            });
        }

        public void ExecSQL(string sql) { Run(sql, null, c => c.ExecuteNonQuery()); }

        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy)
        {
            string sql = "SELECT " + (columns == null ? "*" : string.Join(", ", columns)) + " FROM " + table;
            if (!string.IsNullOrEmpty(selection)) sql += " WHERE " + selection;
            if (!string.IsNullOrEmpty(groupBy)) sql += " GROUP BY " + groupBy;
            if (!string.IsNullOrEmpty(having)) sql += " HAVING " + having;
            if (!string.IsNullOrEmpty(orderBy)) sql += " ORDER BY " + orderBy;
            return Read(sql, selectionArgs);
        }

        // Like Android: a failed insert is logged and gives -1.
        public long Insert(string table, string nullColumnHack, ContentValues values)
        {
            try
            {
                // nullColumnHack is ignored here, while Android uses it with empty values to
                // insert a row that holds NULL in that column.
                string sql = "INSERT INTO " + table + " (" + string.Join(", ", values.Keys) + ") VALUES (" + string.Join(", ", values.Keys.Select(k => "?")) + ")";
                return Run(sql, values.Values, c => { c.ExecuteNonQuery(); c.CommandText = "SELECT last_insert_rowid()"; c.Parameters.Clear(); return (long)c.ExecuteScalar(); });
            }
            catch (SQLiteException e)
            {
                Android.Util.Log.Debug("SQLiteDatabase", "Error inserting " + values + ": " + e.Message);
                return -1;
            }
        }

        public int Update(string table, ContentValues values, string whereClause, string[] whereArgs)
        {
            string sql = "UPDATE " + table + " SET " + string.Join(", ", values.Keys.Select(k => k + "=?"));
            if (!string.IsNullOrEmpty(whereClause)) sql += " WHERE " + whereClause;
            return Run(sql, values.Values.Concat(whereArgs ?? new string[0]).ToArray(), c => c.ExecuteNonQuery());
        }

        public int Delete(string table, string whereClause, string[] whereArgs)
        {
            return Run("DELETE FROM " + table + (string.IsNullOrEmpty(whereClause) ? "" : " WHERE " + whereClause), whereArgs, c => c.ExecuteNonQuery());
        }

        internal void Close() { lock (m_oLock) { m_oConn.Close(); } }
    }

    public abstract partial class SQLiteOpenHelper : Java.Lang.Object
    {
        readonly Context m_oContext;
        readonly string m_sName;
        readonly int m_iNewVersion;
        SQLiteDatabase m_oDatabase;

        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
            // The factory is ignored here, while Android uses it to create the cursors that
            // queries return.
            m_oContext = context;
            m_sName = name;
            m_iNewVersion = version;
        }

        public virtual SQLiteDatabase WritableDatabase { get { return GetDatabase(); } }

        public abstract void OnCreate(SQLiteDatabase db);
        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);

        // Opens <data folder>/databases/<name>; a version of 0 (new file) runs OnCreate, a lower one OnUpgrade.
        // Like Android the helper keeps one open database until Close.
        SQLiteDatabase GetDatabase()
        {
            lock (this)
            {
                if (m_oDatabase != null && m_oDatabase.IsOpen) return m_oDatabase;
                Java.IO.File oFile = m_oContext.GetDatabasePath(m_sName);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(oFile.AbsolutePath));
                SQLiteDatabase db = SQLiteDatabase.OpenOrCreate(oFile.AbsolutePath);
                try
                {
                    int iVersion = db.Version;
                    if (iVersion != m_iNewVersion)
                    {
                        db.ExecSQL("BEGIN");
                        try
                        {
                            // A downgrade always throws here, while Android calls onDowngrade,
                            // whose default throws this same message.
                            if (iVersion == 0) OnCreate(db);
                            else if (iVersion > m_iNewVersion) throw new SQLiteException("Can't downgrade database from version " + iVersion + " to " + m_iNewVersion);
                            else OnUpgrade(db, iVersion, m_iNewVersion);
                            db.Version = m_iNewVersion;
                            db.ExecSQL("COMMIT");
                        }
                        catch { db.ExecSQL("ROLLBACK"); throw; }
                    }
                }
                catch { db.Close(); throw; }
                m_oDatabase = db;
                return db;
            }
        }

        public virtual void Close()
        {
            lock (this) { if (m_oDatabase != null && m_oDatabase.IsOpen) m_oDatabase.Close(); m_oDatabase = null; }
        }
    }
}
