/*
 * Decides whether the current time falls inside the configured opening hours and, on a 10-second
 * timer, starts or shuts down the emulator at the opening and closing times. OpeningTime and
 * ClosingTime are parsed as times on today's date. An opening time later than the closing time is
 * treated as a window spanning midnight. The timer handler acts only during the 10 seconds after
 * each boundary, and it sets Config.autoRestart and the Closing flag to match.
 */
using System;
using System.Timers;

namespace emuMonitor
{
    class TimedStartStop
    {
        private static System.Timers.Timer OpenCloseTimer;
        public static bool Closing = false;

        public static bool isOPen()
        {
            DateTime now = DateTime.Now;
            DateTime open = Convert.ToDateTime(Config.OpeningTime);
            DateTime close = Convert.ToDateTime(Config.ClosingTime);

            // With open 08:00 and close 22:00, 12:00 passes here. With open 22:00 and close 06:00,
            // 23:00 passes the second test and 03:00 the third. An exact boundary time returns
            // false because every comparison is strict.
            if ((open < close && now < close))
            {
                if (now > open) return true;
            }
            if ((open > close && now > close))
            {
                if (now > open) return true;
            }
            if (open > close && now < close) return true;
            return false;
        }
        public void timerCheck()
        {
            // The 10000 ms interval matches the 10-second windows checked in execOnTimer. Elapsed
            // runs on a thread-pool thread.
            OpenCloseTimer = new System.Timers.Timer(10000);

            // Hook up the Elapsed event for the timer.
            OpenCloseTimer.Elapsed += execOnTimer;
            OpenCloseTimer.Enabled = true;

        }

        private void execOnTimer(object source, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            DateTime open = Convert.ToDateTime(Config.OpeningTime);
            DateTime close = Convert.ToDateTime(Config.ClosingTime);
            string outPut = "";
            if (!AppController.isRunning())
            {
                if (now >= open && now < open.AddSeconds(10)) 
                {
                    Config.autoRestart = true;
                    outPut = "We are open";
                    ConsoleWriter.writeIt(outPut, 7, System.ConsoleColor.White, true);
                    Program.StartEmu();
                }
            }
            else
            {
                // This rechecks isRunning, so the shutdown is skipped if the emulator stopped
                // after the outer check.
                if (now >= close && AppController.isRunning() && now < close.AddSeconds(10))
                {

                    Closing = true;
                    Config.autoRestart = false;
                    outPut = "We are closed";
                    ConsoleWriter.writeIt(outPut, 7, System.ConsoleColor.White, true);
                    RConClient rCon = new RConClient();
                    rCon.RconShutdown();
                }
            }
        }
    }
}
