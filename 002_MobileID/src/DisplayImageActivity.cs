/*
 * Shows a full-screen image whose bytes arrive in the starting intent, with the intent's "Name"
 * string as the action bar subtitle. Tapping the image and pressing the action bar up arrow both
 * go through btnCancel_Click, which closes the activity.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using static Android.Widget.Toast;
using Android.Content;
using Android.Views;
using Android.Content.PM;
using Android.Media;

namespace MobileID
{
    /// <summary>
    /// Rotation is handled in place rather than by recreating the activity, so OnCreate does not
    /// decode the bitmap again.
    /// </summary>
    [Activity(Label = "DisplayImageActivity",
        Theme = "@style/AppTheme",
        ScreenOrientation = ScreenOrientation.FullUser,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)] 
    class DisplayImageActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //show back option in action bar
            ActionBar.Title = Common.getAppName(this); ;
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            SetContentView(Resource.Layout.layout_displayImage);

            string name = Intent.GetStringExtra("Name");
            ActionBar.Subtitle = name;

            byte[] tmpAA = Intent.GetByteArrayExtra("Image");
            ImageView imv = (ImageView)FindViewById(Resource.Id.imageViewShow);

            // Decodes the whole array, from offset 0 to its full length, into a bitmap.
            Android.Graphics.Bitmap objDynamicImage = Android.Graphics.BitmapFactory.DecodeByteArray(tmpAA, 0, tmpAA.Length); //decode bitmap
            imv.SetImageBitmap(objDynamicImage);//set bitmap
            // FitCenter scales the image to fit the view while keeping its aspect ratio.
            imv.SetScaleType(ImageView.ScaleType.FitCenter);

            imv.Click += delegate
            {
                btnCancel_Click(null);
            };

        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            int menuItemId = item.ItemId;

            switch (menuItemId)
            {
                // The up arrow enabled in OnCreate reports this id.
                case Android.Resource.Id.Home://actionbar back
                    btnCancel_Click(null); //cancel
                    return true;
                default:
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Export exposes the method to Java under this name, so a layout onClick attribute can
        /// call it.
        /// </summary>
        [Java.Interop.Export("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {         
            Finish();
        }
    }
}
