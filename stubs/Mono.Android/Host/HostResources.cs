// Part of the Android host stand-in: the app's resources. Ids come from its Resource classes by reflection; values, layouts
// and menus from its embedded Resources/values/*.xml, Resources/layout/NAME.xml and Resources/menu/NAME.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Graphics.Drawables
{
    public partial class Drawable { internal int m_iHostResId; }
}

namespace Android.Host
{
    static partial class HostResources
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static Assembly s_oApp;
        static readonly Dictionary<string, Dictionary<int, string>> s_oNames = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, Dictionary<string, int>> s_oIds = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<string, string> s_oValues = new Dictionary<string, string>();

        internal static Type AppResourceType { get; private set; }

        // Reads the ids of every Resource class in the app (its own namespace first) and all values files.
        internal static void Load(Type launcher)
        {
            if (s_oApp == launcher.Assembly) return;
            s_oApp = launcher.Assembly;
            AppResourceType = s_oApp.GetType(launcher.Namespace + ".Resource");
            Android.Runtime.ResourceIdManager.UpdateIdValues();
            s_oNames.Clear(); s_oIds.Clear(); s_oValues.Clear();
            IEnumerable<Type> oTypes = s_oApp.GetTypes().Where(t => t.Name == "Resource" && !t.IsNested).OrderBy(t => t == AppResourceType ? 0 : 1);
            foreach (Type t in oTypes)
                foreach (Type k in t.GetNestedTypes())
                {
                    if (!s_oNames.ContainsKey(k.Name)) { s_oNames[k.Name] = new Dictionary<int, string>(); s_oIds[k.Name] = new Dictionary<string, int>(); }
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int v = (int)f.GetValue(null);
                        s_oNames[k.Name].TryAdd(v, f.Name);
                        s_oIds[k.Name].TryAdd(f.Name, v);
                    }
                }
            foreach (string r in s_oApp.GetManifestResourceNames().Where(n => n.StartsWith("Resources/values/")).OrderBy(n => n))
                foreach (XElement e in Xml(r).Root.Elements())
                {
                    string sName = (string)e.Attribute("name");
                    if (sName == null) continue;
                    s_oValues[(e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName) + "/" + sName] = e.Name.LocalName == "string" ? Text(e.Value) : e.Value.Trim();
                }
        }

        static XDocument Xml(string name)
        {
            using (Stream s = s_oApp.GetManifestResourceStream(name))
                return s == null ? null : XDocument.Load(s);
        }

        // aapt's string rules: outer whitespace dropped, runs collapsed, quotes kept as typed, backslash escapes.
        static string Text(string s)
        {
            s = Regex.Replace(s.Trim(), @"\s+", " ");
            if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
        }

        internal static string Name(string kind, int value)
        {
            Dictionary<int, string> d; string s;
            return s_oNames.TryGetValue(kind, out d) && d.TryGetValue(value, out s) ? s : null;
        }

        internal static int Id(string kind, string name)
        {
            Dictionary<string, int> d; int v;
            return s_oIds.TryGetValue(kind, out d) && d.TryGetValue(name, out v) ? v : View.NoId;
        }

        internal static string ViewName(View v)
        {
            if (v.Id == Android.Resource.Id.List) return "list";
            return (v.Id == View.NoId ? null : Name("Id", v.Id)) ?? v.m_sIdName ?? "";
        }

        static Exception NotFound(int id) { return new Java.Lang.RuntimeException("Resources$NotFoundException: Resource ID #0x" + id.ToString("x")); }

        internal static string Value(string kind, string tag, int id)
        {
            string sName = Name(kind, id), s;
            if (sName == null || !s_oValues.TryGetValue(tag + "/" + sName, out s)) throw NotFound(id);
            return s;
        }

        // A colour value, following @color/ references.
        internal static string ColorValue(int id)
        {
            string s = Value("Color", "color", id);
            for (int i = 0; i < 8 && s.StartsWith("@color/"); i++)
                if (!s_oValues.TryGetValue("color/" + s.Substring(7), out s)) throw NotFound(id);
            return s;
        }

        internal static Android.Graphics.Drawables.Drawable Drawable(int id)
        {
            if (Name("Drawable", id) == null) throw NotFound(id);
            // The drawable only carries its resource id, and no image is loaded, unlike Android's
            // Resources.getDrawable.
            return new Android.Graphics.Drawables.Drawable { m_iHostResId = id };
        }

        internal static int DrawableId(Android.Graphics.Drawables.Drawable d) { return d == null ? 0 : d.m_iHostResId; }

        // A layout attribute's text: @string/x from the values, else as written.
        static string Resolve(string s)
        {
            if (s == null) return null;
            if (s.StartsWith("@string/")) { string v; return s_oValues.TryGetValue("string/" + s.Substring(8), out v) ? v : s; }
            // Only ok and cancel map to text here (OK, Cancel); any other framework string gives
            // its bare name, where Android would show the framework's own text.
            if (s.StartsWith("@android:string/")) return s.Substring(16) == "ok" ? "OK" : s.Substring(16) == "cancel" ? "Cancel" : s.Substring(16);
            return s.Replace("\\n", "\n");
        }

        static XDocument Named(string dir, string kind, int id)
        {
            string sName = Name(kind, id);
            XDocument x = sName == null ? null : Xml("Resources/" + dir + "/" + sName + ".xml");
            if (x == null) throw NotFound(id);
            return x;
        }

        internal static View InflateLayout(Context context, int layoutId)
        {
            return Inflate(context, Named("layout", "Layout", layoutId).Root);
        }

        static View Inflate(Context c, XElement e)
        {
            View v;
            switch (e.Name.LocalName)
            {
                case "TextView": v = new TextView(c); break;
                case "EditText": v = new EditText(c); break;
                case "Button": v = new Button(c); break;
                case "CheckBox": v = new CheckBox(c); break;
                // ImageButton is built as a plain ImageView and HorizontalScrollView as a
                // ScrollView, where Android builds the named classes.
                case "ImageView": case "ImageButton": v = new ImageView(c); break;
                case "Spinner": v = new Spinner(c); break;
                case "ListView": v = new ListView(c); break;
                case "ProgressBar": v = new ProgressBar(c); break;
                case "ScrollView": case "HorizontalScrollView": v = new ScrollView(c); break;
                case "View": v = new View(c); break;
                // Every tag not listed, such as FrameLayout or RelativeLayout, becomes a
                // LinearLayout, horizontal unless orientation is vertical; Android's inflater
                // creates the named class instead.
                default: v = new LinearLayout(c) { Orientation = (string)e.Attribute(A + "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal }; break;
            }
            string s = (string)e.Attribute(A + "id");
            if (s == "@android:id/list") v.Id = Android.Resource.Id.List;
            else if (s != null) { v.m_sIdName = s.Substring(s.IndexOf('/') + 1); v.Id = Id("Id", v.m_sIdName); }
            v.m_sOnClick = (string)e.Attribute(A + "onClick");
            if (v.m_sOnClick != null) v.Clickable = true;
            s = (string)e.Attribute(A + "visibility");
            v.Visibility = s == "gone" ? ViewStates.Gone : s == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if ((string)e.Attribute(A + "enabled") == "false") v.Enabled = false;
            TextView tv = v as TextView;
            if (tv != null)
            {
                tv.Text = Resolve((string)e.Attribute(A + "text")) ?? "";
                tv.Hint = Resolve((string)e.Attribute(A + "hint"));
                s = (string)e.Attribute(A + "inputType") ?? "";
                // Only the listed variants are told apart, and other flags are dropped:
                // numberDecimal gives 2 and phone gives 1, where Android would keep the decimal
                // flag and use the phone class (3).
                tv.InputType = (Android.Text.InputTypes)(s.Contains("numberPassword") ? 0x12 : s.Contains("textVisiblePassword") ? 0x91
                    : s.Contains("textPassword") ? 0x81 : s.StartsWith("number") ? 2 : 1);
                if (v is CompoundButton cb) cb.Checked = (string)e.Attribute(A + "checked") == "true";
            }
            if (v is ImageView iv && ((string)e.Attribute(A + "src") ?? "").StartsWith("@drawable/"))
                iv.m_iResource = Id("Drawable", ((string)e.Attribute(A + "src")).Substring(10));
            // Children of an AdapterView in the XML are skipped, whereas Android's AdapterView
            // throws when views are added to it.
            if (v is ViewGroup g && !(v is AdapterView))
                foreach (XElement child in e.Elements()) g.AddView(Inflate(c, child));
            return v;
        }

        internal static void InflateMenu(int menuId, HostMenu menu)
        {
            foreach (XElement e in Named("menu", "Menu", menuId).Root.Descendants("item"))
            {
                string sId = (string)e.Attribute(A + "id") ?? "";
                HostMenuItem i = new HostMenuItem(Id("Id", sId.Substring(sId.IndexOf('/') + 1)), Resolve((string)e.Attribute(A + "title")) ?? "");
                string sGroup = (string)e.Parent.Attribute(A + "checkableBehavior");
                i.Checkable = (string)e.Attribute(A + "checkable") == "true" || (sGroup != null && sGroup != "none");
                i.Enabled = (string)e.Attribute(A + "enabled") != "false";
                i.SetChecked((string)e.Attribute(A + "checked") == "true");
                i.SetVisible((string)e.Attribute(A + "visible") != "false");
                menu.Items.Add(i);
            }
        }

        // Calls the method of the context (the activity) exported under that name, as android:onClick does.
        internal static void CallExport(Context context, string name, View view)
        {
            for (Type t = context.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Java.Interop.ExportAttribute a = m.GetCustomAttribute<Java.Interop.ExportAttribute>();
                    if (a != null && (a.Name ?? m.Name) == name)
                    {
                        try { m.Invoke(context, new object[] { view }); }
                        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                        return;
                    }
                }
            throw new Java.Lang.IllegalStateException("Could not find method " + name + "(View) in the activity class " + context.GetType().Name + " for onClick handler on view " + ViewName(view));
        }
    }
}
