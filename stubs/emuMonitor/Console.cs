// Stand-in for the Windows console that emuMonitor draws on: mono's terminal driver throws on
// setting BufferHeight and on MoveBufferArea, and a terminal cannot hand back what it shows, so
// those two do nothing. Enter reads as on Windows. Everything else goes to System.Console.
using System;

namespace emuMonitor
{
    internal static class Console
    {
        public static ConsoleColor BackgroundColor { get { return System.Console.BackgroundColor; } set { System.Console.BackgroundColor = value; } }
        public static ConsoleColor ForegroundColor { get { return System.Console.ForegroundColor; } set { System.Console.ForegroundColor = value; } }
        public static int CursorLeft { get { return System.Console.CursorLeft; } set { System.Console.CursorLeft = value; } }
        public static int CursorTop { get { return System.Console.CursorTop; } set { System.Console.CursorTop = value; } }
        public static bool CursorVisible { set { System.Console.CursorVisible = value; } }
        public static string Title { set { System.Console.Title = value; } }
        public static int WindowHeight { get { return System.Console.WindowHeight; } }
        public static int WindowWidth { get { return System.Console.WindowWidth; } }
        public static int BufferHeight { set { } }

        public static void MoveBufferArea(int sourceLeft, int sourceTop, int width, int height, int targetLeft, int targetTop) { }

        public static void Clear()
        {
            System.Console.Clear();
        }

        public static void SetWindowPosition(int left, int top)
        {
            System.Console.SetWindowPosition(left, top);
        }

        /// <summary>
        /// Enter reads as '\r', as in a Windows console; mono's terminal driver gives '\n'.
        /// </summary>
        public static ConsoleKeyInfo ReadKey(bool intercept)
        {
            ConsoleKeyInfo key = System.Console.ReadKey(intercept);
            return key.Key == ConsoleKey.Enter ? new ConsoleKeyInfo('\r', ConsoleKey.Enter, false, false, false) : key;
        }

        public static void Write(string text)
        {
            System.Console.Write(text);
        }

        public static void WriteLine(string text)
        {
            System.Console.WriteLine(text);
        }
    }
}
