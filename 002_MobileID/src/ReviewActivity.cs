/*
 * Lets the user set a review status and comment on a record that arrives as JSON in the
 * "Transaction" extra. The status choices come as two parallel arrays of values and descriptions,
 * with a count. OnCreate fills the spinner and preselects the record's current status. OK writes
 * the chosen status value, the comment and the send flag onto the record, then returns it with
 * Result.Ok. Any failure during setup is shown as an alert, and OK then refuses to continue.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Java.Interop;

using Newtonsoft.Json;

namespace MobileID
{
    /// <summary>
    /// Review of a record with hits: a review status and a comment. The record comes in as JSON
    /// and goes back as a serializable with both set; MainActivity copies them onto the live
    /// record and queues it for sending.
    /// </summary>
    [Activity (Label = "ReviewActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ReviewActivity : Activity
    {
        /// <summary>
        /// Stays null when the JSON could not be read; btnOK_Click checks for that.
        /// </summary>
        Transaction m_oTransaction = null;
        /// <summary>
        /// Values and descriptions are parallel arrays; only the first m_iNumReviewStatusValues
        /// entries are used.
        /// </summary>
        int[] m_iReviewStatusVals = null;
        string[] m_sReviewStatusDescriptions = null;
        int m_iNumReviewStatusValues = 0;
        string m_sLastError = "";

        Spinner m_spinReviewStatus = null;
        EditText m_txtComment = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_review);
            m_spinReviewStatus = (Spinner)FindViewById(Resource.Id.spinReviewStatus);
            m_txtComment = (EditText)FindViewById(Resource.Id.txtComment);

            try
            {
                // Missing or malformed JSON makes the deserializer throw, so control goes to the
                // catch with the spinner possibly still empty.
                m_oTransaction = JsonConvert.DeserializeObject<Transaction>(Intent.GetStringExtra("Transaction"));
                m_iReviewStatusVals = Intent.GetIntArrayExtra("ReviewStatusVals");
                m_sReviewStatusDescriptions = Intent.GetStringArrayExtra("ReviewStatusDescriptions");
                m_iNumReviewStatusValues = Intent.GetIntExtra("NumReviewStatusValues", 0);

                // The descriptions are listed in the order of the values, so a spinner position
                // is also an index into m_iReviewStatusVals.
                List<string> oDescriptions = new List<string>();
                // Stays -1 when the record's current status matches none of the values, and the
                // spinner then stays at position 0; if several values match, the last one wins.
                int iSelect = -1;
                // Both arrays are indexed up to the count, so a count larger than either array
                // throws IndexOutOfRangeException, which the catch reports.
                for (int i = 0; i < m_iNumReviewStatusValues; i++)
                {
                    oDescriptions.Add(m_sReviewStatusDescriptions[i]);
                    if (m_iReviewStatusVals[i] == m_oTransaction.getReviewStatusVal())
                        iSelect = i;
                }
                ArrayAdapter<string> oDataAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, oDescriptions);
                oDataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                m_spinReviewStatus.Adapter = (ISpinnerAdapter)oDataAdapter;
                if (iSelect >= 0)
                    m_spinReviewStatus.SetSelection(iSelect);

                // The existing comment is shown for editing, so OK sends back whatever is left in
                // the box.
                Common.setText(this, m_txtComment, m_oTransaction.getReviewComment());
            }
            catch (System.Exception ex)
            {
                // Setup stops at the failing step, and the activity stays open on whatever was
                // filled in so far.
                m_sLastError = "Error (ReviewActivity): " + ex.Message;
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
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
            // Cancel returns no record, so edits made on screen are dropped.
            SetResult(Result.Canceled, oResult);
            Finish();
        }

        [Export("btnOK_Click")]
        public void btnOK_Click(View view)
        {
            // A spinner with no adapter or no items reports position -1, which the range check
            // rejects.
            int iPos = m_spinReviewStatus.SelectedItemPosition;
            // The position must lie in 0..count-1; with a count of 3 the valid positions are 0, 1
            // and 2.
            if (m_oTransaction == null || iPos < 0 || iPos >= m_iNumReviewStatusValues)
            {
                Common.makeToast(this, "Please select a review status.", ToastLength.Short);
                return;
            }

            // Maps the position back through the parallel array: values {10, 20, 30} with position
            // 1 store 20.
            m_oTransaction.setReviewStatusVal(m_iReviewStatusVals[iPos]);
            // The comment is stored exactly as typed, without trimming.
            m_oTransaction.setReviewComment(m_txtComment.Text.ToString());
            m_oTransaction.setSendReviewToServer(true);

            Intent oResult = new Intent();
            // The edited record goes back as an object extra rather than as JSON.
            oResult.PutExtra("Transaction", m_oTransaction);
            SetResult(Result.Ok, oResult);
            Finish();
        }
    }
}
