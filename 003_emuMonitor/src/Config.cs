/*
 * Reads emuMonitor_config.txt from the program folder into static settings that every other class
 * reads. It then adds or removes the program's entry in the current user's Windows Run key. Lines
 * are key=value pairs. A duplicate key throws before any field is set, while a missing key or a
 * non-numeric number stops it partway, with earlier fields already replaced. Reload Config in the
 * menu calls it again and overwrites the fields.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

#endregion

namespace emuMonitor
{
    internal class Config
    {
        public static string StartUpPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string appName = "emuMonitor.exe";
        public static string emuName;

        public static string StartWithWindows;
        public static int CPUtimer;
        public static int CPUmax;
        public static int MEMtimer;
        public static int MEMmax;
        public static string EmuIP;
        public static int EmuRconPort;
        public static string RconHotelAlertCommand;
        public static int RconHotelAlertTimer;
        public static string RconHotelAlertMessage;
        public static string RemoteAllowedIPs;
        public static string RemotePort;
        /// <summary>
        /// Starts true; AppController relaunches the emulator after an exit only while this is
        /// true, and menu and monitor code set it before each kill or shutdown.
        /// </summary>
        public static bool autoRestart = true;
        public static bool AutoOpenClose;
        public static string OpeningTime;
        public static string ClosingTime;
        public static int ClosingHaTimer;
        public static string ClosingHaMessage;
        public static bool CurrentlyOpen;

        public void getConfig()
        {
            using var rkApp = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            var data = string.Empty;
            // Read from StartUpPath, so a start from the Run key finds it whatever the working
            // directory.
            using (var InputStream = File.Open(StartUpPath + "emuMonitor_config.txt", FileMode.Open))
            {
                using (var reader = new StreamReader(InputStream))
                {
                    data = reader.ReadToEnd();
                }
            }
            if (data.Length > 0)
            {
                var valuePairs = data.Split('\n');
                var config = new Dictionary<string, string>();
                foreach (var keyValue in valuePairs)
                {
                    // A line containing "##" anywhere is skipped, as is any line without '='.
                    if (!keyValue.Contains("##") && keyValue.Contains("="))
                    {
                        // Only the text between the first and second '=' is kept as the value, so
                        // "A=b=c" stores "b".
                        var keyValuePiece = keyValue.Split('=');
                        // Trim also removes the '\r' left by CRLF line ends; Add throws
                        // ArgumentException on a repeated key.
                        config.Add(keyValuePiece[0].Trim(), keyValuePiece[1].Trim());
                    }
                }

                emuName = config["EmuName"];
                StartWithWindows = config["StartWithWindows"];
                CPUtimer = Convert.ToInt32(config["CPUtimer"]);
                CPUmax = Convert.ToInt32(config["CPUmax"]);
                MEMtimer = Convert.ToInt32(config["MEMtimer"]);
                MEMmax = Convert.ToInt32(config["MEMmax"]);
                EmuRconPort = Convert.ToInt32(config["EmuRconPort"]);
                EmuIP = config["EmuIP"];
                RconHotelAlertCommand = config["RconHotelAlertCommand"];
                RconHotelAlertTimer = Convert.ToInt32(config["RconHotelAlertTimer"]);
                // {seconds} is filled with the timer text exactly as written in the file.
                RconHotelAlertMessage = config["RconHotelAlertMessage"].Replace("{seconds}", config["RconHotelAlertTimer"]);
                RemoteAllowedIPs = config["RemoteAllowedIPs"];
                RemotePort = config["RemotePort"];
                AutoOpenClose = Convert.ToBoolean(config["AutoOpenClose"]);
                OpeningTime = config["OpeningTime"];
                ClosingTime = config["ClosingTime"];
                ClosingHaTimer = Convert.ToInt32(config["ClosingHaTimer"]);
                // The placeholders take the OpeningTime, ClosingTime and ClosingHaTimer values
                // assigned just above, so those lines must come first.
                ClosingHaMessage = config["ClosingHaMessage"].Replace("{OpeningTime}", OpeningTime).Replace("{ClosingTime}", ClosingTime).Replace("{ClosingHaTimer}", ClosingHaTimer.ToString());
                
                if (AutoOpenClose)
                    CurrentlyOpen = false;
                else
                    CurrentlyOpen = true;

                // Only the exact lowercase string "true" registers the entry; any other value
                // removes it, and DeleteValue with false does not throw when the value is absent.
                if (StartWithWindows == "true")
                {
                    rkApp.SetValue("emuMonitor", StartUpPath + appName);
                }
                else
                {
                    rkApp.DeleteValue("emuMonitor", false);
                }
            }
        }
    }
}
