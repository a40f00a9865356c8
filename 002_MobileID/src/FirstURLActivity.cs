/*
 * Shows a text box for the server URL and a spinner holding two fixed device-type strings, then
 * hands both back to the starting activity as intent extras. OK returns Result.Ok with "URL"
 * (trimmed) and "DeviceType". Cancel and the action bar's Up arrow both return Result.Canceled
 * with an empty intent. Each path ends the activity with Finish.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Java.Interop;

namespace MobileID
{
    /// <summary>
    /// First-run setup: the server URL and the scanner device type. MainActivity checks and saves
    /// both, so an empty URL is returned as typed and rejected there.
    /// </summary>
    [Activity (Label = "FirstURLActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FirstURLActivity : Activity
    {
        /// <summary>
        /// Looked up in OnCreate and read in btnOK_Click; a layout without txtURL leaves it null,
        /// and OK then throws.
        /// </summary>
        EditText m_txtURL = null;
        Spinner m_spinDeviceType = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_first_url);
            m_txtURL = (EditText)FindViewById(Resource.Id.txtURL);
            m_spinDeviceType = (Spinner)FindViewById(Resource.Id.spinDeviceType);

            // The caller stores these exact strings as the DeviceType setting and switches on them.
            List<string> oDeviceTypes = new List<string>();
            // Insertion order is display order, so "Evolution" sits at position 0 and is the item
            // selected when the form opens.
            oDeviceTypes.Add("Evolution");
            oDeviceTypes.Add("Evolution G2");
            ArrayAdapter<string> oDataAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, oDeviceTypes);
            oDataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            m_spinDeviceType.Adapter = (ISpinnerAdapter)oDataAdapter;
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            int iId = item.ItemId;
            // Up is handled as Cancel, and returning true consumes the event, so the parent
            // activity gets Result.Canceled rather than plain navigation.
            if (iId == Android.Resource.Id.Home)
            {
                btnCancel_Click(null);
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Export lets the layout's onClick attribute reach this method by name; the string must
        /// match the layout exactly.
        /// </summary>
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
            string sDeviceType = "";
            // SelectedItem is null only with nothing selected, which yields an empty DeviceType.
            if (m_spinDeviceType.SelectedItem != null)
            {
                sDeviceType = m_spinDeviceType.SelectedItem.ToString();
            }

            Intent oResult = new Intent();
            // Trim strips surrounding spaces, so " abc " comes back as "abc" and a field of only
            // spaces comes back empty.
            oResult.PutExtra("URL", m_txtURL.Text.ToString().Trim());
            oResult.PutExtra("DeviceType", sDeviceType);
            SetResult(Result.Ok, oResult);
            Finish();
        }
    }
}
