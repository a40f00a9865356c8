// Stands in for Android's android.app Activity, ListActivity, Application, ActivityManager, ActivityAttribute and Result.
// The host (Android.Host.AndroidHost) creates activities, runs their callbacks on its UI thread and keeps the stack.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public partial class Activity : Context
    {
        internal int m_iSession = AndroidHost.Session;
        internal Activity m_oCaller;
        internal int m_iRequestCode = -1;
        internal Result m_eResultCode = Result.Canceled;
        internal Intent m_oResultData;
        internal View m_oContent;
        internal HostMenu m_oOptionsMenu;
        internal readonly List<Dialog> m_oDialogs = new List<Dialog>();
        ActionBar m_oActionBar;

        public Intent Intent { get; set; }
        public ActionBar ActionBar { get { return m_oActionBar ?? (m_oActionBar = new ActionBar()); } }
        public MenuInflater MenuInflater { get { return new MenuInflater(); } }
        public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
        public bool IsTaskRoot { get { return AndroidHost.IsTaskRoot(this); } }
        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() { Finish(); }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

        public virtual void SetContentView(int layoutResID) { SetContentView(HostResources.InflateLayout(this, layoutResID)); }
        public virtual void SetContentView(View view) { m_oContent = view; }
        public virtual View FindViewById(int id) { return m_oContent == null ? null : m_oContent.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public void SetResult(Result resultCode) { SetResult(resultCode, null); }
        public void SetResult(Result resultCode, Intent data) { m_eResultCode = resultCode; m_oResultData = data; }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            AndroidHost.Post(m_iSession, () => AndroidHost.FinishActivity(this));
        }

        public override void StartActivity(Intent intent) { StartActivityForResult(intent, -1); }
        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            AndroidHost.Post(m_iSession, () => AndroidHost.StartActivity(this, intent, requestCode));
        }

        public void RunOnUiThread(Action action) { AndroidHost.Post(m_iSession, action); }
        public void InvalidateOptionsMenu() { AndroidHost.Post(m_iSession, () => AndroidHost.CreateOptionsMenu(this)); }
    }

    public partial class ListActivity : Activity
    {
        public ListView ListView
        {
            get
            {
                ListView v = FindViewById(Android.Resource.Id.List) as ListView;
                // If content is already set and has no view with this id, the getter gives null
                // here; Android instead throws as soon as content without a list view of that id
                // is set.
                if (v == null && m_oContent == null) { v = new ListView(this) { Id = Android.Resource.Id.List }; SetContentView(v); }
                return v;
            }
        }
    }

    public partial class Application : Context
    {
        static Application s_oApp;
        public static Context Context { get { return s_oApp ?? (s_oApp = new Application()); } }
        public override PackageManager PackageManager { get { return new PackageManager(AndroidHost.AppAssembly); } }
    }

    public partial class ActivityManager : Java.Lang.Object
    {
        // Wipes the app's data folder and ends the app, as Android does.
        public bool ClearApplicationUserData() { AndroidHost.ClearData(); return true; }
    }

    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public Type ParentActivity { get; set; }
    }

    public partial class ActionBar : Java.Lang.Object
    {
        internal readonly List<Tab> m_oTabs = new List<Tab>();

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public ActionBarNavigationMode NavigationMode { get; set; }
        public Tab SelectedTab { get; private set; }
        public int TabCount { get { return m_oTabs.Count; } }
        internal bool m_bHomeAsUp;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { m_bHomeAsUp = showHomeAsUp; }

        public Tab NewTab() { return new Tab(); }
        public Tab GetTabAt(int index) { return m_oTabs[index]; }
        public void AddTab(Tab tab) { AddTab(tab, m_oTabs.Count == 0); }
        public void AddTab(Tab tab, bool setSelected) { m_oTabs.Add(tab); if (setSelected) SelectTab(tab); }

        // As on Android, selecting the selected tab again raises no TabSelected.
        public void SelectTab(Tab tab)
        {
            if (tab == SelectedTab) return;
            // Only the newly selected tab is told of the change here; the tab that loses selection
            // gets no unselected call, which Android does make.
            SelectedTab = tab;
            if (tab != null) tab.Raise();
        }

        public partial class Tab : Java.Lang.Object
        {
            internal int m_iIcon;
            internal bool m_bIcon;
            public string Text { get; private set; }
            public event EventHandler<TabEventArgs> TabSelected;

            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetIcon(int resId) { m_iIcon = resId; m_bIcon = true; return this; }
            public Tab SetIcon(Android.Graphics.Drawables.Drawable icon) { m_iIcon = HostResources.DrawableId(icon); m_bIcon = icon != null; return this; }
            internal void Raise() { if (TabSelected != null) TabSelected(this, new TabEventArgs()); }
        }

        public partial class TabEventArgs : EventArgs { }
    }
}
