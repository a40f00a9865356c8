// Stands in for Android's android.view View and ViewGroup (as Xamarin.Android binds them): a plain view tree the host prints and drives.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;
        internal string m_sOnClick;          // android:onClick from the layout
        internal string m_sIdName;           // android:id name from the layout when Resource.Id lacks it
        internal int? m_iBackColor;          // colour set by code (ARGB)
        internal int m_iWidth, m_iHeight;
        internal View m_oParent;
        readonly Dictionary<int, object> m_oTags = new Dictionary<int, object>();
        IOnTouchListener m_oTouchListener;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; } = NoId;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public float Alpha { get; set; } = 1;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int Width { get { return m_iWidth; } }
        public int Height { get { return m_iHeight; } }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public void SetTag(int key, object tag) { m_oTags[key] = tag; }
        public object GetTag(int key) { object o; return m_oTags.TryGetValue(key, out o) ? o : null; }
        public void SetBackgroundColor(Android.Graphics.Color color) { m_iBackColor = color.ToArgb(); }
        /// <summary>
        /// Android throws if the child already has a parent; this stub adds the child without that
        /// check.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetOnTouchListener(IOnTouchListener l) { m_oTouchListener = l; }
        public bool RequestFocus() { return true; }
        public void ScrollTo(int x, int y) { }
        public ViewPropertyAnimator Animate() { return new ViewPropertyAnimator(this); }

        public View FindViewById(int id)
        {
            if (id == NoId) return null;
            if (Id == id) return this;
            ViewGroup g = this as ViewGroup;
            if (g != null)
                foreach (View c in g.Children)
                {
                    View v = c.FindViewById(id);
                    if (v != null) return v;
                }
            return null;
        }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        // A click as the user makes it: the Click handlers, else the layout's android:onClick export.
        public virtual bool PerformClick()
        {
            if (Click != null) { Click(this, EventArgs.Empty); return true; }
            if (m_sOnClick != null) { HostResources.CallExport(Context, m_sOnClick, this); return true; }
            return false;
        }

        // A touch event: the OnTouchListener first, then the Touch handlers.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // Unlike Android, a ViewGroup here passes no touch on to its children, a disabled
            // view's listener still runs, and no onTouchEvent step follows, so a touch never turns
            // into a click.
            if (m_oTouchListener != null && m_oTouchListener.OnTouch(this, e)) return true;
            if (Touch != null) { TouchEventArgs a = new TouchEventArgs(true, e); Touch(this, a); return a.Handled; }
            return false;
        }

        internal bool IsShown()
        {
            // Android's IsShown is also false for a view not attached to a window; here a detached
            // view counts as shown when it and all its ancestors are Visible.
            for (View v = this; v != null; v = v.m_oParent)
                if (v.Visibility != ViewStates.Visible) return false;
            return true;
        }

        public interface IOnTouchListener : Android.Runtime.IJavaObject { bool OnTouch(View v, MotionEvent e); }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public partial class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public virtual int ChildCount { get { return Children.Count; } }
        public virtual View GetChildAt(int index) { return index >= 0 && index < Children.Count ? Children[index] : null; }

        public void AddView(View child) { child.m_oParent = this; Children.Add(child); }
        public void RemoveAllViews() { foreach (View c in Children) c.m_oParent = null; Children.Clear(); }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Center = 17 }
}
