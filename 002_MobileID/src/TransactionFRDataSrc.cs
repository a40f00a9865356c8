/*
 * Reads and writes TransactionFR records in the SQLite table that TransactionFRDBHelper defines.
 * Open must run first because it sets m_oDB, which every query, insert, update, delete and
 * truncate uses. Close closes the helper. Each public method returns 0 on success and 1 on failure
 * and stores a message for getLastError instead of throwing. Writes build their values through
 * setToCVData and reads rebuild objects through CursorToItem, and both map the same columns.
 * Update and Delete find rows by the Key column, not by PKID.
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
    class TransactionFRDataSrc
    {
        //============================================================================================================================
        private SQLiteDatabase m_oDB;
        private TransactionFRDBHelper m_oDBHelper;
        /// <summary>
        /// Holds only the most recent failure message. No method clears it on success, so it is
        /// meaningful only right after a call returned 1.
        /// </summary>
        private string m_sLastError = "";

        //============================================================================================================================
        public TransactionFRDataSrc(Context oContext)
        {
            // Building the helper does not open the database; Open does that.
            m_oDBHelper = new TransactionFRDBHelper(oContext);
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
                // OnCreate pairs each column name with its type by index, so unequal lengths would
                // build a wrong CREATE statement; this check runs before any database is created.
                if (TransactionFRDBHelper.m_sAllColumns.Length != TransactionFRDBHelper.m_sAllColumnsTypes.Length)
                {       //This should be prevented at design/compile time
                    m_sLastError = "Incorrect FR DBHelper configuration (Columns/Types count mismatch).";
                    return 1;                    
                }

                // On first use, getting the writable database runs OnCreate to build the table.
                // When the stored version is older than m_iVersion, it runs OnUpgrade, which drops
                // the table and all its rows and then rebuilds it.
                m_oDB = m_oDBHelper.WritableDatabase;

            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.Open): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        public int Close()
        {
           
            try
            {
                // After closing, m_oDB still refers to the closed database, so Open must be called
                // again before any other method.
                m_oDBHelper.Close();
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.Close): " + ex.Message;
                return 1;
            }

            return 0;
    
        }

        //============================================================================================================================
        public int RetrieveAll(List<TransactionFR> oTransactionsFR)
        {
            TransactionFR oTransactionFR = null;
            int iStatus = 0;
            bool bHadError = false;
            string sHoldLastError = "";
            ICursor oCursor;

            try
            {
                // The list is cleared before querying, so after a failure it can be empty or hold
                // only part of the rows.
                oTransactionsFR.Clear();

                // Returns all columns, newest first by descending PKID.
                oCursor = m_oDB.Query(TransactionFRDBHelper.m_sTableName, TransactionFRDBHelper.m_sAllColumns, null, null, null, null, "PKID DESC");

                oCursor.MoveToFirst();

                // For an empty table MoveToFirst leaves the cursor after the last row, so the loop
                // is skipped and the method returns 0 with an empty list.
                while (!oCursor.IsAfterLast)
                {
                    oTransactionFR = new TransactionFR();

                    iStatus = CursorToItem(oCursor, oTransactionFR);

                    // A row that fails to convert is left out and the loop goes on; only the
                    // message from the last failed row is kept.
                    if (iStatus != 0)
                    {
                        bHadError = true;
                        sHoldLastError = m_sLastError;
                    }
                    else
                    {
                        oTransactionsFR.Add(oTransactionFR);

                    }

                    oCursor.MoveToNext();
                }

                oCursor.Close();

                // Returns 1 even though the rows that did convert are already in the list.
                if (bHadError == true)
                {
                    m_sLastError = sHoldLastError;

                    return 1;
                }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.RetrieveAll): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        private int setToCVData(ContentValues cvData, TransactionFR oTransactionFR)
        {

            try
            {
                // PKID is never put, so SQLite assigns it on insert and Update leaves it
                // unchanged.
                cvData.Put("Key", oTransactionFR.getKey());
                cvData.Put("SearchKey", oTransactionFR.getSearchKey());

                // Booleans are stored as 1 or 0, and CursorToItem reads any nonzero value back as
                // true.
                if (oTransactionFR.getSent() == true) { cvData.Put("Sent", 1); } else { cvData.Put("Sent", 0); }
                if (oTransactionFR.getNewHit() == true) { cvData.Put("NewHit", 1); } else { cvData.Put("NewHit", 0); }

                // Dates are written with DateTime.ToString() and read back with DateTime.Parse, so
                // both need the same culture format or reading the row fails.
                cvData.Put("DTCaptured", oTransactionFR.getDTCaptured().ToString());
                cvData.Put("Name", oTransactionFR.getName());
                cvData.Put("Score", oTransactionFR.getScore());
                cvData.Put("ProbeFileName", oTransactionFR.getProbeFileName());

                cvData.Put("DTSendStart", oTransactionFR.getDTSendStart().ToString());
                cvData.Put("DTSendComplete", oTransactionFR.getDTSendComplete().ToString());
                cvData.Put("DTResponse", oTransactionFR.getDTResponse().ToString());
                cvData.Put("DTResponseComplete", oTransactionFR.getDTResponseComplete().ToString());

                if (oTransactionFR.getError() == true) { cvData.Put("Error", 1); } else { cvData.Put("Error", 0); }

                cvData.Put("ErrorMsg", oTransactionFR.getErrorMsg());
                cvData.Put("NumHits", oTransactionFR.getNumHits());

                if (oTransactionFR.getPending() == true) { cvData.Put("Pending", 1); } else { cvData.Put("Pending", 0); }
            
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.setToCVData): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        public int Insert(TransactionFR oTransactionFR)
        {
            ContentValues cvData;
            long lResult = 0;
            int iStatus = 0;

            try
            {
                cvData = new ContentValues();

                iStatus = setToCVData(cvData, oTransactionFR);
                if (iStatus != 0)
                {
                    return iStatus;
                }

                //Insert into the database 
                lResult = m_oDB.Insert(TransactionFRDBHelper.m_sTableName, null, cvData);

                // SQLiteDatabase.Insert returns the new row id, or -1 on error, so the message
                // always shows -1.
                if (lResult == -1)
                {
                    m_sLastError = "Unknown fr db insert error (" + lResult.ToString() + ").";
                    return 1;
                }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.Insert): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        public int Update(TransactionFR oTransactionFR)
        {
            ContentValues cvData;
            long lResult = 0;
            int iStatus = 0;

            try
            {
                cvData = new ContentValues();

                iStatus = setToCVData(cvData, oTransactionFR);
                if (iStatus != 0)
                {
                    return iStatus;
                }

                //Update the database 
                lResult = m_oDB.Update(TransactionFRDBHelper.m_sTableName, cvData, "key = ?", new string[] { oTransactionFR.getKey() });

                if (lResult == -1)
                {
                    m_sLastError = "Unknown fr db update error (" + lResult.ToString() + ").";
                    return 1;
                }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.Update): " + ex.Message;
                return 1;
            }

            return 0;
        }

        //============================================================================================================================
        public int Delete(TransactionFR oTransactionFR)
        {
            try
            {
                // A null key is bound as an empty string, so only rows whose Key is empty are
                // removed. Removing no rows still returns 0.
                m_oDB.Delete(TransactionFRDBHelper.m_sTableName, "Key = ?", new string[] { oTransactionFR.getKey() ?? "" });
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.Delete): " + ex.Message;
                return 1;
            }

            
            return 0;
        }

        //============================================================================================================================
        static string STRVALUESEPARATOR = "!~!";
        static string[] VALUESEPARATOR = { STRVALUESEPARATOR };

        //============================================================================================================================
        public int Truncate()
        {
            try
            {
                // A null where clause deletes every row but keeps the table. Because PKID uses
                // AUTOINCREMENT, new rows carry on numbering from the old highest value.
                m_oDB.Delete(TransactionFRDBHelper.m_sTableName, null, null);
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.Truncate): " + ex.Message;
                return 1;
            }


            return 0;
        }


        ////============================================================================================================================
        private int CursorToItem(ICursor oCursor, TransactionFR oTransactionFR)
        {

            string sErrorSource = "begin";

            try
            {
                // Each column is found by name, so the order of m_sAllColumns does not matter
                // here. A missing column gives index -1, the read then fails, and the method lands
                // in the catch.
                oTransactionFR.setKey(oCursor.GetString(oCursor.GetColumnIndex("Key")));
                oTransactionFR.setSearchKey(oCursor.GetString(oCursor.GetColumnIndex("SearchKey")));
                if (oCursor.GetInt(oCursor.GetColumnIndex("Sent")) == 0) { oTransactionFR.setSent(false); } else { oTransactionFR.setSent(true); }
                if (oCursor.GetInt(oCursor.GetColumnIndex("NewHit")) == 0) { oTransactionFR.setNewHit(false); } else { oTransactionFR.setNewHit(true); }
                // DateTime.Parse throws on null or unreadable text, which fails the whole row and
                // makes RetrieveAll skip it.
                oTransactionFR.setDTCaptured(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTCaptured"))));
                oTransactionFR.setName(oCursor.GetString(oCursor.GetColumnIndex("Name")));
                oTransactionFR.setScore(oCursor.GetString(oCursor.GetColumnIndex("Score")));
                oTransactionFR.setProbeFileName(oCursor.GetString(oCursor.GetColumnIndex("ProbeFileName")));
                oTransactionFR.setDTSendStart(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTSendStart"))));
                oTransactionFR.setDTSendComplete(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTSendComplete"))));
                oTransactionFR.setDTResponse(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTResponse"))));
                oTransactionFR.setDTResponseComplete(DateTime.Parse(oCursor.GetString(oCursor.GetColumnIndex("DTResponseComplete"))));
                if (oCursor.GetInt(oCursor.GetColumnIndex("Error")) == 0) { oTransactionFR.setError(false); } else { oTransactionFR.setError(true); }
                oTransactionFR.setErrorMsg(oCursor.GetString(oCursor.GetColumnIndex("ErrorMsg")));
                oTransactionFR.setNumHits(oCursor.GetInt(oCursor.GetColumnIndex("NumHits")));
                if (oCursor.GetInt(oCursor.GetColumnIndex("Pending")) == 0) { oTransactionFR.setPending(false); } else { oTransactionFR.setPending(true); }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (TransactionFRDataSrc.CursorToItem) - " + sErrorSource + ": " + ex.Message;
                return 1;
            }

            return 0;
        }

    }//TransactionFRDataSrc
}//Namespace
