// Shared fixture: the server stand-in on a loopback port with a temp copy of its data folder, a temp
// device data folder, and the app started in the Android host stand-in as a user starts it.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Android.Host;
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

        /// <summary>The first-run screen: URL and device type saved, then the app is closed.</summary>
        public void FirstRun()
        {
            Launch();
            Run("type txtURL " + Url);
            Run("select spinDeviceType 0");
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
