/*
 * Holds the state of one face search in private fields that are reached only through get/set
 * pairs. Because of the opt-in JSON mode, only fields tagged [JsonProperty] are written or read,
 * so a new field needs that tag to travel between screens. Deriving from Java.Lang.Object and
 * implementing Java.IO.ISerializable lets the object be handed to Android APIs as a Java object.
 * Since there is a single result, the summary methods fold the hit, pending and error fields into
 * counts, and getStringForStatus gives each status its display text for TransactionFRAdapter.
 */
using System;

using Newtonsoft.Json;

namespace MobileID
{
    //============================================================================================================================
    /// <summary>
    /// One face search record: the probe photo, its send state and the single FR result (pending,
    /// hits, score). Screens pass it as JSON, so every field is a [JsonProperty].
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TransactionFR : Java.Lang.Object, Java.IO.ISerializable
    {
        /// <summary>
        /// Status values the adapter picks from; only getStringForStatus gives them text, and
        /// WaitingForResponse shows as "Waiting", not its own name.
        /// </summary>
        public enum TransactionFRStatus { Sending, Error, WaitingForResponse, Hit, NoHit }

        /// <summary>
        /// String fields start as "", so a fresh object returns empty strings rather than null,
        /// unless a setter or the JSON being read assigns null.
        /// </summary>
        [JsonProperty] private string m_sKey = "";
        [JsonProperty] private string m_sSearchKey = "";
        [JsonProperty] private bool m_bSent;
        [JsonProperty] private bool m_bNewHit;
        /// <summary>
        /// DateTime fields that are never set keep default(DateTime), which is DateTime.MinValue,
        /// and the adapter formats m_dtCaptured as it stands.
        /// </summary>
        [JsonProperty] private DateTime m_dtCaptured;
        [JsonProperty] private string m_sName = "";
        [JsonProperty] private string m_sScore = "";
        [JsonProperty] private string m_sProbeFileName = "";
        [JsonProperty] private DateTime m_dtSendStart;
        [JsonProperty] private DateTime m_dtSendComplete;
        [JsonProperty] private DateTime m_dtResponse;
        [JsonProperty] private DateTime m_dtResponseComplete;
        [JsonProperty] private bool m_bError;
        [JsonProperty] private string m_sErrorMsg = "";
        /// <summary>
        /// Nothing limits this value, so a negative count set here reaches getTotalHitCount and the
        /// adapter unchanged.
        /// </summary>
        [JsonProperty] private int m_iNumHits;
        [JsonProperty] private bool m_bPending;
        [JsonProperty] private string m_sReason = "";

        //============================================================================================================================
        public TransactionFR()
        {
        }

        //============================================================================================================================
        public string getKey() { return m_sKey; }
        public void setKey(string sValue) { m_sKey = sValue; }

        public string getSearchKey() { return m_sSearchKey; }
        public void setSearchKey(string sValue) { m_sSearchKey = sValue; }

        public bool getSent() { return m_bSent; }
        public void setSent(bool bValue) { m_bSent = bValue; }

        public bool getNewHit() { return m_bNewHit; }
        public void setNewHit(bool bValue) { m_bNewHit = bValue; }

        public DateTime getDTCaptured() { return m_dtCaptured; }
        public void setDTCaptured(DateTime dtValue) { m_dtCaptured = dtValue; }

        public string getName() { return m_sName; }
        public void setName(string sValue) { m_sName = sValue; }

        public string getScore() { return m_sScore; }
        public void setScore(string sValue) { m_sScore = sValue; }

        public string getProbeFileName() { return m_sProbeFileName; }
        public void setProbeFileName(string sValue) { m_sProbeFileName = sValue; }

        public DateTime getDTSendStart() { return m_dtSendStart; }
        public void setDTSendStart(DateTime dtValue) { m_dtSendStart = dtValue; }

        public DateTime getDTSendComplete() { return m_dtSendComplete; }
        public void setDTSendComplete(DateTime dtValue) { m_dtSendComplete = dtValue; }

        public DateTime getDTResponse() { return m_dtResponse; }
        public void setDTResponse(DateTime dtValue) { m_dtResponse = dtValue; }

        public DateTime getDTResponseComplete() { return m_dtResponseComplete; }
        public void setDTResponseComplete(DateTime dtValue) { m_dtResponseComplete = dtValue; }

        public bool getError() { return m_bError; }
        public void setError(bool bValue) { m_bError = bValue; }

        public string getErrorMsg() { return m_sErrorMsg; }
        public void setErrorMsg(string sValue) { m_sErrorMsg = sValue; }

        public int getNumHits() { return m_iNumHits; }
        public void setNumHits(int iValue) { m_iNumHits = iValue; }

        public bool getPending() { return m_bPending; }
        public void setPending(bool bValue) { m_bPending = bValue; }

        public string getReason() { return m_sReason; }
        public void setReason(string sValue) { m_sReason = sValue; }

        //============================================================================================================================
        // The FR side has one result type; these mirror Transaction's per-type counts over it.
        public int getTotalHitCount() { return m_iNumHits; }

        /// <summary>
        /// With only one result this can give 0 or 1: pending gives 1, otherwise 0.
        /// </summary>
        public int getCountPending() { return m_bPending ? 1 : 0; }

        /// <summary>
        /// True exactly when the single result is no longer pending.
        /// </summary>
        public bool areAnyNotPending() { return !m_bPending; }

        /// <summary>
        /// An error only counts once the transaction has been sent: with m_bError true and m_bSent
        /// false this gives false, although the adapter still shows such a row as "Error".
        /// </summary>
        public bool areAnyError() { return m_bSent && m_bError; }

        /// <summary>
        /// Follows areAnyError, so an unsent transaction with a message still gives "" here.
        /// </summary>
        public string getAllErrorStr() { return areAnyError() ? m_sErrorMsg : ""; }

        //============================================================================================================================
        public string getStringForStatus(TransactionFRStatus eStatus)
        {
            // Each defined status returns from its case, so only a value outside the enum, such as
            // one cast from an int, leaves the switch.
            switch (eStatus)
            {
                case TransactionFRStatus.Sending: return "Sending";
                case TransactionFRStatus.Error: return "Error";
                case TransactionFRStatus.WaitingForResponse: return "Waiting";
                case TransactionFRStatus.Hit: return "Hit";
                case TransactionFRStatus.NoHit: return "No Hit";
            }
            // Reached only for such an undefined value, which gives empty text instead of an
            // exception.
            return "";
        }

    }//TransactionFR
}//Namespace
