/*
 * Feeds a List<TransactionFR> to an Android list view. Count, GetItem and GetItemId index the list
 * directly. GetView reuses a recycled row or inflates a new one, clears its layoutRow and rebuilds
 * the cells with TransactionAdapter's static helpers, so each call lays out the whole row again
 * from the current flags. Neither updateData nor the column setters redraws anything, so their
 * changes show only when GetView next runs for a row.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;

namespace MobileID
{
    //============================================================================================================================
    /// <summary>
    /// Draws the FR list rows from list_item_mobileid, lined up with doScreenSetup's FR headers: a
    /// separator, the FR result, then Score when shown, Name unless hidden and Date when shown,
    /// each after a separator, and a closing separator.
    /// </summary>
    public class TransactionFRAdapter : BaseAdapter
    {
        private Activity m_oActivity;
        /// <summary>
        /// This holds the caller's list by reference, not a copy, so changes the caller makes to it
        /// are seen on the next GetView or Count.
        /// </summary>
        private List<TransactionFR> m_oTransactionsFR;
        /// <summary>
        /// All flags start false, so by default the Name column is shown, Score and Date are
        /// hidden, and dates leave out the year.
        /// </summary>
        private bool m_bHideNameColumn = false;
        private bool m_bShowDateColumn = false;
        private bool m_bShowScoreColumn = false;
        private bool m_bDisplayYear = false;

        //============================================================================================================================
        public TransactionFRAdapter(Activity oActivity, List<TransactionFR> oTransactionsFR)
        {
            m_oActivity = oActivity;
            m_oTransactionsFR = oTransactionsFR;
        }

        //============================================================================================================================
        public void updateData(List<TransactionFR> oTransactionsFR) { m_oTransactionsFR = oTransactionsFR; }
        public void setHideNameColumn(bool bValue) { m_bHideNameColumn = bValue; }
        public void setShowDateColumn(bool bValue) { m_bShowDateColumn = bValue; }
        public void setShowScoreColumn(bool bValue) { m_bShowScoreColumn = bValue; }
        public void setDisplayYear(bool bValue) { m_bDisplayYear = bValue; }

        //============================================================================================================================
        public override int Count { get { return m_oTransactionsFR.Count; } }

        public override Java.Lang.Object GetItem(int position) { return m_oTransactionsFR[position]; }

        /// <summary>
        /// The id is just the position, so after the list is reordered an id points to a different
        /// transaction.
        /// </summary>
        public override long GetItemId(int position) { return position; }

        //============================================================================================================================
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Android passes a row to recycle here, or null when none is free, which is when a new
            // one is inflated.
            View oRow = convertView;
            LinearLayout oLayoutRow;
            TransactionFR oTransactionFR = m_oTransactionsFR[position];
            int iHits = oTransactionFR.getTotalHitCount();
            string sResult;

            if (oRow == null)
                oRow = m_oActivity.LayoutInflater.Inflate(Resource.Layout.list_item_mobileid, parent, false);
            oLayoutRow = oRow.FindViewById<LinearLayout>(Resource.Id.layoutRow);
            // A recycled row still has the previous item's cells, and without this clear each new
            // cell would be added after them.
            oLayoutRow.RemoveAllViews();

            // Same order as MainActivity's tap alerts: sending, error, waiting, then the result.
            if (!oTransactionFR.getSent())
                sResult = oTransactionFR.getStringForStatus(oTransactionFR.getError() ? TransactionFR.TransactionFRStatus.Error : TransactionFR.TransactionFRStatus.Sending);
            else if (iHits == 0 && oTransactionFR.getError())
                sResult = oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.Error);
            else if (oTransactionFR.getPending() && iHits == 0)
                sResult = oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.WaitingForResponse);
            else if (iHits > 0)
                sResult = iHits.ToString() + " " + oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.Hit) + (iHits > 1 ? "s" : "");
            else
                sResult = oTransactionFR.getStringForStatus(TransactionFR.TransactionFRStatus.NoHit);
            // The branches above give, for example: unsent without error "Sending"; unsent with
            // error "Error"; sent, 0 hits and error "Error"; sent, pending and 0 hits "Waiting"; 1
            // hit "1 Hit"; 3 hits "3 Hits". Hits win over an error once sent, and a new hit adds a
            // star, giving "* 3 Hits".
            if (oTransactionFR.getNewHit())
                sResult = "* " + sResult;

            TransactionAdapter.addSeparator(m_oActivity, oLayoutRow);
            // The result cell is always present, whatever the column flags are.
            TransactionAdapter.addCell(m_oActivity, oLayoutRow, sResult);

            if (m_bShowScoreColumn)
            {
                TransactionAdapter.addSeparator(m_oActivity, oLayoutRow);
                // A score is shown only when there are hits, so a "No Hit" row leaves this cell
                // blank even if a score is stored.
                TransactionAdapter.addCell(m_oActivity, oLayoutRow, iHits > 0 ? oTransactionFR.getScore() : "");
            }

            if (!m_bHideNameColumn)
            {
                TransactionAdapter.addSeparator(m_oActivity, oLayoutRow);
                TransactionAdapter.addCell(m_oActivity, oLayoutRow, oTransactionFR.getName());
            }

            if (m_bShowDateColumn)
            {
                TransactionAdapter.addSeparator(m_oActivity, oLayoutRow);
                // The format gives month and day without leading zeros and 24-hour time. Because
                // "/" in a custom format stands for the current culture's date separator, another
                // character may appear on some devices.
                TransactionAdapter.addCell(m_oActivity, oLayoutRow, oTransactionFR.getDTCaptured().ToString(m_bDisplayYear ? "M/d/yyyy HH:mm" : "M/d HH:mm"));
            }

            // This closing separator bounds the last column, so a row always has one more
            // separator than cells, for example 4 separators for result, Score and Name.
            TransactionAdapter.addSeparator(m_oActivity, oLayoutRow);

            // The row that is returned is the recycled view when there was one, so Android keeps
            // reusing the same view objects.
            return oRow;
        }

    }//TransactionFRAdapter
}//Namespace
