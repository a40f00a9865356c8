// Stands in for Android's android.content.Intent: the activity type or action, and the extras in a Bundle.
using System;
using Android.OS;

namespace Android.Content
{
    public partial class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        Bundle m_oExtras;

        public Intent() { }
        /// <summary>
        /// packageContext is ignored and only the type is kept, where Android also takes the
        /// component's package name from that context.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        internal Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        /// <summary>
        /// Gives the intent's own bundle, so edits to it change the intent's extras; Android's
        /// Extras returns a copy.
        /// </summary>
        public Bundle Extras { get { return m_oExtras; } }

        Intent Put(string name, object value) { (m_oExtras ?? (m_oExtras = new Bundle())).Put(name, value); return this; }
        T Get<T>(string name, T defaultValue) { return m_oExtras == null ? defaultValue : m_oExtras.Read(name, defaultValue); }

        public Intent PutExtra(string name, string value) { return Put(name, value); }
        public Intent PutExtra(string name, bool value) { return Put(name, value); }
        public Intent PutExtra(string name, int value) { return Put(name, value); }
        public Intent PutExtra(string name, byte[] value) { return Put(name, value); }
        public Intent PutExtra(string name, string[] value) { return Put(name, value); }
        public Intent PutExtra(string name, int[] value) { return Put(name, value); }
        public Intent PutExtra(string name, IParcelable value) { return Put(name, value); }
        public Intent PutExtra(string name, Java.IO.ISerializable value) { return Put(name, value); }
        public Intent PutExtras(Bundle extras) { (m_oExtras ?? (m_oExtras = new Bundle())).PutAll(extras); return this; }

        public string GetStringExtra(string name) { return Get<string>(name, null); }
        public bool GetBooleanExtra(string name, bool defaultValue) { return Get(name, defaultValue); }
        public int GetIntExtra(string name, int defaultValue) { return Get(name, defaultValue); }
        public byte[] GetByteArrayExtra(string name) { return Get<byte[]>(name, null); }
        public string[] GetStringArrayExtra(string name) { return Get<string[]>(name, null); }
        public int[] GetIntArrayExtra(string name) { return Get<int[]>(name, null); }
        public Java.Lang.Object GetParcelableExtra(string name) { return Get<IParcelable>(name, null) as Java.Lang.Object; }
        public Java.IO.ISerializable GetSerializableExtra(string name) { return Get<Java.IO.ISerializable>(name, null); }
    }
}
