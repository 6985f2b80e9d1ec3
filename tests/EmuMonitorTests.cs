/*
 * Runs emuMonitor's classes in the test process against the real emuServer program, which is
 * copied once into a temporary folder shared by all tests of the class. The tests set and read
 * static fields of Config, Program and RConClient. Because of that, the constructor resets them
 * and rewrites the configuration before each test. Dispose kills any emuServer left running and
 * waits until AppController sees none. The helpers poll: WaitFor retries a condition every 100 ms,
 * LaunchServer waits for both the process and its RCon port, and Relaunched waits for a process
 * with a new id.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using emuMonitor;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// emuMonitor's classes against the stand-in server, in a working folder of their own.
    /// </summary>
    public class EmuMonitorTests : IDisposable
    {
        /// <summary>
        /// Static, so every test uses the same folder; the trailing slash matters because file
        /// names are joined to these by plain string concatenation.
        /// </summary>
        private static readonly string folder = LicenseServerTests.NewFolder() + "/", output = LicenseServerTests.Output("003_emuMonitor") + "/";
        /// <summary>
        /// Picked once per class, so every test's configuration points the monitor at the same RCon
        /// and remote ports.
        /// </summary>
        private static readonly int rconPort = ConnectionTests.FreePort(), remotePort = ConnectionTests.FreePort();

        static EmuMonitorTests()
        {
            // Runs once for the class, before any test, so the executable is in place for every
            // launch.
            File.Copy(output + "emuServer", folder + "emuServer");
        }

        public EmuMonitorTests()
        {
            // Everything in one folder and the working directory elsewhere, as a start from the Run key has it.
            Environment.CurrentDirectory = Path.GetTempPath();
            // Both classes are given the start-up folder directly, so files are found there and
            // not relative to the working directory set above.
            Program.StartUpPath = Config.StartUpPath = folder;
            // Makes sure the Run key exists, since the StartWithWindows test opens it and reads
            // its values.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").Dispose();
            // The flag is static and a previous test may have left it set, which would let
            // WaitForRCon pass before the new server answers.
            RConClient.rconConnection = false;
            Configure();
        }

        public void Dispose()
        {
            // Cleared first because some tests leave it on; the wait then checks that no emuServer
            // remains.
            Config.autoRestart = false;
            foreach (Process server in Servers())
                server.Kill();
            WaitFor(() => !AppController.isRunning());
        }

        /// <summary>
        /// Writes the shipped configuration with free ports and the changes given (added when no
        /// key matches), and loads it.
        /// </summary>
        private static void Configure(params string[] changes)
        {
            // For a key in the shipped file, the first matching change wins, so a caller's value
            // takes precedence over these defaults; the alert timer of 0 is what the config test
            // sees as {seconds}.
            changes = changes.Concat(new[] { "EmuRconPort=" + rconPort, "RemotePort=" + remotePort, "RconHotelAlertTimer=0" }).ToArray();
            string[] shipped = File.ReadAllLines(output + "emuMonitor_config.txt");
            // A line matches a change when it begins with the change's text up to its first '='
            // followed by '='. For example, 'MEMmax=-1' matches a line 'MEMmax=…', while '
            // EmuName=other ##' (leading space) or a change without '=' matches nothing.
            Func<string, string, bool> sameKey = (line, change) => line.StartsWith(change.Split('=')[0] + "=");
            // Matching lines are replaced in place and unmatched changes are appended at the end.
            File.WriteAllLines(folder + "emuMonitor_config.txt", shipped.Select(line => changes.FirstOrDefault(c => sameKey(line, c)) ?? line)
                .Concat(changes.Where(c => !shipped.Any(line => sameKey(line, c)))));
            // Loads the written file into Config's static fields.
            new Config().getConfig();
        }

        private static Process[] Servers()
        {
            return Process.GetProcessesByName("emuServer");
        }

        internal static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            // Each failed check sleeps 100 ms, so the default of 10 seconds allows 100 retries
            // before the assertion fails.
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < seconds * 10, "waited in vain");
                Thread.Sleep(100);
            }
        }

        private static string Log()
        {
            // Today's log, named from the date as month_day_year without leading zeros; it may not
            // exist before the monitor first writes to it.
            return File.ReadAllText(folder + "emuMonitor_Logs/emuMonitor_" + DateTime.Now.ToString("M_d_yyyy") + ".txt");
        }

        /// <summary>
        /// Waits for one server process other than the one given, and gives its id.
        /// </summary>
        private static int Relaunched(int previous)
        {
            // Passing 0 accepts any server; Single then also asserts that exactly one is running.
            WaitFor(() => Servers().Any(p => p.Id != previous));
            return Servers().Single().Id;
        }

        private static void WaitForRCon()
        {
            // Retries checkPort until it has set the static rconConnection flag.
            WaitFor(() => { new RConClient().checkPort(); return RConClient.rconConnection; });
        }

        private static int LaunchServer()
        {
            new AppController().Launch();
            WaitFor(() => Servers().Length == 1);
            WaitForRCon();
            return Servers().Single().Id;
        }

        private static string Send(string command, string fromIp = "127.0.0.1")
        {
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                // Binding the local end chooses the address the monitor sees as the sender, which
                // its allowed-IP check then judges.
                socket.Bind(new IPEndPoint(IPAddress.Parse(fromIp), 0));
                socket.Connect("127.0.0.1", remotePort);
                socket.Send(Encoding.ASCII.GetBytes(command));
                byte[] reply = new byte[1024];
                // Only one Receive of up to 1024 bytes is taken as the reply.
                return Encoding.ASCII.GetString(reply, 0, socket.Receive(reply));
            }
        }

        [Fact]
        public void StartedServerAnswersRConAndTheAnswerIsLogged()
        {
            LaunchServer();
            // A command and its argument are separated by the character 1.
            new RConClient().ButteRcon("hotelalert" + (char)1 + "hello");
            Assert.Contains("emuServer Started.", Log());
            Assert.Contains("hotelalert: hello", Log());
        }

        [Fact]
        public void OverloadedServerIsRestarted()
        {
            // A limit of -1 makes any memory use count as overload.
            Configure("MEMmax=-1", "MEMtimer=2");
            int first = LaunchServer();
            RConClient.rconConnection = false;
            new Thread(new CPUusage().MonitorProcess) { IsBackground = true }.Start();
            // Raised before the next sample, a second later, so that one restart alone follows.
            WaitFor(() => { try { return Log().Contains("Overload timer reached!"); } catch (IOException) { return false; } });
            Config.MEMmax = int.MaxValue;
            Relaunched(first);
        }

        [Fact]
        public void RestartStopAndRconRestartAsTheMenuDoes()
        {
            int first = LaunchServer();
            Config.autoRestart = true;
            // With autoRestart on, killIt is expected to end in a new server process.
            new AppController().killIt();
            int second = Relaunched(first);

            Config.autoRestart = false;
            new AppController().killIt();
            Thread.Sleep(1000);
            // The second's wait shows that nothing restarts the server once autoRestart is off.
            Assert.False(AppController.isRunning());

            // Killing what does not run starts it again.
            new AppController().killIt();
            int third = Relaunched(second);
            Assert.True(Config.autoRestart);

            WaitForRCon();
            // An RCon shutdown is expected to end in a new server, a logged shutdown line and a
            // cleared RestartInProgress flag.
            new RConClient().RconShutdown();
            Relaunched(third);
            Assert.Contains("shutdown: ", Log());
            Assert.False(Program.RestartInProgress);
        }

        [Fact]
        public void RemoteCommandsComeOnlyFromAllowedIps()
        {
            LaunchServer();
            // The listener runs on a background thread so it does not keep the test process alive.
            new Thread(new RConServer().StartListening) { IsBackground = true }.Start();
            // Connections fail until the listener binds, so a SocketException means retry; the
            // reply is the command, the character 1, then the usage fields.
            WaitFor(() => { try { return Send("getusage" + (char)1) == "usage" + (char)1 + "0 0 True"; } catch (SocketException) { return false; } });
            // The same command from another loopback address is refused.
            Assert.Equal("Access denied!", Send("getusage" + (char)1, "127.0.0.2"));

            Assert.Equal("stop" + (char)1 + "Stop command executed.", Send("stop" + (char)1));
            WaitFor(() => !AppController.isRunning());
            // Stop, unlike restart, must leave the server down.
            Thread.Sleep(1000);
            Assert.False(AppController.isRunning());

            Assert.Equal("restart" + (char)1 + "Shutdown command executed.", Send("restart" + (char)1));
            // The earlier server was stopped, so any running process counts.
            int restarted = Relaunched(0);
            RConClient.rconConnection = false;
            Assert.Equal("harestart" + (char)1 + "Shutdown command executed.", Send("harestart" + (char)1));
            Relaunched(restarted);
        }

        [Fact]
        public void SchedulerOpensAtOpeningTimeAndClosesAtClosingTime()
        {
            DateTime now = DateTime.Now;
            // Opening is five seconds and closing 25 seconds from now, so the waits of 15 and 25
            // seconds below cover each change.
            Configure("AutoOpenClose=true", "OpeningTime=" + now.AddSeconds(5).ToString("HH:mm:ss"), "ClosingTime=" + now.AddSeconds(25).ToString("HH:mm:ss"), "ClosingHaTimer=0");
            new TimedStartStop().timerCheck();
            WaitFor(() => AppController.isRunning(), 15);
            Assert.Contains("We are open", Log());
            WaitFor(() => !AppController.isRunning(), 25);
            Assert.Contains("We are closed", Log());
            Assert.Contains("shutdown: ", Log());
        }

        [Fact]
        public void ConfigSkipsCommentsFillsPlaceholdersAndMatchesStartWithWindowsExactly()
        {
            // Read, the first would repeat a key and the second has no value: both throw.
            Configure(" EmuName=other ##", "no equals sign", "RconHotelAlertMessage=In {seconds} s", "ClosingHaMessage={ClosingHaTimer} {OpeningTime}-{ClosingTime}", "StartWithWindows=true");
            // Unchanged, because the line with a leading space and '##' is not taken as EmuName.
            Assert.Equal("emuServer", Config.emuName);
            Assert.Equal("In 0 s", Config.RconHotelAlertMessage);
            // The placeholders are filled from the shipped values of ClosingHaTimer, OpeningTime
            // and ClosingTime.
            Assert.Equal("60 08:00-23:00", Config.ClosingHaMessage);
            RegistryKey run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            Assert.Equal(Config.StartUpPath + "emuMonitor.exe", run.GetValue("emuMonitor"));

            // The value is compared case-sensitively, so 'True' counts as off and removes the Run
            // entry.
            Configure("StartWithWindows=True");
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").GetValue("emuMonitor"));
        }

        [Fact]
        public void IsOpenInsideTheDayWindowAndOnBothSidesOfAnOvernightOne()
        {
            DateTime now = DateTime.Now;
            Config.OpeningTime = now.AddMinutes(-1).ToString("HH:mm:ss");
            Config.ClosingTime = now.AddMinutes(1).ToString("HH:mm:ss");
            // Opening before now and closing after it puts now inside the window.
            Assert.True(TimedStartStop.isOPen());
            Config.OpeningTime = now.AddMinutes(1).ToString("HH:mm:ss");
            Config.ClosingTime = now.AddMinutes(2).ToString("HH:mm:ss");
            // Both times still ahead means not yet open.
            Assert.False(TimedStartStop.isOPen());
            Config.OpeningTime = now.AddMinutes(-1).ToString("HH:mm:ss");
            Config.ClosingTime = now.AddMinutes(-2).ToString("HH:mm:ss");
            // A closing time before the opening time makes the window run overnight; now is past
            // the opening, so it is open.
            Assert.True(TimedStartStop.isOPen());
            // Overnight, before the closing time.
            Config.OpeningTime = now.AddMinutes(2).ToString("HH:mm:ss");
            Config.ClosingTime = now.AddMinutes(1).ToString("HH:mm:ss");
            Assert.True(TimedStartStop.isOPen());
        }
    }
}
