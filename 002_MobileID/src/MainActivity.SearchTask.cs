/*
 * One polling pass over the local fingerprint (FP) and face recognition (FR) transaction lists.
 * TimerProcess starts a pass whenever none is running. RunInBackground fetches results for sent
 * transactions, submits at most one unsent transaction per list and sends pending reviews, in that
 * order. It stops at the first step that fails and sets m_bError. Changes are saved through
 * TransactionUpdate or TransactionFRUpdate, which raise the list-changed flags that TimerProcess
 * turns into adapter refreshes. m_bNewResponse and m_bNewResponseFR trigger the vibrate, sound and
 * tab markers, and OnPostExecute and OnCancelled clear m_oSearchTask so the timer can start the
 * next pass.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Provider;
using System;
using System.Linq;
using System.Collections.Generic;
using Java.Util;
using Exception = System.Exception;

namespace MobileID
{
    public partial class MainActivity : ListActivity
    {
        public class SearchTask : AsyncTask<string, int, int>
        {
            MainActivity m_oActivity;

            public SearchTask( MainActivity oActivity )
            {
                m_oActivity = oActivity;
            }

            /// <summary>
            /// m_bError is reset at the start so an error from an earlier pass is not shown again.
            /// Nothing is polled before a device id exists and a user is signed in, unless
            /// skip-login is on; the pass then ends as a success.
            /// </summary>
            protected override int RunInBackground( params string[] @params )
            {
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                m_oActivity.m_bError = false;
                if( string.IsNullOrEmpty( m_oActivity.m_oAppPreferences.getDeviceId() ) ||
                    ( string.IsNullOrEmpty( m_oActivity.m_sUsername ) && !m_oActivity.m_bSkipLogin ) )
                    return Common.ERROR_CODE_SUCCESS;

                // Results are fetched before submissions, so a transaction sent in this pass is
                // first polled on the next one.
                iRetVal = PollForResults();
                if( iRetVal != Common.ERROR_CODE_SUCCESS)
                {
                    m_oActivity.m_bError = true;
                    return Common.ERROR_CODE_GENERAL;
                }

                iRetVal = PollForResultsFR();
                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                {
                    m_oActivity.m_bError = true;
                    return Common.ERROR_CODE_GENERAL;
                }

                iRetVal = PollForSubmissions();
                if( iRetVal != Common.ERROR_CODE_SUCCESS)
                {
                    m_oActivity.m_bError = true;
                    return Common.ERROR_CODE_GENERAL;
                }

                iRetVal = PollForSubmissionsFR();
                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                {
                    m_oActivity.m_bError = true;
                    return Common.ERROR_CODE_GENERAL;
                }

                iRetVal = PollForReviewsToSend();
                if( iRetVal != Common.ERROR_CODE_SUCCESS)
                {
                    m_oActivity.m_bError = true;
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Checks every FP transaction that was sent but is not yet complete. The count of
            /// pending result types before and after DoOneResponse shows whether anything changed.
            /// A transaction is complete once at least one type has answered and none is pending. A
            /// change marks a new hit, stamps the first response time, saves the record and raises
            /// m_bNewResponse. A failed server query inside DoOneResponse is not an error here;
            /// only exceptions and save failures make this method fail.
            /// </summary>
            private int PollForResults()
            {
                Transaction oTransaction = null;
                Transaction oTransactionTemp = null;
                int iCountPending = 0;
                int iCountPendingNew = 0;
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                try
                {
                    for (int i = 0; i < m_oActivity.m_oTransactionsFP.Count; i++)
                    {
                        oTransaction = m_oActivity.m_oTransactionsFP[i];
                        iCountPending = oTransaction.getCountPending();
                        // Completed transactions are skipped, so each pass only queries searches
                        // that can still change.
                        if (oTransaction.getSent() && !oTransaction.getResponseComplete() )
                        {
                            // An error return comes from the follow-up hit-data calls or an
                            // exception. The transaction is flagged with the message but stays
                            // incomplete, so it is polled again on the next pass.
                            iRetVal = DoOneResponse(oTransaction);
                            iCountPendingNew = oTransaction.getCountPending();
                            if (iRetVal == Common.ERROR_CODE_SUCCESS)
                            {
                                if( oTransaction.areAnyNotPending() && iCountPendingNew == 0 )
                                {
                                    oTransaction.setResponseComplete( true );
                                    oTransaction.setDTResponseComplete( System.DateTime.Now );
                                }
                            }
                            else
                            {
                                oTransaction.setErrorMsg(m_oActivity.m_sLastError);
                                oTransaction.setError(true);
                            }

                            oTransactionTemp = m_oActivity.m_oTransactionsFP[i];
                            if (oTransactionTemp.getSent() && iCountPending != iCountPendingNew )
                            {
                                oTransaction.setNewHit(true);
                                // The first-response time is stamped only when every result type
                                // was pending before this poll. With 2 types and pending going
                                // from 2 to 1, 2 - 2 = 0, so the time is set. A later change from
                                // 1 to 0 gives 2 - 1 = 1 and keeps the first time.
                                if( m_oActivity.m_iNumResultTypes - iCountPending == 0 )
                                    oTransaction.setDTResponse( System.DateTime.Now );
                                // A save failure aborts the whole pass; m_sLastError already holds
                                // the data source message.
                                iRetVal = m_oActivity.TransactionUpdate(oTransaction);
                                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                    return Common.ERROR_CODE_GENERAL;
                                m_oActivity.m_bNewResponse = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    m_oActivity.m_sLastError = "Error (PollForResults): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Same pattern as PollForResults for FR transactions, keyed on the transaction's
            /// pending flag rather than a completion flag. Here the response time is set again on
            /// every change of the pending count, not only on the first.
            /// </summary>
            private int PollForResultsFR()
            {
                TransactionFR oTransaction = null;
                TransactionFR oTransactionTemp = null;
                int iCountPending = 0;
                int iCountPendingNew = 0;
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                try
                {
                    for (int i = 0; i < m_oActivity.m_oTransactionsFR.Count; i++)
                    {
                        oTransaction = m_oActivity.m_oTransactionsFR[i];
                        iCountPending = oTransaction.getCountPending();
                        // Only sent FR transactions still marked pending are queried;
                        // setPending(false) below takes a transaction out of polling.
                        if (oTransaction.getSent() && oTransaction.getPending() )
                        {
                            iRetVal = DoOneResponseFR(oTransaction);
                            iCountPendingNew = oTransaction.getCountPending();
                            if (iRetVal == Common.ERROR_CODE_SUCCESS)
                            {
                                if (oTransaction.areAnyNotPending() && iCountPendingNew == 0)
                                {
                                    oTransaction.setPending( false );
                                    oTransaction.setDTResponseComplete(System.DateTime.Now);
                                }
                            }
                            else
                            {
                                oTransaction.setErrorMsg(m_oActivity.m_sLastError);
                                oTransaction.setError(true);
                            }

                            oTransactionTemp = m_oActivity.m_oTransactionsFR[i];
                            if (oTransactionTemp.getSent() && iCountPending != iCountPendingNew)
                            {
                                oTransaction.setNewHit(true);
                                // Unlike the FP list, the FR response time moves forward with each
                                // change.
                                oTransaction.setDTResponse(System.DateTime.Now);
                                iRetVal = m_oActivity.TransactionFRUpdate(oTransaction);
                                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                    return Common.ERROR_CODE_GENERAL;
                                m_oActivity.m_bNewResponseFR = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    m_oActivity.m_sLastError = "Error (PollForResultsFR): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Refreshes one FP transaction from the server. SearchResultsMulti fills
            /// per-result-type pending flags, hit totals, success flags and error texts, and all
            /// four are stored on the transaction. A failing query returns success, so the caller
            /// retries on the next pass. When there are hits, hit record 1 supplies the subject
            /// name, and then every hit record is fetched to count possible hits per result type.
            /// </summary>
            private int DoOneResponse( Transaction oTransaction )
            {
                FPS.clsFPS oFPS;
                int iRetVal = Common.ERROR_CODE_SUCCESS;
                int iNumResultTypes = 0;
                String[] sResultTypes = new string[0];
                bool[] bResultTypePending = new bool[0];
                int[] iResultTypeTotal = new int[0];
                bool[] bResultTypeSuccess = new bool[0];
                string[] sResultTypeErrorStr = new string[0];
                string[] sHitOutputNames = new string[0];
                string[] sHitOutputValues = new string[0];
                int iHitOutput = 0;
                int[] iResultTypeTotalPossible;
                int iTemp = 1;
                int i;

                try
                {
                    oFPS = new FPS.clsFPS( m_oActivity.m_sURL, 0 );
                    iRetVal = oFPS.SearchResultsMulti( oTransaction.getSearchKey(), ref iNumResultTypes, ref sResultTypes, ref bResultTypePending, ref iResultTypeTotal, ref bResultTypeSuccess, ref sResultTypeErrorStr );
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        return Common.ERROR_CODE_SUCCESS;  // just cycle through again
                    oTransaction.setPending( bResultTypePending );
                    oTransaction.setNumHits( iResultTypeTotal );
                    oTransaction.setResultTypeSuccess( bResultTypeSuccess );
                    oTransaction.setResultTypeErrorStr( sResultTypeErrorStr );
                    // Possible-hit counts start at zero for every configured result type and are
                    // stored before any hit data is fetched, so a transaction without hits keeps
                    // zeros.
                    iResultTypeTotalPossible = new int[ m_oActivity.m_iNumResultTypes ];
                    Arrays.Fill(iResultTypeTotalPossible, 0);
                    oTransaction.setNumPossibleHits(iResultTypeTotalPossible);

                    if (oTransaction.getTotalHitCount() > 0)
                    {
                        iRetVal = oFPS.SearchResultDataReturn(oTransaction.getSearchKey(), 1, ref sHitOutputNames, ref sHitOutputValues, ref iHitOutput);
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Search Result Data Return Error: " + oFPS.LastError();
                            return iRetVal;
                        }
                        // With the No CJIS Data setting on, no name is copied from the hit data
                        // onto the transaction.
                        if (!m_oActivity.m_bNoCJISData)
                        {
                            for (i = 0; i < iHitOutput; i++)
                            {
                                // Both 'Name' and 'Name:' are accepted as field names, ignoring
                                // case; the first match wins.
                                if (sHitOutputNames[i].Equals("Name", StringComparison.InvariantCultureIgnoreCase) ||
                                      sHitOutputNames[i].Equals("Name:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    oTransaction.setName(sHitOutputValues[i]);
                                    break;
                                }
                            }
                        }

                        // Hit records are numbered from 1 across all result types in order. With
                        // hits 2 and 1, records 1 and 2 are fetched for type 0 and record 3 for
                        // type 1.
                        iTemp = 1;
                        for (int j = 0; j < this.m_oActivity.m_iNumResultTypes; j++)
                        {
                            int iVal = 0;
                            for (int jj = 0; jj < oTransaction.getNumHits()[j]; jj++)
                            {
                                iRetVal = oFPS.SearchResultDataReturn(oTransaction.getSearchKey(), iTemp, ref sHitOutputNames, ref sHitOutputValues, ref iHitOutput);
                                if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                {
                                    m_oActivity.m_sLastError = "Search Result Data Return Error (ph): " + oFPS.LastError();
                                    return iRetVal;
                                }

                                // A record counts once as a possible hit when any field whose
                                // name, with colons removed, is a colored-result prompt holds a
                                // possible-hit value. Both lookups ignore case. For example, a
                                // field 'X Result:' holding 'possible' counts when 'X Result' is a
                                // prompt and 'POSSIBLE' a possible-hit value.
                                for (int k = 0; k < iHitOutput; k++)
                                    if (m_oActivity.m_sResultTypesColoredPrompts.Contains<String>(sHitOutputNames[k].Replace(":", ""), StringComparer.InvariantCultureIgnoreCase) &&
                                        m_oActivity.m_sResultTypesColoredPossibleHitValues.Contains<String>(sHitOutputValues[k], StringComparer.InvariantCultureIgnoreCase))
                                    {
                                        iVal++;
                                        break;
                                    }

                                iTemp++;
                            }
                            iResultTypeTotalPossible[j] = iVal;
                        }
                        oTransaction.setNumPossibleHits(iResultTypeTotalPossible);
                    }
                }
                catch( Exception e )
                {
                    m_oActivity.m_sLastError = "Error (DoOneResponse): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// FR counterpart of DoOneResponse. The service returns a single pending flag and hit
            /// total. When there are hits, result record 1 supplies the score and, unless the No
            /// CJIS Data setting is on, the name. sStep holds the last step reached, so an
            /// exception message shows where it happened.
            /// </summary>
            private int DoOneResponseFR(TransactionFR oTransactionFR)
            {
                FRSU.clsFRSU oFRSU;
                bool bHitOutputPending = false;
                int iHitOutputTotal = 0;
                string sScore = string.Empty;
                String[] sHitOutputNames = new string[0];
                String[] sHitOutputValues = new string[0];
                int iHitOutput = 0;
                int i;
                int iRetVal = Common.ERROR_CODE_SUCCESS;
                byte[] imageBytes = null;
                String sStep = "begin";

                try
                {
                    sStep = "a";
                    oFRSU = new FRSU.clsFRSU(m_oActivity.m_sFRSUURL, 0);
                    sStep = "b this one";
                    iRetVal = oFRSU.SearchResults(oTransactionFR.getSearchKey(), ref bHitOutputPending, ref iHitOutputTotal);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        return Common.ERROR_CODE_SUCCESS;  // just cycle through again
                    sStep = "d";
                    oTransactionFR.setPending(bHitOutputPending);
                    oTransactionFR.setNumHits(iHitOutputTotal);

                    sStep = "f";
                    // Score and name come from the top result only.
                    if (oTransactionFR.getTotalHitCount() > 0)
                    {
                        iRetVal = oFRSU.SearchResultReturn(oTransactionFR.getSearchKey(), 1, ref imageBytes, ref sScore, ref sHitOutputNames, ref sHitOutputValues, ref iHitOutput);
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Search Result Return Error: " + oFRSU.LastError();
                            return iRetVal;
                        }
                        oTransactionFR.setScore(sScore);

                        if (!m_oActivity.m_bNoCJISData)
                        {
                            for (i = 0; i < iHitOutput; i++)
                            {
                                if (sHitOutputNames[i].Equals("Name", StringComparison.InvariantCultureIgnoreCase) ||
                                      sHitOutputNames[i].Equals("Name:", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    oTransactionFR.setName(sHitOutputValues[i]);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    m_oActivity.m_sLastError = "Error (DoOneResponseFR - " + sStep + "): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Submits at most one unsent FP transaction per pass; the loop breaks after the first
            /// one it handles. With RFP mode on and no RFP selected, nothing is sent, and a
            /// reminder toast is shown at most once per m_iEmptyRFPMessageSeconds. A failed
            /// submission flags the transaction but leaves it unsent, so it is tried again on the
            /// next pass. Only a save failure makes this method fail.
            /// </summary>
            private int PollForSubmissions()
            {
                Transaction oTransaction = null;
                bool[] bResultTypesPending = new bool[ m_oActivity.m_iNumResultTypes ];
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                try
                {
                    for (int i = 0; i < m_oActivity.m_oTransactionsFP.Count; i++)
                    {
                        oTransaction = m_oActivity.m_oTransactionsFP[i];
                        if( !oTransaction.getSent() )
                        {
                            if (m_oActivity.m_bRFP && string.IsNullOrEmpty(m_oActivity.m_sRFP))
                            {
                                // With the 30-second default, a reminder shown 20 seconds ago
                                // suppresses a new one, while after 31 seconds another is shown.
                                // OnCreate sets the last-reminder time a day back, so the first
                                // reminder appears at once.
                                if (System.DateTime.Now.AddSeconds(-m_oActivity.m_iEmptyRFPMessageSeconds) > m_oActivity.m_dLastEmptyRFPMessage)
                                {
                                    Common.makeToast(m_oActivity, "You must select an RFP (Menu->Reason Fingerprinted...) before submissions will work.", ToastLength.Long);
                                    m_oActivity.m_dLastEmptyRFPMessage = System.DateTime.Now;
                                }
                                break;
                            }
                            oTransaction.setDTSendStart( System.DateTime.Now );
                            iRetVal = DoOneSubmission(oTransaction);
                            if (iRetVal == Common.ERROR_CODE_SUCCESS)
                            {
                                oTransaction.setSent(true);
                                // After a successful submission every result type is marked
                                // pending and completion is reset, so PollForResults picks the
                                // transaction up on the next pass.
                                Arrays.Fill(bResultTypesPending, true);
                                oTransaction.setPending(bResultTypesPending);
                                oTransaction.setResponseComplete(false);
                                oTransaction.setDTSendComplete( System.DateTime.Now );
                            }
                            else
                            {
                                // The transaction keeps its sent flag false, so the error mark is
                                // shown while the same transaction is retried.
                                oTransaction.setErrorMsg(m_oActivity.m_sLastError);
                                oTransaction.setError(true);
                            }

                            iRetVal = m_oActivity.TransactionUpdate(oTransaction);
                            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                return Common.ERROR_CODE_GENERAL;

                            // Only one submission per pass keeps each pass short, since every
                            // submission uploads image files.
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    m_oActivity.m_sLastError = "Error (PollForSubmissions): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// FR counterpart without the RFP check. One unsent FR transaction per pass is marked
            /// pending and sent on success, or flagged with the error otherwise.
            /// </summary>
            private int PollForSubmissionsFR()
            {
                TransactionFR oTransaction = null;
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                try
                {
                    for (int i = 0; i < m_oActivity.m_oTransactionsFR.Count; i++)
                    {
                        oTransaction = m_oActivity.m_oTransactionsFR[i];
                        if (!oTransaction.getSent())
                        {
                            oTransaction.setDTSendStart(System.DateTime.Now);
                            iRetVal = DoOneSubmissionFR(oTransaction);
                            if (iRetVal == Common.ERROR_CODE_SUCCESS)
                            {
                                oTransaction.setPending(true);
                                oTransaction.setSent(true);
                                oTransaction.setDTSendComplete(System.DateTime.Now);
                            }
                            else
                            {
                                oTransaction.setErrorMsg(m_oActivity.m_sLastError);
                                oTransaction.setError(true);
                            }

                            iRetVal = m_oActivity.TransactionFRUpdate(oTransaction);
                            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                return Common.ERROR_CODE_GENERAL;

                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    m_oActivity.m_sLastError = "Error (PollForSubmissionsFR): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Sends the two WSQ fingerprint files of one transaction and stores the search key the
            /// server returns, which every later result and review call uses. With RFP mode on, the
            /// device, user and selected RFP are sent to the server first. Search queue mode queues
            /// the search and then activates it by key; otherwise a single search call is made.
            /// </summary>
            private int DoOneSubmission(Transaction oTransaction)
            {
                FPS.clsFPS oFPS;
                byte[] sBiometricDataWSQ1 = new byte[ 0 ];
                byte[] sBiometricDataWSQ2 = new byte[ 0 ];
                string sSearchKey = "";
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                try
                {
                    oFPS = new FPS.clsFPS( m_oActivity.m_sURL, 0 );
                    iRetVal = Common.readFile( oTransaction.getFinger1FileNameWSQ(), ref sBiometricDataWSQ1, ref m_oActivity.m_sLastError );
                    if( iRetVal != Common.ERROR_CODE_SUCCESS )
                    {
                        m_oActivity.m_sLastError = "Error reading fp file for submit: " + m_oActivity.m_sLastError;
                        return iRetVal;
                    }
                    iRetVal = Common.readFile( oTransaction.getFinger2FileNameWSQ(), ref sBiometricDataWSQ2, ref m_oActivity.m_sLastError );
                    if( iRetVal != Common.ERROR_CODE_SUCCESS )
                    {
                        m_oActivity.m_sLastError = "Error reading fp file for submit: " + m_oActivity.m_sLastError;
                        return iRetVal;
                    }

                    // The RFP is sent before the search, so a failure here stops the submission
                    // before any fingerprints are uploaded.
                    if (m_oActivity.m_bRFP)
                    {
                        iRetVal = oFPS.RFPSetDU(m_oActivity.m_oAppPreferences.getDeviceId(), m_oActivity.m_sUsername, m_oActivity.m_sRFP);
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Server RFPSet error: " + oFPS.LastError();
                            return iRetVal;
                        }
                    }

                    // In queue mode the search runs only after SearchActivate with the key that
                    // SearchQueueWSQ returned.
                    if ( m_oActivity.m_bSearchQueue )
                    {
                        iRetVal = oFPS.SearchQueueWSQ( sBiometricDataWSQ1, oTransaction.getFinger1(), sBiometricDataWSQ2, oTransaction.getFinger2(), m_oActivity.m_oAppPreferences.getMachine(), m_oActivity.m_oAppPreferences.getDeviceId(), m_oActivity.m_sUsername, ref sSearchKey );
                        if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Search Queue Error: " + oFPS.LastError();
                            return iRetVal;
                        }

                        iRetVal = oFPS.SearchActivate( sSearchKey ); 
                        if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Search Activate Error: " + oFPS.LastError();
                            return iRetVal;
                        }
                    }
                    else
                    {
                        iRetVal = oFPS.SearchWSQ( sBiometricDataWSQ1, oTransaction.getFinger1(), sBiometricDataWSQ2, oTransaction.getFinger2(), m_oActivity.m_oAppPreferences.getMachine(), m_oActivity.m_oAppPreferences.getDeviceId(), m_oActivity.m_sUsername, ref sSearchKey );
                        if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Search Error: " + oFPS.LastError();
                            return iRetVal;
                        }
                    }
                    // The key is stored only after every call succeeded; PollForSubmissions then
                    // saves it with the sent flag.
                    oTransaction.setSearchKey( sSearchKey );
                }
                catch( Exception e )
                {
                    m_oActivity.m_sLastError = "Error (DoOneSubmission): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Reads the stored probe image and submits it, with the transaction's reason when FR
            /// reasons are enabled. The returned key is stored for result polling. The exception
            /// message also includes the FRSU URL.
            /// </summary>
            private int DoOneSubmissionFR(TransactionFR oTransactionFR)
            {
                FRSU.clsFRSU oFRSU;
                int iRetVal = Common.ERROR_CODE_SUCCESS;
                byte[] imageBytes = new byte[0];
                String sKey = "";
                
                try
                {
                    oFRSU = new FRSU.clsFRSU( m_oActivity.m_sFRSUURL, 0);

                    iRetVal = Common.readFile(oTransactionFR.getProbeFileName(), ref imageBytes, ref m_oActivity.m_sLastError);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error reading fr file for submit: " + m_oActivity.m_sLastError;
                        return iRetVal;
                    }

                    // The reason stored by doCaptureFRProbe is sent only when reasons are enabled.
                    if (m_oActivity.m_bFRReasons)
                    {
                        iRetVal = oFRSU.SearchReason(m_oActivity.m_sUsername, oTransactionFR.getReason(), imageBytes, ref sKey);
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "SearchReason Error: " + oFRSU.LastError();
                            return iRetVal;
                        }
                    }
                    else
                    { 
                        iRetVal = oFRSU.Search(m_oActivity.m_sUsername, imageBytes, ref sKey);
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Search Error: " + oFRSU.LastError();
                            return iRetVal;
                        }
                    }

                    oTransactionFR.setSearchKey(sKey);
                }
                catch( Exception e)
                {
                    m_oActivity.m_sLastError = "Error (DoOneSubmissionFR): " + e.Message + " " + m_oActivity.m_sFRSUURL;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Sends every FP transaction whose review is flagged. The flag is cleared and saved
            /// only after both review calls succeeded, so a failed send leaves it set and the step
            /// returns the error. The review is then retried on the next pass.
            /// </summary>
            private int PollForReviewsToSend()
            {
                Transaction oTransaction = null;
                int iRetVal = Common.ERROR_CODE_SUCCESS;
                try
                {
                    for (int i = 0; i < m_oActivity.m_oTransactionsFP.Count; i++)
                    {
                        oTransaction = m_oActivity.m_oTransactionsFP[i];
                        if( oTransaction.getSendReviewToServer() )
                        {
                            iRetVal = SendReviewToServer(oTransaction);
                            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                return iRetVal;

                            // Clearing the flag before saving keeps the review from being sent
                            // again on later passes.
                            oTransaction.setSendReviewToServer(false);
                            iRetVal = m_oActivity.TransactionUpdate(oTransaction);
                            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                                return Common.ERROR_CODE_GENERAL;
                        }
                    }
                }
                catch (Exception e)
                {
                    m_oActivity.m_sLastError = "Error (PollForReviewsToSend): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }


            /// <summary>
            /// Sets the review status and then the comment, using the transaction's search key. If
            /// the comment call fails, the status has already been sent, and both are sent again on
            /// the retry.
            /// </summary>
            private int SendReviewToServer( Transaction oTransaction )
            {
                FPS.clsFPS oFPS;
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                try
                {
                    oFPS = new FPS.clsFPS( m_oActivity.m_sURL, 0 );
                    iRetVal = oFPS.ReviewStatusSet( oTransaction.getSearchKey(), oTransaction.getReviewStatusVal() );
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Review Error: " + oFPS.LastError();
                        return iRetVal;
                    }
                    // Runs only after the status call succeeded.
                    iRetVal = oFPS.ReviewCommentSet( oTransaction.getSearchKey(), oTransaction.getReviewComment() );
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Review Comment Error: " + oFPS.LastError();
                        return iRetVal;
                    }
                }
                catch( Exception e )
                {
                    m_oActivity.m_sLastError = "Error (SendReviewToServer): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Runs on the UI thread. A failed pass shows its error in the status line and clears
            /// the flag; a clean pass leaves the status text as it is.
            /// </summary>
            protected override void OnPostExecute( int result )
            {
                m_oActivity.m_oSearchTask = null;

                m_oActivity.showProgress( false );
                if( m_oActivity.m_bError )
                {
                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, m_oActivity.m_sLastError);
                    m_oActivity.m_bError = false;
                }
            }

            /// <summary>
            /// Cancellation comes from InitTask, OnDestroy or a login or capture reporting a new
            /// device id. Clearing the reference lets TimerProcess start a fresh pass later.
            /// </summary>
            protected override void OnCancelled()
            {
                m_oActivity.m_oSearchTask = null;
            }
        }
    }
}
