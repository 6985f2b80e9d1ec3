/*
 * Starts the emulator executable from the program folder and relaunches it whenever it exits while
 * Config.autoRestart is true, because Launch subscribes LaunchAgain to the process's Exited event.
 * killIt ends a running instance so that this same handler decides between restart and stop; when
 * no instance is found, killIt launches one itself. Processes are matched by Config.emuName with
 * ".exe" removed, case-sensitively.
 */
#region

using System;
using System.Diagnostics;

#endregion

namespace emuMonitor
{
    internal class AppController
    {
        public void Launch()
        {
            var start = new ProcessStartInfo();
            start.FileName = Program.StartUpPath + Config.emuName;
            var p = new Process();
            p.StartInfo = start;
            // Without this the Exited event is never raised and no relaunch happens.
            p.EnableRaisingEvents = true;
            p.Exited += LaunchAgain;
            p.Start();

            Console.SetWindowPosition(0, 0);

            ConsoleWriter.writeIt(Config.emuName + " Started.", 7, ConsoleColor.White, true);
        }

        public void LaunchAgain(object o, EventArgs e)
        {
            if (Config.autoRestart)
            {
                ConsoleWriter.writeIt(Config.emuName + " Shutdown.", 7, ConsoleColor.Red, true);
                if (Config.autoRestart)
                    Launch();
            }
        }

        public void killIt()
        {
            try
            {
                var emu = Process.GetProcessesByName(Config.emuName.Replace(".exe", ""));                
                // An empty result throws IndexOutOfRangeException here, which is handled below as
                // "not running".
                emu[0].Kill();
                Program.RestartInProgress = false;
            }
            catch (IndexOutOfRangeException)
            {
                ConsoleWriter.writeIt(Config.emuName + " is not running.", 7, ConsoleColor.White, true);
                Config.autoRestart = true;
                Launch();
            }
            catch
            {
            }
        }

        public static bool isRunning()
        {
            var emu = Process.GetProcessesByName(Config.emuName.Replace(".exe", ""));
            if (emu.Length == 0)
                return false;
            return true;
        }
    }
}
