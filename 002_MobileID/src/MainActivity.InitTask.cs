/*
 * Runs the app's startup and re-initialization sequence on a background thread, then hands control
 * back to the activity. RunInBackground cancels any polling SearchTask and calls doInit. doInit
 * syncs the device id, downloads and parses the server settings files into MainActivity fields,
 * and registers the device. It then loads search types, optional RFPs, review status values and
 * face recognition configuration, and finally opens both local transaction stores and applies
 * retention. Each step writes its failure text to m_sLastError and returns a non-success code, so
 * the first failure stops the chain. OnPostExecute builds the list adapters and either rebuilds
 * the screen after a registration re-init or starts login; on failure it shows an alert with the
 * device id and URL.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Util;
using Android.Net;
using System;
using System.Linq;
using System.Collections.Generic;
using Java.Util;
using Java.IO;
using Scanner = Java.Util.Scanner;
using File = Java.IO.File;
using Exception = System.Exception;
using Android.Views;

namespace MobileID
{
    public partial class MainActivity : ListActivity
    {
        /// <summary>
        /// The string parameters and int progress type go unused; the int result is the code
        /// OnPostExecute receives. The task reads and writes many private MainActivity fields
        /// directly and without locking, which only a nested class of MainActivity can do.
        /// </summary>
        public class InitTask : AsyncTask<string, int, int>
        {
            /// <summary>
            /// The activity whose state this task fills. It is set once in the constructor and
            /// never replaced.
            /// </summary>
            MainActivity m_oActivity;

            public InitTask( MainActivity oActivity )
            {
                m_oActivity = oActivity;
            }

            /// <summary>
            /// Called by AsyncTask on a background thread. A running SearchTask is cancelled first
            /// because it polls with the settings and data sources this run is about to replace.
            /// Any non-success code from doInit is collapsed to ERROR_CODE_GENERAL, and the
            /// detailed text stays in m_sLastError for OnPostExecute to show.
            /// </summary>
            protected override int RunInBackground( params string[] @params )
            {
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                if( m_oActivity.m_oSearchTask != null )
                    m_oActivity.m_oSearchTask.Cancel( true );
                // m_bReInitForRegistration is set when login or a capture reported a new scanner
                // serial, so the status line tells the user which of the two kinds of run is in
                // progress.
                if( m_oActivity.m_bReInitForRegistration )
                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "Reinitializing ...");
                else
                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "Initializing ...");

                iRetVal = doInit();
                if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    return Common.ERROR_CODE_GENERAL;
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Runs the initialization steps in a fixed order and stops at the first one that
            /// fails. The order matters. The settings files must be parsed before the IMEI, FR and
            /// RFP flags are tested, and readServerSearchTypes must set m_iNumResultTypes before
            /// the FP data source is created with it. An exception anywhere is caught here and
            /// reported with its full ToString text, stack trace included, while the step methods
            /// only report e.Message.
            /// </summary>
            private int doInit( )
            {
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                try
                {
                    // The submitted flag is cleared on every run, before any check that can fail.
                    m_oActivity.m_oAppPreferences.putDeviceInfoSubmitted(false);
                    // The serial comes from preferences or the scanner in OnCreate, or from a
                    // login or capture result that reported a new device id. Without it there is
                    // no id to register or to name the per-device settings file.
                    if( string.IsNullOrEmpty( m_oActivity.m_sDeviceSerialNumber ) )
                    {
                        m_oActivity.m_sLastError = "Empty serial number returned from fingerprint device.";
                        return Common.ERROR_CODE_GENERAL;
                    }
                    // When the stored device id differs from the current serial, the
                    // registration-checked flag is cleared and the serial becomes the stored id.
                    // doInitServerSettingsFile and doDeviceRegistration below then use the new id.
                    // For example, stored id A and serial B leave stored id B with registration
                    // not checked.
                    if (!m_oActivity.m_oAppPreferences.getDeviceId().Equals(m_oActivity.m_sDeviceSerialNumber))
                    {
                        m_oActivity.m_oAppPreferences.putRegistrationChecked(false);
                        m_oActivity.m_oAppPreferences.putDeviceId(m_oActivity.m_sDeviceSerialNumber);
                    }

                    // Every following step talks to a server, so the run fails early without a
                    // network rather than timing out in each call.
                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "Checking server configuration ...");

                    if( !Common.IsNetworkConnected( m_oActivity ) )
                    {
                        m_oActivity.m_sLastError = "Network connectivity is not available.";
                        return Common.ERROR_CODE_GENERAL;
                    }

                    // The prefix is put in front of whatever doInitServerSettingsFile wrote.
                    // OnPostExecute looks for a substring of that inner text to recognize
                    // name-resolution failures, and this prefix keeps the substring intact.
                    iRetVal = doInitServerSettingsFile();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS )
                    {
                        m_oActivity.m_sLastError = "Error reading settings file from server: " + System.Environment.NewLine + m_oActivity.m_sLastError;
                        return iRetVal;
                    }

                    // The IMEI option is switched off for this session when the telephony id is
                    // empty. Registration then sends the plain device id instead of the id
                    // followed by the splitter and nothing.
                    if( m_oActivity.m_bIncludeRegistrationIMEI && String.IsNullOrEmpty( Common.getTelephonyDeviceId( m_oActivity ) ) )
                        m_oActivity.m_bIncludeRegistrationIMEI = false;

                    // Face recognition needs its own service URL. A settings file that turns FR on
                    // without an FRSU URL is rejected here, before readServerFRSUConfig or any FR
                    // submission tries to use an empty address.
                    if (m_oActivity.m_bFR && string.IsNullOrEmpty(m_oActivity.m_sFRSUURL))
                    {
                        m_oActivity.m_sLastError = "Error in server settings file: " + System.Environment.NewLine + "FR turned on;" + System.Environment.NewLine + "FRSU URL not configured.";
                        return Common.ERROR_CODE_GENERAL;
                    }

                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "Checking device registration ...");
                    // doDeviceRegistration writes its own m_sLastError, including the pending
                    // message, so no prefix is added. The registration-checked flag is stored only
                    // after it succeeds.
                    iRetVal = doDeviceRegistration();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        return iRetVal;
                    m_oActivity.m_oAppPreferences.putRegistrationChecked(true);

                    // Fills m_iNumResultTypes and m_sResultTypes. These size the FP data source,
                    // the column headers built in doScreenSetup and every new FP transaction.
                    iRetVal = readServerSearchTypes();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error reading search types from server: " + System.Environment.NewLine + m_oActivity.m_sLastError;
                        return iRetVal;
                    }

                    // RFPs are requested only when the settings enabled them. Otherwise m_sRFPs is
                    // left as it was, and doScreenSetup skips the spinner code.
                    if (m_oActivity.m_bRFP)
                    {
                        iRetVal = readServerRFPs();
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Error reading RFPs from server: " + System.Environment.NewLine + m_oActivity.m_sLastError;
                            return iRetVal;
                        }
                    }

                    // Always runs. It either loads the server values or installs fixed defaults,
                    // so the review arrays are filled after a successful init.
                    iRetVal = readServerReviewStatusValues();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        return iRetVal;

                    // FR configuration is read only with FR on. readServerFRSUConfig repeats the
                    // same check itself.
                    if (m_oActivity.m_bFR)
                    {
                        iRetVal = readServerFRSUConfig();
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            return iRetVal;
                        }
                    }

                    // From here on only local storage is touched; all server-side setup has
                    // succeeded.
                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "Initializing local db ...");

                    // A new FP data source is created on each run, so a re-init replaces the
                    // previous instance. The result type count from the server is passed before
                    // Open is called.
                    m_oActivity.m_oDataSrcFP = new TransactionDataSrc( m_oActivity );
                    m_oActivity.m_oDataSrcFP.setNumResultTypes( m_oActivity.m_iNumResultTypes );
                    iRetVal = m_oActivity.m_oDataSrcFP.Open();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error opening local db: " + m_oActivity.m_oDataSrcFP.getLastError();
                        return iRetVal;
                    }

                    // A read failure only shows a long toast, and initialization continues with
                    // whatever RetrieveAll placed in the list. An open failure, above, stops the
                    // run.
                    iRetVal = m_oActivity.m_oDataSrcFP.RetrieveAll( m_oActivity.m_oTransactionsFP );
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error reading local db: " + m_oActivity.m_oDataSrcFP.getLastError();
                        Common.makeToast( m_oActivity, m_oActivity.m_sLastError + System.Environment.NewLine + " :: Processing will continue like normal.", ToastLength.Long );
                    }

                    // Retention runs right after loading, so records older than the configured age
                    // or beyond the configured count are removed before the list is first shown.
                    iRetVal = m_oActivity.applyTransactionRetention();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        return iRetVal;

                    // The FR store follows the same pattern as the FP store. It is opened even
                    // when FR is off, so both lists and adapters always exist after a successful
                    // init.
                    m_oActivity.m_oDataSrcFR = new TransactionFRDataSrc(m_oActivity);
                    iRetVal = m_oActivity.m_oDataSrcFR.Open();
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error opening local fr db: " + m_oActivity.m_oDataSrcFR.getLastError();
                        return iRetVal;
                    }

                    iRetVal = m_oActivity.m_oDataSrcFR.RetrieveAll(m_oActivity.m_oTransactionsFR);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error reading local fr db: " + m_oActivity.m_oDataSrcFR.getLastError();
                        Common.makeToast(m_oActivity, m_oActivity.m_sLastError + System.Environment.NewLine + " :: Processing will continue like normal.", ToastLength.Long);
                    }

                    iRetVal = m_oActivity.applyTransactionFRRetention();
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        return iRetVal;
                }
                catch( System.Exception e )
                {
                    // Catches anything the step methods did not, such as a failure while
                    // constructing a data source.
                    m_oActivity.m_sLastError = "Error (doInit): " + e.ToString();
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Downloads and applies up to two settings files through the FIO web service: a shared
            /// one and one named after the device id. Each file is written into the app's files
            /// directory and parsed line by line from there into MainActivity fields. The device
            /// file is parsed second, so its values override the shared ones. A missing shared file
            /// counts as success and skips the device file check entirely, and a missing device
            /// file also counts as success.
            /// </summary>
            private int doInitServerSettingsFile()
            {
                // The FIO service is reached by rewriting the FPS URL. The whole URL is lowercased
                // first, so the match ignores its original case: a path ending /svc/FPS/FPS.asmx
                // becomes /svc/fio/fio.asmx. A URL without that path is used unchanged apart from
                // the lowercasing.
                string sURLToCheck = m_oActivity.m_sURL.ToLower().Replace("fps/fps.asmx", "fio/fio.asmx");
                FIO.clsFIO oFIO;
                string sFileNameToCheck = "";
                string sFileNameToCheckLocal = "";
                bool bFileExists = false;
                byte[] fileByteArray = new byte[0];
                int iRetVal = Common.ERROR_CODE_SUCCESS;

                try
                {
                    oFIO = new FIO.clsFIO(sURLToCheck, 0);
                    sFileNameToCheck = "MobileIDServerSettings.ini";
                    // The local copy is placed in the activity's files directory.
                    // parseSettingsFile reads this file, not the downloaded bytes.
                    sFileNameToCheckLocal = new Java.IO.File(m_oActivity.m_oFilesDir, sFileNameToCheck).AbsolutePath;

                    // The '(x)' in the message below marks a failure of the existence check.
                    // OnPostExecute searches for this exact text followed by the FIO client's
                    // name-resolution error, so changing the wording here changes which alert the
                    // user sees.
                    iRetVal = oFIO.Exists(true, sFileNameToCheck, ref bFileExists);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error reading server settings file (x): " + oFIO.LastError();
                        return Common.ERROR_CODE_GENERAL;
                    }
                    // Without a shared file the activity keeps its built-in field defaults, and no
                    // device-specific file is looked for.
                    if (!bFileExists)
                        return Common.ERROR_CODE_SUCCESS;

                    iRetVal = oFIO.Read(true, sFileNameToCheck, ref fileByteArray);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error reading server settings file: " + oFIO.LastError();
                        return Common.ERROR_CODE_GENERAL;
                    }

                    Common.writeFile(sFileNameToCheckLocal, fileByteArray, ref m_oActivity.m_sLastError);

                    iRetVal = parseSettingsFile(sFileNameToCheckLocal);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error parsing server settings file: " + m_oActivity.m_sLastError;
                        return Common.ERROR_CODE_GENERAL;
                    }

                    // The device file name appends the stored device id, which doInit has just
                    // synced with the current serial. For id 1234 the name is
                    // MobileIDServerSettings.ini.1234.
                    sFileNameToCheck = "MobileIDServerSettings.ini." + m_oActivity.m_oAppPreferences.getDeviceId();
                    sFileNameToCheckLocal = new Java.IO.File(m_oActivity.m_oFilesDir, sFileNameToCheck).AbsolutePath;

                    iRetVal = oFIO.Exists(true, sFileNameToCheck, ref bFileExists);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = "Error reading device server settings file (x): " + oFIO.LastError();
                        return Common.ERROR_CODE_GENERAL;
                    }
                    // Parsed only when present. Its keys overwrite what the shared file set, while
                    // keys it lacks keep the shared values.
                    if (bFileExists)
                    {
                        iRetVal = oFIO.Read(true, sFileNameToCheck, ref fileByteArray);
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Error reading device server settings file: " + oFIO.LastError();
                            return Common.ERROR_CODE_GENERAL;
                        }

                        Common.writeFile(sFileNameToCheckLocal, fileByteArray, ref m_oActivity.m_sLastError);

                        iRetVal = parseSettingsFile(sFileNameToCheckLocal);
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "Error parsing device server settings file: " + m_oActivity.m_sLastError;
                            return Common.ERROR_CODE_GENERAL;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    m_oActivity.m_sLastError = "Error (doInitServerSettingsFile): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Reads the local settings file with a Java Scanner split on the platform newline and
            /// passes each piece to parseSettingsLine. The return value of parseSettingsLine is
            /// ignored. A bad line, such as a non-numeric NFIQ Threshold, leaves its message in
            /// m_sLastError but neither stops the remaining lines nor fails the file.
            /// </summary>
            private int parseSettingsFile(String sFileName)
            {
                try
                {
                    Scanner scanner = new Scanner(new File(sFileName));
                    // On Android the newline is a line feed. A file with carriage-return line ends
                    // therefore leaves a trailing carriage return on each piece, which the Trim
                    // calls in parseSettingsLine remove.
                    scanner.UseDelimiter(System.Environment.NewLine);
                    while( scanner.HasNext )
                        parseSettingsLine( scanner.Next() );
                    scanner.Close();
                }
                catch( System.Exception e )
                {
                    m_oActivity.m_sLastError = "Error (parseSettingsFile): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Applies one 'Key: value' line to activity fields or stored preferences. Lines
            /// without a colon and unknown keys are ignored. Keys are uppercased and then compared
            /// ignoring case. sValue is the uppercased value, used for flags, numbers and lists.
            /// sOriginalValue keeps its case for titles, texts, URLs and the IMEI splitter. Flags
            /// become true only for ON, YES or TRUE; any other text, an empty value included, sets
            /// them false.
            /// </summary>
            private int parseSettingsLine(String sLine)
            {
                string sTemp = ":";
                Scanner scanner;
                string sKeyWord = "";
                string sValue = "";
                string sOriginalValue = "";

                try
                {
                    if (sLine.Contains(sTemp))
                    {
                        scanner = new Java.Util.Scanner(sLine);
                        scanner.UseDelimiter(sTemp);
                        // The key is everything before the first colon, trimmed and uppercased.
                        // For example, ' fr app title : Face' gives the key 'FR APP TITLE' and the
                        // original value 'Face'.
                        sKeyWord = scanner.Next().Trim().ToUpper();
                        // The value is cut after the first colon, so a key with leading
                        // spaces does not shift the cut point.
                        sOriginalValue = sLine.Substring(sLine.IndexOf(sTemp) + 1).Trim();
                        sValue = sOriginalValue.ToUpper();

                        if (sKeyWord.Equals("Require User Finger", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_bRequireUserFinger = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        }
                        else if (sKeyWord.Equals("Allow User Finger Enroll", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_bAllowUserFingerEnroll = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        }
                        else if (sKeyWord.Equals("User Allowed Fingers", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Stored uppercased, as are the allowed-finger lists. The login and
                            // capture screens receive them in that form.
                            m_oActivity.m_sUserAllowedFingers = sValue;
                        }
                        else if (sKeyWord.Equals("Allowed Fingers", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_sAllowedFingers = sValue;
                        }
                        else if (sKeyWord.Equals("Fingers", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A comma list of two-letter finger labels. The whole list is saved to
                            // preferences, the first entry sets m_iFinger1, and every later entry
                            // overwrites m_iFinger2. With 'RI, LI, RM', m_iFinger2 therefore ends
                            // up from RM.
                            String[] fingers = sValue.Split(',');
                            String sSingleTemp = "";

                            m_oActivity.m_oAppPreferences.putFingers(sValue);

                            for (int i = 0; i < fingers.Length; i++)
                            {
                                sSingleTemp = fingers[i].ToString().Trim();
                                if (i == 0)
                                    m_oActivity.m_iFinger1 = Common.getFingerNumberByLabelTwoCharacter(sSingleTemp);
                                else
                                    m_oActivity.m_iFinger2 = Common.getFingerNumberByLabelTwoCharacter(sSingleTemp);
                            }

                        }
                        else if (sKeyWord.Equals("Register Machine Only", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Switches doDeviceRegistration to the Ex calls, which pass the
                            // machine name along with the device id.
                            m_oActivity.m_bRegisterMachineOnly = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        }
                        else if (sKeyWord.Equals("Android Hide Name Column", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_bHideNameColumn = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        }
                        else if (sKeyWord.Equals("Android Show Date Column", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_bShowDateColumn = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        }
                        else if (sKeyWord.Equals("Android Show FR Score Column", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_bShowFRScoreColumn = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        }
                        else if (sKeyWord.Equals("Display Year", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Stored in preferences rather than a field. The adapters read it back
                            // from there in OnPostExecute.
                            m_oActivity.m_oAppPreferences.putDisplayYear((sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase)));
                        }
                        else if (sKeyWord.Equals("Auto Logoff Minutes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // TryParse writes 0 into the field when the value is not a number.
                            // That disables auto logoff, because TimerProcess only acts on
                            // positive minutes. For example, '15' sets 15 and 'never' sets 0.
                            int.TryParse(sValue, out m_oActivity.m_iAutoLogoffMinutes);
                        }
                        else if (sKeyWord.Equals("Review Status", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_bReviewStatus = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        }
                        else if (sKeyWord.Equals("Review Status Active Mode", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_bReviewStatusActiveMode = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        }
                        else if (sKeyWord.Equals("Result Types Colored", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Comma lists are split and each entry trimmed, but the entries stay
                            // uppercased: 'hit, possible' becomes HIT and POSSIBLE. The lookups in
                            // DoOneResponse compare ignoring case, so the case change does not
                            // affect matching.
                            m_oActivity.m_sResultTypesColored = sValue.Split(',');
                            for (int i = 0; i < m_oActivity.m_sResultTypesColored.Length; i++)
                                m_oActivity.m_sResultTypesColored[i] = m_oActivity.m_sResultTypesColored[i].Trim();
                        }
                        else if (sKeyWord.Equals("Result Types Colored Prompts", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_sResultTypesColoredPrompts = sValue.Split(',');
                            for (int i = 0; i < m_oActivity.m_sResultTypesColoredPrompts.Length; i++)
                                m_oActivity.m_sResultTypesColoredPrompts[i] = m_oActivity.m_sResultTypesColoredPrompts[i].Trim();
                        }
                        else if (sKeyWord.Equals("Result Types Colored Hit Values", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_sResultTypesColoredHitValues = sValue.Split(',');
                            for (int i = 0; i < m_oActivity.m_sResultTypesColoredHitValues.Length; i++)
                                m_oActivity.m_sResultTypesColoredHitValues[i] = m_oActivity.m_sResultTypesColoredHitValues[i].Trim();
                        }
                        else if (sKeyWord.Equals("Result Types Colored No Hit Values", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_sResultTypesColoredNoHitValues = sValue.Split(',');
                            for (int i = 0; i < m_oActivity.m_sResultTypesColoredNoHitValues.Length; i++)
                                m_oActivity.m_sResultTypesColoredNoHitValues[i] = m_oActivity.m_sResultTypesColoredNoHitValues[i].Trim();
                        }
                        else if (sKeyWord.Equals("Result Types Colored Possible Hit Values", StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_oActivity.m_sResultTypesColoredPossibleHitValues = sValue.Split(',');
                            for (int i = 0; i < m_oActivity.m_sResultTypesColoredPossibleHitValues.Length; i++)
                                m_oActivity.m_sResultTypesColoredPossibleHitValues[i] = m_oActivity.m_sResultTypesColoredPossibleHitValues[i].Trim();
                        }
                        else if( sKeyWord.Equals( "Skip Login", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bSkipLogin = (sValue.Equals( "ON", StringComparison.InvariantCultureIgnoreCase ) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if( sKeyWord.Equals("Skip Login Username", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sSkipLoginUsername = sValue;
                        else if( sKeyWord.Equals( "No CJIS Data", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bNoCJISData = (sValue.Equals( "ON", StringComparison.InvariantCultureIgnoreCase ) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if( sKeyWord.Equals( "Remember Last Username", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bRememberLastUsername = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if( sKeyWord.Equals( "No Password", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bNoPassword = ( sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) ||  sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if( sKeyWord.Equals( "Password For Enroll Only", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bPasswordForEnrollOnly = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if( sKeyWord.Equals( "Search Queue", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bSearchQueue = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if (sKeyWord.Equals("RFP", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bRFP = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if (sKeyWord.Equals("NFIQ Threshold", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // int.Parse throws on a non-numeric threshold. The catch below turns
                            // that into an error for this line only, and the score option is then
                            // left unchanged. A valid number also turns the NFIQ score option on.
                            m_oActivity.m_oAppPreferences.putFPCaptureNFIQThreshold( int.Parse( sValue));
                            m_oActivity.m_oAppPreferences.putFPCaptureNFIQScore( true );
                        }  
                        else if (sKeyWord.Equals("Include Registration IMEI", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bIncludeRegistrationIMEI = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if (sKeyWord.Equals("Include Registration IMEI Splitter", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sIncludeRegistrationIMEISplitter = sOriginalValue;

                        // FR
                        else if (sKeyWord.Equals("FR", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bFR = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if (sKeyWord.Equals("FRSU URL", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sFRSUURL = sOriginalValue;
                        else if (sKeyWord.Equals("FR App Title", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_oAppPreferences.putFRAppName(sOriginalValue);
                        else if (sKeyWord.Equals("FR Column Header", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sFRColumnHeader = sOriginalValue;
                        else if (sKeyWord.Equals("Switch to FP Text", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sSwitchToFPText = sOriginalValue;
                        else if (sKeyWord.Equals("FR Capture Button Text", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sFRCaptureButtonText = sOriginalValue;
                        else if (sKeyWord.Equals("FP App Title", StringComparison.InvariantCultureIgnoreCase) ||
                            sKeyWord.Equals("App Title", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_oAppPreferences.putAppName(sOriginalValue);
                        else if (sKeyWord.Equals("Switch to FR Text", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sSwitchToFRText = sOriginalValue;
                        else if (sKeyWord.Equals("FP Capture Button Text", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sFPCaptureButtonText = sOriginalValue;
                        else if (sKeyWord.Equals("FR User Acknowledgement", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_bFRUserAcknowledgement = (sValue.Equals("ON", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("YES", StringComparison.InvariantCultureIgnoreCase) || sValue.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));
                        else if (sKeyWord.Equals("FR User Acknowledgement Title", StringComparison.InvariantCultureIgnoreCase))
                            m_oActivity.m_sFRUserAcknowledgementTitle = sOriginalValue;
                        else if (sKeyWord.Equals("FR User Acknowledgement Message", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Literal backslash-n and backslash-t sequences in the file become a
                            // newline and three spaces, so a multi-line message fits on one
                            // settings line. For example, 'Line one\nLine two' is shown on two
                            // lines.
                            m_oActivity.m_sFRUserAcknowledgementMessage = sOriginalValue;
                            m_oActivity.m_sFRUserAcknowledgementMessage = m_oActivity.m_sFRUserAcknowledgementMessage.Replace("\\n", System.Environment.NewLine);
                            m_oActivity.m_sFRUserAcknowledgementMessage = m_oActivity.m_sFRUserAcknowledgementMessage.Replace("\\t", "   ");
                        }
                        // Closed only inside the colon branch, because only that branch creates
                        // the scanner.
                        scanner.Close( );
                    }
                }
                catch( System.Exception e )
                {
                    m_oActivity.m_sLastError = "Error (parseSettingsLine): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Checks this device's registration with the FPS service and requests it if needed. It
            /// first asks for the registration result, and only when that call fails does it submit
            /// a registration and ask again. The run fails when neither query succeeds or when the
            /// server reports the registration as pending. The id sent is the stored device id;
            /// with the IMEI option it is that id, the splitter and the telephony id joined, e.g.
            /// 'A1;35x' with the default ';' splitter.
            /// </summary>
            private int doDeviceRegistration()
            {
                FPS.clsFPS oFPS;
                bool bSuccess = false;
                bool bPending = false;
                int iRetVal = Common.ERROR_CODE_GENERAL;

                // The placeholder serial, which OnCreate treats as meaning no scanner serial is
                // known, is not registered. Initialization continues as if registration had
                // succeeded.
                if( m_oActivity.m_sDeviceSerialNumber.Equals(m_oActivity.m_sDEFAULTDeviceSerialNumber))
                    return Common.ERROR_CODE_SUCCESS;

                try
                {
                    oFPS = new FPS.clsFPS( m_oActivity.m_sURL, 0 );

                    // Machine-only mode uses the Ex variant, which also sends the machine name
                    // from preferences. Both variants report through bPending whether approval is
                    // still outstanding.
                    if (m_oActivity.m_bRegisterMachineOnly)
                    {
                        if (m_oActivity.m_bIncludeRegistrationIMEI)
                            iRetVal = oFPS.DeviceRegistrationResultsEx(m_oActivity.m_oAppPreferences.getDeviceId() + m_oActivity.m_sIncludeRegistrationIMEISplitter + Common.getTelephonyDeviceId( m_oActivity), m_oActivity.m_oAppPreferences.getMachine(), ref bPending);
                        else
                            iRetVal = oFPS.DeviceRegistrationResultsEx(m_oActivity.m_oAppPreferences.getDeviceId(), m_oActivity.m_oAppPreferences.getMachine(), ref bPending);
                    }
                    else
                    {
                        if (m_oActivity.m_bIncludeRegistrationIMEI)
                            iRetVal = oFPS.DeviceRegistrationResults(m_oActivity.m_oAppPreferences.getDeviceId() + m_oActivity.m_sIncludeRegistrationIMEISplitter + Common.getTelephonyDeviceId( m_oActivity), ref bPending);
                        else
                            iRetVal = oFPS.DeviceRegistrationResults(m_oActivity.m_oAppPreferences.getDeviceId(), ref bPending);
                    }
                    // A successful results call means the server answered for this id; bPending
                    // then says whether the registration is approved.
                    if( iRetVal == Common.ERROR_CODE_SUCCESS)
                        bSuccess = true;

                    // A registration is submitted only after the first query failed. If the
                    // submission itself fails, the run ends with the server's message. Otherwise
                    // the same query is repeated to read the state the submission produced.
                    if( !bSuccess )
                    {
                        if (m_oActivity.m_bIncludeRegistrationIMEI)
                            iRetVal = oFPS.DeviceRegistration(m_oActivity.m_oAppPreferences.getMachine(), m_oActivity.m_oAppPreferences.getMachineType(), m_oActivity.m_sUsername, m_oActivity.m_oAppPreferences.getDeviceId() + m_oActivity.m_sIncludeRegistrationIMEISplitter + Common.getTelephonyDeviceId( m_oActivity), m_oActivity.m_oAppPreferences.getDeviceType());
                        else
                            iRetVal = oFPS.DeviceRegistration(m_oActivity.m_oAppPreferences.getMachine(), m_oActivity.m_oAppPreferences.getMachineType(), m_oActivity.m_sUsername, m_oActivity.m_oAppPreferences.getDeviceId(), m_oActivity.m_oAppPreferences.getDeviceType());
                        if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = "DeviceReg Error: " + oFPS.LastError();
                            return iRetVal;
                        }

                        if (m_oActivity.m_bRegisterMachineOnly)
                        {
                            if (m_oActivity.m_bIncludeRegistrationIMEI)
                                iRetVal = oFPS.DeviceRegistrationResultsEx(m_oActivity.m_oAppPreferences.getDeviceId() + m_oActivity.m_sIncludeRegistrationIMEISplitter + Common.getTelephonyDeviceId( m_oActivity), m_oActivity.m_oAppPreferences.getMachine(), ref bPending);
                            else
                                iRetVal = oFPS.DeviceRegistrationResultsEx(m_oActivity.m_oAppPreferences.getDeviceId(), m_oActivity.m_oAppPreferences.getMachine(), ref bPending);
                        }
                        else
                        {
                            if (m_oActivity.m_bIncludeRegistrationIMEI)
                                iRetVal = oFPS.DeviceRegistrationResults(m_oActivity.m_oAppPreferences.getDeviceId() + m_oActivity.m_sIncludeRegistrationIMEISplitter + Common.getTelephonyDeviceId( m_oActivity), ref bPending);
                            else
                                iRetVal = oFPS.DeviceRegistrationResults(m_oActivity.m_oAppPreferences.getDeviceId(), ref bPending);                             
                        }
                        if( iRetVal == Common.ERROR_CODE_SUCCESS)
                            bSuccess = true;
                    }

                    // Both failure messages include the machine name and device id from
                    // preferences. A pending registration is treated as a failure, so
                    // initialization stops until it is approved.
                    if( !bSuccess)
                    {
                        m_oActivity.m_sLastError = "Device Registration is not complete.  An unknown error has occurred." +
                            System.Environment.NewLine + "Machine: " + m_oActivity.m_oAppPreferences.getMachine() +
                            System.Environment.NewLine + "DeviceId: " + m_oActivity.m_oAppPreferences.getDeviceId() + System.Environment.NewLine;
                        return Common.ERROR_CODE_GENERAL;
                    }
                    else if( bPending)
                    {
                        m_oActivity.m_sLastError = "Device Registration is pending.  This device cannot be used until the registration is approved." +
                            System.Environment.NewLine + "Machine: " + m_oActivity.m_oAppPreferences.getMachine() +
                            System.Environment.NewLine + "DeviceId: " + m_oActivity.m_oAppPreferences.getDeviceId() + System.Environment.NewLine;
                        return Common.ERROR_CODE_GENERAL;
                    }
                }
                catch( System.Exception e )
                {
                    m_oActivity.m_sLastError = "Error (doDeviceRegistration): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Loads the server's result type count and names straight into the activity fields by
            /// ref. On failure the bare server message is stored, and doInit adds its own prefix.
            /// </summary>
            private int readServerSearchTypes()
            {
                try
                {
                    FPS.clsFPS oFPS;
                    int iRetVal;

                    oFPS = new FPS.clsFPS( m_oActivity.m_sURL, 0 );
                    iRetVal = oFPS.SearchResultTypes( ref m_oActivity.m_iNumResultTypes, ref m_oActivity.m_sResultTypes );
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = oFPS.LastError();
                        return iRetVal;
                    }

                }
                catch( System.Exception e )
                {
                    m_oActivity.m_sLastError = "Error (readServerSearchTypes): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Loads the RFP list and inserts an empty entry at index 0, so the spinner built in
            /// doScreenSetup starts with a blank choice. For example, a server list A, B with count
            /// 2 becomes count 3. The array is resized to A, B, null, and the backward copy gives
            /// '', A, B. An empty server list is rejected.
            /// </summary>
            private int readServerRFPs()
            {
                try
                {
                    FPS.clsFPS oFPS;
                    int iRetVal = Common.ERROR_CODE_SUCCESS;

                    oFPS = new FPS.clsFPS(m_oActivity.m_sURL, 0);
                    iRetVal = oFPS.SearchRFPs(ref m_oActivity.m_iNumRFPs, ref m_oActivity.m_sRFPs);
                    if (iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        m_oActivity.m_sLastError = oFPS.LastError();
                        return iRetVal;
                    }
                    // With RFP mode on and nothing to choose from, PollForSubmissions would never
                    // send anything, so init stops here with a configuration message.
                    if (m_oActivity.m_iNumRFPs < 1)
                    {
                        m_oActivity.m_sLastError = "No RFPs returned from server; check configuration.";
                        return Common.ERROR_CODE_GENERAL;
                    }

                    m_oActivity.m_iNumRFPs++;
                    Array.Resize(ref m_oActivity.m_sRFPs, m_oActivity.m_iNumRFPs);
                    // The copy runs from the end, so no entry is overwritten before it has moved
                    // one place to the right.
                    for (int i = m_oActivity.m_iNumRFPs - 1; i >= 0; i--)
                    {
                        if (i == 0)
                            m_oActivity.m_sRFPs[i] = "";
                        else
                            m_oActivity.m_sRFPs[i] = m_oActivity.m_sRFPs[i - 1];
                    }
                }
                catch (System.Exception e)
                {
                    m_oActivity.m_sLastError = "Error (readServerRFPs): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// With review status on, the values and descriptions come from the server, and the
            /// count is taken from the returned value array. With it off, a fixed three-entry list
            /// is installed, so the review fields are filled either way.
            /// </summary>
            private int readServerReviewStatusValues()
            {
                try
                {
                    if( m_oActivity.m_bReviewStatus )
                    {
                        FPS.clsFPS oFPS;
                        int iRetVal = Common.ERROR_CODE_SUCCESS;

                        oFPS = new FPS.clsFPS( m_oActivity.m_sURL, 0 );
                        iRetVal = oFPS.ReviewStatusList( ref m_oActivity.m_iReviewStatusVals, ref m_oActivity.m_sReviewStatusDescriptions );
                        if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = oFPS.LastError();
                            return iRetVal;
                        }
                        m_oActivity.m_iNumReviewStatusValues = m_oActivity.m_iReviewStatusVals.Length;
                    }
                    else
                    {
                        // The value and description arrays are parallel: entry i of one describes
                        // entry i of the other.
                        m_oActivity.m_iReviewStatusVals = new int[] { 1, 2, 0 };
                        m_oActivity.m_sReviewStatusDescriptions = new String[] { "Arrested YES", "Arrested NO", "Unknown" };
                        m_oActivity.m_iNumReviewStatusValues = m_oActivity.m_iReviewStatusVals.Length;
                    }
                }
                catch( System.Exception e )
                {
                    m_oActivity.m_sLastError = "Error (readServerReviewStatusValues): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }

                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Reads the face recognition service configuration and, when reasons are on, the
            /// reason list. Keys are matched ignoring case. Flags here are true only for ON, unlike
            /// the settings file, which also accepts YES and TRUE. Unknown keys are ignored. With
            /// free text enabled, the prompt is appended as the last reason: reasons A, B become A,
            /// B, OTHER with count 3 under the default prompt.
            /// </summary>
            private int readServerFRSUConfig()
            {
                try
                {
                    if (m_oActivity.m_bFR)
                    {
                        FRSU.clsFRSU oFRSU;
                        int iRetVal = Common.ERROR_CODE_SUCCESS;

                        oFRSU = new FRSU.clsFRSU(m_oActivity.m_sFRSUURL, 0);

                        string[] sKeys = null;
                        string[] sVals = null;
                        int iNumKeyVals = 0;

                        iRetVal = oFRSU.GetConfiguration( ref sKeys, ref sVals, ref iNumKeyVals );
                        if (iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            m_oActivity.m_sLastError = oFRSU.LastError();
                            return iRetVal;
                        }
                        // Only the first iNumKeyVals entries are read; later keys with the same
                        // name overwrite earlier ones.
                        for (int i = 0; i < iNumKeyVals; i++)
                        {
                            if (sKeys[i].Equals("REASONS", StringComparison.InvariantCultureIgnoreCase))
                                m_oActivity.m_bFRReasons = sVals[i].Equals("ON", StringComparison.InvariantCultureIgnoreCase);
                            else if (sKeys[i].Equals("REASONFREETEXT", StringComparison.InvariantCultureIgnoreCase))
                                m_oActivity.m_bFRReasonsFreeText = sVals[i].Equals("ON", StringComparison.InvariantCultureIgnoreCase);
                            else if (sKeys[i].Equals("REASONFREETEXTPROMPT", StringComparison.InvariantCultureIgnoreCase))
                                m_oActivity.m_sFRReasonsFreeTextPrompt = sVals[i];
                        }

                        if (m_oActivity.m_bFRReasons)
                        {
                            iRetVal = oFRSU.GetReasons(ref m_oActivity.m_sFRReasons, ref m_oActivity.m_iNumFRReasons);
                            if (iRetVal != Common.ERROR_CODE_SUCCESS)
                            {
                                m_oActivity.m_sLastError = oFRSU.LastError();
                                return iRetVal;
                            }
                            // The array is first trimmed or padded to the reported count, so the
                            // free-text entry lands directly after the real reasons.
                            Array.Resize(ref m_oActivity.m_sFRReasons, m_oActivity.m_iNumFRReasons);

                            // Appending the prompt makes free text one more choice in the reason
                            // list shown by FRReasonActivity.
                            if (m_oActivity.m_bFRReasonsFreeText)
                            {
                                m_oActivity.m_iNumFRReasons++;
                                Array.Resize(ref m_oActivity.m_sFRReasons, m_oActivity.m_iNumFRReasons);
                                m_oActivity.m_sFRReasons[m_oActivity.m_iNumFRReasons - 1] = m_oActivity.m_sFRReasonsFreeTextPrompt;

                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    m_oActivity.m_sLastError = "Error (readServerFRSUConfig): " + e.Message;
                    return Common.ERROR_CODE_GENERAL;
                }
                return Common.ERROR_CODE_SUCCESS;
            }

            /// <summary>
            /// Runs on the UI thread after RunInBackground. The task reference is cleared first,
            /// which lets other code start a new init, and the progress ring is hidden. On success
            /// the adapters are rebuilt from the loaded lists and settings and the view matching
            /// the stored FR/FP choice is attached. The run then finishes a re-init or moves on to
            /// login. On failure an alert shows the error, the device id and the URL.
            /// </summary>
            protected override void OnPostExecute( int result )
            {
                m_oActivity.m_oInitTask = null;
                m_oActivity.showProgress( false );
                int iRetVal = Common.ERROR_CODE_SUCCESS;
                if( result == Common.ERROR_CODE_SUCCESS)
                {

                    // An App Title line in the settings files may have changed the name, so the
                    // title is read again here.
                    m_oActivity.ActionBar.Title = Common.getAppName(m_oActivity);

                    // Both adapters are recreated on every successful run. A re-init therefore
                    // replaces the instances that TimerProcess and onDismiss update.
                    m_oActivity.m_oAdapterFP = new TransactionAdapter(m_oActivity, m_oActivity.m_oTransactionsFP);
                    m_oActivity.m_oAdapterFP.setNumResultTypes(m_oActivity.m_iNumResultTypes);
                    m_oActivity.m_oAdapterFP.setResultTypes(m_oActivity.m_sResultTypes);
                    m_oActivity.m_oAdapterFP.setHideNameColumn(m_oActivity.m_bHideNameColumn);
                    m_oActivity.m_oAdapterFP.setShowDateColumn(m_oActivity.m_bShowDateColumn);
                    m_oActivity.m_oAdapterFP.setDisplayYear(m_oActivity.m_oAppPreferences.getDisplayYear());
                    m_oActivity.m_oAdapterFP.setResultTypesColored(m_oActivity.m_sResultTypesColored);

                    m_oActivity.m_oAdapterFR = new TransactionFRAdapter(m_oActivity, m_oActivity.m_oTransactionsFR);
                    m_oActivity.m_oAdapterFR.setHideNameColumn(m_oActivity.m_bHideNameColumn);
                    m_oActivity.m_oAdapterFR.setShowDateColumn(m_oActivity.m_bShowDateColumn);
                    m_oActivity.m_oAdapterFR.setShowScoreColumn(m_oActivity.m_bShowFRScoreColumn);
                    m_oActivity.m_oAdapterFR.setDisplayYear(m_oActivity.m_oAppPreferences.getDisplayYear());
                    if (m_oActivity.m_oAppPreferences.getFRView())
                    {
                        m_oActivity.m_lvTransactions.Adapter = m_oActivity.m_oAdapterFR;
                    }
                    else
                    {
                        m_oActivity.m_lvTransactions.Adapter = m_oActivity.m_oAdapterFP;
                    }

                    // Forces the options menu to be rebuilt, so OnCreateOptionsMenu re-evaluates
                    // the password-change and RFP items with the settings just parsed.
                    m_oActivity.InvalidateOptionsMenu();

                    Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "Initialization complete");
                    m_oActivity.m_bInited = true;

                    // A re-init after a registration change does not repeat login, because the
                    // user is already signed in. Only the screen is rebuilt, capture is re-enabled
                    // and polling resumes. The flag is cleared first so that TimerProcess may
                    // start SearchTask again.
                    if( m_oActivity.m_bReInitForRegistration )
                    {
                        m_oActivity.m_bReInitForRegistration = false;
                        Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "");
                        iRetVal = m_oActivity.doScreenSetup();
                        if( iRetVal != Common.ERROR_CODE_SUCCESS)
                        {
                            Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, m_oActivity.m_sLastError);
                            return;
                        }
                        Common.setEnabled( m_oActivity, m_oActivity.m_btnCaptureOneFP, true );
                        Common.setEnabled( m_oActivity, m_oActivity.m_btnCaptureOneFR, true );
                        m_oActivity.StartTimer();
                        return;
                    }

                    // Normal start. doLogin either signs in with the skip-login user or opens
                    // LoginActivity, whose result continues in OnActivityResult under
                    // ACTIVITYLOGIN.
                    iRetVal = m_oActivity.doLogin();
                    if( iRetVal != Common.ERROR_CODE_SUCCESS)
                    {
                        Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, m_oActivity.m_sLastError);
                        return;
                    }
                }
                else
                {
                    try
                    {
                        Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "");
                        // This substring combines doInitServerSettingsFile's existence-check
                        // message with the FIO client's DNS failure text. It singles out a
                        // name-resolution failure on the very first server call, which gets an
                        // alert with troubleshooting advice and the full error below it. If either
                        // message text changes, such failures fall through to the generic alert.
                        if (m_oActivity.m_sLastError.Contains("Error reading server settings file (x): Error (clsFIO.Exists): System.Net.WebException: Error: NameResolutionFailure"))
                        {
                            String sTitle = "";
                            String sBody = "";

                            sTitle = Common.getAppName(m_oActivity) + ": DID - " + m_oActivity.m_oAppPreferences.getDeviceId();
                            sBody = "Connection/network error.  Please restart the device, find a better service area or join a wifi network with internet access, and try again.";
                            sBody += System.Environment.NewLine + System.Environment.NewLine + "URL:" + System.Environment.NewLine + m_oActivity.m_sURL;
                            sBody += System.Environment.NewLine + System.Environment.NewLine + "Scroll for complete technical error details...";
                            sBody += System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine + m_oActivity.m_sLastError;

                            Common.makeAlert(m_oActivity, sTitle, sBody);
                        }
                        else
                            Common.makeAlert(m_oActivity, Common.getAppName(m_oActivity) + ": DID - " + m_oActivity.m_oAppPreferences.getDeviceId(), m_oActivity.m_sLastError + System.Environment.NewLine + System.Environment.NewLine + "URL:" + System.Environment.NewLine + m_oActivity.m_sURL);
                    }
                    catch (System.Exception)
                    {
                        // If building either alert throws, a fixed message is shown instead, so
                        // the user still learns that initialization failed.
                        Common.makeAlert(m_oActivity, Common.getAppName(m_oActivity) + ": DID - " + m_oActivity.m_oAppPreferences.getDeviceId(), "Unhandled/Unknown error while initializing.");
                    }
                }
            }

            /// <summary>
            /// Called instead of OnPostExecute after Cancel. The Change URL menu sets m_bCheckInit
            /// before it cancels init, which suppresses the 'Init Cancelled' alert in that case.
            /// </summary>
            protected override void OnCancelled()
            {
                m_oActivity.m_oInitTask = null;
                m_oActivity.showProgress( false );
                Common.setText(m_oActivity, m_oActivity.m_txtStatusMessage, "");
                if( !m_oActivity.m_bCheckInit )
                    Common.makeAlert( m_oActivity, Common.getAppName( m_oActivity ), "Init Cancelled");
            }
        }
    }
}
