/*
 * Wraps one private SharedPreferences file with a typed getter and setter per setting, and each
 * getter gives a fixed default when its key has never been written. A single editor is taken in
 * the constructor and reused. Every put stores one value and commits it synchronously, so a read
 * right after a put already sees the new value.
 */
using System;

using Android.App;
using Android.Content;

namespace MobileID
{
    //============================================================================================================================
    /// <summary>
    /// Every setting of the app, kept in the app's shared preferences so it survives a restart.
    /// Each put commits at once.
    /// </summary>
    public class AppPreferences
    {
        /// <summary>
        /// This is the read side of the preferences file; the typed gets return their default only
        /// when the key is absent.
        /// </summary>
        private ISharedPreferences m_oSharedPrefs;
        /// <summary>
        /// Created once and kept; each put calls Commit at once, so no change is left waiting in
        /// the editor.
        /// </summary>
        private ISharedPreferencesEditor m_oPrefsEditor;
        private Context m_oContext;

        /// <summary>
        /// Every instance opens the file by this name, so settings written through one are seen by
        /// the others.
        /// </summary>
        private static string m_sPrefsName = "MobileIDPreferences";

        /// <summary>
        /// Each key must keep one value type, since Android's typed getters throw when the stored
        /// value has another type.
        /// </summary>
        private static string KEY_APPNAME = "AppName";
        private static string KEY_FRAPPNAME = "FRAppName";
        private static string KEY_URL = "URL";
        private static string KEY_MACHINE = "Machine";
        private static string KEY_MACHINETYPE = "MachineType";
        private static string KEY_DEVICETYPE = "DeviceType";
        private static string KEY_DEVICEID = "DeviceId";
        private static string KEY_FRVIEW = "FRView";
        private static string KEY_CAPTUREASSOCIATION = "CaptureAssociation";
        private static string KEY_CAPTUREASSOCIATIONPHOTO = "CaptureAssociationPhoto";
        private static string KEY_RESPONSEBEEP = "ResponseBeep";
        private static string KEY_RESPONSEVIBRATE = "ResponseVibrate";
        private static string KEY_RETENTION = "Retention";
        private static string KEY_REGISTRATIONCHECKED = "RegistrationChecked";
        private static string KEY_DEVICEINFOSUBMITTED = "DeviceInfoSubmitted";
        private static string KEY_FINGERS = "Fingers";
        private static string KEY_DISPLAYYEAR = "DisplayYear";
        private static string KEY_FPCAPTURENFIQTHRESHOLD = "FPCaptureNFIQThreshold";
        private static string KEY_FPCAPTURENFIQSCORE = "FPCaptureNFIQScore";
        private static string KEY_FPCAPTUREBEEP = "FPCaptureBeep";
        private static string KEY_FPCAPTUREVIBRATE = "FPCaptureVibrate";
        private static string KEY_FPCAPTUREAUTONEXT = "FPCaptureAutoNext";
        private static string KEY_LASTUSERNAME = "LastUsername";
        private static string KEY_LOGONFINGER = "LogonFinger";

        //============================================================================================================================
        public AppPreferences(Context oContext)
        {
            m_oContext = oContext;
            m_oSharedPrefs = m_oContext.GetSharedPreferences(m_sPrefsName, FileCreationMode.Private);
            // Edit() is called once here rather than per put; after a Commit the editor stays
            // usable for the next put.
            m_oPrefsEditor = m_oSharedPrefs.Edit();
        }

        //============================================================================================================================
        private string getString(string sKey, string sDefault)
        {
            return m_oSharedPrefs.GetString(sKey, sDefault);
        }

        private void putString(string sKey, string sValue)
        {
            m_oPrefsEditor.PutString(sKey, sValue);
            // Commit blocks until the value is written and returns a success flag that this method
            // does not pass on.
            m_oPrefsEditor.Commit();
        }

        private bool getBool(string sKey, bool bDefault)
        {
            return m_oSharedPrefs.GetBoolean(sKey, bDefault);
        }

        private void putBool(string sKey, bool bValue)
        {
            m_oPrefsEditor.PutBoolean(sKey, bValue);
            m_oPrefsEditor.Commit();
        }

        private int getInt(string sKey, int iDefault)
        {
            return m_oSharedPrefs.GetInt(sKey, iDefault);
        }

        private void putInt(string sKey, int iValue)
        {
            m_oPrefsEditor.PutInt(sKey, iValue);
            m_oPrefsEditor.Commit();
        }

        //============================================================================================================================
        public string getAppName() { return getString(KEY_APPNAME, ""); }
        public void putAppName(string sValue) { putString(KEY_APPNAME, sValue); }

        public string getFRAppName() { return getString(KEY_FRAPPNAME, ""); }
        public void putFRAppName(string sValue) { putString(KEY_FRAPPNAME, sValue); }

        /// <summary>
        /// An empty string is returned until a value is first stored.
        /// </summary>
        public string getURL() { return getString(KEY_URL, ""); }
        public void putURL(string sValue) { putString(KEY_URL, sValue); }

