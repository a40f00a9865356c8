// Stands in for Android's android.content.res Resources (values from the app's embedded Resources/values/*.xml) and AssetManager.
using Android.Content;
using Android.Host;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        readonly Context m_oContext;
        internal Resources(Context context) { m_oContext = context; }

        public string GetString(int id) { return HostResources.Value("String", "string", id); }
        public Android.Graphics.Color GetColor(int id) { return Android.Graphics.Color.ParseColor(HostResources.ColorValue(id)); }
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) { return HostResources.Drawable(id); }

        public int GetInteger(int id)
        {
            if (id == Android.Resource.Integer.ConfigShortAnimTime) return 200;
            return int.Parse(HostResources.Value("Integer", "integer", id));
        }
    }

    // The app's Assets/ files, embedded in its assembly as "Assets/NAME".
    public partial class AssetManager : Java.Lang.Object
    {
        public System.IO.Stream Open(string fileName)
        {
            System.IO.Stream s = AndroidHost.AppAssembly.GetManifestResourceStream("Assets/" + fileName);
            if (s == null) throw new Java.IO.FileNotFoundException(fileName);
            return s;
        }
    }
}
