/*
 * Writes short text to fixed places on the console screen and can also append it to the daily log
 * file. writeIt serialises all writes through one lock because cursor position and colours are
 * console state that several threads change. Location 7 is a scrolling log area that advances
 * consoleCurrentLine and shifts its rows up once the last row is used.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace emuMonitor
{
    internal class ConsoleWriter
    {

        public List<object> OutputList = new List<object>();
        /// <summary>
        /// Next row of the log area; Program.BuildScreen writes rows 6 and 7, and row 20 is the
        /// last row written.
        /// </summary>
        public static int consoleCurrentLine = 6;
        public static bool writting = false;

        private static readonly object obj = new object();

        /// <summary>
        /// Writes lineLenght - 1 spaces, at least one since the body runs before the test, then
        /// returns the cursor to the start: 40 gives 39 spaces.
        /// </summary>
        public static void clearLine(int lineLenght, int left, int top)
        {
            Console.CursorLeft = left;
            Console.CursorTop = top;
            var count = 1;
            do
            {
                Console.Write(" ");
                count++;
            } while (count < lineLenght);
            Console.CursorLeft = left;
            Console.CursorTop = top;
        }

        public static void writeIt(string text, int location = 7, ConsoleColor color = ConsoleColor.White, bool log = true)
        {
                lock (obj)
                {
                    DowriteIt(text, location, color, log);
                }
        }

        public static void DowriteIt(string text, int location = 7, ConsoleColor color = ConsoleColor.White, bool log = true)
        {
            Console.BackgroundColor = ConsoleColor.DarkBlue;

            // Locations 2, 3, 5 and 6 are the value cells of the monitor box rows, 18 columns past
            // the labels; 1 is the menu's last inner row and 4 the first row inside the monitor
            // box. Any other value writes wherever the cursor is.
            switch (location)
            {
                case 1:
                    Console.CursorLeft = Program.mainLineLeft;
                    Console.CursorTop = Program.mainLineTop;
                    break;
                case 2:
                    Console.CursorLeft = Program.CPULineLeft + 18;
                    Console.CursorTop = Program.CPULineTop + 2;
                    break;
                case 3:
                    Console.CursorLeft = Program.CPULineLeft + 18;
                    Console.CursorTop = Program.CPULineTop + 3;
                    break;
                case 4:
                    Console.CursorLeft = Program.CPULineLeft;
                    Console.CursorTop = Program.CPULineTop;
                    break;
                case 5:
                    Console.CursorLeft = Program.CPULineLeft + 18;
                    Console.CursorTop = Program.CPULineTop + 4;
                    break;
                case 6:
                    Console.CursorLeft = Program.CPULineLeft + 18;
                    Console.CursorTop = Program.CPULineTop + 5;
                    break;
                case 7:
                    if (consoleCurrentLine >= 21)
                    {
                        scrollConsole();
                    }
                    else
                    {
                        Console.CursorLeft = 3;
                        Console.CursorTop = consoleCurrentLine;
                        consoleCurrentLine++;
                    }
                    break;
                case 8:
                    clearLine(40, 2, consoleCurrentLine);
                    consoleCurrentLine++;
                    break;

            }
            Console.ForegroundColor = color;
            // Screen text is cut to the 45 columns of the log area; the log file still gets the
            // full text.
            Console.Write(text.Substring(0, Math.Min(45, text.Length)));
            if (log)
            {
                var file = new logFile();
                file.logIt(text);
            }
            if (consoleCurrentLine >= 21)
            {
                scrollConsole();
            }
            writting = false;
        }

        public static void scrollConsole()
        {
            // Moves rows 9 to 20 of columns 3 to 47 up onto rows 8 to 19, blanking row 20. Rows 6
            // and 7 stay, and each later line is written on row 20 and then scrolled away.
            Console.MoveBufferArea(3, 9, 45, 12, 3, 8);
            Console.CursorTop = 20;
            Console.CursorLeft = 3;
            consoleCurrentLine = 20;
        }
    }
}
