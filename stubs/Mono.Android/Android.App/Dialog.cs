// Stands in for Android's android.app Dialog and AlertDialog (with its Builder): they overlay the activity that opened them.
using System;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal View m_oContent;
        internal string m_sTitle;

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public bool IsShowing { get; internal set; }

        public void SetContentView(int layoutResID) { m_oContent = HostResources.InflateLayout(Context, layoutResID); }
        public void SetContentView(View view) { m_oContent = view; }
        public View FindViewById(int id) { return m_oContent == null ? null : m_oContent.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
        public void SetTitle(string title) { m_sTitle = title; }

        public void Show() { AndroidHost.ShowDialog(this); }
        public void Dismiss() { AndroidHost.DismissDialog(this); }
        public void Cancel() { Dismiss(); }
    }

    public partial class AlertDialog : Dialog
    {
        internal string m_sMessage;
        internal readonly string[] m_sButtons = new string[3];    // positive, negative, neutral
        internal readonly EventHandler<DialogClickEventArgs>[] m_oHandlers = new EventHandler<DialogClickEventArgs>[3];

        public AlertDialog(Context context) : base(context) { }

        // A button press: its handler, then the dialog closes.
        internal void Press(int index)
        {
            if (m_oHandlers[index] != null) m_oHandlers[index](this, new DialogClickEventArgs());
            Dismiss();
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly AlertDialog m_oDialog;

            public Builder(Context context) { m_oDialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { m_oDialog.m_sTitle = title; return this; }
            public Builder SetMessage(string message) { m_oDialog.m_sMessage = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(0, text, handler); }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(1, text, handler); }
            /// <summary>
            /// Each call returns the same dialog, so Set calls made after Create still change it;
            /// Android's Create builds a new dialog on every call.
            /// </summary>
            public AlertDialog Create() { return m_oDialog; }
            public AlertDialog Show() { m_oDialog.Show(); return m_oDialog; }

            Builder Button(int i, string text, EventHandler<DialogClickEventArgs> handler)
            {
                m_oDialog.m_sButtons[i] = text;
                m_oDialog.m_oHandlers[i] = handler;
                return this;
            }
        }
    }
}

namespace Android.Content
{
    public partial interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Dismiss();
        void Cancel();
    }

    public partial class DialogClickEventArgs : EventArgs { }
}
