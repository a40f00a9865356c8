// Stands in for Android's android.os AsyncTask (RunInBackground on a worker, then OnPostExecute or OnCancelled on the UI thread).
using System.Threading;
using Android.Host;

namespace Android.OS
{
    public abstract partial class AsyncTask : Java.Lang.Object
    {
        volatile bool m_bCancelled;
        public bool IsCancelled { get { return m_bCancelled; } }
        internal bool m_bStarted, m_bFinished;
        /// <summary>
        /// mayInterruptIfRunning is ignored here, while Android interrupts the worker when it is
        /// true.
        /// </summary>
        public bool Cancel(bool mayInterruptIfRunning)
        {
            if (m_bFinished || m_bCancelled) return false;
            m_bCancelled = true;
            return true;
        }
    }

    public abstract partial class AsyncTask<TParams, TProgress, TResult> : AsyncTask
    {
        protected abstract TResult RunInBackground(params TParams[] @params);
        protected virtual void OnPostExecute(TResult result) { }
        protected virtual void OnCancelled() { }

        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            if (m_bStarted) throw new Java.Lang.IllegalStateException("Cannot execute task: the task is already running or has finished.");
            int iSession = AndroidHost.Session;
            if (AndroidHost.Ended) return this;
            m_bStarted = true;
            AndroidHost.BeginTask();
            // Each task gets its own thread, so tasks overlap, while Android's Execute runs them
            // one at a time.
            Thread t = new Thread(() =>
            {
                try
                {
                    TResult r = default(TResult);
                    try { r = RunInBackground(@params); }
                    catch (System.Exception e) { AndroidHost.Post(iSession, () => throw new System.Exception("AsyncTask failed: " + e.Message, e)); return; }
                    AndroidHost.Post(iSession, () =>
                    {
                        m_bFinished = true;
                        if (IsCancelled) OnCancelled(); else OnPostExecute(r);
                    });
                }
                finally { AndroidHost.EndTask(); }
            });
            t.IsBackground = true;
            t.Name = GetType().Name;
            t.Start();
            return this;
        }
    }
}
