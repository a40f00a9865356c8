// Stands in for the remote FPS, FIO and FRSU web services that the MobileID app calls through
// FPS.clsFPS, FIO.clsFIO and FRSU.clsFRSU. An HttpListener on 127.0.0.1 answers POSTs to
// /fps/fps.asmx/METHOD, /fio/fio.asmx/METHOD and /frsu/frsu.asmx/METHOD (any case). The body is
// a JSON object of the call's arguments (byte arrays as base64); the answer is a JSON object with
// "Status" (0 = success, 1 = error), "Error" and the call's out values. All work is done from the
// data folder, read again on each request; each data file explains its rows in its leading
// comments, in faces/ and records/ the first file of the folder (users, devices, result types,
// records, faces, RFPs, reviews, FRSU, FIO files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using SkiaSharp;

namespace Servers
{
    public static class Program
    {
        /// <summary>
        /// Options: --port N (default 8095), --data DIR (default: data/ beside the program).
        /// </summary>
        public static void Main(string[] args)
        {
            int iPort = 8095;
            string sData = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    iPort = int.Parse(args[++i]);
                else if (args[i] == "--data")
                    sData = args[++i];
            }
            Server oServer = Server.Start(sData, iPort);
            Console.WriteLine("FPS, FIO and FRSU stand-in on http://127.0.0.1:" + oServer.Port + "/ (data: " + Path.GetFullPath(sData) + "); app URL http://127.0.0.1:" + oServer.Port + "/FPS/FPS.asmx");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class Server
    {
        private HttpListener m_oListener;
        private string m_sData;
        private object m_oLock = new object();

        public int Port { get; private set; }

        /// <summary>
        /// Starts serving dataDir on 127.0.0.1:port (0 picks a free port).
        /// </summary>
        public static Server Start(string dataDir, int port)
        {
            Server oServer = new Server();
            if (port == 0)
            {
                TcpListener oTcp = new TcpListener(IPAddress.Loopback, 0);
                oTcp.Start();
                port = ((IPEndPoint)oTcp.LocalEndpoint).Port;
                oTcp.Stop();
            }
            oServer.m_sData = Path.GetFullPath(dataDir);
            oServer.Port = port;
            oServer.m_oListener = new HttpListener();
            oServer.m_oListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            oServer.m_oListener.Start();
            new Thread(oServer.listen) { IsBackground = true }.Start();
            return oServer;
        }

        public void Stop()
        {
            m_oListener.Close();
        }

        private void listen()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext oContext = m_oListener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => handle(oContext));
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void handle(HttpListenerContext oContext)
        {
            JsonObject oAnswer = new JsonObject();
            string sError;
            string[] sPath = oContext.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant().Split('/');

            try
            {
                if (sPath.Length != 3 || sPath[1] != sPath[0] + ".asmx" || oContext.Request.HttpMethod != "POST")
                {
                    oContext.Response.StatusCode = 404;
                    oContext.Response.Close();
                    return;
                }
                string sBody = new StreamReader(oContext.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonObject oArgs = string.IsNullOrWhiteSpace(sBody) ? new JsonObject() : JsonNode.Parse(sBody).AsObject();
                lock (m_oLock)
                {
                    try
                    {
                        sError = call(sPath[0], sPath[2], oArgs, oAnswer);
                    }
                    catch (Exception ex)
                    {
                        sError = "Server error (" + sPath[2] + "): " + ex.Message;
                    }
                }
                if (sError == "?")
                {
                    oContext.Response.StatusCode = 404;
                    oContext.Response.Close();
                    return;
                }
                oAnswer["Status"] = (sError == null) ? 0 : 1;
                oAnswer["Error"] = sError ?? "";
                byte[] oBytes = Encoding.UTF8.GetBytes(oAnswer.ToJsonString());
                oContext.Response.ContentType = "application/json";
                oContext.Response.OutputStream.Write(oBytes, 0, oBytes.Length);
                oContext.Response.Close();
            }
            catch (Exception)
            {
                oContext.Response.Abort();
            }
        }

        /// <summary>
        /// Runs one method; fills a with the out values and returns null, or returns the error
        /// text ("?" for an unknown service or method).
        /// </summary>
        private string call(string sService, string sMethod, JsonObject a, JsonObject r)
        {
            string[] oUser;
            JsonObject oSearch;
            switch (sService + "/" + sMethod)
            {
                // ---------------- FPS: users ----------------
                case "fps/userlogon":
                    oUser = findUser(S(a, "Username"));
                    if (oUser == null || oUser[1] != S(a, "Password"))
                        return "Invalid username or password.";
                    int iDaysLeft = (oUser.Length > 2 && oUser[2] != "") ? int.Parse(oUser[2]) : int.MaxValue;
                    if (iDaysLeft <= 0)
                        return "The password for " + oUser[0] + " has expired.  ";
                    r["Warning"] = iDaysLeft <= config("PasswordWarningDays");
                    r["WarningMsg"] = iDaysLeft <= config("PasswordWarningDays") ? "Your password will expire in " + iDaysLeft + " day(s)." : "";
                    return null;
                case "fps/changepassword":
                    oUser = findUser(S(a, "Username"));
                    if (oUser == null || oUser[1] != S(a, "OldPassword"))
                        return "Invalid username or old password.";
                    if (S(a, "NewPassword").Trim() == "")
                        return "The new password cannot be blank.";
                    if (S(a, "NewPassword") == oUser[1])
                        return "The new password must differ from the old password.";
                    setRow("users.txt", 1, oUser[0], S(a, "NewPassword"), ((int)config("PasswordMaxDays")).ToString());
                    return null;
                case "fps/userenrollcheck":
                case "fps/userenroll":
                case "fps/userverifyandcheck":
                    oUser = findUser(S(a, "Username"));
                    if (oUser == null)
                        return "Unknown user " + S(a, "Username") + ".";
                    int iFinger = (int)a["Finger"];
                    if (iFinger < 1 || iFinger > 10)
                        return "Invalid finger number " + iFinger + ".";
                    string sEnrolled = path("fingers", oUser[0] + "." + iFinger + ".wsq");
                    if (sMethod == "userenrollcheck")
                        r["Enrolled"] = File.Exists(sEnrolled);
                    else if (sMethod == "userenroll")
                    {
                        grey(B(a, "WSQ"), 8);
                        Directory.CreateDirectory(Path.GetDirectoryName(sEnrolled));
                        File.WriteAllBytes(sEnrolled, B(a, "WSQ"));
                    }
                    else if (!File.Exists(sEnrolled))
                        return "Finger " + iFinger + " is not enrolled for " + oUser[0] + ".";
                    else
                        r["Verified"] = similarity(grey(B(a, "WSQ"), 64), grey(File.ReadAllBytes(sEnrolled), 64)) >= config("FingerHitThreshold");
                    return null;

                // ---------------- FPS: devices ----------------
                case "fps/deviceregistration":
                    string[] oDevice = table("devices.txt").FirstOrDefault(d => same(d[0], S(a, "DeviceId")));
                    setRow("devices.txt", 1, S(a, "DeviceId"), oDevice != null ? oDevice[1] : "PENDING", S(a, "Machine"), S(a, "MachineType"), S(a, "DeviceType"), S(a, "Username"));
                    return null;
                case "fps/deviceregistrationresults":
                case "fps/deviceregistrationresultsex":
                    // the Ex call checks the registration of the machine, whatever the device id
                    bool bEx = sMethod.EndsWith("ex");
                    oDevice = table("devices.txt").FirstOrDefault(d => bEx ? (d.Length > 2 && same(d[2], S(a, "Machine"))) : same(d[0], S(a, "DeviceId")));
                    if (oDevice == null)
                        return bEx ? "Machine " + S(a, "Machine") + " is not registered." : "Device " + S(a, "DeviceId") + " is not registered.";
                    r["Pending"] = !same(oDevice[1], "APPROVED");
                    return null;

                // ---------------- FPS: lists, RFPs, reviews ----------------
                case "fps/searchresulttypes":
                    r["ResultTypes"] = strings(table("resulttypes.txt").Select(t => t[0]));
                    return null;
                case "fps/searchrfps":
                    r["RFPs"] = strings(table("rfps.txt").Select(t => t[0]));
                    return null;
                case "fps/rfpgetdu":
                    string[] oRFP = table("rfpdu.txt").FirstOrDefault(t => same(t[0], S(a, "DeviceId")) && same(t[1], S(a, "Username")));
                    r["RFP"] = (oRFP != null && oRFP.Length > 2) ? oRFP[2] : "";
                    return null;
                case "fps/rfpsetdu":
                    if (!table("rfps.txt").Any(t => t[0] == S(a, "RFP")))
                        return "Unknown RFP '" + S(a, "RFP") + "'.";
                    setRow("rfpdu.txt", 2, S(a, "DeviceId"), S(a, "Username"), S(a, "RFP"));
                    return null;
                case "fps/reviewstatuslist":
                    r["Values"] = new JsonArray(table("reviewstatus.txt").Select(t => (JsonNode)int.Parse(t[0])).ToArray());
                    r["Descriptions"] = strings(table("reviewstatus.txt").Select(t => t[1]));
                    return null;
                case "fps/reviewstatusset":
                case "fps/reviewcommentset":
                    oSearch = loadSearch(S(a, "SearchKey"), "FP");
                    if (oSearch == null)
                        return "Unknown search key '" + S(a, "SearchKey") + "'.";
                    if (sMethod == "reviewcommentset")
                        oSearch["ReviewComment"] = S(a, "Comment");
                    else if (!table("reviewstatus.txt").Any(t => t[0] == a["Value"].ToString()))
                        return "Unknown review status " + a["Value"] + ".";
                    else
                        oSearch["ReviewStatus"] = (int)a["Value"];
                    saveSearch(oSearch);
                    return null;

                // ---------------- FPS: fingerprint searches ----------------
                case "fps/searchwsq":
                case "fps/searchqueuewsq":
                    byte[][] oPrints = { B(a, "WSQ1"), B(a, "WSQ2") };
                    if (oPrints.All(p => p.Length == 0))
                        return "No print was sent.";
                    foreach (byte[] oPrint in oPrints.Where(p => p.Length > 0))
                        grey(oPrint, 8);
                    oSearch = newSearch("FP", a);
                    oSearch["Fingers"] = new JsonArray((int)a["Finger1"], (int)a["Finger2"]);
                    oSearch["Machine"] = S(a, "Machine");
                    oSearch["DeviceId"] = S(a, "DeviceId");
                    oRFP = table("rfpdu.txt").FirstOrDefault(t => same(t[0], S(a, "DeviceId")) && same(t[1], S(a, "Username")));
                    oSearch["RFP"] = (oRFP != null && oRFP.Length > 2) ? oRFP[2] : "";
                    if (sMethod == "searchqueuewsq")
                        oSearch["Activated"] = null;
                    for (int i = 0; i < 2; i++)
                        File.WriteAllBytes(path("searches", S(oSearch, "Key") + ".print" + (i + 1) + ".wsq"), oPrints[i]);
                    saveSearch(oSearch);
                    r["SearchKey"] = S(oSearch, "Key");
                    return null;
                case "fps/searchactivate":
                    oSearch = loadSearch(S(a, "SearchKey"), "FP");
                    if (oSearch == null)
                        return "Unknown search key '" + S(a, "SearchKey") + "'.";
                    oSearch["Activated"] = DateTime.UtcNow.ToString("o");
                    saveSearch(oSearch);
                    return null;
                case "fps/searchresultsmulti":
                    oSearch = loadSearch(S(a, "SearchKey"), "FP");
                    if (oSearch == null)
                        return "Unknown search key '" + S(a, "SearchKey") + "'.";
                    string[] sTypes = table("resulttypes.txt").Select(t => t[0]).ToArray();
                    bool bPending = !finishSearch(oSearch);
                    r["ResultTypes"] = strings(sTypes);
                    r["Pending"] = new JsonArray(sTypes.Select(t => (JsonNode)bPending).ToArray());
                    r["Hits"] = new JsonArray(sTypes.Select(t => (JsonNode)(bPending ? 0 : oSearch["Hits"].AsArray().Count(h => S(h, "Type") == t))).ToArray());
                    r["Success"] = new JsonArray(sTypes.Select(t => (JsonNode)(bPending || Directory.Exists(path("records", t)))).ToArray());
                    r["ErrorStr"] = strings(sTypes.Select(t => (bPending || Directory.Exists(path("records", t))) ? "" : "No records to search for result type " + t + "."));
                    return null;
                case "fps/searchresultdatareturn":
                case "fps/searchresultthumbnailreturn":
                case "frsu/searchresultreturn":
                    oSearch = loadSearch(S(a, "SearchKey"), sService == "fps" ? "FP" : "FR");
                    if (oSearch == null)
                        return "Unknown search key '" + S(a, "SearchKey") + "'.";
                    if (!finishSearch(oSearch))
                        return "Search " + S(a, "SearchKey") + " is still pending.";
                    int iHit = (int)a["HitId"];
                    if (iHit < 1 || iHit > oSearch["Hits"].AsArray().Count)
                        return "Search " + S(a, "SearchKey") + " has no hit " + iHit + ".";
                    JsonNode oHit = oSearch["Hits"][iHit - 1];
                    string sRecord = (sService == "fps") ? path("records", S(oHit, "Type"), S(oHit, "Record")) : path("faces", S(oHit, "Record"));
                    string sImage = Directory.GetFiles(Path.GetDirectoryName(sRecord), Path.GetFileName(sRecord) + (sService == "fps" ? ".photo.*" : ".*")).Where(f => !f.EndsWith(".txt")).FirstOrDefault();
                    if (sMethod != "searchresultdatareturn")
                        r["Image"] = Convert.ToBase64String(sImage != null ? File.ReadAllBytes(sImage) : new byte[0]);
                    if (sMethod == "searchresultthumbnailreturn")
                        return null;
                    List<string[]> oRows = table(Path.GetRelativePath(m_sData, sRecord + ".txt"), 2);
                    if (sService == "fps")
                        oRows.Insert(0, new[] { S(oHit, "Type") + "Result", S(oHit, "Result") });
                    else
                        r["Score"] = ((double)oHit["Score"]).ToString("0");
                    r["Names"] = strings(oRows.Select(t => t[0]));
                    r["Values"] = strings(oRows.Select(t => t.Length > 1 ? t[1].Replace("\\n", "\n") : ""));
                    return null;

                // ---------------- FIO ----------------
                case "fio/exists":
                case "fio/read":
                    string sName = S(a, "FileName");
                    if (sName == "" || Path.GetFileName(sName) != sName || sName.StartsWith("."))
                        return "Invalid file name '" + sName + "'.";
                    if (!(bool)a["Shared"])
                        return "Only shared files are kept on this server.";
                    if (sMethod == "exists")
                        r["Exists"] = File.Exists(path("fio", sName));
                    else if (!File.Exists(path("fio", sName)))
                        return "File " + sName + " not found.";
                    else
                        r["Data"] = Convert.ToBase64String(File.ReadAllBytes(path("fio", sName)));
                    return null;

                // ---------------- FRSU ----------------
                case "frsu/getconfiguration":
                    r["Keys"] = strings(table("frsu/config.txt").Select(t => t[0]));
                    r["Values"] = strings(table("frsu/config.txt").Select(t => t.Length > 1 ? t[1] : ""));
                    return null;
                case "frsu/getreasons":
                    r["Reasons"] = strings(table("frsu/reasons.txt").Select(t => t[0]));
                    return null;
                case "frsu/search":
                case "frsu/searchreason":
                    bool bReasons = table("frsu/config.txt").Any(t => same(t[0], "REASONS") && t.Length > 1 && same(t[1], "ON"));
                    bool bFreeText = table("frsu/config.txt").Any(t => same(t[0], "REASONFREETEXT") && t.Length > 1 && same(t[1], "ON"));
                    if (sMethod == "search" && bReasons)
                        return "A reason is required for a face search.";
                    if (sMethod == "searchreason" && (S(a, "Reason").Trim() == "" || (!bFreeText && !table("frsu/reasons.txt").Any(t => t[0] == S(a, "Reason")))))
                        return "Invalid reason '" + S(a, "Reason") + "'.";
                    grey(B(a, "Image"), 8);
                    oSearch = newSearch("FR", a);
                    oSearch["Reason"] = S(a, "Reason");
                    File.WriteAllBytes(path("searches", S(oSearch, "Key") + ".face"), B(a, "Image"));
                    saveSearch(oSearch);
                    r["SearchKey"] = S(oSearch, "Key");
                    return null;
                case "frsu/searchresults":
                    oSearch = loadSearch(S(a, "SearchKey"), "FR");
                    if (oSearch == null)
                        return "Unknown search key '" + S(a, "SearchKey") + "'.";
                    r["Pending"] = !finishSearch(oSearch);
                    r["Hits"] = (oSearch["Hits"] == null) ? 0 : oSearch["Hits"].AsArray().Count;
                    return null;
            }
            return "?";
        }

        /// <summary>
        /// When the search's pending time is over, matches it (once) and stores its hits; returns
        /// false while it is pending (a queued search is pending until activated).
        /// </summary>
        private bool finishSearch(JsonObject oSearch)
        {
            if (oSearch["Hits"] != null)
                return true;
            if (oSearch["Activated"] == null || DateTime.UtcNow < DateTime.Parse(S(oSearch, "Activated"), null, System.Globalization.DateTimeStyles.RoundtripKind).AddSeconds(config("SearchPendingSeconds")))
                return false;

            string sKey = S(oSearch, "Key");
            JsonArray oHits = new JsonArray();
            if (S(oSearch, "Kind") == "FP")
            {
                List<float[]> oProbes = new List<float[]>();
                for (int i = 1; i <= 2; i++)
                {
                    byte[] oPrint = File.ReadAllBytes(path("searches", sKey + ".print" + i + ".wsq"));
                    if (oPrint.Length > 0)
                        oProbes.Add(grey(oPrint, 64));
                }
                // every print of a record is compared with every print sent; the best score counts
                foreach (string sType in table("resulttypes.txt").Select(t => t[0]).Where(t => Directory.Exists(path("records", t))))
                {
                    var oScored = Directory.GetFiles(path("records", sType), "*.txt").OrderBy(f => f).Select(f => Path.GetFileNameWithoutExtension(f))
                        .Select(sId => new { sId, dScore = Directory.GetFiles(path("records", sType), sId + ".print*").Select(p => grey(File.ReadAllBytes(p), 64)).SelectMany(p => oProbes.Select(q => similarity(p, q))).DefaultIfEmpty(-1).Max() })
                        .Where(o => o.dScore >= config("FingerPossibleThreshold")).OrderByDescending(o => o.dScore);
                    foreach (var o in oScored)
                        oHits.Add(new JsonObject { ["Type"] = sType, ["Record"] = o.sId, ["Score"] = Math.Round(o.dScore, 3), ["Result"] = o.dScore >= config("FingerHitThreshold") ? "HIT" : "POSSIBLE" });
                }
            }
            else if (Directory.Exists(path("faces")))
            {
                // each gallery face (fNNN.txt with its image) is scored against the probe image
                float[] oProbe = grey(File.ReadAllBytes(path("searches", sKey + ".face")), 32);
                var oScored = Directory.GetFiles(path("faces"), "*.txt").OrderBy(f => f).Select(f => Path.GetFileNameWithoutExtension(f))
                    .Select(sId => new { sId, sImage = Directory.GetFiles(path("faces"), sId + ".*").FirstOrDefault(f => !f.EndsWith(".txt")) })
                    .Where(o => o.sImage != null).Select(o => new { o.sId, dScore = Math.Max(0, similarity(oProbe, grey(File.ReadAllBytes(o.sImage), 32))) * 100 })
                    .Where(o => o.dScore >= config("FaceThreshold")).OrderByDescending(o => o.dScore).Take((int)config("FaceMaxCandidates"));
                foreach (var o in oScored)
                    oHits.Add(new JsonObject { ["Record"] = o.sId, ["Score"] = Math.Round(o.dScore, 1) });
            }
            oSearch["Hits"] = oHits;
            saveSearch(oSearch);
            return true;
        }

        private JsonObject newSearch(string sKind, JsonObject a)
        {
            Directory.CreateDirectory(path("searches"));
            return new JsonObject { ["Key"] = sKind + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant(), ["Kind"] = sKind, ["Username"] = S(a, "Username"), ["Submitted"] = DateTime.UtcNow.ToString("o"), ["Activated"] = DateTime.UtcNow.ToString("o") };
        }

        private JsonObject loadSearch(string sKey, string sKind)
        {
            if (sKey == "" || !sKey.All(char.IsLetterOrDigit) || !File.Exists(path("searches", sKey + ".json")))
                return null;
            JsonObject oSearch = JsonNode.Parse(File.ReadAllText(path("searches", sKey + ".json"))).AsObject();
            return S(oSearch, "Kind") == sKind ? oSearch : null;
        }

        private void saveSearch(JsonObject oSearch)
        {
            File.WriteAllText(path("searches", S(oSearch, "Key") + ".json"), oSearch.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        }

        // ---------------- images ----------------

        /// <summary>
        /// The grey pixels of a print (the WSQ stand-in: "WSQSTUB1", int32 width, int32 height,
        /// float32 bitrate, width*height grey bytes) or of an image file (BMP, PNG, JPEG), averaged
        /// down (or spread up) to iSize x iSize. Throws on data that is neither.
        /// </summary>
        private static float[] grey(byte[] oData, int iSize)
        {
            int iWidth, iHeight;
            float[] oPixels;
            if (oData.Length >= 20 && Encoding.ASCII.GetString(oData, 0, 8) == "WSQSTUB1")
            {
                iWidth = BitConverter.ToInt32(oData, 8);
                iHeight = BitConverter.ToInt32(oData, 12);
                if (iWidth < 1 || iHeight < 1 || oData.Length < 20 + iWidth * iHeight)
                    throw new InvalidDataException("Truncated print data.");
                oPixels = oData.Skip(20).Take(iWidth * iHeight).Select(b => (float)b).ToArray();
            }
            else
            {
                using (SKBitmap oBitmap = SKBitmap.Decode(oData))
                {
                    if (oBitmap == null)
                        throw new InvalidDataException("The data is neither a print nor an image.");
                    iWidth = oBitmap.Width;
                    iHeight = oBitmap.Height;
                    oPixels = oBitmap.Pixels.Select(c => (c.Red * 299 + c.Green * 587 + c.Blue * 114) / 1000f).ToArray();
                }
            }
            float[] oOut = new float[iSize * iSize];
            for (int y = 0; y < iSize; y++)
                for (int x = 0; x < iSize; x++)
                {
                    int x0 = x * iWidth / iSize, x1 = Math.Max(x0 + 1, (x + 1) * iWidth / iSize);
                    int y0 = y * iHeight / iSize, y1 = Math.Max(y0 + 1, (y + 1) * iHeight / iSize);
                    float fSum = 0;
                    for (int yy = y0; yy < y1; yy++)
                        for (int xx = x0; xx < x1; xx++)
                            fSum += oPixels[yy * iWidth + xx];
                    oOut[y * iSize + x] = fSum / ((x1 - x0) * (y1 - y0));
                }
            return oOut;
        }

        /// <summary>
        /// Normalised correlation of two grey images of the same size: 1 for the same picture,
        /// about 0 for unrelated ones.
        /// </summary>
        private static double similarity(float[] a, float[] b)
        {
            double dMeanA = a.Average(), dMeanB = b.Average(), dAB = 0, dAA = 0, dBB = 0;
            for (int i = 0; i < a.Length; i++)
            {
                dAB += (a[i] - dMeanA) * (b[i] - dMeanB);
                dAA += (a[i] - dMeanA) * (a[i] - dMeanA);
                dBB += (b[i] - dMeanB) * (b[i] - dMeanB);
            }
            return (dAA == 0 || dBB == 0) ? 0 : dAB / Math.Sqrt(dAA * dBB);
        }

        // ---------------- data files ----------------

        private string path(params string[] sParts)
        {
            return Path.Combine(new[] { m_sData }.Concat(sParts).ToArray());
        }

        /// <summary>
        /// The rows of a data file: lines split at '|' (into at most iMaxColumns), blank lines and
        /// lines starting with '#' left out. A missing file has no rows.
        /// </summary>
        private List<string[]> table(string sFile, int iMaxColumns = int.MaxValue)
        {
            if (!File.Exists(path(sFile)))
                return new List<string[]>();
            return File.ReadAllLines(path(sFile)).Where(l => l.Trim() != "" && !l.TrimStart().StartsWith("#"))
                .Select(l => l.Split('|', iMaxColumns).Select(s => s.Trim()).ToArray()).ToList();
        }

        /// <summary>
        /// Replaces the row whose first iKeyColumns columns equal those of sRow (any case), or adds
        /// it at the end; comments and other rows stay.
        /// </summary>
        private void setRow(string sFile, int iKeyColumns, params string[] sRow)
        {
            List<string> oLines = File.Exists(path(sFile)) ? File.ReadAllLines(path(sFile)).ToList() : new List<string>();
            int iIndex = oLines.FindIndex(l => !l.TrimStart().StartsWith("#") && l.Split('|').Length >= iKeyColumns && Enumerable.Range(0, iKeyColumns).All(i => same(l.Split('|')[i].Trim(), sRow[i])));
            if (iIndex < 0)
                oLines.Add(string.Join("|", sRow));
            else
                oLines[iIndex] = string.Join("|", sRow);
            File.WriteAllText(path(sFile), string.Join("\n", oLines) + "\n");
        }

        private string[] findUser(string sUsername)
        {
            return table("users.txt").FirstOrDefault(u => u.Length > 1 && same(u[0], sUsername));
        }

        private double config(string sName)
        {
            return double.Parse(table("server.txt").First(t => same(t[0], sName))[1], System.Globalization.CultureInfo.InvariantCulture);
        }

        private static bool same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static string S(JsonNode o, string sName)
        {
            return o[sName]?.GetValue<string>() ?? "";
        }

        private static byte[] B(JsonObject o, string sName)
        {
            return Convert.FromBase64String(S(o, sName));
        }

        private static JsonArray strings(IEnumerable<string> oValues)
        {
            return new JsonArray(oValues.Select(s => (JsonNode)s).ToArray());
        }
    }
}
