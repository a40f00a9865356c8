/*
 * Collects a name, a description and a photo choice on one form and hands them back as the
 * activity result to whichever activity started it. OnCreate binds the three inputs and presets
 * the checkbox from the launching intent. OK and Cancel are reached by name through Export, and
 * each one sets a result and finishes. The action bar's up arrow goes through Cancel, so leaving
 * that way returns no data.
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
    /// Asks for the name given and a description before a fingerprint capture. MainActivity
    /// builds the new record from the result and, when CapturePhoto is set, opens the camera
    /// first.
    /// </summary>
    [Activity (Label = "AssociationActivity", ParentActivity = typeof(MainActivity),  Theme="@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AssociationActivity : Activity
    {
        /// <summary>
        /// These are bound once in OnCreate and read by btnOK_Click, so they are null until the
        /// layout has been set.
        /// </summary>
        EditText m_txtMoniker = null;
        EditText m_txtDescription = null;
        CheckBox m_chkCapturePhoto = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);

            SetContentView(Resource.Layout.activity_association);
            m_txtMoniker = (EditText)FindViewById(Resource.Id.txtMoniker);
            m_txtDescription = (EditText)FindViewById(Resource.Id.txtDescription);
            m_chkCapturePhoto = (CheckBox)FindViewById(Resource.Id.chkCapturePhoto);

            // The last choice is remembered by the caller and passed back in here.
            m_chkCapturePhoto.Checked = Intent.GetBooleanExtra("CaptureAssociationPhoto", false);
        }

        /// <summary>
        /// The up arrow (Home) behaves exactly like Cancel, so the caller gets Result.Canceled
        /// instead of the default up navigation. Any other item falls through to the base class.
        /// </summary>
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

        /// <summary>
        /// Export gives the method a Java-visible name, so a layout onClick attribute naming it can
        /// reach it. An empty intent is still attached to the cancel result.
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
            Intent oResult = new Intent();
            // The texts go back as typed, untrimmed and possibly empty, because nothing is checked
            // before Result.Ok is set.
            oResult.PutExtra("Moniker", m_txtMoniker.Text.ToString());
            oResult.PutExtra("Description", m_txtDescription.Text.ToString());
            oResult.PutExtra("CapturePhoto", m_chkCapturePhoto.Checked);
            SetResult(Result.Ok, oResult);
            Finish();
        }
    }
}
