/*
 * Presents a spinner of reasons supplied by the launching intent and returns the choice as the
 * activity result. OnCreate builds the list with a leading blank entry and hooks ItemSelected, so
 * the free-text field shows only while the configured prompt entry is selected. isFreeTextSelected
 * is the one test shared by that handler and the OK button. OK rejects a blank choice or empty
 * free text, and otherwise returns FRReason together with FRReasonOther, which is empty unless
 * free text was used.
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
    /// Reason for a face search. The caller's list ends with the free-text prompt when free text
    /// is allowed; choosing it shows a text field, and the typed text is what goes back as
    /// FRReason, since the caller passes only FRReason on to the search.
    /// </summary>
    [Activity (Label = "FRReasonActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FRReasonActivity : Activity
    {
        /// <summary>
        /// Both fields come from the intent. The prompt is compared with the spinner's text, so it
        /// must equal one list entry exactly for free text to be detected.
        /// </summary>
        bool m_bFRReasonsFreeText = false;
        string m_sFRReasonFreeTextPrompt = "";

        Spinner m_spinFRReason = null;
        EditText m_txtOther = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_fr_reason);
            m_spinFRReason = (Spinner)FindViewById(Resource.Id.spinFRReason);
            m_txtOther = (EditText)FindViewById(Resource.Id.txtOther);

            string[] sFRReasons = Intent.GetStringArrayExtra("FRReasons");
            // Missing extras give false and null. With a null prompt no entry can match, so the
            // text field never appears.
            m_bFRReasonsFreeText = Intent.GetBooleanExtra("FRReasonsFreeText", false);
            m_sFRReasonFreeTextPrompt = Intent.GetStringExtra("FRReasonFreeTextPrompt");

            // A blank first entry means no reason is chosen yet, so the user has to pick one.
            List<string> oReasons = new List<string>();
            oReasons.Add("");
            // A null array leaves only the blank entry, so OK can do nothing but show the
            // select-a-reason toast.
            if (sFRReasons != null)
                oReasons.AddRange(sFRReasons);
            ArrayAdapter<string> oDataAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, oReasons);
            oDataAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            m_spinFRReason.Adapter = (ISpinnerAdapter)oDataAdapter;
            // The handler runs on each selection event and sets the field's visibility from the
            // current item every time.
            m_spinFRReason.ItemSelected += (s, e) =>
            {
                Common.setVisible(this, m_txtOther, isFreeTextSelected());
            };
            // The field starts hidden, so it is not shown before any selection event has arrived.
            Common.setVisible(this, m_txtOther, false);
        }

        private bool isFreeTextSelected()
        {
            // The match is exact and case-sensitive on the displayed text. With free text
            // disabled, the prompt entry counts as an ordinary reason and is returned as it is.
            return m_bFRReasonsFreeText && m_spinFRReason.SelectedItem != null && m_spinFRReason.SelectedItem.ToString().Equals(m_sFRReasonFreeTextPrompt);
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
            string sFRReason = "";
            string sFRReasonOther = "";

            // The blank first entry reads back as an empty string and is rejected with a toast,
            // which keeps the screen open.
            if (m_spinFRReason.SelectedItem != null)
                sFRReason = m_spinFRReason.SelectedItem.ToString();
            if (string.IsNullOrEmpty(sFRReason))
            {
                Common.makeToast(this, "Please select a reason.", ToastLength.Short);
                return;
            }

            if (isFreeTextSelected())
            {
                sFRReasonOther = m_txtOther.Text.ToString().Trim();
                if (string.IsNullOrEmpty(sFRReasonOther))
                {
                    // SetError with a null icon shows the default error marker on the field, focus
                    // moves to it, and the screen stays open.
                    m_txtOther.SetError("Please enter a reason.", null);
                    m_txtOther.RequestFocus();
                    return;
                }
                // Example: choosing the prompt and typing " spot check " returns "spot check" in
                // both FRReason and FRReasonOther. Choosing an ordinary reason leaves
                // FRReasonOther empty.
                sFRReason = sFRReasonOther;
            }

            Intent oResult = new Intent();
            oResult.PutExtra("FRReason", sFRReason);
            oResult.PutExtra("FRReasonOther", sFRReasonOther);
            SetResult(Result.Ok, oResult);
            Finish();
        }
    }
}
