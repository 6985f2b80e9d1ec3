/*
 * Entry point: loads the configuration and draws the screen. If the emulator executable exists in
 * the program folder, it starts the RCon listener and either starts the emulator at once or uses
 * the TimedStartStop checker thread. It then blocks in a keyboard menu whose actions set
 * Config.autoRestart before killing or shutting down the emulator, and that flag decides whether
 * AppController relaunches it. The static layout fields hold the screen coordinates that
 * ConsoleWriter uses, and RestartInProgress and rconConnection are flags shared with the monitor
 * and RCon threads.
 */
#region

using System;
using System.IO;
using System.Threading;

#endregion

namespace emuMonitor
{
    class Program
    {
        public static string[] items = new[] {"Restart", "RCon Restart", "Stop", "Reload Config", "Exit"};
        public static string[] monitorItems = new[] {"CPU Usage : ", "Mem Usage : ", "CPU error count : ", "Mem error count : "};
        public static string[] logo = new[]
        {
            " _____              _____         _ _           ", 
            "|   __|_____ _ _   |     |___ ___|_| |_ ___ ___ ", 
            "|   __|     | | |  | | | | . |   | |  _| . |  _|", 
            "|_____|_|_|_|___|  |_|_|_|___|_|_|_|_| |___|_|  ", 
            "                                                "
        };
        
        public static int cnt = items.Length;
        public static int CPUBoxWidth = 28;
        public static int CPUBoxHeight = 8;
        public static int CPUBoxTop = 5;
        /// <summary>
        /// Computed once from the window width at type initialisation: an 80-column window gives
        /// 51, which puts monitor values at column 52 + 18 = 70.
        /// </summary>
        public static int CPUBoxLeft = Console.WindowWidth - 29;
        public static int CPULineLeft = CPUBoxLeft + 1;
        public static int CPULineTop = CPUBoxTop + 1;

        public static int width = 28;
        public static int height = 8;
        public static int mainBoxTop = 14;
        public static int mainBoxLeft = Console.WindowWidth - 29;
        public static int mainLineLeft = mainBoxLeft + 1;
        /// <summary>
        /// 14 + 8 - 2 = 20, the last inner row of the menu box.
        /// </summary>
        public static int mainLineTop = mainBoxTop + height - 2;         

        public static int consLock = 0;
        public static string StartUpPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string appName = "emuMonitor.exe";
        public static bool rconConnection = false;
        public static int reset = 0;

        /// <summary>
        /// RConClient.RconShutdown sets this for the length of a graceful shutdown, and it and
        /// killIt clear it; while it is set, overload triggers and the RCon menu command are held
        /// back.
        /// </summary>
        public static bool RestartInProgress = false;

        private static void Main(string[] args)
        {
            var cfg = new Config();
            // The configuration must be loaded before BuildScreen, which reads Config.emuName.
            cfg.getConfig();
            BuildScreen();
            

            // Looked for where Launch starts it, whatever the working directory.
            if (File.Exists(StartUpPath + Config.emuName))
            {
                var RCS = new RConServer();
                var RconListener = new Thread(RCS.StartListening);
                RconListener.Start();
                if (Config.AutoOpenClose)
                {
                    // With timed opening, StartEmu runs here only when TimedStartStop.isOPen
                    // returns true, while the checker thread is started either way.
                    if (TimedStartStop.isOPen())
                        StartEmu();
                    var startStop = new TimedStartStop();
                    var TimeChecker = new Thread(startStop.timerCheck);
                    TimeChecker.Start();
                }
                else
                    StartEmu();
            }
            else
            {
                ConsoleWriter.writeIt(Config.emuName + " not found.", 7, ConsoleColor.White, true);
                ConsoleWriter.writeIt("Check your configuration file.", 7, ConsoleColor.White, true);
                ConsoleWriter.writeIt("Press enter to exit......", 7, ConsoleColor.White, true);
            }


            // Blocks until Enter is pressed or option 5 exits the process.
            DoMenu();
        }

        /// <summary>
        /// Starts the monitor thread before launching the emulator. It then blocks the caller for
        /// 10 seconds, so the RCon port probe runs on its own thread only after the emulator has
        /// had that time to start.
        /// </summary>
        public static void StartEmu()
        {
            var CPUu = new CPUusage();
            var CPUt = new Thread(CPUu.MonitorProcess);
            CPUt.Start();
            var app = new AppController();
            app.Launch();
            Thread.Sleep(10000);
            var rccheck = new RConClient();
            var rccheckThread = new Thread(rccheck.checkPort);
            rccheckThread.Start();
        }

