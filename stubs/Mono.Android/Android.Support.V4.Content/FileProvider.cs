// Stands in for the support library's FileProvider: a content Uri whose path is the file's absolute path.
namespace Android.Support.V4.Content
{
    public partial class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Parse("content://" + authority + Android.Net.Uri.Encode(file.AbsolutePath));
        }
    }
}
