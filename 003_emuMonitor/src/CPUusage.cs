/*
 * Runs an endless sampling loop that measures the emulator's CPU share and private memory about
 * once a second, draws both in the monitor box and counts consecutive samples over the configured
 * limits. When either count reaches its timer and no restart is in progress, it starts a restart
 * on a separate thread. That restart is a graceful RCon shutdown when a connection was detected,
 * and otherwise a kill through AppController. Both paths set Config.autoRestart so the Exited
 * handler relaunches the emulator. The counters are static, so every instance and thread running
 * this loop shares them.
 */
#region

using System;
using System.Diagnostics;
using System.Threading;

#endregion

namespace emuMonitor
{
    internal class CPUusage
    {
        public int i = 0;
        public double top = 0.0;
        public static int curCPU;
        public static int curMEM;
        /// <summary>
        /// Counts consecutive over-limit samples; the first sample at or below the limit resets it
        /// to 0.
        /// </summary>
        private static int CpuOverloadCounter = 0;
        private static int MemOverloadCounter = 0;

        public void check()
        {
            MonitorProcess();
        }

        public void MonitorProcess()
        {
            // The process list below is taken once, after this two-second wait, and every pass of
            // the loop reuses it.
            Thread.Sleep(2000);
            var procs = Process.GetProcesses();
            var EMnorm = Config.emuName.Replace(".exe", "");
            while (true)
            {
                foreach (var proc in procs)
                {
                    // While the emulator is not found, zeros are drawn for this entry instead of a
                    // sample.
                    if (AppController.isRunning())
                    {
                        using (var pcpu = new PerformanceCounter("Process", "% Processor Time", proc.ProcessName))
                        {
                            using (var pmem = new PerformanceCounter("Process", "Working Set - Private", EMnorm))
                            {
                                // Only the entry whose name equals the emulator name is sampled;
                                // the counters built for other entries are disposed without being
                                // read.
                                if (proc.ProcessName == EMnorm)
                                {
                                    try
                                    {
                                        // The first NextValue of a rate counter returns 0, so it
                                        // is read once and then again after a one-second interval
                                        // to get a real rate.
                                        pcpu.NextValue();
                                        Thread.Sleep(1000);
                                        Program.consLock = 1;
                                        // % Processor Time is summed over all cores, so it is
                                        // divided by the core count: 200 on a 4-core machine gives
                                        // 50.
                                        var cpuUsage = pcpu.NextValue()/Environment.ProcessorCount;
                                        var memUsage = pmem.NextValue();
                                        var CPUusage = (int) cpuUsage;
                                        // Working Set - Private is in bytes, so 524,288,000 / 1024
                                        // / 1000 gives 512, which is drawn as "512K".
                                        var MemUsage = (int) (memUsage/1024/1000);
                                        curCPU = (int) CPUusage;
                                        curMEM = (int) MemUsage;

                                        if ((int) CPUusage > Config.CPUmax)
                                        {
                                            ConsoleWriter.writeIt((int) CPUusage + "%   ", 2, ConsoleColor.Red, true);
                                            CpuOverloadCounter++;
                                            if (CpuOverloadCounter == 1)
                                            {
                                                ConsoleWriter.writeIt("CPU overload timer started.", 7, ConsoleColor.Red, true);
                                            }
                                        }
                                        else
                                        {
                                            ConsoleWriter.writeIt((int) CPUusage + "%   ", 2, ConsoleColor.Green, false);
                                            if (CpuOverloadCounter > 0)
                                            {
                                                ConsoleWriter.writeIt("CPU overload timer reset.", 7, ConsoleColor.Green, false);
                                            }
                                            CpuOverloadCounter = 0;
                                        }

                                        if ((int) MemUsage > Config.MEMmax)
                                        {
                                            ConsoleWriter.writeIt((int)MemUsage + "K    ", 3, ConsoleColor.Red, false);
                                            MemOverloadCounter++;
                                            if (MemOverloadCounter == 1)
                                            {
                                                ConsoleWriter.writeIt("Memory overload timer started.", 7, ConsoleColor.Red, true);
                                            }
                                        }
                                        else
                                        {
                                            ConsoleWriter.writeIt((int) MemUsage + "K    ", 3, ConsoleColor.Green, false);
                                            if (MemOverloadCounter > 0)
                                            {
                                                ConsoleWriter.writeIt("Memory overload timer reset.", 7, ConsoleColor.Green, true);
                                            }
                                            MemOverloadCounter = 0;
                                        }

                                        if (CpuOverloadCounter != 0)
                                            ConsoleWriter.writeIt(CpuOverloadCounter.ToString() + "   ", 5, ConsoleColor.Red, false);
                                        else
                                            ConsoleWriter.writeIt(CpuOverloadCounter.ToString() + "   ", 5, ConsoleColor.Green, false);

                                        if (MemOverloadCounter != 0)
                                            ConsoleWriter.writeIt(MemOverloadCounter.ToString() + "   ", 6, ConsoleColor.Red, false);
                                        else
                                            ConsoleWriter.writeIt(MemOverloadCounter.ToString() + "   ", 6, ConsoleColor.Green, false);


                                        // Counts are compared with the timers in samples, each
                                        // about one second apart plus loop time: with CPUtimer 30,
                                        // thirty consecutive samples above CPUmax trigger a
                                        // restart. RestartInProgress holds back a second trigger
                                        // while an RCon shutdown is under way.
                                        if ((CpuOverloadCounter >= Config.CPUtimer || MemOverloadCounter >= Config.MEMtimer) && !Program.RestartInProgress)
                                        {
                                            ConsoleWriter.writeIt("Overload timer reached!", 7, ConsoleColor.Red, true);
                                            // Within this program, only RConClient.checkPort sets
                                            // this flag, after a successful probe of the RCon
                                            // port.
                                            if (RConClient.rconConnection)
                                            {
                                                Config.autoRestart = true;
                                                var rcon = new RConClient();
                                                ThreadStart starter = rcon.RconShutdown;
                                                var subThread = new Thread(starter);
                                                subThread.Start();
                                            }
                                            else
                                            {
                                                Config.autoRestart = true;
                                                var app = new AppController();
                                                ThreadStart starterb = app.killIt;
                                                var subThreadb = new Thread(starterb);
                                                subThreadb.Start();
        
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Locations 2 and 3 are the CPU and memory value cells of the monitor box.
                        ConsoleWriter.writeIt("0%   ", 2, ConsoleColor.Green, false);
                        ConsoleWriter.writeIt("0K    ", 3, ConsoleColor.Green, false);
                    }
                }
            }
        }
    }
}
