// Stands in for Android's android.view menus: IMenu, IMenuItem and MenuInflater over Resources/menu/NAME.xml.
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Host;

namespace Android.Views
{
    public partial interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetChecked(bool check);
    }

    public partial interface IMenu : Android.Runtime.IJavaObject
    {
        IMenuItem FindItem(int id);
    }

    internal partial class HostMenuItem : Java.Lang.Object, IMenuItem
    {
        internal readonly string Title;
        internal bool Checkable, Enabled = true;
        public HostMenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        public bool IsVisible { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetChecked(bool check) { IsChecked = check; return this; }
    }

    internal partial class HostMenu : Java.Lang.Object, IMenu
    {
        internal readonly List<HostMenuItem> Items = new List<HostMenuItem>();
        public IMenuItem FindItem(int id) { return Items.Find(i => i.ItemId == id); }

        // The visible items, one a line: id name, title, checkbox state when checkable.
        internal string Print(string indent)
        {
            StringBuilder sb = new StringBuilder();
            foreach (HostMenuItem i in Items)
                if (i.IsVisible)
                    sb.Append(indent).Append(HostResources.Name("Id", i.ItemId)).Append(" \"").Append(i.Title).Append('"')
                      .Append(i.Checkable ? (i.IsChecked ? " [x]" : " [ ]") : "").Append(i.Enabled ? "" : " (disabled)").Append('\n');
            return sb.ToString();
        }
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        internal MenuInflater() { }
        /// <summary>
        /// Only a HostMenu is accepted here, and any other IMenu throws InvalidCastException, while
        /// Android's inflater fills any Menu.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu) { HostResources.InflateMenu(menuRes, (HostMenu)menu); }
    }
}
