/*
 * Holds one record as plain fields with getter and setter pairs. It also keeps five parallel
 * arrays indexed by result-type position: pending, hit count, possible-hit count, success and
 * error text. setNumResultTypes keeps all five the same length. The array setters accept any
 * length and turn null into an empty array, so the indexed readers check each array's own bounds
 * and read false or 0 past its end. The summary methods (totals, pending counts, error checks and
 * the joined error text) are built on those readers. getStringForStatus and getStringForFinger
 * turn enum values and finger numbers into display text.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace MobileID
{
    //============================================================================================================================
    /// <summary>
    /// One fingerprint search record: the capture, its send state and, per server result type,
    /// pending, hits, possible hits, success and error text. Screens pass it as JSON, so every
    /// field is a [JsonProperty].
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Transaction : Java.Lang.Object, Java.IO.ISerializable
    {
        /// <summary>
        /// Display states used only by getStringForStatus; the record stores flags and counts,
        /// never one of these values.
        /// </summary>
        public enum TransactionStatus { Sending, Error, WaitingForResponse, Hit, PossibleHit, NoHit }

        /// <summary>
        /// TransactionDataSrc finds the stored row for Update and Delete by this value.
        /// </summary>
        [JsonProperty] private string m_sKey = "";
        [JsonProperty] private string m_sSearchKey = "";
        [JsonProperty] private bool m_bSent;
        [JsonProperty] private bool m_bError;
        [JsonProperty] private string m_sErrorMsg = "";
        /// <summary>
        /// While set, TransactionAdapter puts "* " in front of the row's first cell.
        /// </summary>
        [JsonProperty] private bool m_bNewHit;
        [JsonProperty] private DateTime m_dtCaptured;
        [JsonProperty] private DateTime m_dtSendStart;
        [JsonProperty] private DateTime m_dtSendComplete;
        [JsonProperty] private DateTime m_dtResponse;
        [JsonProperty] private DateTime m_dtResponseComplete;
        [JsonProperty] private string m_sMoniker = "";
        [JsonProperty] private string m_sDescription = "";
        [JsonProperty] private string m_sName = "";
        [JsonProperty] private int m_iFinger1;
        [JsonProperty] private string m_sFinger1FileNameBMP = "";
        [JsonProperty] private string m_sFinger1FileNameWSQ = "";
        [JsonProperty] private int m_iFinger2;
        [JsonProperty] private string m_sFinger2FileNameBMP = "";
        [JsonProperty] private string m_sFinger2FileNameWSQ = "";
        [JsonProperty] private string m_sAssociationFrontViewFileName = "";
        /// <summary>
        /// The count last given to setNumResultTypes. The array setters leave it alone, so it can
        /// differ from the arrays' lengths.
        /// </summary>
        [JsonProperty] private int m_iNumResultTypes;
        /// <summary>
        /// The arrays start empty rather than null, so the Length checks and foreach loops below
        /// work before any size is set.
        /// </summary>
        [JsonProperty] private bool[] m_bPending = new bool[0];
        [JsonProperty] private int[] m_iNumHits = new int[0];
        [JsonProperty] private int[] m_iNumPossibleHits = new int[0];
        [JsonProperty] private bool[] m_bResultTypeSuccess = new bool[0];
        [JsonProperty] private string[] m_sResultTypeErrorStr = new string[0];
        [JsonProperty] private bool m_bResponseComplete;
        [JsonProperty] private int m_iReviewStatusVal;
        [JsonProperty] private string m_sReviewComment = "";
        [JsonProperty] private bool m_bSendReviewToServer;

        //============================================================================================================================
        public Transaction()
        {
        }

        //============================================================================================================================
        public string getKey() { return m_sKey; }
        public void setKey(string sValue) { m_sKey = sValue; }

        public string getSearchKey() { return m_sSearchKey; }
        public void setSearchKey(string sValue) { m_sSearchKey = sValue; }

        public bool getSent() { return m_bSent; }
        public void setSent(bool bValue) { m_bSent = bValue; }

        public bool getError() { return m_bError; }
        public void setError(bool bValue) { m_bError = bValue; }

        public string getErrorMsg() { return m_sErrorMsg; }
        public void setErrorMsg(string sValue) { m_sErrorMsg = sValue; }

        public bool getNewHit() { return m_bNewHit; }
        public void setNewHit(bool bValue) { m_bNewHit = bValue; }

        public DateTime getDTCaptured() { return m_dtCaptured; }
        public void setDTCaptured(DateTime dtValue) { m_dtCaptured = dtValue; }

        public DateTime getDTSendStart() { return m_dtSendStart; }
        public void setDTSendStart(DateTime dtValue) { m_dtSendStart = dtValue; }

        public DateTime getDTSendComplete() { return m_dtSendComplete; }
        public void setDTSendComplete(DateTime dtValue) { m_dtSendComplete = dtValue; }

        public DateTime getDTResponse() { return m_dtResponse; }
        public void setDTResponse(DateTime dtValue) { m_dtResponse = dtValue; }

        public DateTime getDTResponseComplete() { return m_dtResponseComplete; }
        public void setDTResponseComplete(DateTime dtValue) { m_dtResponseComplete = dtValue; }

        public string getMoniker() { return m_sMoniker; }
        public void setMoniker(string sValue) { m_sMoniker = sValue; }

        public string getDescription() { return m_sDescription; }
        public void setDescription(string sValue) { m_sDescription = sValue; }

        public string getName() { return m_sName; }
        public void setName(string sValue) { m_sName = sValue; }

        public int getFinger1() { return m_iFinger1; }
        public void setFinger1(int iValue) { m_iFinger1 = iValue; }

        public string getFinger1FileNameBMP() { return m_sFinger1FileNameBMP; }
        public void setFinger1FileNameBMP(string sValue) { m_sFinger1FileNameBMP = sValue; }

        public string getFinger1FileNameWSQ() { return m_sFinger1FileNameWSQ; }
        public void setFinger1FileNameWSQ(string sValue) { m_sFinger1FileNameWSQ = sValue; }

        public int getFinger2() { return m_iFinger2; }
        public void setFinger2(int iValue) { m_iFinger2 = iValue; }

        public string getFinger2FileNameBMP() { return m_sFinger2FileNameBMP; }
        public void setFinger2FileNameBMP(string sValue) { m_sFinger2FileNameBMP = sValue; }

        public string getFinger2FileNameWSQ() { return m_sFinger2FileNameWSQ; }
        public void setFinger2FileNameWSQ(string sValue) { m_sFinger2FileNameWSQ = sValue; }

        public string getAssociationFrontViewFileName() { return m_sAssociationFrontViewFileName; }
        public void setAssociationFrontViewFileName(string sValue) { m_sAssociationFrontViewFileName = sValue; }

        //============================================================================================================================
        /// <summary>
        /// Sizes the per-type arrays to the count, keeping the values already held.
        /// </summary>
        public int getNumResultTypes() { return m_iNumResultTypes; }
        /// <summary>
        /// Growing from 2 to 3 adds a slot holding false, 0 or null. Shrinking from 3 to 2 drops
        /// the last entry. A negative count makes the first Resize throw, after the count field has
        /// already been changed.
        /// </summary>
        public void setNumResultTypes(int iValue)
        {
            m_iNumResultTypes = iValue;
            Array.Resize(ref m_bPending, iValue);
            Array.Resize(ref m_iNumHits, iValue);
            Array.Resize(ref m_iNumPossibleHits, iValue);
            Array.Resize(ref m_bResultTypeSuccess, iValue);
            Array.Resize(ref m_sResultTypeErrorStr, iValue);
        }

        /// <summary>
        /// Returns the held array itself, so a caller writing into it changes the record.
        /// </summary>
        public bool[] getPending() { return m_bPending; }
        /// <summary>
        /// The count field is left as it is, so arrays set here match m_iNumResultTypes only once
        /// setNumResultTypes runs afterwards, as TransactionDataSrc.CursorToItem does.
        /// </summary>
        public void setPending(bool[] bValue) { m_bPending = bValue ?? new bool[0]; }

        public int[] getNumHits() { return m_iNumHits; }
        public void setNumHits(int[] iValue) { m_iNumHits = iValue ?? new int[0]; }

        public int[] getNumPossibleHits() { return m_iNumPossibleHits; }
        public void setNumPossibleHits(int[] iValue) { m_iNumPossibleHits = iValue ?? new int[0]; }

        public bool[] getResultTypeSuccess() { return m_bResultTypeSuccess; }
        public void setResultTypeSuccess(bool[] bValue) { m_bResultTypeSuccess = bValue ?? new bool[0]; }

        public string[] getResultTypeErrorStr() { return m_sResultTypeErrorStr; }
        public void setResultTypeErrorStr(string[] sValue) { m_sResultTypeErrorStr = sValue ?? new string[0]; }

        public bool getResponseComplete() { return m_bResponseComplete; }
        public void setResponseComplete(bool bValue) { m_bResponseComplete = bValue; }

        public int getReviewStatusVal() { return m_iReviewStatusVal; }
        public void setReviewStatusVal(int iValue) { m_iReviewStatusVal = iValue; }

        public string getReviewComment() { return m_sReviewComment; }
        public void setReviewComment(string sValue) { m_sReviewComment = sValue; }

        public bool getSendReviewToServer() { return m_bSendReviewToServer; }
        public void setSendReviewToServer(bool bValue) { m_bSendReviewToServer = bValue; }

        //============================================================================================================================
        public bool getPending(int iType) { return iType < m_bPending.Length && m_bPending[iType]; }

        /// <summary>
        /// Past the end reads as 0, as does getNumPossibleHits below.
        /// </summary>
        public int getNumHits(int iType) { return iType < m_iNumHits.Length ? m_iNumHits[iType] : 0; }

        public int getNumPossibleHits(int iType) { return iType < m_iNumPossibleHits.Length ? m_iNumPossibleHits[iType] : 0; }

        /// <summary>
        /// A type is in error once it has answered (not pending) without success.
        /// </summary>
        public bool getResultTypeError(int iType)
        {
            // Example: success {true, false} and pending {false}. Type 0 succeeded, so it is not
            // in error. Type 1 failed, and getPending(1) is false because it lies past the pending
            // array, so type 1 is in error. A type past the success array is never in error.
            return iType < m_bResultTypeSuccess.Length && !m_bResultTypeSuccess[iType] && !getPending(iType);
        }

        //============================================================================================================================
        public int getTotalHitCount()
        {
            // Sums every entry of the hit array, whatever the count field says: {2, 0, 1} gives 3.
            int iTotal = 0;
            foreach (int iHits in m_iNumHits)
                iTotal += iHits;
            return iTotal;
        }

        public int getCountPending()
        {
            // {true, false, true} gives 2; an empty array gives 0.
            int iCount = 0;
            foreach (bool bPending in m_bPending)
                if (bPending) iCount++;
            return iCount;
        }

        public bool areAnyNotPending()
        {
            // An empty array gives false, so a record with no types never counts as having an
            // answer.
            foreach (bool bPending in m_bPending)
                if (!bPending) return true;
            return false;
        }

        public bool areAnyError()
        {
            // Walks the success array's length, since getResultTypeError is false past its end.
            for (int i = 0; i < m_bResultTypeSuccess.Length; i++)
                if (getResultTypeError(i)) return true;
            return false;
        }

        /// <summary>
        /// The error texts of the types in error, one a line.
        /// </summary>
        public string getAllErrorStr()
        {
            List<string> oErrors = new List<string>();

            for (int i = 0; i < m_bResultTypeSuccess.Length; i++)
            {
                // A type in error with null or empty text is left out, so the result can be empty
                // even when areAnyError is true. Two texts are joined by the platform newline,
                // with none after the last.
                if (getResultTypeError(i) && i < m_sResultTypeErrorStr.Length && !string.IsNullOrEmpty(m_sResultTypeErrorStr[i]))
                    oErrors.Add(m_sResultTypeErrorStr[i]);
            }
            return string.Join(System.Environment.NewLine, oErrors);
        }

        //============================================================================================================================
        public string getStringForStatus(TransactionStatus eStatus)
        {
            switch (eStatus)
            {
                case TransactionStatus.Sending: return "Sending";
                case TransactionStatus.Error: return "Error";
                case TransactionStatus.WaitingForResponse: return "Waiting";
                case TransactionStatus.Hit: return "Hit";
                case TransactionStatus.PossibleHit: return "Possible Hit";
                case TransactionStatus.NoHit: return "No Hit";
            }
            // Reached only by a value outside the six named members, which a cast can produce.
            return "";
        }

        //============================================================================================================================
        private static string[] m_sFingerNames = { "Right Thumb", "Right Index", "Right Middle", "Right Ring", "Right Little",
                                                   "Left Thumb", "Left Index", "Left Middle", "Left Ring", "Left Little" };

        /// <summary>
        /// Numbers 1 to 10 index the name table from 1, so 1 is Right Thumb and 6 is Left Thumb.
        /// Other numbers are checked against Common's codes for "RS" and "LS", and only after the
        /// 1-10 range. Anything that matches none of these becomes "Finger " followed by the
        /// number.
        /// </summary>
        public string getStringForFinger(int iFinger)
        {
            if (iFinger >= 1 && iFinger <= m_sFingerNames.Length)
                return m_sFingerNames[iFinger - 1];
            if (iFinger == Common.getFingerNumberByLabelTwoCharacter("RS"))
                return "Right Slap";
            if (iFinger == Common.getFingerNumberByLabelTwoCharacter("LS"))
                return "Left Slap";
            return "Finger " + iFinger.ToString();
        }

    }//Transaction
}//Namespace
