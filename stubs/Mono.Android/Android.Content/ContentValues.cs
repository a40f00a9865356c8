// Stands in for Android's android.content.ContentValues (column name to value, for SQLiteDatabase).
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    public sealed partial class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> m_oValues = new Dictionary<string, object>();

        public void Put(string key, string value) { m_oValues[key] = value; }
        /// <summary>
        /// The int is stored widened to long, where Android's ContentValues keeps it as an Integer.
        /// </summary>
        public void Put(string key, int value) { m_oValues[key] = (long)value; }

        internal ICollection<string> Keys { get { return m_oValues.Keys; } }
        internal object[] Values { get { return m_oValues.Values.ToArray(); } }

        public override string ToString() { return string.Join(" ", m_oValues.Select(kv => kv.Key + "=" + kv.Value)); }
    }
}
