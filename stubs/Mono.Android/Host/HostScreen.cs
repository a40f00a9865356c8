// Part of the Android host stand-in: prints the screen of the top activity (action bar, visible views, dialog, popup).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    static partial class HostScreen
    {
        internal static string Print(Activity a, Dialog d, PopupMenu p, bool camera)
        {
            StringBuilder sb = new StringBuilder();
            ActionBar ab = a.ActionBar;
            sb.Append("activity ").Append(a.GetType().Name).Append('\n');
            sb.Append("title: ").Append(ab.m_bHomeAsUp ? "< " : "").Append(ab.Title ?? a.GetType().GetCustomAttribute<ActivityAttribute>()?.Label);
            if (!string.IsNullOrEmpty(ab.Subtitle)) sb.Append(" / ").Append(ab.Subtitle);
            sb.Append('\n');
            if (ab.NavigationMode == ActionBarNavigationMode.Tabs && ab.TabCount > 0)
                sb.Append("tabs: ").Append(string.Join(" | ", ab.m_oTabs.Select(t => (t == ab.SelectedTab ? "*" : "") + (t.m_bIcon ? "(" + Image(t.m_iIcon) + ") " : "") + t.Text))).Append('\n');
            Views(sb, a.m_oContent, "");
            if (d != null)
            {
                sb.Append("dialog: ").Append(d.m_sTitle).Append('\n');
                AlertDialog ad = d as AlertDialog;
                if (ad != null && ad.m_sMessage != null)
                    foreach (string s in ad.m_sMessage.Replace("\r\n", "\n").Split('\n')) sb.Append("  ").Append(s).Append('\n');
                Views(sb, d.m_oContent, "  ");
                if (ad != null && ad.m_sButtons.Any(b => b != null))
                    sb.Append("  buttons: ").Append(string.Join(" | ", ad.m_sButtons.Where(b => b != null))).Append('\n');
            }
            if (p != null) sb.Append("popup:\n").Append(p.m_oMenu.Print("  "));
            if (camera) sb.Append("camera: waiting for a picture\n");
            return sb.ToString();
        }

        static string Color(int? argb) { return argb.HasValue ? "#" + (argb.Value & 0xFFFFFF).ToString("X6") : null; }

        static string Image(int resId) { return "@drawable/" + (HostResources.Name("Drawable", resId) ?? resId.ToString()); }

        static bool HasIds(View v)
        {
            if (v.Id != View.NoId || v.m_sIdName != null) return true;
            ViewGroup g = v as ViewGroup;
            return g != null && !(v is AdapterView) && g.Children.Any(HasIds);
        }

        // One line per visible view: id name, type, then text or state.
        static void Views(StringBuilder sb, View v, string indent)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            string sName = HostResources.ViewName(v);
            string sHead = indent + (sName.Length > 0 ? sName + " " : "") + v.GetType().Name;
            ViewGroup g = v as ViewGroup;
            if (v is ListView lv)
            {
                List<View> oRows = lv.Rows;
                sb.Append(sHead).Append(' ').Append(oRows.Count).Append(" rows").Append(lv.Adapter == null ? " (no adapter)" : "").Append('\n');
                for (int i = 0; i < oRows.Count; i++) sb.Append(indent).Append("  [").Append(i).Append("] ").Append(Texts(oRows[i])).Append('\n');
                return;
            }
            if (v is Spinner sp)
            {
                int n = sp.Adapter == null ? 0 : sp.Adapter.Count;
                sb.Append(sHead).Append(": ").Append(string.Join(" | ", Enumerable.Range(0, n).Select(i => (i == sp.SelectedItemPosition ? "*" : "") + (sp.ItemText(i).Length > 0 ? sp.ItemText(i) : "\"\""))));
                sb.Append(v.Enabled ? "" : " (disabled)").Append('\n');
                return;
            }
            if (g != null)
            {
                if (!g.Children.Any(HasIds) && !(g is LinearLayout ll && ll.Orientation == Orientation.Vertical) && !(g is ScrollView))
                {
                    string s = Texts(v);
                    if (s.Length > 0) sb.Append(sHead).Append(": ").Append(s).Append('\n');
                    return;
                }
                string sInner = indent;
                if (sName.Length > 0) { sb.Append(sHead).Append(Flags(v)).Append('\n'); sInner = indent + "  "; }
                foreach (View c in g.Children.ToArray()) Views(sb, c, sInner);
                return;
            }
            string sState = State(v);
            if (sName.Length == 0 && sState.Length == 0) return;
            sb.Append(sHead).Append(sState).Append(Flags(v)).Append('\n');
        }

        static string Flags(View v)
        {
            string s = v.Enabled ? "" : " (disabled)";
            if (v.m_iBackColor.HasValue) s += " bg" + Color(v.m_iBackColor);
            if (v is TextView t && t.m_bSizeSet) s += " size" + t.TextSize;
            return s;
        }

        static string Shown(TextView t) { return (t.IsPassword ? new string('•', t.Text.Length) : t.Text).Replace("\r\n", " / ").Replace("\n", " / "); }

        // The state part of a leaf view's line; empty when an unnamed view shows nothing.
        static string State(View v)
        {
            if (v is CompoundButton cb) return (cb.Checked ? " [x]" : " [ ]") + (cb.Text.Length > 0 ? " \"" + cb.Text + "\"" : "");
            if (v is TextView t)
            {
                if (t.Text.Length == 0) return HostResources.ViewName(v).Length == 0 ? "" : " \"\"" + (t.Hint != null ? " hint \"" + t.Hint + "\"" : "");
                return " \"" + Shown(t) + "\"";
            }
            if (v is ImageView iv)
            {
                if (iv.m_oBitmap != null) return " " + iv.m_oBitmap.Width + "x" + iv.m_oBitmap.Height;
                return iv.m_iResource != 0 ? " " + Image(iv.m_iResource) : HostResources.ViewName(v).Length == 0 ? "" : " (empty)";
            }
            return "";
        }

        // The texts a view tree shows, in order, joined with " | " (colours set by code as #RRGGBB).
        internal static string Texts(View root)
        {
            List<string> oParts = new List<string>();
            Collect(root, oParts);
            return string.Join(" | ", oParts);
        }

        static void Collect(View v, List<string> parts)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            if (v is ViewGroup g && !(v is AdapterView))
            {
                if (v.m_iBackColor.HasValue) parts.Add("bg" + Color(v.m_iBackColor) + ":");
                foreach (View c in g.Children.ToArray()) Collect(c, parts);
                return;
            }
            string s = v is TextView t ? (t.Text.Length > 0 ? (v is CompoundButton cb ? (cb.Checked ? "[x] " : "[ ] ") : "") + Shown(t) : null) : State(v).Trim();
            if (string.IsNullOrEmpty(s)) return;
            if (v.m_iBackColor.HasValue) s += " bg" + Color(v.m_iBackColor);
            parts.Add(s);
        }
    }
}
