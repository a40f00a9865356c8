/*
 * Shows three fixed retention choices in a spinner and preselects the string passed in the
 * "Retention" extra. OK returns the chosen display text as the "Retention" extra with Result.Ok;
 * Cancel or Up returns Result.Canceled. Because the value travels as display text, the caller must
 * compare it with these exact strings.
 */
using System;
using System.Timers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Net;
using Android.Views.InputMethods;
using Android.Telephony;
using Android.Database;
using Android.Provider;

using FPS;


using Java.Interop;
using Java.Util;
using Java.Lang;
using Java.IO;

namespace MobileID
{
    [Activity (Label = "RetentionActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class RetentionActivity : Activity
    {
        Spinner m_spinRetention = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
 
            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            
            // Create your application here
            SetContentView(Resource.Layout.activity_retention);
            m_spinRetention = (Spinner)FindViewById(Resource.Id.spinRetention);

            // This may be null or an unknown value. In that case Contains is false, and the
            // spinner stays on its first item, "6 Hours".
            string sLast = Intent.GetStringExtra("Retention");

            List<string> oRetention = new System.Collections.Generic.List<string>();
            oRetention.Add("6 Hours");
            oRetention.Add("10 Transactions");
            oRetention.Add("20 Transactions");
            ArrayAdapter<string> oDataAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, oRetention);
            oDataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            m_spinRetention.Adapter = (ISpinnerAdapter)oDataAdapter;
            // Only an exact, case-sensitive match preselects an item. "10 Transactions" selects
            // position 1, while "10 transactions" leaves the default.
            if (oRetention.Contains(sLast))
            {
                m_spinRetention.SetSelection(((ArrayAdapter)m_spinRetention.Adapter).GetPosition(sLast));
            }
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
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
            // This is the fallback when the spinner reports no selected item; otherwise the
            // selected item's text is returned unchanged.
            string sSelect = "10 Transactions";
            if (m_spinRetention.SelectedItem != null)
            {
                sSelect = m_spinRetention.SelectedItem.ToString();
            }

            Intent oResult = new Intent();
            oResult.PutExtra("Retention", sSelect);
            SetResult(Result.Ok, oResult);
            Finish();
        }
    }
}
