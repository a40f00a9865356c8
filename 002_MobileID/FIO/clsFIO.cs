using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace FIO
{
    //============================================================================================================================
    /// <summary>
    /// Client of the FIO web service, which hands out files kept on the server for the app
    /// (settings files, test prints). Calls are made as in FPS.clsFPS: a POST of the arguments as
    /// JSON to URL/METHOD, answered with "Status", "Error" and the out values.
    /// </summary>
    public class clsFIO
    {
        //============================================================================================================================
        private static HttpClient m_oHttpClient = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };
        private string m_sURL = "";
        private int m_iTimeoutSeconds = 0;
        private string m_sLastError = "";

        //============================================================================================================================
        /// <summary>
        /// iTimeoutSeconds is the time allowed for each call; 0 takes the default of 100 seconds.
        /// </summary>
        public clsFIO(string sURL, int iTimeoutSeconds)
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
        /// <summary>
        /// bShared: the file is one of the app's shared files on the server.
        /// </summary>
        public int Exists(bool bShared, string sFileName, ref bool bExists)
        {
            JObject oAnswer = callServer("Exists", new JObject { ["Shared"] = bShared, ["FileName"] = sFileName });
            if (oAnswer == null)
                return 1;
            bExists = (bool)oAnswer["Exists"];
            return 0;
        }

        //============================================================================================================================
        public int Read(bool bShared, string sFileName, ref byte[] oData)
        {
            JObject oAnswer = callServer("Read", new JObject { ["Shared"] = bShared, ["FileName"] = sFileName });
            if (oAnswer == null)
                return 1;
            oData = oAnswer["Data"].ToObject<byte[]>();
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
                using (CancellationTokenSource oCancel = new CancellationTokenSource(TimeSpan.FromSeconds(m_iTimeoutSeconds > 0 ? m_iTimeoutSeconds : 100)))
                using (HttpRequestMessage oRequest = new HttpRequestMessage(HttpMethod.Post, m_sURL.TrimEnd('/') + "/" + sMethod))
                {
                    oRequest.Content = new StringContent(oArgs.ToString(), Encoding.UTF8, "application/json");
                    using (HttpResponseMessage oResponse = m_oHttpClient.Send(oRequest, oCancel.Token))
                    {
                        string sAnswer = oResponse.Content.ReadAsStringAsync().Result;
                        if (!oResponse.IsSuccessStatusCode)
                        {
                            m_sLastError = "Error (clsFIO." + sMethod + "): HTTP " + (int)oResponse.StatusCode + " " + oResponse.ReasonPhrase;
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
                m_sLastError = "Error (clsFIO." + sMethod + "): " + ex.GetType().FullName + ": " + ex.Message;
                return null;
            }

            m_sLastError = "";
            return oAnswer;
        }
    }
}
