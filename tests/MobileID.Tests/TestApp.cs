// Shared fixture: the server stand-in on a loopback port with a temp copy of its data folder, a temp
// device data folder, and the app started in the Android host stand-in as a user starts it.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Android.Host;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MobileID.Tests
{
    public sealed class TestApp : IDisposable
    {
        public static readonly string RepoDir = findRepo();
        public readonly string ServerData = tempDir();
        public readonly string DataDir = tempDir();
        public readonly Servers.Server Server;
        public readonly HostSettings Settings = new HostSettings();

        public TestApp()
        {
            copyDir(Path.Combine(RepoDir, "stubs", "Servers", "data"), ServerData);
            Server = Servers.Server.Start(ServerData, 0);
            Settings.DataFolder = DataDir;
            Settings.Output = TextWriter.Null;
        }

        public string Url { get { return "http://127.0.0.1:" + Server.Port + "/FPS/FPS.asmx"; } }

        /// <summary>A file of the server stand-in's shipped data (sample prints, record prints, faces).</summary>
        public static string Sample(string relPath) { return Path.Combine(RepoDir, "stubs", "Servers", "data", relPath); }

        /// <summary>Adds a line to the server's MobileIDServerSettings.ini, read at the next initialisation.</summary>
        public void Setting(string line) { File.AppendAllText(Path.Combine(ServerData, "fio", "MobileIDServerSettings.ini"), Environment.NewLine + line + Environment.NewLine); }

        public string Launch()
        {
            AndroidHost.Start(typeof(MainActivity), Settings);
            return AndroidHost.Screen();
        }

        public string Run(string command) { return AndroidHost.Run(command); }

        /// <summary>The first-run screen: URL and device type (0 Evolution, 1 Evolution G2) saved, then the app is closed.</summary>
        public void FirstRun(int deviceType = 0)
        {
            Launch();
            Run("type txtURL " + Url);
            Run("select spinDeviceType " + deviceType);
            Run("click btnOK");
            Run("dialog OK");
            AndroidHost.Stop();
        }

        public string Login(string user = "OFFICER1", string password = "Pass1234")
        {
            Run("type txtUsername " + user);
            Run("type txtPassword " + password);
            return Run("click btnSignIn");
        }

        /// <summary>First run, start, login: the logged-in main screen, with the given server settings lines.</summary>
        public static TestApp LoggedIn(params string[] settings)
        {
            TestApp app = new TestApp();
            foreach (string s in settings)
                app.Setting(s);
            app.FirstRun();
            app.Launch();
            app.Login();
            return app;
        }

        /// <summary>
        /// Two fingers captured, one print each (one print given: the same for both), from the main
        /// screen's Capture button, or on the capture screen already open; the screen after the last OK.
        /// </summary>
        public string CaptureFP(string print1, string print2 = null, bool open = true)
        {
            if (open)
                Run("click btnCaptureOneFP");
            string screen = "";
            foreach (string print in new[] { print1, print2 ?? print1 })
            {
                Run("finger " + Sample(print));
                Run("click btnCapture");
                screen = Run("click btnOK");
            }
            return screen;
        }

        /// <summary>Lets time pass, a second at a time (15 at most), until the screen shows the text.</summary>
        public string WaitFor(string text)
        {
            string screen = "";
            for (int i = 0; i < 15 && !screen.Contains(text); i++)
                screen = Run("wait 1");
            return screen;
        }

        /// <summary>One SQL command on an app database, values bound to $0, $1, ...: the first column of the first row, as text.</summary>
        public string Sql(string db, string command, params object[] values)
        {
            using (SqliteConnection c = new SqliteConnection("Data Source=" + Path.Combine(DataDir, "databases", db) + ";Pooling=False"))
            {
                c.Open();
                SqliteCommand cmd = c.CreateCommand();
                cmd.CommandText = command;
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("$" + i, values[i]);
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        public void Dispose()
        {
            AndroidHost.Stop();
            Server.Stop();
            try { Directory.Delete(ServerData, true); Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        private static string tempDir()
        {
            string s = Path.Combine(Path.GetTempPath(), "mobileid-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s);
            return s;
        }

        private static void copyDir(string from, string to)
        {
            foreach (string d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(d.Replace(from, to));
            foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(f, f.Replace(from, to));
        }

        private static string findRepo([CallerFilePath] string source = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
        }
    }
}
