/*
 * Wraps each FPS service operation as a synchronous method that builds a JSON object of its
 * arguments and hands it to callServer. It then copies fields of the answer into out or ref
 * parameters, returning 0 on success and 1 when callServer gives null. callServer is the one place
 * that talks HTTP: it posts to the base URL plus the method name under a per-call timeout. It
 * turns transport failures, HTTP error codes and a non-zero "Status" into a null answer, with the
 * message kept in m_sLastError. That field is overwritten by every call, so LastError() must be
 * read right after the failing call and before the next call on the same instance. SearchWSQ and
 * SearchQueueWSQ share doSearchCall and return a search key that the review and result methods
 * take.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace FPS
{
    //============================================================================================================================
    /// <summary>
    /// Client of the FPS web service (users, device registration, fingerprint searches, reviews,
    /// RFPs). Each call is a POST of its arguments as JSON to the service URL plus "/" and the
    /// method name; the answer holds "Status" (0 = success), "Error" and the out values. A failed
    /// call returns 1 and keeps the error for LastError().
    /// </summary>
    public class clsFPS
    {
        //============================================================================================================================
        private static HttpClient m_oHttpClient = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };
        /// <summary>
        /// Base URL of the service; callServer trims trailing slashes from it before appending "/"
        /// and the method name.
        /// </summary>
        private string m_sURL = "";
        /// <summary>
        /// Per-call limit in seconds; any value of 0 or below makes callServer use 100 seconds
        /// instead.
        /// </summary>
        private int m_iTimeoutSeconds = 0;
        /// <summary>
        /// Message of the latest failed call, or empty after a successful one; callServer writes it
        /// on every call, so it never outlives the next request.
        /// </summary>
        private string m_sLastError = "";

        //============================================================================================================================
        /// <summary>
        /// iTimeoutSeconds is the time allowed for each call; 0 takes the default of 100 seconds.
        /// </summary>
        public clsFPS(string sURL, int iTimeoutSeconds)
        {
            m_sURL = sURL;
            m_iTimeoutSeconds = iTimeoutSeconds;
        }

        //============================================================================================================================
        public string LastError()
        {
            return m_sLastError;
        }

        //============================================================================================================================
        public int ChangePassword(string sUsername, string sOldPassword, string sNewPassword)
        {
            // The result depends only on whether callServer gave an answer; no field of the answer
            // is read.
            return (callServer("ChangePassword", new JObject { ["Username"] = sUsername, ["OldPassword"] = sOldPassword, ["NewPassword"] = sNewPassword }) == null) ? 1 : 0;
        }

        //============================================================================================================================
        public int UserLogon(string sUsername, string sPassword, out bool bWarning, out string sWarningMsg)
        {
            JObject oAnswer = callServer("UserLogon", new JObject { ["Username"] = sUsername, ["Password"] = sPassword });
            // Out parameters must be assigned on every path, so they are reset before the failure
            // check; a failed logon leaves bWarning false and sWarningMsg empty.
            bWarning = false;
            sWarningMsg = "";
            if (oAnswer == null)
                return 1;
            // A successful logon may still carry a warning; the bool cast throws if "Warning" is
            // missing, while a missing "WarningMsg" casts to null.
            bWarning = (bool)oAnswer["Warning"];
            sWarningMsg = (string)oAnswer["WarningMsg"];
            return 0;
        }

        //============================================================================================================================
        public int UserEnrollCheck(string sUsername, int iFinger, out bool bEnrolled)
        {
            JObject oAnswer = callServer("UserEnrollCheck", new JObject { ["Username"] = sUsername, ["Finger"] = iFinger });
            // The && short-circuits, so a failed call never indexes the null answer; bEnrolled is
            // false both on failure and for a finger not enrolled, so only the return code tells
            // the two apart.
            bEnrolled = (oAnswer != null) && (bool)oAnswer["Enrolled"];
            return (oAnswer == null) ? 1 : 0;
        }

        //============================================================================================================================
        public int UserEnroll(string sUsername, int iFinger, byte[] oWSQ)
        {
            // oWSQ goes into the JSON as a base64 string, the way Json.NET writes a byte array.
            return (callServer("UserEnroll", new JObject { ["Username"] = sUsername, ["Finger"] = iFinger, ["WSQ"] = oWSQ }) == null) ? 1 : 0;
        }

        //============================================================================================================================
        public int UserVerifyAndCheck(string sUsername, int iFinger, byte[] oWSQ, out bool bVerified)
        {
            JObject oAnswer = callServer("UserVerifyAndCheck", new JObject { ["Username"] = sUsername, ["Finger"] = iFinger, ["WSQ"] = oWSQ });
            // As in UserEnrollCheck, a failed call and a failed match both give bVerified false,
            // so check the return value first.
            bVerified = (oAnswer != null) && (bool)oAnswer["Verified"];
            return (oAnswer == null) ? 1 : 0;
        }

        //============================================================================================================================
        public int RFPGetDU(string sDeviceId, string sUsername, out string sRFP)
        {
            JObject oAnswer = callServer("RFPGetDU", new JObject { ["DeviceId"] = sDeviceId, ["Username"] = sUsername });
            // On failure sRFP is empty rather than null; a successful answer without an "RFP"
            // field still gives null.
            sRFP = (oAnswer == null) ? string.Empty : (string)oAnswer["RFP"];
            return (oAnswer == null) ? 1 : 0;
        }

        //============================================================================================================================
        public int RFPSetDU(string sDeviceId, string sUsername, string sRFP)
        {
            return (callServer("RFPSetDU", new JObject { ["DeviceId"] = sDeviceId, ["Username"] = sUsername, ["RFP"] = sRFP }) == null) ? 1 : 0;
        }

        //============================================================================================================================
        public int SearchRFPs(ref int iNumRFPs, ref string[] sRFPs)
        {
            // The operation takes no arguments, so an empty JSON object {} is posted.
            JObject oAnswer = callServer("SearchRFPs", new JObject());
            if (oAnswer == null)
                return 1;
            // The count is taken from the array, so 3 entries give iNumRFPs 3; both ref values
            // keep their old contents when the call fails. The conversion runs outside
            // callServer's try block, so its exceptions reach the caller.
            sRFPs = oAnswer["RFPs"].ToObject<string[]>();
            iNumRFPs = sRFPs.Length;
            return 0;
        }

        //============================================================================================================================
        public int DeviceRegistration(string sMachine, string sMachineType, string sUsername, string sDeviceId, string sDeviceType)
        {
            return (callServer("DeviceRegistration", new JObject { ["Machine"] = sMachine, ["MachineType"] = sMachineType, ["Username"] = sUsername, ["DeviceId"] = sDeviceId, ["DeviceType"] = sDeviceType }) == null) ? 1 : 0;
        }

        //============================================================================================================================
        /// <summary>
        /// Fails when the device is not registered; bPending is true until the registration is
        /// approved.
        /// </summary>
        public int DeviceRegistrationResults(string sDeviceId, ref bool bPending)
        {
            JObject oAnswer = callServer("DeviceRegistrationResults", new JObject { ["DeviceId"] = sDeviceId });
            if (oAnswer == null)
                return 1;
            // bPending keeps its prior value when the call fails, which includes the unregistered
            // case, so read it only after a return of 0.
            bPending = (bool)oAnswer["Pending"];
            return 0;
        }

        //============================================================================================================================
        /// <summary>
        /// As DeviceRegistrationResults, for a registration of the machine only.
        /// </summary>
        public int DeviceRegistrationResultsEx(string sDeviceId, string sMachine, ref bool bPending)
        {
            JObject oAnswer = callServer("DeviceRegistrationResultsEx", new JObject { ["DeviceId"] = sDeviceId, ["Machine"] = sMachine });
            if (oAnswer == null)
                return 1;
            bPending = (bool)oAnswer["Pending"];
            return 0;
        }

        //============================================================================================================================
        public int SearchResultTypes(ref int iNumResultTypes, ref string[] sResultTypes)
        {
            JObject oAnswer = callServer("SearchResultTypes", new JObject());
            if (oAnswer == null)
                return 1;
            // Same pattern as SearchRFPs: the count is the length of the converted array.
            sResultTypes = oAnswer["ResultTypes"].ToObject<string[]>();
            iNumResultTypes = sResultTypes.Length;
            return 0;
        }

        //============================================================================================================================
        public int ReviewStatusList(ref int[] iReviewStatusVals, ref string[] sReviewStatusDescriptions)
        {
            JObject oAnswer = callServer("ReviewStatusList", new JObject());
            if (oAnswer == null)
                return 1;
            // No count comes back here, so callers take it from the array lengths.
            iReviewStatusVals = oAnswer["Values"].ToObject<int[]>();
            sReviewStatusDescriptions = oAnswer["Descriptions"].ToObject<string[]>();
            return 0;
        }

        //============================================================================================================================
        public int ReviewStatusSet(string sSearchKey, int iReviewStatusVal)
        {
            // The value is sent under "Value", the same field name ReviewStatusList reads its
            // values from.
            return (callServer("ReviewStatusSet", new JObject { ["SearchKey"] = sSearchKey, ["Value"] = iReviewStatusVal }) == null) ? 1 : 0;
        }

        //============================================================================================================================
        public int ReviewCommentSet(string sSearchKey, string sComment)
        {
            return (callServer("ReviewCommentSet", new JObject { ["SearchKey"] = sSearchKey, ["Comment"] = sComment }) == null) ? 1 : 0;
        }

        //============================================================================================================================
        /// <summary>
        /// Submits two prints (WSQ) for a search that starts at once; sSearchKey names it.
        /// </summary>
        public int SearchWSQ(byte[] oWSQ1, int iFinger1, byte[] oWSQ2, int iFinger2, string sMachine, string sDeviceId, string sUsername, ref string sSearchKey)
        {
            // Only the operation name differs from SearchQueueWSQ; doSearchCall builds the request
            // and reads back the key.
            return doSearchCall("SearchWSQ", oWSQ1, iFinger1, oWSQ2, iFinger2, sMachine, sDeviceId, sUsername, ref sSearchKey);
        }

        //============================================================================================================================
        /// <summary>
        /// As SearchWSQ, but the search waits in the queue until SearchActivate.
        /// </summary>
        public int SearchQueueWSQ(byte[] oWSQ1, int iFinger1, byte[] oWSQ2, int iFinger2, string sMachine, string sDeviceId, string sUsername, ref string sSearchKey)
        {
            return doSearchCall("SearchQueueWSQ", oWSQ1, iFinger1, oWSQ2, iFinger2, sMachine, sDeviceId, sUsername, ref sSearchKey);
        }

        //============================================================================================================================
        public int SearchActivate(string sSearchKey)
        {
            // Takes a key from SearchQueueWSQ; only success or failure comes back.
            return (callServer("SearchActivate", new JObject { ["SearchKey"] = sSearchKey }) == null) ? 1 : 0;
        }

        //============================================================================================================================
        /// <summary>
        /// Per result type: pending, number of hits, success and error text.
        /// </summary>
        public int SearchResultsMulti(string sSearchKey, ref int iNumResultTypes, ref string[] sResultTypes, ref bool[] bPending, ref int[] iNumHits, ref bool[] bSuccess, ref string[] sErrorStr)
        {
            // Element i of bPending, iNumHits, bSuccess and sErrorStr belongs to sResultTypes[i];
            // iNumResultTypes comes from the length of sResultTypes alone.
            JObject oAnswer = callServer("SearchResultsMulti", new JObject { ["SearchKey"] = sSearchKey });
            if (oAnswer == null)
                return 1;
            sResultTypes = oAnswer["ResultTypes"].ToObject<string[]>();
            iNumResultTypes = sResultTypes.Length;
            bPending = oAnswer["Pending"].ToObject<bool[]>();
            iNumHits = oAnswer["Hits"].ToObject<int[]>();
            bSuccess = oAnswer["Success"].ToObject<bool[]>();
            sErrorStr = oAnswer["ErrorStr"].ToObject<string[]>();
            return 0;
        }

        //============================================================================================================================
        /// <summary>
        /// The data rows of hit iHitId (1-based, numbered across the result types in order).
        /// </summary>
        public int SearchResultDataReturn(string sSearchKey, int iHitId, ref string[] sNames, ref string[] sValues, ref int iNumItems)
        {
            // With hit counts 2 and 3 for two result types, hits 1-2 belong to the first type and
            // hits 3-5 to the second.
            JObject oAnswer = callServer("SearchResultDataReturn", new JObject { ["SearchKey"] = sSearchKey, ["HitId"] = iHitId });
            if (oAnswer == null)
                return 1;
            sNames = oAnswer["Names"].ToObject<string[]>();
            sValues = oAnswer["Values"].ToObject<string[]>();
            // sNames[i] and sValues[i] form one row; the count is taken from sNames.
            iNumItems = sNames.Length;
            return 0;
        }

        //============================================================================================================================
        public int SearchResultThumbnailReturn(string sSearchKey, int iHitId, ref byte[] oImage)
        {
            JObject oAnswer = callServer("SearchResultThumbnailReturn", new JObject { ["SearchKey"] = sSearchKey, ["HitId"] = iHitId });
            if (oAnswer == null)
                return 1;
            // The image arrives as a base64 string, and Json.NET decodes it into bytes.
            oImage = oAnswer["Image"].ToObject<byte[]>();
            return 0;
        }

        //============================================================================================================================
        private int doSearchCall(string sMethod, byte[] oWSQ1, int iFinger1, byte[] oWSQ2, int iFinger2, string sMachine, string sDeviceId, string sUsername, ref string sSearchKey)
        {
            // Both prints and their finger numbers go in one request, together with the machine,
            // device and user that submit them.
            JObject oAnswer = callServer(sMethod, new JObject { ["WSQ1"] = oWSQ1, ["Finger1"] = iFinger1, ["WSQ2"] = oWSQ2, ["Finger2"] = iFinger2, ["Machine"] = sMachine, ["DeviceId"] = sDeviceId, ["Username"] = sUsername });
            if (oAnswer == null)
                return 1;
            // sSearchKey is left as it was when the call fails.
            sSearchKey = (string)oAnswer["SearchKey"];
            return 0;
        }

        //============================================================================================================================
        /// <summary>
        /// Posts the arguments to URL/sMethod. Returns the answer, or null with m_sLastError set
        /// when the call fails or the service answers with an error status.
        /// </summary>
        private JObject callServer(string sMethod, JObject oArgs)
        {
            JObject oAnswer;

            try
            {
                // The shared client's own timeout is infinite, so this token is the only limit:
                // iTimeoutSeconds 30 gives 30 seconds, while 0 or -5 gives 100. Its expiry raises
                // a cancellation exception that the catch turns into a message.
                using (CancellationTokenSource oCancel = new CancellationTokenSource(TimeSpan.FromSeconds(m_iTimeoutSeconds > 0 ? m_iTimeoutSeconds : 100)))
                using (HttpRequestMessage oRequest = new HttpRequestMessage(HttpMethod.Post, m_sURL.TrimEnd('/') + "/" + sMethod))
                {
                    // JObject.ToString writes indented JSON, sent as UTF-8. A base URL ending in
                    // "/FPS/" loses its trailing slash and posts to ".../FPS/UserLogon".
                    oRequest.Content = new StringContent(oArgs.ToString(), Encoding.UTF8, "application/json");
                    // The synchronous Send reads the whole body under the same token before
                    // returning, so the timeout covers the download too.
                    using (HttpResponseMessage oResponse = m_oHttpClient.Send(oRequest, oCancel.Token))
                    {
                        // The body is already buffered, so .Result returns without waiting on the
                        // network; it is read before the status check but parsed only on success.
                        string sAnswer = oResponse.Content.ReadAsStringAsync().Result;
                        if (!oResponse.IsSuccessStatusCode)
                        {
                            // Gives a message such as "Error (clsFPS.UserLogon): HTTP 404 Not
                            // Found"; the body of an error response is dropped.
                            m_sLastError = "Error (clsFPS." + sMethod + "): HTTP " + (int)oResponse.StatusCode + " " + oResponse.ReasonPhrase;
                            return null;
                        }
                        // JObject.Parse throws on a body that is not a JSON object, and the catch
                        // reports that like a network error.
                        oAnswer = JObject.Parse(sAnswer);
                    }
                }
                // A missing or non-numeric "Status" makes the cast throw, also ending in the
                // catch; any non-zero status takes the service's own "Error" text as the message.
                if ((int)oAnswer["Status"] != 0)
                {
                    m_sLastError = (string)oAnswer["Error"];
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The full exception type name is kept alongside its message, so a timeout can be
                // told apart from other failures.
                m_sLastError = "Error (clsFPS." + sMethod + "): " + ex.GetType().FullName + ": " + ex.Message;
                return null;
            }

            // Cleared only here, so after a success LastError() returns an empty string rather
            // than an older message.
            m_sLastError = "";
            return oAnswer;
        }
    }
}
