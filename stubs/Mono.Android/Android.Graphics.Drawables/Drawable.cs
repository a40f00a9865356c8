// Stands in for Android's android.graphics.drawable.Drawable (resource images need no file here).
namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object { }
}
