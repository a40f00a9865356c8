// The stand-in launcher: does the Android host's part for the app. It starts the app's [Activity(MainLauncher = true)]
// class in the host stand-in (Android.Host.AndroidHost) and feeds it the commands typed on stdin (see DESIGN.md);
// the host prints each command's output (errors, host lines, the screen) to Settings.Output, here the console.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Host;

HostSettings oSettings = new HostSettings { DataFolder = "./device-data" };
for (int i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--data": oSettings.DataFolder = args[++i]; break;
        case "--machine": oSettings.MachineName = args[++i]; break;
        case "--serial": oSettings.ScannerSerial = args[++i]; break;
        case "--no-scanner": oSettings.NoScanner = true; break;
        case "--telephony": oSettings.TelephonyId = args[++i]; break;
        case "--offline": oSettings.Offline = true; break;
        default: Console.Error.WriteLine("usage: Launcher [--data DIR] [--machine NAME] [--serial SN] [--no-scanner] [--telephony ID] [--offline]"); return 2;
    }
}

Type oLauncher = typeof(MobileID.MainActivity).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
AndroidHost.Start(oLauncher, oSettings);
AndroidHost.Run("screen");
string sLine;
while (!AndroidHost.Ended && (sLine = Console.ReadLine()) != null && sLine.Trim() != "quit")
    if (sLine.Trim().Length > 0) AndroidHost.Run(sLine);
AndroidHost.Stop();
return 0;
