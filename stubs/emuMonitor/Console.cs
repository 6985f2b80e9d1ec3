// Stand-in for the Windows console that emuMonitor draws on: mono's terminal driver throws on
// setting BufferHeight, so that does nothing, and on MoveBufferArea, so this keeps what it writes
// to move it itself. Enter reads as on Windows. Everything else goes to System.Console.
using System;
using System.Collections.Generic;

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

        /// <summary>
        /// The character and colours written to each cell, by column and row, since the last Clear.
        /// </summary>
        private static readonly Dictionary<(int left, int top), (char character, ConsoleColor background, ConsoleColor foreground)> cells =
            new Dictionary<(int left, int top), (char character, ConsoleColor background, ConsoleColor foreground)>();

        /// <summary>
        /// Moves the block to the target and fills the cells it leaves with spaces in the current
        /// colours, as on Windows; the cursor and colours are put back afterwards.
        /// </summary>
        public static void MoveBufferArea(int sourceLeft, int sourceTop, int width, int height, int targetLeft, int targetTop)
        {
            lock (cells)
            {
                int left = CursorLeft, top = CursorTop;
                ConsoleColor background = BackgroundColor, foreground = ForegroundColor;
                var blank = (character: ' ', background, foreground);
                var moved = new Dictionary<(int left, int top), (char character, ConsoleColor background, ConsoleColor foreground)>();
                for (int row = 0; row < height; row++)
                    for (int column = 0; column < width; column++)
                    {
                        var source = (sourceLeft + column, sourceTop + row);
                        moved[(targetLeft + column, targetTop + row)] = cells.TryGetValue(source, out var cell) ? cell : blank;
                        cells[source] = blank;
                    }
                foreach (var pair in moved)
                    cells[pair.Key] = pair.Value;
                for (int row = Math.Min(sourceTop, targetTop); row < Math.Max(sourceTop, targetTop) + height; row++)
                {
                    System.Console.CursorTop = row;
                    System.Console.CursorLeft = Math.Min(sourceLeft, targetLeft);
                    for (int column = Math.Min(sourceLeft, targetLeft); column < Math.Max(sourceLeft, targetLeft) + width; column++)
                    {
                        var cell = cells.TryGetValue((column, row), out var kept) ? kept : blank;
                        System.Console.BackgroundColor = cell.background;
                        System.Console.ForegroundColor = cell.foreground;
                        System.Console.Write(cell.character);
                    }
                }
                BackgroundColor = background;
                ForegroundColor = foreground;
                CursorLeft = left;
                CursorTop = top;
            }
        }

        public static void Clear()
        {
            lock (cells)
                cells.Clear();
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
            Keep(text);
            System.Console.Write(text);
        }

        public static void WriteLine(string text)
        {
            Keep(text);
            System.Console.WriteLine(text);
        }

        private static void Keep(string text)
        {
            lock (cells)
            {
                int left = CursorLeft, top = CursorTop;
                foreach (char character in text)
                    cells[(left++, top)] = (character, BackgroundColor, ForegroundColor);
            }
        }
    }
}
