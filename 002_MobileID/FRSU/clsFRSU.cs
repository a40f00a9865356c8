/*
 * Wraps the FRSU face-search operations as synchronous calls that return 0 or 1, with values
 * copied from the JSON answer into ref parameters. A search starts with Search or SearchReason,
 * and its key is passed to SearchResults to learn whether it is still pending and how many hits it
 * has. The same key goes to SearchResultReturn to fetch each hit by number. GetReasons and
 * GetConfiguration fetch lists from the service. Every request goes through callServer, which
 * keeps the message of the latest failure for LastError() and clears it on success.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace FRSU
{
    //============================================================================================================================
    /// <summary>
    /// Client of the FRSU web service (face searches). Calls are made as in FPS.clsFPS: a POST of
    /// the arguments as JSON to URL/METHOD, answered with "Status", "Error" and the out values.
    /// </summary>
    public class clsFRSU
    {
        //============================================================================================================================
        private static HttpClient m_oHttpClient = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };
        /// <summary>
        /// These fields have the same roles as in clsFPS: the base URL, seconds per call (0 or less
        /// means 100), and the last error.
        /// </summary>
        private string m_sURL = "";
        private int m_iTimeoutSeconds = 0;
        private string m_sLastError = "";

        //============================================================================================================================
        /// <summary>
        /// iTimeoutSeconds is the time allowed for each call; 0 takes the default of 100 seconds.
        /// </summary>
        public clsFRSU(string sURL, int iTimeoutSeconds)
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
        public int GetConfiguration(ref string[] sKeys, ref string[] sVals, ref int iNumKeyVals)
        {
            JObject oAnswer = callServer("GetConfiguration", new JObject());
            if (oAnswer == null)
                return 1;
            sKeys = oAnswer["Keys"].ToObject<string[]>();
            sVals = oAnswer["Values"].ToObject<string[]>();
            // Keys[i] pairs with Values[i]; the count comes from Keys, so three keys give
            // iNumKeyVals 3. Both ref arrays keep their old contents on failure.
            iNumKeyVals = sKeys.Length;
            return 0;
        }

        //============================================================================================================================
        public int GetReasons(ref string[] sReasons, ref int iNumReasons)
        {
            JObject oAnswer = callServer("GetReasons", new JObject());
            if (oAnswer == null)
                return 1;
            sReasons = oAnswer["Reasons"].ToObject<string[]>();
            iNumReasons = sReasons.Length;
            return 0;
        }

        //============================================================================================================================
        /// <summary>
        /// Submits a face image for a search; sKey names it.
        /// </summary>
        public int Search(string sUsername, byte[] oImage, ref string sKey)
        {
            // A null reason makes SearchReason call the "Search" operation instead of
            // "SearchReason".
            return SearchReason(sUsername, null, oImage, ref sKey);
        }

        //============================================================================================================================
        public int SearchReason(string sUsername, string sReason, byte[] oImage, ref string sKey)
        {
            // The operation is chosen by null, not by emptiness, so an empty reason still goes to
            // "SearchReason"; the image is sent as a base64 string.
            JObject oAnswer = callServer((sReason == null) ? "Search" : "SearchReason", new JObject { ["Username"] = sUsername, ["Reason"] = sReason, ["Image"] = oImage });
            if (oAnswer == null)
                return 1;
            // sKey stays unchanged when the call fails.
            sKey = (string)oAnswer["SearchKey"];
            return 0;
        }

        //============================================================================================================================
        public int SearchResults(string sKey, ref bool bPending, ref int iNumHits)
        {
            JObject oAnswer = callServer("SearchResults", new JObject { ["SearchKey"] = sKey });
            if (oAnswer == null)
                return 1;
            // Both ref values keep their old contents on failure; the bool and int casts throw if
            // "Pending" or "Hits" is missing.
            bPending = (bool)oAnswer["Pending"];
            iNumHits = (int)oAnswer["Hits"];
            return 0;
        }

        //============================================================================================================================
        /// <summary>
        /// Candidate iHitId (1-based, best score first): its image, score and data rows.
        /// </summary>
        public int SearchResultReturn(string sKey, int iHitId, ref byte[] oImage, ref string sScore, ref string[] sNames, ref string[] sValues, ref int iNumItems)
        {
            JObject oAnswer = callServer("SearchResultReturn", new JObject { ["SearchKey"] = sKey, ["HitId"] = iHitId });
            if (oAnswer == null)
                return 1;
            // The image is decoded from base64, and the score stays the string the service sends.
            // iNumItems is the length of sNames, whose entries pair with sValues by index.
            oImage = oAnswer["Image"].ToObject<byte[]>();
            sScore = (string)oAnswer["Score"];
            sNames = oAnswer["Names"].ToObject<string[]>();
            sValues = oAnswer["Values"].ToObject<string[]>();
            iNumItems = sNames.Length;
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
                // Same timeout rule as clsFPS: the token is the only limit, because the shared
                // client's timeout is infinite.
                using (CancellationTokenSource oCancel = new CancellationTokenSource(TimeSpan.FromSeconds(m_iTimeoutSeconds > 0 ? m_iTimeoutSeconds : 100)))
                using (HttpRequestMessage oRequest = new HttpRequestMessage(HttpMethod.Post, m_sURL.TrimEnd('/') + "/" + sMethod))
                {
                    oRequest.Content = new StringContent(oArgs.ToString(), Encoding.UTF8, "application/json");
                    using (HttpResponseMessage oResponse = m_oHttpClient.Send(oRequest, oCancel.Token))
                    {
                        string sAnswer = oResponse.Content.ReadAsStringAsync().Result;
                        if (!oResponse.IsSuccessStatusCode)
                        {
                            // The message names clsFRSU and the operation, so it can be told apart
                            // from failures of the other service clients.
                            m_sLastError = "Error (clsFRSU." + sMethod + "): HTTP " + (int)oResponse.StatusCode + " " + oResponse.ReasonPhrase;
                            return null;
                        }
                        oAnswer = JObject.Parse(sAnswer);
                    }
                }
                if ((int)oAnswer["Status"] != 0)
                {
                    m_sLastError = (string)oAnswer["Error"];
                    return null;
                }
            }
            catch (Exception ex)
            {
                m_sLastError = "Error (clsFRSU." + sMethod + "): " + ex.GetType().FullName + ": " + ex.Message;
                return null;
            }

            // Cleared on success, so LastError() only ever describes the latest call.
            m_sLastError = "";
            return oAnswer;
        }
    }
}
