// Stand-in for the Windows "Process" performance counters that emuMonitor samples: mono's want a
// process id and lack "Working Set - Private". This one finds the process by name at each sample.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace emuMonitor
{
    internal sealed class PerformanceCounter : IDisposable
    {
        private readonly string counterName;
        private readonly string instanceName;
        private TimeSpan lastCpuTime;
        private DateTime lastSampleTime;
        private bool sampled;

        public PerformanceCounter(string categoryName, string counterName, string instanceName)
        {
            this.counterName = counterName;
            this.instanceName = instanceName;
        }

        /// <summary>
        /// "% Processor Time": CPU time used since the previous sample as a percentage of the time
        /// passed (0 at the first sample). "Working Set - Private": private resident bytes.
        /// </summary>
        public float NextValue()
        {
            Process[] processes = Process.GetProcessesByName(instanceName);
            if (processes.Length == 0)
                return 0;
            Process process = processes[0];
            if (counterName == "Working Set - Private")
            {
                string line = File.ReadLines("/proc/" + process.Id + "/status").First(l => l.StartsWith("RssAnon:"));
                return long.Parse(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
            }
            // utime and stime, fields 14 and 15 of /proc/<pid>/stat, in ticks of 1/100 s: mono's
            // TotalProcessorTime reads 0 for a process that mono started itself.
            string text = File.ReadAllText("/proc/" + process.Id + "/stat");
            string[] stat = text.Substring(text.LastIndexOf(')') + 1).Split(' ');
            TimeSpan cpuTime = TimeSpan.FromMilliseconds((long.Parse(stat[12]) + long.Parse(stat[13])) * 10);
            DateTime now = DateTime.UtcNow;
            float value = sampled ? (float)((cpuTime - lastCpuTime).TotalMilliseconds / (now - lastSampleTime).TotalMilliseconds * 100) : 0;
            lastCpuTime = cpuTime;
            lastSampleTime = now;
            sampled = true;
            return value;
        }

        public void Dispose() { }
    }
}
