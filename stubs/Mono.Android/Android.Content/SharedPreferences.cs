// Stands in for Android's android.content.SharedPreferences, kept in <data folder>/shared_prefs/<name>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public partial interface ISharedPreferences : Android.Runtime.IJavaObject, IDisposable
    {
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
    }

    public partial interface ISharedPreferencesEditor : Android.Runtime.IJavaObject, IDisposable
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    // One instance per file, as Android gives; it reloads when the file changed or went away under it.
    internal sealed class SharedPreferencesFile : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferencesFile> s_oFiles = new Dictionary<string, SharedPreferencesFile>();

        readonly string m_sPath;
        Dictionary<string, object> m_oMap = new Dictionary<string, object>();
        string m_sStamp = "";

        SharedPreferencesFile(string path) { m_sPath = path; }

        internal static SharedPreferencesFile Get(string path)
        {
            lock (s_oFiles)
            {
                if (!s_oFiles.TryGetValue(path, out SharedPreferencesFile oFile)) s_oFiles[path] = oFile = new SharedPreferencesFile(path);
                return oFile;
            }
        }

        string Stamp() { FileInfo fi = new FileInfo(m_sPath); return fi.Exists ? fi.Length + "/" + fi.LastWriteTimeUtc.Ticks : ""; }

        Dictionary<string, object> Map()
        {
            lock (this)
            {
                string sStamp = Stamp();
                if (sStamp == m_sStamp) return m_oMap;
                Dictionary<string, object> oMap = new Dictionary<string, object>();
                if (sStamp != "")
                    foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(m_sPath)).RootElement.EnumerateObject())
                        oMap[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                            : p.Value.ValueKind == JsonValueKind.True || p.Value.ValueKind == JsonValueKind.False ? p.Value.GetBoolean()
                            : (object)p.Value.GetInt32();
                m_oMap = oMap;
                m_sStamp = sStamp;
                return m_oMap;
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (this) { return Map().TryGetValue(key, out object o) ? (T)o : defValue; }
        }

        public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }
        public int GetInt(string key, int defValue) { return Get(key, defValue); }
        public string GetString(string key, string defValue) { return Get(key, defValue); }
        public ISharedPreferencesEditor Edit() { return new Editor(this); }

        // A null value (PutString(key, null)) removes the key, as on Android.
        void Write(Dictionary<string, object> changes)
        {
            lock (this)
            {
                Dictionary<string, object> oMap = new Dictionary<string, object>(Map());
                foreach (KeyValuePair<string, object> kv in changes)
                    if (kv.Value == null) oMap.Remove(kv.Key); else oMap[kv.Key] = kv.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(m_sPath));
                File.WriteAllText(m_sPath + ".tmp", JsonSerializer.Serialize(oMap, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(m_sPath + ".tmp", m_sPath, true);
                m_oMap = oMap;
                m_sStamp = Stamp();
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferencesFile m_oFile;
            readonly Dictionary<string, object> m_oChanges = new Dictionary<string, object>();

            internal Editor(SharedPreferencesFile file) { m_oFile = file; }

            ISharedPreferencesEditor Put(string key, object value) { lock (this) { m_oChanges[key] = value; } return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
            public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
            public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }

            public bool Commit()
            {
                lock (this)
                {
                    m_oFile.Write(m_oChanges);
                    m_oChanges.Clear();
                }
                // Always true here, because a failed write throws out of Write instead; Android's
                // commit returns false when writing to disk fails.
                return true;
            }
        }
    }
}