        public string getMachine() { return getString(KEY_MACHINE, ""); }
        public void putMachine(string sValue) { putString(KEY_MACHINE, sValue); }

        public string getMachineType() { return getString(KEY_MACHINETYPE, ""); }
        public void putMachineType(string sValue) { putString(KEY_MACHINETYPE, sValue); }

        public string getDeviceType() { return getString(KEY_DEVICETYPE, ""); }
        public void putDeviceType(string sValue) { putString(KEY_DEVICETYPE, sValue); }

        public string getDeviceId() { return getString(KEY_DEVICEID, ""); }
        public void putDeviceId(string sValue) { putString(KEY_DEVICEID, sValue); }

        public bool getFRView() { return getBool(KEY_FRVIEW, false); }
        public void putFRView(bool bValue) { putBool(KEY_FRVIEW, bValue); }

        public bool getCaptureAssociation() { return getBool(KEY_CAPTUREASSOCIATION, false); }
        public void putCaptureAssociation(bool bValue) { putBool(KEY_CAPTUREASSOCIATION, bValue); }

        public bool getCaptureAssociationPhoto() { return getBool(KEY_CAPTUREASSOCIATIONPHOTO, false); }
        public void putCaptureAssociationPhoto(bool bValue) { putBool(KEY_CAPTUREASSOCIATIONPHOTO, bValue); }

        /// <summary>
        /// Like FPCaptureBeep and FPCaptureVibrate, these default to true; every other flag in this
        /// class defaults to false.
        /// </summary>
        public bool getResponseBeep() { return getBool(KEY_RESPONSEBEEP, true); }
        public void putResponseBeep(bool bValue) { putBool(KEY_RESPONSEBEEP, bValue); }

        public bool getResponseVibrate() { return getBool(KEY_RESPONSEVIBRATE, true); }
        public void putResponseVibrate(bool bValue) { putBool(KEY_RESPONSEVIBRATE, bValue); }

        // One of RetentionActivity's choices: "6 Hours", "10 Transactions", "20 Transactions".
        public string getRetention() { return getString(KEY_RETENTION, "10 Transactions"); }
        /// <summary>
        /// The value is stored as text, so it must be spelled exactly as the choice is, e.g. "10
        /// Transactions", which is also the default.
        /// </summary>
        public void putRetention(string sValue) { putString(KEY_RETENTION, sValue); }

        /// <summary>
        /// This class has setters only for this flag, DeviceInfoSubmitted and Fingers; no getter
        /// here reads them back.
        /// </summary>
        public void putRegistrationChecked(bool bValue) { putBool(KEY_REGISTRATIONCHECKED, bValue); }

        public void putDeviceInfoSubmitted(bool bValue) { putBool(KEY_DEVICEINFOSUBMITTED, bValue); }

        // Two-character labels, e.g. "RI,LI".
        public void putFingers(string sValue) { putString(KEY_FINGERS, sValue); }

        public bool getDisplayYear() { return getBool(KEY_DISPLAYYEAR, false); }
        public void putDisplayYear(bool bValue) { putBool(KEY_DISPLAYYEAR, bValue); }

        /// <summary>
        /// The threshold defaults to 3 when never set and is stored as an int, so reading it
        /// through a string getter would throw.
        /// </summary>
        public int getFPCaptureNFIQThreshold() { return getInt(KEY_FPCAPTURENFIQTHRESHOLD, 3); }
        public void putFPCaptureNFIQThreshold(int iValue) { putInt(KEY_FPCAPTURENFIQTHRESHOLD, iValue); }

        public bool getFPCaptureNFIQScore() { return getBool(KEY_FPCAPTURENFIQSCORE, false); }
        public void putFPCaptureNFIQScore(bool bValue) { putBool(KEY_FPCAPTURENFIQSCORE, bValue); }

        public bool getFPCaptureBeep() { return getBool(KEY_FPCAPTUREBEEP, true); }
        public void putFPCaptureBeep(bool bValue) { putBool(KEY_FPCAPTUREBEEP, bValue); }

        public bool getFPCaptureVibrate() { return getBool(KEY_FPCAPTUREVIBRATE, true); }
        public void putFPCaptureVibrate(bool bValue) { putBool(KEY_FPCAPTUREVIBRATE, bValue); }

        public bool getFPCaptureAutoNext() { return getBool(KEY_FPCAPTUREAUTONEXT, false); }
        public void putFPCaptureAutoNext(bool bValue) { putBool(KEY_FPCAPTUREAUTONEXT, bValue); }

        /// <summary>
        /// An empty string is returned until a name is first stored.
        /// </summary>
        public string getLastUsername() { return getString(KEY_LASTUSERNAME, ""); }
        public void putLastUsername(string sValue) { putString(KEY_LASTUSERNAME, sValue); }

        // Two-character label of the finger the user logs on with, e.g. "RI".
        public string getLogonFinger() { return getString(KEY_LOGONFINGER, "RI"); }
        /// <summary>
        /// The default is "RI" when never set; the label is stored as given, without checks.
        /// </summary>
        public void putLogonFinger(string sValue) { putString(KEY_LOGONFINGER, sValue); }

    }//AppPreferences
}//Namespace
