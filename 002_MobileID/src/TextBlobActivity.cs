/*
 * Displays one block of text passed in the launching Intent under the "TextBlob" extra, with the
 * "Title" extra shown above it. The current text size lives in a field and is reapplied to the
 * view after each menu step. The Up button and the cancel button both just finish the activity.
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
    /// Shows a long (multi-line) hit value in full, with its prompt as the subtitle. The menu
    /// makes the text larger or smaller.
    /// </summary>
    [Activity (Label = "TextBlobActivity", ParentActivity = typeof(DisplayRecordActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class TextBlobActivity : Activity
    {
        TextView m_txtTextBlob = null;
        /// <summary>
        /// Size in the units of TextView.TextSize (sp). Orientation and screen-size changes are
        /// declared as handled, so rotation does not recreate the activity and the chosen size
        /// survives it.
        /// </summary>
        float m_fTextSize = 16;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);
            ActionBar.Subtitle = Intent.GetStringExtra("Title");
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_text_blob);
            m_txtTextBlob = (TextView)FindViewById(Resource.Id.txtTextBlob);
            m_txtTextBlob.TextSize = m_fTextSize;
            Common.setText(this, m_txtTextBlob, Intent.GetStringExtra("TextBlob"));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_text_blob, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    btnCancel_Click(null);
                    return true;
                case Resource.Id.action_font_larger:
                    // Each step adds 2 and there is no upper bound, so repeated taps go 18, 20, 22
                    // and on.
                    m_fTextSize += 2;
                    m_txtTextBlob.TextSize = m_fTextSize;
                    return true;
                case Resource.Id.action_font_smaller:
                    // Kept readable: the text never goes below 8.
                    if (m_fTextSize > 8)
                        m_fTextSize -= 2;
                    // Starting from 16, the steps go 14, 12, 10, 8; at 8 the check fails and the
                    // same size is simply set again.
                    m_txtTextBlob.TextSize = m_fTextSize;
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Export makes the method callable from Java by this name, for example from an onClick
        /// attribute; the menu's Home case calls it with a null view.
        /// </summary>
        [Export("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {
            Finish();
        }
    }
}
