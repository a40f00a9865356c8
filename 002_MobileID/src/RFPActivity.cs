/*
 * Fills a spinner from the RFP list the caller passes in, preselects the last chosen RFP, and
 * returns the choice as the "RFP" extra with Result.Ok. The list comes from the "RFPs" array,
 * limited to "NumRFPs" entries, and the previous choice comes from "RFP". Cancel and the Up arrow
 * return Result.Canceled with no extras.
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
    /// Picks the RFP that goes with the next searches. The list is the caller's, with its blank
    /// first entry; the caller ignores a blank choice.
    /// </summary>
    [Activity (Label = "RFPActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class RFPActivity : Activity
    {
        /// <summary>
        /// Filled in OnCreate and read in btnOK_Click.
        /// </summary>
        Spinner m_spinRFP = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_rfp);
            m_spinRFP = (Spinner)FindViewById(Resource.Id.spinRFP);

            // A missing "NumRFPs" extra reads as 0, which leaves the list empty.
            int iNumRFPs = Intent.GetIntExtra("NumRFPs", 0);
            string[] sRFPs = Intent.GetStringArrayExtra("RFPs");
            string sLast = Intent.GetStringExtra("RFP");

            List<string> oRFPs = new List<string>();
            // Copies entries up to the smaller of the count and the array length, and none when
            // the array is missing; for example, NumRFPs 5 with a 3-entry array gives 3 items.
            for (int i = 0; i < iNumRFPs && sRFPs != null && i < sRFPs.Length; i++)
            {
                oRFPs.Add(sRFPs[i]);
            }
            ArrayAdapter<string> oDataAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, oRFPs);
            oDataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            m_spinRFP.Adapter = (ISpinnerAdapter)oDataAdapter;
            // A missing or unknown last RFP leaves the spinner at position 0; with duplicate
            // entries IndexOf picks the first.
            if (oRFPs.Contains(sLast))
            {
                m_spinRFP.SetSelection(oRFPs.IndexOf(sLast));
            }
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            int iId = item.ItemId;
            // Up behaves like Cancel and consumes the event.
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
            // An empty list has no SelectedItem, so the result is "" and counts as the blank
            // choice.
            string sSelect = "";
            if (m_spinRFP.SelectedItem != null)
            {
                sSelect = m_spinRFP.SelectedItem.ToString();
            }

            Intent oResult = new Intent();
            // The chosen display string itself is returned, not its position.
            oResult.PutExtra("RFP", sSelect);
            SetResult(Result.Ok, oResult);
            Finish();
        }
    }
}
