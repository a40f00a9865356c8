// Stands in for Java's java.lang.Object as Xamarin.Android binds it (base of activities, views, listeners).
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IJavaObject, IDisposable
    {
        static long s_lNextHandle;
        readonly IntPtr m_hHandle = new IntPtr(Interlocked.Increment(ref s_lNextHandle));

        public IntPtr Handle { get { return m_hHandle; } }

        public void Dispose() { GC.SuppressFinalize(this); }
    }
}
