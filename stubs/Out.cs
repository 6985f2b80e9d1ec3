// Stand-in for the outside Helpers library that the licence server was built against: coloured
// console lines, with SAVE_TO_FILE also appending the line to log.txt in the working directory.
using System;
using System.IO;

namespace Helpers
{
    public static class Out
    {
        public enum logFlags
        {
            OPTION_NONE,
            SAVE_TO_FILE
        }

        private static readonly object sync = new object();
        private static StreamWriter log;

        public static void startLogger()
        {
            lock (sync)
                log = new StreamWriter("log.txt", true) { AutoFlush = true };
        }

        public static void stopLogger()
        {
            lock (sync)
            {
                log?.Dispose();
                log = null;
            }
        }

        public static void writeSpecialLine(string text, logFlags flags, ConsoleColor background, ConsoleColor foreground, string header)
        {
            lock (sync)
            {
                System.Console.BackgroundColor = background;
                System.Console.ForegroundColor = foreground;
                System.Console.Write(header);
                System.Console.ResetColor();
                System.Console.WriteLine(text);
                if (flags == logFlags.SAVE_TO_FILE && log != null)
                    log.WriteLine(DateTime.Now + " " + header + text);
            }
        }

        public static void writeError(string text, logFlags flags = logFlags.OPTION_NONE)
        {
            writeSpecialLine(text, flags, ConsoleColor.Black, ConsoleColor.Red, "Error -> ");
        }

        public static void writeNotification(string text, logFlags flags = logFlags.OPTION_NONE)
        {
            writeSpecialLine(text, flags, ConsoleColor.Black, ConsoleColor.Green, "Notification -> ");
        }
    }
}

// Named by usings of the licence server (PingChecker, AbstractNoDataPacket); nothing of them is used.
namespace Helpers.Network
{
}

namespace SharedPacketLib.DataPackets.Helpers
{
}
