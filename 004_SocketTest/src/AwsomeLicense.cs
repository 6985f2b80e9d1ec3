/*
 * Starts the license service: moves and enlarges the console window, starts logging, reads
 * settings from an INI file, opens the listening socket manager and attaches a LicenseRequester to
 * it. It then configures and initializes the database pool, and only after that begins accepting
 * connections. Next it blocks on console input and stops the logger when it leaves that loop. The
 * static fields hold the shared requester, database manager and configuration, which LicenseHolder
 * and LicenseRequester reach through this class.
 */
using System;
using System.Security.Cryptography;
using SocketTest.Packets;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using SharedPacketLib.Data_Format;
using ClientImplementation.ConnectionClasses;
using Database_Manager.Database;
using System.Runtime.InteropServices;
using ConnectionManager;

namespace SocketTest
{
    class AwsomeLicense
    {
        /// <summary>
        /// Flag for SetWindowPos that keeps the current window size, so only the position changes.
        /// </summary>
        private const int SWP_NOSIZE = 0x0001;
        [DllImport("kernel32.dll", ExactSpelling = true)]
        private static extern nint GetConsoleWindow();
        [DllImport("user32.dll")]
        public static extern nint SetWindowPos(nint hWnd, int hWndInsertAfter,
                 int x, int Y, int cx, int cy, int wFlags);
        public static DatabaseManager manager;
        private static ClientConnectionManager ipcon;
        private static SocketManager conManager;
        public static LicenseRequester licenseRequester;
        private static nint MyConsole = GetConsoleWindow();
        public static ConfigurationData Configuration { get; private set; }

        static void Main()       
        {
            InitializeLicenseSystem();
        }

        static void InitializeLicenseSystem() {

            IntPtr h2;
            // Places the console at screen position 100,100; the zero width and height are ignored
            // because of SWP_NOSIZE.
            h2 = SetWindowPos(MyConsole, 0, 100, 100, 0, 0, SWP_NOSIZE);

            Console.WindowHeight = Console.LargestWindowHeight - 20;
            Console.WindowWidth = Console.LargestWindowWidth - 20;

            Helpers.Out.startLogger();
            Configuration = new ConfigurationData("Settings/configuration.ini");
            conManager = new SocketManager();
            // A missing key throws KeyNotFoundException and a non-numeric value makes int.Parse
            // throw, so bad settings stop start-up here.
            conManager.init(int.Parse(Configuration.data["con.socket"]), int.Parse(Configuration.data["con.max_servers"]), int.Parse(Configuration.data["con.con_per_ip"]), new GamePacketParser(), true);
            licenseRequester = new LicenseRequester(conManager);
            manager = new DatabaseManager(uint.Parse(Configuration.data["db.pool.maxsize"]), int.Parse(Configuration.data["db.pool.minsize"]));
            manager.setServerDetails(Configuration.data["db.hostname"], uint.Parse(Configuration.data["db.port"]), Configuration.data["db.username"], Configuration.data["db.password"], Configuration.data["db.name"]);
            manager.init();
            // Accepting connections comes last, after the requester is subscribed and the database
            // is initialized, so the first license request can already be looked up.
            conManager.initializeConnectionRequests();

            while ((Console.ReadLine() ?? "exit") != "exit") ; //nothing, this is the main loop

            // Reached once "exit" is typed or console input ends, because a null from ReadLine
            // counts as "exit".
            Helpers.Out.stopLogger();
        }
    }
}
