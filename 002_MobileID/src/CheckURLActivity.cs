/*
 * Lets the user edit one URL string and returns it as the activity result. The value arrives in
 * the URL extra and is written into the field through Common.setText. OK sends back the trimmed
 * text under the same key. Cancel and the up arrow return Result.Canceled with no extras.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Java.Interop;

namespace MobileID
{
    /// <summary>
    /// Shows the current server URL for editing. MainActivity decides what a changed or empty URL
    /// means, so the text is returned as typed (trimmed).
    /// </summary>
    [Activity (Label = "CheckURLActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class CheckURLActivity : Activity
    {
        EditText m_txtURL = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_check_url);
            m_txtURL = (EditText)FindViewById(Resource.Id.txtURL);

            // The extra is read under the same key that btnOK_Click writes back, so the value
            // keeps one name in both directions.
            Common.setText(this, m_txtURL, Intent.GetStringExtra("URL"));
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Home is routed to Cancel, so backing out with the up arrow never reports an edited
            // URL.
            int iId = item.ItemId;
            if (iId == Android.Resource.Id.Home)
            {
                btnCancel_Click(null);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        [Export("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {
            Intent oResult = new Intent();
            SetResult(Result.Canceled, oResult);
            Finish();
        }

        [Export("btnOK_Click")]
        public void btnOK_Click(View view)
        {
            Intent oResult = new Intent();
            // Trim strips leading and trailing whitespace. A field holding only spaces therefore
            // comes back as an empty string with Result.Ok, not as a cancel.
            oResult.PutExtra("URL", m_txtURL.Text.ToString().Trim());
            SetResult(Result.Ok, oResult);
            Finish();
        }
    }
}
