/*
 * Stores records in the SQLite table that TransactionDBHelper creates and reads them back. Each
 * record becomes a ContentValues row on write, and each cursor row becomes a record on read. The
 * per-type arrays are flattened to separator-joined text, with booleans as "1" and "0", and split
 * back on read. Each int-returning method gives 0 on success and 1 on failure, catches exceptions
 * and leaves the reason for getLastError. The database handle is set only by Open, so Open must
 * run before the query and write methods; without it they fail with status 1. Call
 * setNumResultTypes before RetrieveAll to resize each record read to the server's current count.
 */
using System;
using System.Collections.Generic;
using Android.Database;
using Android.Database.Sqlite;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.OS;

namespace MobileID
{
    //============================================================================================================================
    class TransactionDataSrc
    {
        //============================================================================================================================
        private SQLiteDatabase m_oDB;
        /// <summary>
        /// Opening and closing go through this helper: Open gets the writable database from it and
        /// Close closes it.
        /// </summary>
        private TransactionDBHelper m_oDBHelper;
        /// <summary>
        /// Each failure overwrites it, and a success leaves the old text in place, so it means
        /// something only right after a method returns 1.
        /// </summary>
        private string m_sLastError = "";
        /// <summary>
        /// Stays 0 until set; CursorToItem applies only values above 0.
        /// </summary>
        private int m_iNumResultTypes = 0;

        //============================================================================================================================
        public TransactionDataSrc(Context oContext)
        {
            // Creating the helper does not open the file; nothing touches the database until Open.
            m_oDBHelper = new TransactionDBHelper(oContext);
        }

        //============================================================================================================================
        /// <summary>
        /// The server's current count of result types; set before Open. Every record read back gets
        /// its per-type arrays at this size.
        /// </summary>
        public void setNumResultTypes(int iNumResultTypes)
        {
            m_iNumResultTypes = iNumResultTypes;
        }

        //============================================================================================================================
        public string getLastError()
        {
            return m_sLastError;
        }

        //============================================================================================================================
        public int Open()
        {
            
            try
            {
                // Checked before WritableDatabase, because getting it may run the helper's
                // OnCreate, which indexes both arrays in step.
                if (TransactionDBHelper.m_sAllColumns.Length != TransactionDBHelper.m_sAllColumnsTypes.Length)
                {       //This should be prevented at design/compile time
                    m_sLastError = "Incorrect DBHelper configuration (Columns/Types count mismatch).";
                    return 1;                    
                }

                // The first call creates or upgrades the table as needed. It may throw if storage
                // cannot be opened, which the catch turns into status 1.
                m_oDB = m_oDBHelper.WritableDatabase;

            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.Open): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        public int Close()
        {
           
            try
            {
                // The helper closes the database it handed out; m_oDB still refers to it
                // afterwards, so Open must run again before more use.
                m_oDBHelper.Close();
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.Close): " + ex.Message;
                return 1;
            }

            return 0;
    
        }

