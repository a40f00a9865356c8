/*
 * Adapts a list of records to a ListView and rebuilds a row's cells from scratch on each GetView
 * call. The row's container is emptied and refilled, so any recycled row can show any record.
 * Column settings are plain fields set through the setters and read at draw time, so a change
 * shows only when rows are drawn again. Each status cell's text and color come from the record's
 * sent, error, pending and hit state for that column, checked in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Views;
using Android.Widget;

namespace MobileID
{
    //============================================================================================================================
    /// <summary>
    /// Draws the FP list rows from list_item_mobileid. The cells line up with the headers that
    /// MainActivity.doScreenSetup builds: a separator, one cell per result type (separated), then
    /// Name unless hidden, then Date when shown, each after a separator, and a closing separator.
    /// </summary>
    public class TransactionAdapter : BaseAdapter
    {
        private Activity m_oActivity;
        private List<Transaction> m_oTransactions;
        /// <summary>
        /// Number of status columns drawn. It comes from setNumResultTypes, not from each record,
        /// so every row has the same column count even when records hold arrays of different sizes.
        /// </summary>
        private int m_iNumResultTypes = 0;
        private string[] m_sResultTypes = new string[0];
        private bool m_bHideNameColumn = false;
        private bool m_bShowDateColumn = false;
        private bool m_bDisplayYear = false;
        /// <summary>
        /// Names of result types whose cells get a background color, matched by column position
        /// against m_sResultTypes and ignoring case.
        /// </summary>
        private string[] m_sResultTypesColored = new string[0];

        //============================================================================================================================
        public TransactionAdapter(Activity oActivity, List<Transaction> oTransactions)
        {
            m_oActivity = oActivity;
            m_oTransactions = oTransactions;
        }

        //============================================================================================================================
        public void updateData(List<Transaction> oTransactions) { m_oTransactions = oTransactions; }
        public void setNumResultTypes(int iValue) { m_iNumResultTypes = iValue; }
        public void setResultTypes(string[] sValue) { m_sResultTypes = sValue ?? new string[0]; }
        public void setHideNameColumn(bool bValue) { m_bHideNameColumn = bValue; }
        public void setShowDateColumn(bool bValue) { m_bShowDateColumn = bValue; }
        public void setDisplayYear(bool bValue) { m_bDisplayYear = bValue; }
        public void setResultTypesColored(string[] sValue) { m_sResultTypesColored = sValue ?? new string[0]; }

        //============================================================================================================================
        public override int Count { get { return m_oTransactions.Count; } }

        public override Java.Lang.Object GetItem(int position) { return m_oTransactions[position]; }

        /// <summary>
        /// The position doubles as the id, so ids shift when records are added or removed.
        /// </summary>
        public override long GetItemId(int position) { return position; }

        //============================================================================================================================
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View oRow = convertView;
            LinearLayout oLayoutRow;
            Transaction oTransaction = m_oTransactions[position];
            TextView oCell;
            int iHits;
            bool bColored;

            if (oRow == null)
                oRow = m_oActivity.LayoutInflater.Inflate(Resource.Layout.list_item_mobileid, parent, false);
            oLayoutRow = oRow.FindViewById<LinearLayout>(Resource.Id.layoutRow);
            // Clearing comes first so a recycled row does not keep the previous record's cells and
            // then gain a second set.
            oLayoutRow.RemoveAllViews();

            addSeparator(m_oActivity, oLayoutRow);
            for (int iCol = 0; iCol < m_iNumResultTypes; iCol++)
            {
                // With types {"A", "B"} and colored {"b"}, column 1 is colored and column 0 is
                // not; a column beyond the names array is never colored.
                bColored = iCol < m_sResultTypes.Length && m_sResultTypesColored.Contains(m_sResultTypes[iCol], StringComparer.InvariantCultureIgnoreCase);
                iHits = oTransaction.getNumHits(iCol);

                // An unsent record shows Sending in every column, or Error if its error flag is
                // set. Only sent records look at per-type state, where an error outranks pending
                // and pending outranks any counts.
                if (!oTransaction.getSent())
                    oCell = addCell(m_oActivity, oLayoutRow, oTransaction.getStringForStatus(oTransaction.getError() ? Transaction.TransactionStatus.Error : Transaction.TransactionStatus.Sending));
                else if (oTransaction.getResultTypeError(iCol))
                    oCell = addCell(m_oActivity, oLayoutRow, oTransaction.getStringForStatus(Transaction.TransactionStatus.Error));
                else if (oTransaction.getPending(iCol))
                    oCell = addCell(m_oActivity, oLayoutRow, oTransaction.getStringForStatus(Transaction.TransactionStatus.WaitingForResponse));
                else if (iHits > 0 && oTransaction.getNumPossibleHits(iCol) >= iHits)
                {
                    // Reached when the possible-hit count is at least the hit count, e.g. 2 hits
                    // and 2 possible. 3 hits with 2 possible falls through to the hit count below.
                    oCell = addCell(m_oActivity, oLayoutRow, oTransaction.getStringForStatus(Transaction.TransactionStatus.PossibleHit));
                    if (bColored) oCell.SetBackgroundColor(m_oActivity.Resources.GetColor(Resource.Color.riscyellow));
                }
                else if (iHits > 0)
                {
                    // 3 gives "3 Hits"; 1 gives "1 Hit", without the s.
                    oCell = addCell(m_oActivity, oLayoutRow, iHits.ToString() + " " + oTransaction.getStringForStatus(Transaction.TransactionStatus.Hit) + (iHits > 1 ? "s" : ""));
                    if (bColored) oCell.SetBackgroundColor(m_oActivity.Resources.GetColor(Resource.Color.riscred));
                }
                else
                {
                    // Sent, answered without error, and 0 hits.
                    oCell = addCell(m_oActivity, oLayoutRow, oTransaction.getStringForStatus(Transaction.TransactionStatus.NoHit));
                    if (bColored) oCell.SetBackgroundColor(m_oActivity.Resources.GetColor(Resource.Color.riscgreen));
                }

                // A record with a response not yet opened is marked on its first cell.
                if (iCol == 0 && oTransaction.getNewHit())
                    oCell.Text = "* " + oCell.Text;

                // Separators go only between type cells; the one after the last type cell comes
                // from the Name, Date or closing separator below.
                if (iCol < m_iNumResultTypes - 1)
                    addSeparator(m_oActivity, oLayoutRow);
            }

            if (!m_bHideNameColumn)
            {
                addSeparator(m_oActivity, oLayoutRow);
                // A null or empty name falls back to the moniker.
                addCell(m_oActivity, oLayoutRow, string.IsNullOrEmpty(oTransaction.getName()) ? oTransaction.getMoniker() : oTransaction.getName());
            }

            if (m_bShowDateColumn)
            {
                addSeparator(m_oActivity, oLayoutRow);
                // Month and day without leading zeros, then 24-hour time, with a four-digit year
                // after the day when year display is on; the "/" becomes the current culture's
                // date separator.
                addCell(m_oActivity, oLayoutRow, oTransaction.getDTCaptured().ToString(m_bDisplayYear ? "M/d/yyyy HH:mm" : "M/d HH:mm"));
            }

            addSeparator(m_oActivity, oLayoutRow);

            return oRow;
        }

        //============================================================================================================================
        // Same sizes as doScreenSetup's headers: 4 px light-gray separators, cells of weight 1. The FR
        // adapter draws with these too.
        internal static void addSeparator(Activity oActivity, LinearLayout oLayoutRow)
        {
            View v = new View(oActivity);
            // -1 is MatchParent, so the separator spans the row's full height.
            v.LayoutParameters = new LinearLayout.LayoutParams(4, -1);
            v.SetBackgroundColor(Android.Graphics.Color.LightGray);
            oLayoutRow.AddView(v);
        }

        internal static TextView addCell(Activity oActivity, LinearLayout oLayoutRow, string sText)
        {
            TextView txtText = new TextView(oActivity);
            // Width 0 with weight 1 gives every cell an equal share of the row, whatever its text
            // length.
            LinearLayout.LayoutParams layoutParamsS = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
            layoutParamsS.Weight = 1;
            txtText.LayoutParameters = layoutParamsS;
            txtText.Text = sText ?? "";
            oLayoutRow.AddView(txtText);
            return txtText;
        }

    }//TransactionAdapter
}//Namespace
