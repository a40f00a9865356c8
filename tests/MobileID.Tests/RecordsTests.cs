// The record list and its storage: rows newest first with their per-type state, kept over a
// restart, swiped away from list and database; and the retention rule.
using System;
using Android.Host;
using Xunit;

namespace MobileID.Tests
{
    /// <summary>
    /// Both tests restart the app part-way through, so what they check afterwards comes from the
    /// SQLite files and not from screen state.
    /// </summary>
    public class RecordsTests
    {
        [Fact]
        public void RecordsListNewestFirstSurviveRestartAndSwipeDeletesFromListAndDatabase()
        {
            using (TestApp app = new TestApp())
            {
                app.Setting("FR: ON");
                app.Setting("FRSU URL: http://127.0.0.1:" + app.Server.Port + "/FRSU/FRSU.asmx");
                app.FirstRun();
                app.Launch();
                app.Login();

                // Three searches: a RISC record's print (one hit), a print with no match, then a
                // face search with reason 1; the newer No Hit row sits at [0] on the FP list.
                app.CaptureFP("records/RISC/doe_john.print.bmp");
                app.CaptureFP("samples/finger_nomatch.bmp");
                app.Run("click btnCaptureOneFR");
                app.Run("select spinFRReason 1");
                app.Run("click btnOK");
                app.Run("camera " + TestApp.Sample("faces/f002.png"));
                string fr = app.Run("wait 5");
                Assert.Contains("[0] * 1 Hit | ROE, RICHARD", fr);
                string fp = app.Run("tab 0");
                Assert.Contains("list ListView 2 rows", fp);
                Assert.Contains("[0] * No Hit bg#", fp);
                Assert.Contains("[1] * 1 Hit bg#", fp);
                Assert.Contains("| DOE, JOHN", fp);

                // After a stop and relaunch, the rows come back in the same newest-first order;
                // the regex requires No Hit at [0] directly followed by the one-hit DOE, JOHN row
                // at [1].
                AndroidHost.Stop();
                app.Launch();
                string again = app.Login();
                Assert.Contains("list ListView 2 rows", again);
                Assert.Matches(@"\[0\] \* No Hit[^\n]*\n\s*\[1\] \* 1 Hit[^\n]*DOE, JOHN", again);
                // The face record was kept across the restart in its own list on tab 1.
                Assert.Contains("[0] * 1 Hit | ROE, RICHARD", app.Run("tab 1"));
                app.Run("tab 0");

                // Swiping row 0 removes the No Hit record from the list and from Transactions,
                // leaving one of each.
                string swiped = app.Run("swipe 0");
                Assert.Contains("list ListView 1 rows", swiped);
                Assert.Contains("[0] * 1 Hit", swiped);
                Assert.Equal("1", app.Sql("MobileID.db", "SELECT COUNT(*) FROM Transactions"));
                // The second swipe empties the FP list and table, while TransactionsFR in
                // MobileIDFR.db keeps its row, so FP deletes leave face records alone.
                Assert.Contains("list ListView 0 rows", app.Run("swipe 0"));
                Assert.Equal("1", app.Sql("MobileIDFR.db", "SELECT COUNT(*) FROM TransactionsFR"));
                Assert.Equal("0", app.Sql("MobileID.db", "SELECT COUNT(*) FROM Transactions"));
            }
        }

        [Fact]
        public void RetentionTrimsListAndDatabaseByCountThenByAge()
        {
            using (TestApp app = TestApp.LoggedIn())
            {
                // Retention choice 2 is set before the first capture; choices 1 and 0 later
                // tighten it.
                app.Run("menu mniRetention");
                app.Run("select spinRetention 2");
                app.Run("click btnOK");
                app.CaptureFP("samples/finger_nomatch.bmp");
                app.Run("wait 4");
                AndroidHost.Stop();

                // 13 more copies of the record, then ages in PKID order: the newest (PKID 14) 1 hour
                // old, the oldest 14 hours.
                for (int i = 0; i < 13; i++)
                    app.Sql("MobileID.db", "INSERT INTO Transactions (Key, SearchKey, Sent, Error, ErrorMsg, NewHit, DTCaptured, DTSendStart, DTSendComplete, DTResponse, DTResponseComplete, NumResultTypes, Pending, NumHits, NumPossibleHits, ResultTypeSuccess, ResultTypeErrorStr, ResponseComplete) " +
                        "SELECT Key || $0, SearchKey, Sent, Error, ErrorMsg, NewHit, DTCaptured, DTSendStart, DTSendComplete, DTResponse, DTResponseComplete, NumResultTypes, Pending, NumHits, NumPossibleHits, ResultTypeSuccess, ResultTypeErrorStr, ResponseComplete FROM Transactions WHERE PKID = 1", i);
                // The 13 copies made by the loop above get Key with i appended, so their keys
                // differ, and they take PKIDs 2 to 14. Age is (15 - id) hours less one minute:
                // PKID 1 is 13 h 59 min old and PKID 14 is 59 min old, so each record sits just
                // inside a whole hour.
                for (int id = 1; id <= 14; id++)
                    app.Sql("MobileID.db", "UPDATE Transactions SET DTCaptured = $0 WHERE PKID = $1", DateTime.Now.AddHours(-(15 - id)).AddMinutes(1).ToString(), id);

                app.Launch();
                // All 14 rows load on relaunch, so choice 2 keeps them all.
                Assert.Contains("list ListView 14 rows", app.Login());

                app.Run("menu mniRetention");
                app.Run("select spinRetention 1");
                app.Run("click btnOK");
                // Choice 1 trims by count to 10 rows: the four oldest, PKIDs 1 to 4, go from list
                // and table, and MIN(PKID) becomes 5. The wait gives the trim time to run.
                Assert.Contains("list ListView 10 rows", app.Run("wait 2"));
                Assert.Equal("10", app.Sql("MobileID.db", "SELECT COUNT(*) FROM Transactions"));
                Assert.Equal("5", app.Sql("MobileID.db", "SELECT MIN(PKID) FROM Transactions"));

                app.Run("menu mniRetention");
                app.Run("select spinRetention 0");
                app.Run("click btnOK");
                // Choice 0 leaves 6 rows, PKIDs 9 to 14, the oldest 5 h 59 min old, and removes
                // PKID 8 at 6 h 59 min along with the older rows.
                Assert.Contains("list ListView 6 rows", app.Run("wait 2"));
                Assert.Equal("9", app.Sql("MobileID.db", "SELECT MIN(PKID) FROM Transactions"));
            }
        }
    }
}