        //============================================================================================================================
        public int RetrieveAll(List<Transaction> oTransactions)
        {
            Transaction oTransaction = null;
            int iStatus = 0;
            bool bHadError = false;
            string sHoldLastError = "";
            ICursor oCursor;

            try
            {
                // Cleared first, so on failure the caller's list holds only the rows read before
                // it, or none.
                oTransactions.Clear();

                // All columns, newest first: PKID autoincrements, so descending PKID is reverse
                // insertion order.
                oCursor = m_oDB.Query(TransactionDBHelper.m_sTableName, TransactionDBHelper.m_sAllColumns, null, null, null, null, "PKID DESC");

                // On an empty table the cursor already reads as after-last, so the loop never runs
                // and the result is an empty list with status 0.
                oCursor.MoveToFirst();

                while (!oCursor.IsAfterLast)
                {
                    oTransaction = new Transaction();

                    iStatus = CursorToItem(oCursor, oTransaction);

                    // A row that fails to convert is skipped and the rest are still read. Only the
                    // last failure's message is kept, and it is reported with status 1 after all
                    // rows, even though the good rows are in the list.
                    if (iStatus != 0)
                    {
                        bHadError = true;
                        sHoldLastError = m_sLastError;
                    }
                    else
                    {
                        oTransactions.Add(oTransaction);

                    }

                    oCursor.MoveToNext();
                }

                oCursor.Close();

                if (bHadError == true)
                {
                    m_sLastError = sHoldLastError;

                    return 1;
                }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.RetrieveAll): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        private int setToCVData(ContentValues cvData, Transaction oTransaction)
        {

            try
            {
                // Names here must match TransactionDBHelper.m_sAllColumns. PKID is left out, so
                // SQLite assigns it on insert and an update leaves it unchanged.
                cvData.Put("Key", oTransaction.getKey());
                cvData.Put("SearchKey", oTransaction.getSearchKey());

                // Booleans go into INTEGER columns as 1 or 0; CursorToItem reads any non-zero
                // value as true.
                if (oTransaction.getSent() == true) { cvData.Put("Sent", 1); } else { cvData.Put("Sent", 0); }
                if (oTransaction.getError() == true) { cvData.Put("Error", 1); } else { cvData.Put("Error", 0); }
                cvData.Put("ErrorMsg", oTransaction.getErrorMsg());
                if (oTransaction.getNewHit() == true) { cvData.Put("NewHit", 1); } else { cvData.Put("NewHit", 0); }

                // Dates as in TransactionFRDataSrc: DateTime.ToString, read back with DateTime.Parse.
                cvData.Put("DTCaptured", oTransaction.getDTCaptured().ToString());
                // ToString with no format follows the current culture, so DateTime.Parse reads it
                // back reliably only under the same culture.
                cvData.Put("DTSendStart", oTransaction.getDTSendStart().ToString());
                cvData.Put("DTSendComplete", oTransaction.getDTSendComplete().ToString());
                cvData.Put("DTResponse", oTransaction.getDTResponse().ToString());
                cvData.Put("DTResponseComplete", oTransaction.getDTResponseComplete().ToString());

                cvData.Put("Moniker", oTransaction.getMoniker());
                cvData.Put("Description", oTransaction.getDescription());
                cvData.Put("Name", oTransaction.getName());
                cvData.Put("Finger1", oTransaction.getFinger1());
                cvData.Put("Finger1FileNameBMP", oTransaction.getFinger1FileNameBMP());
                cvData.Put("Finger1FileNameWSQ", oTransaction.getFinger1FileNameWSQ());
                cvData.Put("Finger2", oTransaction.getFinger2());
                cvData.Put("Finger2FileNameBMP", oTransaction.getFinger2FileNameBMP());
                cvData.Put("Finger2FileNameWSQ", oTransaction.getFinger2FileNameWSQ());
                cvData.Put("AssociationFrontViewFileName", oTransaction.getAssociationFrontViewFileName());

                // The per-type arrays are stored as text, one value per type joined with "!~!".
                cvData.Put("NumResultTypes", oTransaction.getNumResultTypes());
                // Example: pending {true, false} is stored as "1!~!0" and hits {2, 0} as "2!~!0";
                // an empty array is stored as an empty string.
                cvData.Put("Pending", joinValues(oTransaction.getPending()));
                cvData.Put("NumHits", joinValues(oTransaction.getNumHits()));
                cvData.Put("NumPossibleHits", joinValues(oTransaction.getNumPossibleHits()));
                cvData.Put("ResultTypeSuccess", joinValues(oTransaction.getResultTypeSuccess()));
                // A null error text becomes an empty entry: {null, "x"} is stored as "!~!x".
                cvData.Put("ResultTypeErrorStr", joinValues(oTransaction.getResultTypeErrorStr()));

                if (oTransaction.getResponseComplete() == true) { cvData.Put("ResponseComplete", 1); } else { cvData.Put("ResponseComplete", 0); }
                cvData.Put("ReviewStatusVal", oTransaction.getReviewStatusVal());
                cvData.Put("ReviewComment", oTransaction.getReviewComment());
                if (oTransaction.getSendReviewToServer() == true) { cvData.Put("SendReviewToServer", 1); } else { cvData.Put("SendReviewToServer", 0); }

            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.setToCVData): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        public int Insert(Transaction oTransaction)
        {
            ContentValues cvData;
            long lResult = 0;
            int iStatus = 0;

            try
            {
                cvData = new ContentValues();

                // A conversion failure returns before the database is touched; setToCVData has
                // already set m_sLastError.
                iStatus = setToCVData(cvData, oTransaction);
                if (iStatus != 0)
                {
                    return iStatus;
                }

                //Insert into the database 
                lResult = m_oDB.Insert(TransactionDBHelper.m_sTableName, null, cvData);

                // SQLiteDatabase.Insert reports failure by returning -1 rather than throwing, so
                // this check is what turns a failed insert into status 1.
                if (lResult == -1)
                {
                    m_sLastError = "Unknown db insert error (" + lResult.ToString() + ").";
                    return 1;
                }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.Insert): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        public int Update(Transaction oTransaction)
        {
            ContentValues cvData;
            long lResult = 0;
            int iStatus = 0;

            try
            {
                cvData = new ContentValues();

                iStatus = setToCVData(cvData, oTransaction);
                if (iStatus != 0)
                {
                    return iStatus;
                }

                //Update the database 
                lResult = m_oDB.Update(TransactionDBHelper.m_sTableName, cvData, "key = ?", new string[] { oTransaction.getKey() });

                // Rows are matched on Key, not PKID; SQLite column names ignore case, so "key"
                // finds the Key column. Every row sharing the key is rewritten, and a key with no
                // row changes 0 rows and still returns 0.
                if (lResult == -1)
                {
                    m_sLastError = "Unknown db update error (" + lResult.ToString() + ").";
                    return 1;
                }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.Update): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        public int Delete(Transaction oTransaction)
        {
            try
            {
                // A null key is bound as an empty string. The deleted-row count is not read, so a
                // key with no row still returns 0.
                m_oDB.Delete(TransactionDBHelper.m_sTableName, "Key = ?", new string[] { oTransaction.getKey() ?? "" });
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.Delete): " + ex.Message;
                return 1;
            }

            
            return 0;
        }

        //============================================================================================================================
        static string STRVALUESEPARATOR = "!~!";
        /// <summary>
        /// Wrapped in an array because string.Split with a string separator takes a string array.
        /// </summary>
        static string[] VALUESEPARATOR = { STRVALUESEPARATOR };

        //============================================================================================================================
        public int Truncate()
        {
            try
            {
                // A null where clause deletes every row; with AUTOINCREMENT, new PKIDs keep
                // counting up from the highest one used before.
                m_oDB.Delete(TransactionDBHelper.m_sTableName, null, null);
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.Truncate): " + ex.Message;
                return 1;
            }


            return 0;
        }


        ////============================================================================================================================
        private int CursorToItem(ICursor oCursor, Transaction oTransaction)
        {

            // Names the block being read, so the error text shows roughly where conversion failed,
            // e.g. "- dates:" for unreadable date text.
            string sErrorSource = "begin";

            try
            {
                // Each name read here must be in m_sAllColumns, which RetrieveAll passes as the
                // query's column list.
                oTransaction.setKey(oCursor.GetString(oCursor.GetColumnIndex("Key")));
                oTransaction.setSearchKey(oCursor.GetString(oCursor.GetColumnIndex("SearchKey")));
                if (oCursor.GetInt(oCursor.GetColumnIndex("Sent")) == 0) { oTransaction.setSent(false); } else { oTransaction.setSent(true); }
                if (oCursor.GetInt(oCursor.GetColumnIndex("Error")) == 0) { oTransaction.setError(false); } else { oTransaction.setError(true); }
                oTransaction.setErrorMsg(oCursor.GetString(oCursor.GetColumnIndex("ErrorMsg")));
                if (oCursor.GetInt(oCursor.GetColumnIndex("NewHit")) == 0) { oTransaction.setNewHit(false); } else { oTransaction.setNewHit(true); }
                sErrorSource = "dates";
                // DateTime.Parse throws FormatException on text it cannot read, which fails the
                // whole row.
                oTransaction.setDTCaptured(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTCaptured"))));
                oTransaction.setDTSendStart(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTSendStart"))));
                oTransaction.setDTSendComplete(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTSendComplete"))));
                oTransaction.setDTResponse(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTResponse"))));
                oTransaction.setDTResponseComplete(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTResponseComplete"))));
                sErrorSource = "capture";
                oTransaction.setMoniker(oCursor.GetString(oCursor.GetColumnIndex("Moniker")));
                oTransaction.setDescription(oCursor.GetString(oCursor.GetColumnIndex("Description")));
                oTransaction.setName(oCursor.GetString(oCursor.GetColumnIndex("Name")));
                oTransaction.setFinger1(oCursor.GetInt(oCursor.GetColumnIndex("Finger1")));
                oTransaction.setFinger1FileNameBMP(oCursor.GetString(oCursor.GetColumnIndex("Finger1FileNameBMP")));
                oTransaction.setFinger1FileNameWSQ(oCursor.GetString(oCursor.GetColumnIndex("Finger1FileNameWSQ")));
                oTransaction.setFinger2(oCursor.GetInt(oCursor.GetColumnIndex("Finger2")));
                oTransaction.setFinger2FileNameBMP(oCursor.GetString(oCursor.GetColumnIndex("Finger2FileNameBMP")));
                oTransaction.setFinger2FileNameWSQ(oCursor.GetString(oCursor.GetColumnIndex("Finger2FileNameWSQ")));
                oTransaction.setAssociationFrontViewFileName(oCursor.GetString(oCursor.GetColumnIndex("AssociationFrontViewFileName")));
                sErrorSource = "result types";
                // The arrays are set before the count, so the resize below keeps the stored
                // values; setting them afterwards would bring back the stored lengths.
                oTransaction.setPending(splitBools(oCursor.GetString(oCursor.GetColumnIndex("Pending"))));
                oTransaction.setNumHits(splitInts(oCursor.GetString(oCursor.GetColumnIndex("NumHits"))));
                oTransaction.setNumPossibleHits(splitInts(oCursor.GetString(oCursor.GetColumnIndex("NumPossibleHits"))));
                oTransaction.setResultTypeSuccess(splitBools(oCursor.GetString(oCursor.GetColumnIndex("ResultTypeSuccess"))));
                oTransaction.setResultTypeErrorStr(splitStrings(oCursor.GetString(oCursor.GetColumnIndex("ResultTypeErrorStr"))));
                // The record takes the server's current count of types (the stored one when none was
                // set), its arrays keeping the stored values.
                if (m_iNumResultTypes > 0) { oTransaction.setNumResultTypes(m_iNumResultTypes); } else { oTransaction.setNumResultTypes(oCursor.GetInt(oCursor.GetColumnIndex("NumResultTypes"))); }
                if (oCursor.GetInt(oCursor.GetColumnIndex("ResponseComplete")) == 0) { oTransaction.setResponseComplete(false); } else { oTransaction.setResponseComplete(true); }
                oTransaction.setReviewStatusVal(oCursor.GetInt(oCursor.GetColumnIndex("ReviewStatusVal")));
                oTransaction.setReviewComment(oCursor.GetString(oCursor.GetColumnIndex("ReviewComment")));
                if (oCursor.GetInt(oCursor.GetColumnIndex("SendReviewToServer")) == 0) { oTransaction.setSendReviewToServer(false); } else { oTransaction.setSendReviewToServer(true); }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionDataSrc.CursorToItem) - " + sErrorSource + ": " + ex.Message;
                return 1;
            }

            return 0;
        }

        ////============================================================================================================================
        private static string joinValues<T>(T[] oValues)
        {
            // Builds one string per element and joins them, with no separator after the last.
            string[] sValues = new string[oValues.Length];

            for (int i = 0; i < oValues.Length; i++)
            {
                // The type check runs on each element: booleans become "1" or "0" rather than
                // "True" or "False" so splitBools can read them, and null elements become empty
                // text.
                if (oValues[i] is bool) { sValues[i] = ((bool)(object)oValues[i]) ? "1" : "0"; }
                else { sValues[i] = (oValues[i] == null) ? "" : oValues[i].ToString(); }
            }
            return string.Join(STRVALUESEPARATOR, sValues);
        }

        private static string[] splitStrings(string sValue)
        {
            // Null or empty text gives an empty array rather than one empty element.
            if (string.IsNullOrEmpty(sValue)) { return new string[0]; }
            // None keeps empty entries, so "!~!x" splits to {"", "x"} and positions stay aligned
            // with result types.
            return sValue.Split(VALUESEPARATOR, StringSplitOptions.None);
        }

        private static bool[] splitBools(string sValue)
        {
            // Anything other than exactly "1" reads as false, including an empty entry.
            return Array.ConvertAll(splitStrings(sValue), s => s.Equals("1"));
        }

        private static int[] splitInts(string sValue)
        {
            // int.Parse throws on an empty or non-numeric entry, which CursorToItem reports under
            // "result types".
            return Array.ConvertAll(splitStrings(sValue), s => int.Parse(s));
        }

    }//TransactionDataSrc
}//Namespace
