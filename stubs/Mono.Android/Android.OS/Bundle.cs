// Stands in for Android's android.os Bundle and the Parcelable interface: values are kept as given (object references too).
using System.Collections.Generic;

namespace Android.OS
{
    public partial interface IParcelable : Android.Runtime.IJavaObject { }

    public sealed partial class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> m_oMap = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle b) { PutAll(b); }

        internal void Put(string key, object value) { m_oMap[key] = value; }

        internal void PutAll(Bundle b) { if (b != null) foreach (KeyValuePair<string, object> kv in b.m_oMap) m_oMap[kv.Key] = kv.Value; }
        public object Get(string key) { return Read<object>(key, null); }

        public void PutStringArray(string key, string[] value) { Put(key, value); }

        internal T Read<T>(string key, T defaultValue) { object o; return m_oMap.TryGetValue(key, out o) && o is T t ? t : defaultValue; }
        public string[] GetStringArray(string key) { return Read<string[]>(key, null); }
    }
}

// Bitmaps and Uris travel in intents as parcelables, as on Android.
namespace Android.Graphics { public sealed partial class Bitmap : Android.OS.IParcelable { } }
namespace Android.Net { public abstract partial class Uri : Android.OS.IParcelable { } }
