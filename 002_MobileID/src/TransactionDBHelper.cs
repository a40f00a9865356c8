using Android.Content;
using Android.Database;
using Android.Database.Sqlite;
using Android.Content.PM;
using Android.Views;
using Android.OS;

namespace MobileID
{
    /// <summary>
    /// Opens MobileID.db at version 1; Android calls OnCreate on first open and OnUpgrade when
    /// the stored version is lower.
    /// </summary>
    class TransactionDBHelper:SQLiteOpenHelper
    {

        //db.m_sAllColumns and db.m_sAllColumnsTypes must exist and be the same size (in the same order). Types is for DB creation ONLY

        public static string m_sDBName = "MobileID.db";
        public static int m_iVersion = 1;
        public static string m_sTableName = "Transactions";
        /// <summary>
        /// PKID must stay first: OnCreate writes it by hand and starts its loop at index 1.
        /// </summary>
        public static string[] m_sAllColumns = { "PKID", "Key", "SearchKey", "Sent", "Error", "ErrorMsg", "NewHit", "DTCaptured", "DTSendStart", "DTSendComplete", "DTResponse", "DTResponseComplete", "Moniker", "Description", "Name", "Finger1", "Finger1FileNameBMP", "Finger1FileNameWSQ", "Finger2", "Finger2FileNameBMP", "Finger2FileNameWSQ", "AssociationFrontViewFileName", "NumResultTypes", "Pending", "NumHits", "NumPossibleHits", "ResultTypeSuccess", "ResultTypeErrorStr", "ResponseComplete", "ReviewStatusVal", "ReviewComment", "SendReviewToServer" }; //Column names
        /// <summary>
        /// Position i gives the type of m_sAllColumns[i]; used only when the table is created.
        /// </summary>
        public static string[] m_sAllColumnsTypes = { "INTEGER", "TEXT", "TEXT", "INTEGER", "INTEGER", "TEXT", "INTEGER", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "INTEGER", "TEXT", "TEXT", "INTEGER", "TEXT", "TEXT", "TEXT", "INTEGER", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "INTEGER", "INTEGER", "TEXT", "INTEGER" }; //Must be synched with m_sAllColumns

        public TransactionDBHelper(Context context):base(context, m_sDBName, null, m_iVersion)
        {
            //We don't have to do anything here because Android handles the construction and db version stuffs.
        }

        public override void OnCreate(SQLiteDatabase db)
        {
            string sCreateSQL = "";
            string sThisCol = "";
            string sThisType = "";


            sCreateSQL = "CREATE TABLE " + m_sTableName + " (";
            sCreateSQL += "PKID INTEGER PRIMARY KEY AUTOINCREMENT, ";

            // Example: 32 names give columns 1..31 joined by ", " with no comma after the last.
            for (int iColIdx = 1; iColIdx < m_sAllColumns.Length; iColIdx++)
            {
                sThisCol = m_sAllColumns[iColIdx];
                sThisType = m_sAllColumnsTypes[iColIdx];

                sCreateSQL += sThisCol + " " + sThisType + " ";

                if (iColIdx < m_sAllColumns.Length - 1) { sCreateSQL += ", "; }

            }

            sCreateSQL += ");";

            db.ExecSQL(sCreateSQL);

            
            
        }

        public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
            // Any version change drops the table and all stored transactions before recreating it.
            db.ExecSQL("DROP TABLE IF EXISTS " + m_sTableName);
            OnCreate(db);
        }

    }//TransactionDBHelper
}//Namespace