        private static void BuildScreen()
        {
            Console.CursorVisible = false;
            Console.BackgroundColor = ConsoleColor.Black;
            Console.Clear();
            // With the buffer no taller than the window there is no scrollback, so the log area
            // scrolls through ConsoleWriter.scrollConsole instead.
            Console.BufferHeight = Console.WindowHeight;
            Console.Title = "emuMonitor v1.4";


            var menuMain = new DrawMenu();
            menuMain.DrawIt(width, height, items, mainBoxTop, mainBoxLeft);
            menuMain.DrawIt(CPUBoxWidth, CPUBoxHeight, monitorItems, CPUBoxTop, CPUBoxLeft);
            menuMain.menuItems(width, height, items, mainBoxTop + 1, mainBoxLeft + 1);
            // Draws the log box: in an 80-column window it is 80 - 28 - 3 = 49 wide and spans rows
            // 5 to 21, so its inner rows 6 to 20 match ConsoleWriter's log rows.
            menuMain.DrawIt(Console.WindowWidth - width - 3, 17, items, 5, 1);
            menuMain.drawLogo(30, 6, logo, 0, 1);
            menuMain.byQuareto();
            ConsoleWriter.writeIt("Monitoring usage...", 4, ConsoleColor.Yellow, false);
            // The header goes on row 6, and location 8 plus the increment below start the log at
            // row 8, outside the rows that scroll.
            ConsoleWriter.consoleCurrentLine = 6;
            ConsoleWriter.writeIt("Monitoring : " + Config.emuName.Replace(".exe", ""), 8, ConsoleColor.Yellow, true);
            ConsoleWriter.consoleCurrentLine++;
            Console.CursorLeft = CPULineLeft;
            Console.CursorTop = CPULineTop + 2;
            foreach (var item in monitorItems)
            {
                Console.WriteLine(item);
                Console.CursorLeft = CPULineLeft;
            }
        }

        private static void DoMenu()
        {
            short selected = 1;
            ConsoleKeyInfo menuChoice;
            do
            {
                // Keys are read without echo and matched by ConsoleKey name, so only the top-row
                // digit keys D1 to D5 act.
                menuChoice = Console.ReadKey(true);

                if (menuChoice.Key.ToString() == "D1")
                {
                    selected = 1;
                    ConsoleWriter.writeIt(items[selected - 1] + " Command executed", 7, ConsoleColor.Red, true);
                    Config.autoRestart = true;
                    var app = new AppController();
                    // With autoRestart true, the Exited handler relaunches after the kill, which
                    // turns this into a restart.
                    Config.autoRestart = true;
                    app.killIt();
                    RestartInProgress = false;
                    continue;
                }

                if (menuChoice.Key.ToString() == "D2")
                {
                    if (rconConnection)
                    {
                        if (!RestartInProgress)
                        {
                            Config.autoRestart = true;
                            var rc = new RConClient();
                            ThreadStart subStarter = rc.RconShutdown;
                            var thread = new Thread(subStarter);
                            thread.Start();
                        }
                        else
                        {
                            ConsoleWriter.writeIt("Please wait.", 7, ConsoleColor.Red, false);
                        }
                    }
                    else
                    {
                        ConsoleWriter.writeIt("RCon is not available", 7, ConsoleColor.Red, false);
                    }
                    continue;
                }

                if (menuChoice.Key.ToString() == "D3")
                {
                    selected = 3;
                    ConsoleWriter.writeIt(items[selected - 1] + " Command executed", 7, ConsoleColor.Red, true);
                    Config.autoRestart = true;
                    var app = new AppController();
                    // Set false just before the kill so the Exited handler does not relaunch; if
                    // the emulator is not running, killIt sets it back to true and starts it.
                    Config.autoRestart = false;
                    app.killIt();
                    RestartInProgress = false;
                    continue;
                }

                if (menuChoice.Key.ToString() == "D4")
                {
                    ConsoleWriter.writeIt("Reloading Config", 7, ConsoleColor.White, true);
                    var cfg = new Config();
                    cfg.getConfig();
                }

                if (menuChoice.Key.ToString() == "D5")
                {
                    selected = 5;
                    var file = new logFile();
                    file.logIt(items[selected - 1] + " Command executed");
                    Environment.Exit(0);
                }
            } while (menuChoice.KeyChar != '\r');
        }
    }
}
