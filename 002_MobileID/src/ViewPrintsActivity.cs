/*
 * Shows up to two fingerprint images, each with its finger label, from a Transaction passed as
 * JSON in the "Transaction" intent extra. An image is shown only if its file name is non-empty and
 * the file exists. Tapping a shown image reads its file and opens DisplayImageActivity with the
 * raw bytes and the label. Leaving through the action bar's home button or btnCancel_Click ends
 * the activity with a Canceled result.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Java.Lang;
using Java.Interop;
using Java.IO;
using Android.Runtime;
using Android.Graphics;
using Android.Provider;


namespace MobileID
{
    /// <summary>
    /// Listing ScreenSize and Orientation under ConfigurationChanges keeps rotation from recreating
    /// the activity, so OnCreate does not rerun and the images are not decoded again.
    /// </summary>
    [Activity(Label = "ViewPrintsActivity", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.FullUser, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ViewPrintsActivity : Activity
    {
        //============================================================================================================================
        private TextView m_txtFinger1;
        private ImageView m_imgFP1;
        private TextView m_txtFinger2;
        private ImageView m_imgFP2;

        private string m_sLastError = "";
        /// <summary>
        /// Kept as a field because the click handlers read the file names and finger labels from it
        /// when tapped.
        /// </summary>
        Transaction m_oTransaction;

        //============================================================================================================================
        protected override void OnCreate(Bundle savedInstanceState)
        {

            Java.IO.File oFile;
            Android.Graphics.Bitmap oBitmap;

            base.OnCreate(savedInstanceState);

            //Set the screen title
            ActionBar.Title = Common.getAppName(this);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
         
            SetContentView(Resource.Layout.viewprints);

            // The caller must put the Transaction serialized as JSON under the key "Transaction";
            // the getters below are called on the result.
            m_oTransaction = Newtonsoft.Json.JsonConvert.DeserializeObject<Transaction>(Intent.GetStringExtra("Transaction"));

            m_txtFinger1 = FindViewById<TextView>(Resource.Id.txtPrint1);
            m_imgFP1 = FindViewById<ImageView>(Resource.Id.imgFP1);
            m_txtFinger2 = FindViewById<TextView>(Resource.Id.txtPrint2);
            m_imgFP2 = FindViewById<ImageView>(Resource.Id.imgFP2);

            // If the name is empty or the file is missing, the label and image keep their layout
            // defaults and no click handler is attached, so tapping does nothing.
            if (!string.IsNullOrEmpty(m_oTransaction.getFinger1FileNameBMP()))
            {
                oFile = new Java.IO.File(m_oTransaction.getFinger1FileNameBMP());

                if (oFile.Exists())
                {
            
                    Common.setText(this, (View)m_txtFinger1, m_oTransaction.getStringForFinger(m_oTransaction.getFinger1()));
                    oBitmap = BitmapFactory.DecodeFile(oFile.AbsolutePath);
                    Common.setBitmap(this, m_imgFP1, oBitmap);
                    // The handler reads the file name again at tap time, so it uses the same path
                    // that was checked above.
                    m_imgFP1.Click += (object param0, EventArgs param1) => { imgOnClick(m_oTransaction.getFinger1FileNameBMP(), m_oTransaction.getStringForFinger(m_oTransaction.getFinger1())); };
                }
            }
            if (!string.IsNullOrEmpty(m_oTransaction.getFinger2FileNameBMP()))
            {
                oFile = new Java.IO.File(m_oTransaction.getFinger2FileNameBMP());

                if (oFile.Exists())
                {
       
                    Common.setText(this, (View)m_txtFinger2, m_oTransaction.getStringForFinger(m_oTransaction.getFinger2()));
                    oBitmap = BitmapFactory.DecodeFile(oFile.AbsolutePath);
                    Common.setBitmap(this, m_imgFP2, oBitmap); 
                    m_imgFP2.Click += (object param0, EventArgs param1) => { imgOnClick(m_oTransaction.getFinger2FileNameBMP(), m_oTransaction.getStringForFinger(m_oTransaction.getFinger2())); };
                }
            }

        }

        //============================================================================================================================
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int btnId = item.ItemId;

            switch (btnId)
            {
                // Android.Resource.Id.Home is the up arrow turned on by SetDisplayHomeAsUpEnabled,
                // and it is handled like cancel.
                case Android.Resource.Id.Home:
                    btnCancel_Click(null);
                    return true;
                default:
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        //============================================================================================================================
        private void imgOnClick(string sFileName, string sText)
        {
            int iStatus = 0;
            byte[] byFileImage = new byte[0];

            try
            {

                // A nonzero status is treated as failure, and the message that readFile put in
                // m_sLastError is shown in an alert.
                iStatus = Common.readFile(sFileName, ref byFileImage, ref m_sLastError);
                if (iStatus != 0)
                {
                    Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                    return;
                }

                Intent oImageViewIntent = new Intent(this, typeof(DisplayImageActivity));
                oImageViewIntent.PutExtra("Name", sText);
                // The image is passed as the file's bytes rather than its path.
                oImageViewIntent.PutExtra("Image", byFileImage);
                StartActivity(oImageViewIntent);

            }
            catch (System.Exception ex)
            {
                m_sLastError = "Error (imgFP.Click): " + ex.Message;
                Common.makeAlert(this, Common.getAppName(this), m_sLastError);
                return;
            }
        }

        //============================================================================================================================
        [Export("btnCancel_Click")]
        public void btnCancel_Click(View view)
        {

            // The view parameter is never read, which is why OnOptionsItemSelected can pass null.
            // The result intent carries no extras.
            Intent oReturnIntent = new Intent();

            SetResult(Result.Canceled, oReturnIntent);

            Finish();
        }

    }//public class ViewPrintsActivity : Activity
}//namespace MobileID
