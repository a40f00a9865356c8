// The Android host stand-in: device settings, the one UI thread, the activity stack, dialogs and popups, and the
// commands a user gives (typed on the launcher's stdin, or given by tests). See DESIGN.md, "The Android stand-in and its host".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public partial class HostSettings
    {
        public string DataFolder;                     // device data folder: shared prefs, databases, files, cache
        public string MachineName = "MOBILE1";        // BluetoothAdapter.DefaultAdapter.Name
        public string ScannerSerial = "1225-00100";   // the scanner's serial number
        public bool NoScanner;                        // no scanner attached
        public string TelephonyId = "356938035643809";
        public bool Offline;                          // network reported not connected
        public TextWriter Output = Console.Out;       // where the host prints
    }

    // The UI thread: one thread running posted work in order.
    sealed class UiLoop
    {
        readonly BlockingCollection<Action> m_oQueue = new BlockingCollection<Action>();
        readonly Thread m_oThread;
        int m_iBusy;

        public UiLoop()
        {
            m_oThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            m_oThread.Start();
        }

        public bool IsCurrent { get { return Thread.CurrentThread == m_oThread; } }
        public bool Idle { get { return Volatile.Read(ref m_iBusy) == 0; } }

        public void Post(Action a)
        {
            Interlocked.Increment(ref m_iBusy);
            try { m_oQueue.Add(a); } catch (InvalidOperationException) { Interlocked.Decrement(ref m_iBusy); }
        }

        void Loop()
        {
            foreach (Action a in m_oQueue.GetConsumingEnumerable())
            {
                try { a(); }
                catch (Exception e) { AndroidHost.Crash(e); }
                finally { Interlocked.Decrement(ref m_iBusy); }
            }
        }

        // Runs the work on the UI thread and waits for it; a command error comes back to the caller.
        public void Invoke(Action a, int timeoutMs = Timeout.Infinite)
        {
            if (IsCurrent) { a(); return; }
            CommandException oErr = null;
            using (ManualResetEventSlim oDone = new ManualResetEventSlim())
            {
                Post(() => { try { a(); } catch (CommandException e) { oErr = e; } finally { oDone.Set(); } });
                oDone.Wait(timeoutMs);
            }
            if (oErr != null) throw oErr;
        }

        public void Stop() { m_oQueue.CompleteAdding(); }
    }

    sealed class CommandException : Exception { public CommandException(string m) : base(m) { } }

    public static partial class AndroidHost
    {
        static HostSettings s_oSettings = new HostSettings();
        static UiLoop s_oUi;
        static int s_iSession;
        static volatile bool s_bEnded = true;
        static int s_iTasks, s_iWork;
        static readonly List<Activity> s_oStack = new List<Activity>();
        static readonly List<string> s_oEvents = new List<string>();
        static PopupMenu s_oPopup;
        static Activity s_oPopupOwner;
        static Activity s_oCameraCaller;
        static int s_iCameraRequest;
        static Intent s_oCameraIntent;

        public static HostSettings Settings { get { return s_oSettings; } }
        public static string[] Platen { get; set; }
        public static event Action PlatenChanged;
        public static bool Ended { get { return s_bEnded; } }
        internal static int Session { get { return s_iSession; } }
        internal static Assembly AppAssembly { get; private set; }

        public static Activity Top
        {
            get { lock (s_oStack) return s_bEnded || s_oStack.Count == 0 ? null : s_oStack[s_oStack.Count - 1]; }
        }

        internal static bool IsLive(int session) { return session == s_iSession && !s_bEnded; }

        public static void Start(Type launcherActivity, HostSettings settings)
        {
            Stop();
            s_oSettings = settings ?? new HostSettings();
            if (string.IsNullOrEmpty(s_oSettings.DataFolder)) s_oSettings.DataFolder = "device-data";
            s_oSettings.DataFolder = Path.GetFullPath(s_oSettings.DataFolder);
            Directory.CreateDirectory(s_oSettings.DataFolder);
            AppAssembly = launcherActivity.Assembly;
            HostResources.Load(launcherActivity);
            lock (s_oEvents) s_oEvents.Clear();
            Platen = null;
            s_iSession++;
            s_oUi = new UiLoop();
            s_bEnded = false;
            Post(() => StartActivity(null, new Intent(Application.Context, launcherActivity), -1));
            WaitIdle();
        }

        // Ends the app and its UI thread. The activities left (also those of an app that crashed or had its data
        // cleared) are paused and destroyed, so their timers and tasks stop before the next Start.
        public static void Stop()
        {
            UiLoop oUi = s_oUi;
            if (oUi == null) return;
            bool bWasLive = !s_bEnded;
            s_bEnded = true;
            oUi.Invoke(() =>
            {
                List<Activity> oAll;
                lock (s_oStack) { oAll = new List<Activity>(s_oStack); oAll.Reverse(); s_oStack.Clear(); }
                foreach (Activity a in oAll)
                    try { if (bWasLive) { a.OnPause(); a.OnStop(); } a.OnDestroy(); } catch (Exception) { }
            }, 5000);
            End();
            s_iSession++;
            s_oUi = null;
            PlatenChanged = null;
            oUi.Stop();
        }

        static void End()
        {
            s_bEnded = true;
            s_oPopup = null; s_oPopupOwner = null; s_oCameraCaller = null; s_oCameraIntent = null;
        }

        internal static void Crash(Exception e)
        {
            Event("crash: " + e);
            End();
        }

        // Wipes the device data folder and ends the app, as ActivityManager.clearApplicationUserData does.
        internal static void ClearData()
        {
            foreach (string d in Directory.GetDirectories(Settings.DataFolder)) Directory.Delete(d, true);
            foreach (string f in Directory.GetFiles(Settings.DataFolder)) File.Delete(f);
            Event("app data cleared");
            End();
        }

        internal static void Post(Action action) { Post(s_iSession, action); }
        // App work for the UI thread; dropped once its session has ended.
        internal static void Post(int session, Action action)
        {
            UiLoop oUi = s_oUi;
            if (oUi != null && IsLive(session)) oUi.Post(() => { if (IsLive(session)) action(); });
        }

        internal static void BeginTask() { Interlocked.Increment(ref s_iTasks); }
        internal static void EndTask() { Interlocked.Decrement(ref s_iTasks); }
        public static void BeginWork() { Interlocked.Increment(ref s_iWork); }
        public static void EndWork() { Interlocked.Decrement(ref s_iWork); }

        public static void Log(string line) { Event(line); }
        internal static void Event(string line) { lock (s_oEvents) s_oEvents.Add(line); }

        static bool Idle()
        {
            UiLoop oUi = s_oUi;
            return (oUi == null || oUi.Idle) && Volatile.Read(ref s_iTasks) <= 0 && Volatile.Read(ref s_iWork) <= 0;
        }

        // Waits until the UI queue is empty, no AsyncTask runs and no BeginWork is pending, stable for 30 ms (at most 30 s).
        public static void WaitIdle()
        {
            UiLoop oUi = s_oUi;
            if (oUi != null && oUi.IsCurrent) return;
            Stopwatch sw = Stopwatch.StartNew();
            int iStable = 0;
            while (iStable < 3 && sw.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(10);
                iStable = Idle() ? iStable + 1 : 0;
            }
        }

        // ---- the activity stack (on the UI thread) ----

        internal static bool IsTaskRoot(Activity a) { lock (s_oStack) return s_oStack.Count > 0 && s_oStack[0] == a; }

        internal static void StartActivity(Activity caller, Intent intent, int requestCode)
        {
            if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                s_oCameraCaller = caller; s_iCameraRequest = requestCode; s_oCameraIntent = intent;
                if (caller != null) caller.OnPause();
                return;
            }
            if (intent.Component == null)
            {
                // Implicit intents are never resolved here: a VIEW is only logged and any other
                // action is logged as unmatched, where Android starts a matching activity or
                // throws ActivityNotFoundException.
                Log(intent.Action == Intent.ActionView ? "VIEW " + intent.Data : "no activity for " + intent.Action);
                return;
            }
            Activity a = (Activity)Activator.CreateInstance(intent.Component, true);
            a.Intent = intent; a.m_oCaller = caller; a.m_iRequestCode = requestCode;
            Activity oPrev = Top;
            lock (s_oStack) s_oStack.Add(a);
            if (oPrev != null) oPrev.OnPause();
            a.OnCreate(null);
            if (!a.IsFinishing)
            {
                a.OnStart();
                a.OnResume();
                Post(a.m_iSession, () => CreateOptionsMenu(a));
            }
            if (oPrev != null) oPrev.OnStop();
        }

        internal static void FinishActivity(Activity a)
        {
            bool bTop;
            lock (s_oStack)
            {
                if (!s_oStack.Contains(a)) return;
                bTop = s_oStack[s_oStack.Count - 1] == a;
            }
            if (bTop) a.OnPause();
            lock (s_oStack) s_oStack.Remove(a);
            foreach (Dialog d in a.m_oDialogs) d.IsShowing = false;
            a.m_oDialogs.Clear();
            if (s_oPopupOwner == a) { s_oPopup = null; s_oPopupOwner = null; }
            Activity oCaller = a.m_oCaller;
            bool bCallerLive;
            lock (s_oStack) bCallerLive = oCaller != null && s_oStack.Contains(oCaller);
            if (a.m_iRequestCode >= 0 && bCallerLive) oCaller.OnActivityResult(a.m_iRequestCode, a.m_eResultCode, a.m_oResultData);
            Activity oTop = Top;
            if (bTop && oTop != null) { oTop.OnStart(); oTop.OnResume(); }
            a.OnStop();
            a.OnDestroy();
            lock (s_oStack) if (s_oStack.Count == 0) End();
        }

        internal static void CreateOptionsMenu(Activity a)
        {
            if (a.IsFinishing) return;
            HostMenu m = new HostMenu();
            a.m_oOptionsMenu = a.OnCreateOptionsMenu(m) ? m : null;
            if (a.m_oOptionsMenu != null) a.OnPrepareOptionsMenu(m);
        }

        internal static void ShowDialog(Dialog d)
        {
            Activity a = d.Context as Activity ?? Top;
            lock (s_oStack) if (a == null || !s_oStack.Contains(a)) return;
            a.m_oDialogs.Remove(d);
            a.m_oDialogs.Add(d);
            d.IsShowing = true;
        }

        internal static void DismissDialog(Dialog d)
        {
            Activity a = d.Context as Activity ?? Top;
            if (a != null) a.m_oDialogs.Remove(d);
            d.IsShowing = false;
        }

        internal static void ShowPopup(PopupMenu p) { s_oPopup = p; s_oPopupOwner = Top; }
        internal static void DismissPopup(PopupMenu p) { if (s_oPopup == p) { s_oPopup = null; s_oPopupOwner = null; } }

        static Dialog TopDialog(Activity a) { return a == null || a.m_oDialogs.Count == 0 ? null : a.m_oDialogs[a.m_oDialogs.Count - 1]; }
        static PopupMenu OpenPopup(Activity a) { return s_oPopup != null && s_oPopupOwner == a ? s_oPopup : null; }

        // ---- views as the user sees them ----

        static IEnumerable<View> Walk(View v)
        {
            if (v == null) yield break;
            yield return v;
            if (v is ViewGroup g && !(v is AdapterView))
                foreach (View c in g.Children.ToArray())
                    foreach (View d in Walk(c)) yield return d;
        }

        static IEnumerable<View> Visible(Activity a)
        {
            Dialog d = TopDialog(a);
            IEnumerable<View> e = d != null ? Walk(d.m_oContent) : Walk(a.m_oContent);
            foreach (View v in e) if (v.IsShown()) yield return v;
        }

        static View Find(Activity a, string idName)
        {
            int id = idName == "list" ? Android.Resource.Id.List : HostResources.Id("Id", idName);
            if (id == View.NoId) return null;
            foreach (View v in Visible(a)) if (v.Id == id) return v;
            return null;
        }

        static void Ui(Action a) { UiLoop oUi = s_oUi; if (oUi != null) oUi.Invoke(a, 30000); }

        public static string Screen()
        {
            Activity a = Top;
            string s = a == null ? "app ended\n" : "screen not available: the UI thread is busy\n";
            if (a != null) Ui(() => s = HostScreen.Print(a, TopDialog(a), OpenPopup(a), s_oCameraCaller != null));
            return s;
        }

        // ---- commands ----

        public static string Run(string commandLine)
        {
            string sLine = (commandLine ?? "").Trim();
            StringBuilder sb = new StringBuilder();
            string sExtra = "";
            if (sLine == "quit") { Stop(); return ""; }
            try
            {
                if (!s_bEnded) sExtra = Execute(sLine);
                WaitIdle();
            }
            catch (CommandException e)
            {
                sb.Append("error: ").Append(e.Message).Append('\n');
                (s_oSettings.Output ?? TextWriter.Null).Write(sb.ToString());
                return sb.ToString();
            }
            string sScreen = Screen();
            if (!s_bEnded) sb.Append(sScreen).Append(sExtra);
            lock (s_oEvents) { foreach (string s in s_oEvents) sb.Append(s).Append('\n'); s_oEvents.Clear(); }
            if (s_bEnded) sb.Append("app ended\n");
            (s_oSettings.Output ?? TextWriter.Null).Write(sb.ToString());
            return sb.ToString();
        }

        static int Number(string s, int max, string what)
        {
            int n;
            if (!int.TryParse(s, out n) || n < 0 || n >= max) throw new CommandException(what + " " + s + " is out of range (0.." + (max - 1) + ")");
            return n;
        }

        static string Execute(string sLine)
        {
            string[] w = sLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) throw new CommandException("empty command");
            string sArg = w.Length > 1 ? w[1] : null;
            switch (w[0])
            {
                case "screen": return "";
                case "wait":
                    double dSec;
                    if (w.Length != 2 || !double.TryParse(sArg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dSec) || dSec < 0)
                        throw new CommandException("usage: wait SECONDS");
                    Thread.Sleep(TimeSpan.FromSeconds(dSec));
                    return "";
                case "finger":
                    if (w.Length < 2 || w.Length > 3) throw new CommandException("usage: finger FILE [FILE]");
                    string[] oFiles = new string[w.Length - 1];
                    for (int i = 0; i < oFiles.Length; i++)
                    {
                        oFiles[i] = Path.GetFullPath(w[i + 1]);
                        if (!File.Exists(oFiles[i])) throw new CommandException("no such file " + w[i + 1]);
                    }
                    Platen = oFiles;
                    try { if (PlatenChanged != null) PlatenChanged(); }
                    catch (Exception e) { Crash(e); }
                    return "";
            }
            string sResult = "";
            Ui(() => sResult = OnUi(w, sLine, sArg));
            return sResult;
        }

        static void Need(bool ok, string usage) { if (!ok) throw new CommandException("usage: " + usage); }

        static T Target<T>(Activity a, string idName, string what) where T : View
        {
            if (idName == null) throw new CommandException("missing id");
            if (idName != "list" && HostResources.Id("Id", idName) == View.NoId) throw new CommandException("unknown id " + idName);
            View v = Find(a, idName);
            if (v == null) throw new CommandException("no visible view " + idName + (TopDialog(a) != null ? " (a dialog is open)" : ""));
            T t = v as T;
            if (t == null) throw new CommandException(idName + " is not " + what);
            if (!v.Enabled) throw new CommandException(idName + " is disabled");
            return t;
        }

        // A clickable view without an id (a row the code built), named by its first text.
        static View Labelled(Activity a, string sText)
        {
            foreach (View v in Visible(a))
                if (v.Clickable && v.Enabled)
                    foreach (View t in Walk(v))
                        if (t is TextView tv) { if (tv.Text == sText) return v; break; }
            throw new CommandException("unknown id or clickable text " + sText);
        }

        static ListView List(Activity a, string sArg, out int n)
        {
            ListView l = null;
            foreach (View v in Visible(a)) if (v is ListView) { l = (ListView)v; break; }
            if (l == null) throw new CommandException("no visible list" + (TopDialog(a) != null ? " (a dialog is open)" : ""));
            Need(sArg != null, "item|longclick|swipe N");
            n = Number(sArg, l.Rows.Count, "row");
            return l;
        }

        static string OnUi(string[] w, string sLine, string sArg)
        {
            Activity a = Top;
            if (a == null) throw new CommandException("the app has ended");
            Dialog oDialog = TopDialog(a);
            PopupMenu oPopup = OpenPopup(a);
            int n;
            switch (w[0])
            {
                case "type":
                    Need(w.Length >= 2, "type ID TEXT");
                    EditText e = Target<EditText>(a, sArg, "a text field");
                    int iAt = sLine.IndexOf(sArg, sLine.IndexOf(' ')) + sArg.Length;
                    e.Error = null;    // typing clears a field error, as on Android
                    e.Text = iAt < sLine.Length ? sLine.Substring(iAt + 1) : "";
                    return "";
                case "click":
                    Need(w.Length >= 2, "click ID|TEXT");
                    if (sArg != "list" && HostResources.Id("Id", sArg) == View.NoId)
                        Labelled(a, sLine.Substring(sLine.IndexOf(' ') + 1).Trim()).PerformClick();
                    else
                        Target<View>(a, sArg, "a view").PerformClick();
                    return "";
                case "touch":
                    Need(w.Length == 2, "touch ID");
                    // On Android a tap on a clickable view also clicks it through onTouchEvent;
                    // this stub's dispatch has no such step, so only the touch listener and Touch
                    // handlers see these two events.
                    View tv = Target<View>(a, sArg, "a view");
                    tv.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, tv.Width / 2, tv.Height / 2));
                    tv.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, tv.Width / 2, tv.Height / 2));
                    return "";
                case "select":
                    Need(w.Length == 3, "select ID N");
                    Spinner sp = Target<Spinner>(a, sArg, "a spinner");
                    sp.SetSelection(Number(w[2], sp.Adapter == null ? 0 : sp.Adapter.Count, "item"));
                    return "";
                case "check":
                    Need(w.Length == 2, "check ID");
                    Target<CompoundButton>(a, sArg, "a check box").PerformClick();
                    return "";
                case "item":
                    ListView li = List(a, sArg, out n);
                    li.RaiseItemClick(li.Rows[n], n);
                    return "";
                case "longclick":
                    ListView ll = List(a, sArg, out n);
                    ll.RaiseItemLongClick(ll.Rows[n], n);
                    return "";
                case "swipe":
                    ListView ls = List(a, sArg, out n);
                    float y = n * ListView.RowHeight + ListView.RowHeight / 2;
                    ls.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 100, y));
                    for (int i = 1; i <= 4; i++) ls.DispatchTouchEvent(new MotionEvent(MotionEventActions.Move, 100 + i * 200, y));
                    ls.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 900, y));
                    return "";
                case "popup":
                    Need(w.Length == 2, "popup ID");
                    if (oPopup == null) throw new CommandException("no popup menu open");
                    IMenuItem pi = oPopup.Menu.FindItem(HostResources.Id("Id", sArg));
                    if (pi == null || !pi.IsVisible || !((HostMenuItem)pi).Enabled) throw new CommandException("no item " + sArg + " in the popup menu");
                    oPopup.Dismiss();
                    oPopup.Click(pi);
                    return "";
                case "menu":
                    Need(w.Length <= 2, "menu [ID]");
                    if (a.m_oOptionsMenu == null) CreateOptionsMenu(a);
                    if (a.m_oOptionsMenu == null) throw new CommandException("no options menu");
                    a.OnPrepareOptionsMenu(a.m_oOptionsMenu);
                    if (sArg == null) return "menu:\n" + a.m_oOptionsMenu.Print("  ");
                    IMenuItem mi = a.m_oOptionsMenu.FindItem(HostResources.Id("Id", sArg));
                    if (mi == null || !mi.IsVisible || !((HostMenuItem)mi).Enabled) throw new CommandException("no item " + sArg + " in the options menu");
                    a.OnOptionsItemSelected(mi);
                    return "";
                case "tab":
                    Need(w.Length == 2, "tab N");
                    if (a.ActionBar.NavigationMode != ActionBarNavigationMode.Tabs) throw new CommandException("no tabs");
                    a.ActionBar.SelectTab(a.ActionBar.GetTabAt(Number(sArg, a.ActionBar.TabCount, "tab")));
                    return "";
                case "up":
                    Need(w.Length == 1, "up");
                    if (!a.ActionBar.m_bHomeAsUp) throw new CommandException("no up button");
                    ActivityAttribute oAttr = a.GetType().GetCustomAttribute<ActivityAttribute>();
                    if (!a.OnOptionsItemSelected(new HostMenuItem(Android.Resource.Id.Home, "Up")) && oAttr != null && oAttr.ParentActivity != null) a.Finish();
                    return "";
                case "back":
                    Need(w.Length == 1, "back");
                    if (oPopup != null) oPopup.Dismiss();
                    else if (oDialog != null) oDialog.Cancel();
                    else a.OnBackPressed();
                    return "";
                case "dialog":
                    Need(w.Length >= 2, "dialog BUTTON");
                    if (oDialog == null) throw new CommandException("no dialog open");
                    string sButton = sLine.Substring(sLine.IndexOf(' ') + 1).Trim();
                    if (oDialog is AlertDialog ad)
                        for (int i = 0; i < 3; i++)
                            if (ad.m_sButtons[i] != null && string.Equals(ad.m_sButtons[i], sButton, StringComparison.OrdinalIgnoreCase)) { ad.Press(i); return ""; }
                    foreach (View v in Visible(a))
                        if (v is Button b && v.Enabled && string.Equals(b.Text, sButton, StringComparison.OrdinalIgnoreCase)) { b.PerformClick(); return ""; }
                    throw new CommandException("no button " + sButton + " in the dialog");
                case "camera":
                    Need(w.Length >= 2, "camera FILE|cancel");
                    Camera(sLine.Substring(sLine.IndexOf(' ') + 1).Trim());
                    return "";
                default:
                    throw new CommandException("unknown command " + w[0]);
            }
        }

        // The camera app: the picture FILE goes to the EXTRA_OUTPUT file when one is given, else back as a "data" thumbnail.
        static void Camera(string sFile)
        {
            if (s_oCameraCaller == null) throw new CommandException("the camera is not open");
            Activity oCaller = s_oCameraCaller;
            Result eResult = Result.Canceled;
            Intent oData = null;
            if (sFile != "cancel")
            {
                if (!File.Exists(sFile)) throw new CommandException("no such file " + sFile);
                Android.Net.Uri oOut = s_oCameraIntent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
                oData = new Intent();
                if (oOut != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(oOut.Path)));
                    File.Copy(sFile, oOut.Path, true);
                }
                else
                {
                    Android.Graphics.Bitmap bm = Android.Graphics.BitmapFactory.DecodeFile(sFile);
                    if (bm == null) throw new CommandException("not an image " + sFile);
                    float f = Math.Min(1f, 160f / Math.Max(bm.Width, bm.Height));
                    if (f < 1) bm = Android.Graphics.Bitmap.CreateScaledBitmap(bm, Math.Max(1, (int)(bm.Width * f)), Math.Max(1, (int)(bm.Height * f)), true);
                    oData.PutExtra("data", bm);
                }
                eResult = Result.Ok;
            }
            s_oCameraCaller = null; s_oCameraIntent = null;
            if (s_iCameraRequest >= 0) oCaller.OnActivityResult(s_iCameraRequest, eResult, oData);
            oCaller.OnResume();
        }
    }
}
