/*
 * Appends a timestamped line to a per-day text file in the emuMonitor_Logs folder beside the
 * program, creating the folder and the file when absent.
 */
#region

using System;
using System.IO;

#endregion

namespace emuMonitor
{
    internal class logFile
    {
        public void logIt(string logText)
        {
            // M_d_yyyy gives month and day without leading zeros and a four-digit year, so one
            // file collects each calendar day.
            var txtName = "emuMonitor_" + DateTime.Now.ToString("M_d_yyyy") + ".txt";
            // Beside the config file in StartUpPath.
            var emuMonitorLogDir = Config.StartUpPath + "emuMonitor_Logs";

            StreamWriter log;
            if (!Directory.Exists(emuMonitorLogDir))
                Directory.CreateDirectory(emuMonitorLogDir);

            if (!File.Exists(emuMonitorLogDir + "/" + txtName))
            {
                log = new StreamWriter(emuMonitorLogDir + "/" + txtName);
            }
            else
            {
                log = File.AppendText(emuMonitorLogDir + "/" + txtName);
            }

            log.WriteLine(DateTime.Now + " --> " + logText);
            log.Close();
        }
    }
}
