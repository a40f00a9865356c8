// Stands in for Android's android.widget adapters and adapter views (ListView, Spinner) and PopupMenu.
// A ListView lays its rows out in a virtual geometry: each row 100px high, the list 1000px wide, all rows shown.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.Widget
{
    public partial interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public partial interface IListAdapter : IAdapter { }

    public partial interface ISpinnerAdapter : IAdapter { }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action DataSetChanged;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() { if (DataSetChanged != null) DataSetChanged(); }
    }

    // Items are kept as given; a row is a TextView showing the item's text.
    public partial class ArrayAdapter : BaseAdapter
    {
        internal readonly List<object> m_oItems = new List<object>();
        readonly Context m_oContext;

        public ArrayAdapter(Context context, int textViewResourceId, System.Collections.IEnumerable objects)
        {
            m_oContext = context;
            foreach (object o in objects) m_oItems.Add(o);
        }

        public override int Count { get { return m_oItems.Count; } }
        /// <summary>
        /// A plain C# item such as a string is not a Java.Lang.Object, so this gives null for it,
        /// where Xamarin hands the item back as a Java object.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) { return m_oItems[position] as Java.Lang.Object; }
        public override long GetItemId(int position) { return position; }
        public int GetPosition(object item) { return m_oItems.IndexOf(item); }
        public void SetDropDownViewResource(int resource) { }

        /// <summary>
        /// The row layout named by textViewResourceId and any convertView are ignored here; Android
        /// inflates that layout, or reuses convertView, and puts the item's text in it.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView v = new TextView(m_oContext);
            v.Text = Convert.ToString(m_oItems[position]);
            return v;
        }

        internal string ItemText(int position) { return Convert.ToString(m_oItems[position]); }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, objects) { }

        public int GetPosition(T item) { return m_oItems.IndexOf(item); }
    }

    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        public AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal abstract IAdapter RawAdapter { get; }

        internal bool RaiseItemClick(View view, int position)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, RawAdapter.GetItemId(position)));
            return true;
        }

        internal bool RaiseItemLongClick(View view, int position)
        {
            if (ItemLongClick == null) return false;
            ItemLongClickEventArgs a = new ItemLongClickEventArgs(true, this, view, position, RawAdapter.GetItemId(position));
            ItemLongClick(this, a);
            return a.Handled;
        }

        internal void RaiseItemSelected(View view, int position)
        {
            // A negative position raises nothing here; Android calls onNothingSelected, Xamarin's
            // NothingSelected event, when the selection is cleared.
            if (position >= 0 && ItemSelected != null) ItemSelected(this, new ItemSelectedEventArgs(this, view, position, RawAdapter.GetItemId(position)));
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public partial class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public partial class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        public AdapterView(Context context) : base(context) { }
        public abstract T Adapter { get; set; }
        internal override IAdapter RawAdapter { get { return Adapter; } }
    }

    public partial class ListView : AdapterView<IListAdapter>
    {
        internal const int RowHeight = 100, ListWidth = 1000;
        IListAdapter m_oAdapter;
        List<View> m_oRows;

        public ListView(Context context) : base(context) { m_iWidth = ListWidth; }

        public override IListAdapter Adapter
        {
            get { return m_oAdapter; }
            set
            {
                if (m_oAdapter is BaseAdapter a) a.DataSetChanged -= Invalidate;
                m_oAdapter = value;
                if (m_oAdapter is BaseAdapter b) b.DataSetChanged += Invalidate;
                Invalidate();
            }
        }

        void Invalidate() { m_oRows = null; }

        // The rows as the adapter draws them, laid out top to bottom.
        internal List<View> Rows
        {
            get
            {
                if (m_oRows != null) return m_oRows;
                List<View> oRows = new List<View>();
                int n = m_oAdapter == null ? 0 : m_oAdapter.Count;
                for (int i = 0; i < n; i++)
                {
                    // Every row is built anew with a null convertView; Android recycles rows that
                    // scroll away and passes them back to GetView as convertView.
                    View v = m_oAdapter.GetView(i, null, this);
                    v.m_oParent = this;
                    v.m_iWidth = ListWidth; v.m_iHeight = RowHeight;
                    oRows.Add(v);
                }
                m_iHeight = n * RowHeight;
                return m_oRows = oRows;
            }
        }

        public override int ChildCount { get { return Rows.Count; } }
        public override View GetChildAt(int index) { List<View> r = Rows; return index >= 0 && index < r.Count ? r[index] : null; }

        public int PointToPosition(int x, int y)
        {
            int n = Rows.Count;
            if (x < 0 || x >= ListWidth || y < 0 || y >= n * RowHeight) return InvalidPosition;
            return y / RowHeight;
        }
    }

    public partial class Spinner : AdapterView<ISpinnerAdapter>
    {
        ISpinnerAdapter m_oAdapter;
        int m_iSelected = InvalidPosition;
        int m_iNotified = InvalidPosition;

        public Spinner(Context context) : base(context) { }

        public override ISpinnerAdapter Adapter
        {
            get { return m_oAdapter; }
            set { m_oAdapter = value; m_iSelected = value != null && value.Count > 0 ? 0 : InvalidPosition; m_iNotified = InvalidPosition; ScheduleNotify(); }
        }

        public int SelectedItemPosition { get { return m_iSelected; } }
        public object SelectedItem
        {
            get
            {
                if (m_iSelected < 0 || m_oAdapter == null) return null;
                if (m_oAdapter is ArrayAdapter a) return a.m_oItems[m_iSelected];
                return m_oAdapter.GetItem(m_iSelected);
            }
        }

        public void SetSelection(int position) { SetSelection(position, false); }
        public void SetSelection(int position, bool animate)
        {
            if (m_oAdapter == null || position < 0 || position >= m_oAdapter.Count) return;
            m_iSelected = position;
            ScheduleNotify();
        }

        // As on Android, ItemSelected comes on the next layout pass, once per change of the selection.
        void ScheduleNotify()
        {
            AndroidHost.Post(() =>
            {
                if (m_iSelected == m_iNotified) return;
                m_iNotified = m_iSelected;
                RaiseItemSelected(m_iSelected < 0 ? null : m_oAdapter.GetView(m_iSelected, null, this), m_iSelected);
            });
        }

        internal string ItemText(int position)
        {
            if (m_oAdapter is ArrayAdapter a) return a.ItemText(position);
            return HostScreen.Texts(m_oAdapter.GetView(position, null, this));
        }
    }

    public partial class PopupMenu : Java.Lang.Object
    {
        readonly Context m_oContext;
        internal readonly HostMenu m_oMenu = new HostMenu();

        /// <summary>
        /// The anchor is ignored in this stub; Android shows the popup menu next to it.
        /// </summary>
        public PopupMenu(Context context, View anchor) { m_oContext = context; }

        public IMenu Menu { get { return m_oMenu; } }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Inflate(int menuRes) { HostResources.InflateMenu(menuRes, m_oMenu); }
        public void Show() { AndroidHost.ShowPopup(this); }
        public void Dismiss() { AndroidHost.DismissPopup(this); }

        internal void Click(IMenuItem item)
        {
            if (MenuItemClick != null) MenuItemClick(this, new MenuItemClickEventArgs(true, item));
        }

        public partial class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }
}
