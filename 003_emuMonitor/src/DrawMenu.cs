/*
 * Draws the static parts of the console layout with box-drawing characters: bordered boxes, a
 * numbered menu, the logo rows and a footer line. Each method moves the cursor and sets colours on
 * the shared console and leaves them changed for whatever is written next.
 */
#region

using System;

#endregion

namespace emuMonitor
{
    public class DrawMenu
    {
        /// <summary>
        /// The box covers rows top to top+height-1 and columns left to left+width-1; a height of 8
        /// gives a top border, six blank middle rows and a bottom border.
        /// </summary>
        public void DrawIt(int width, int height, string[] items, int top, int left)
        {
            Console.ForegroundColor = ConsoleColor.White;
            Console.BackgroundColor = ConsoleColor.DarkBlue;
            Console.CursorLeft = left;
            Console.CursorTop = top;
            Console.Write("┌");
            var cnt = 0;
            for (; cnt < width - 2; cnt++)
                Console.Write("─");
            Console.Write("┐");

            Console.CursorLeft = left;
            Console.CursorTop = top + 1;

            for (var i = 0; i < height - 2; i++)
            {
                Console.Write("│");
                for (cnt = 0; cnt < width - 2; cnt++)
                    Console.Write(" ");
                Console.Write("│");
                // Moving to the next row after each middle row leaves the cursor on the
                // bottom-border row when the loop ends.
                Console.CursorLeft = left;
                Console.CursorTop = top + i + 2;
            }

            Console.CursorLeft = left;

            Console.Write("└");
            for (cnt = 0; cnt < width - 2; cnt++)
                Console.Write("─");
            Console.Write("┘");
        }

        /// <summary>
        /// Numbers items from 1, so "( 1 ) Restart" pairs with the D1 key that Program.DoMenu
        /// handles; the final row is absolute height - 2, not an offset from top.
        /// </summary>
        public void menuItems(int width, int height, string[] items, int top, int left)
        {
            Console.CursorLeft = left;
            Console.CursorTop = top;
            var cnt = 1;
            foreach (var item in items)
            {
                Console.WriteLine("( " + cnt + " ) " + item);
                Console.CursorLeft = left;
                cnt++;
            }
            Console.CursorTop = height - 2;
        }

        public void drawLogo(int width, int height, string[] items, int top, int left)
        {
            Console.CursorLeft = left;
            Console.CursorTop = top;
            Console.BackgroundColor = ConsoleColor.Black;
            Console.ForegroundColor = ConsoleColor.Yellow;
            var cnt = 1;
            foreach (var item in items)
            {
                Console.WriteLine(item);
                Console.CursorLeft = left;
                cnt++;
            }
            Console.CursorTop = height - 2;
        }

        /// <summary>
        /// Writes WindowWidth spaces in the given background colour, starting at the current cursor
        /// position.
        /// </summary>
        public void drawLine(int top, ConsoleColor color)
        {
            Console.BackgroundColor = color;
            for (var i = 0; i < Console.WindowWidth; i++)
            {
                Console.Write(" ");
            }
        }
        public void drawThinLine(int top, ConsoleColor color)
        {
            Console.ForegroundColor = color;
            Console.BackgroundColor = ConsoleColor.Black;
            Console.CursorLeft = 0;
            for (var i = 0; i < Console.WindowWidth; i++)
            {
                Console.Write("─");
            }
        }

        /// <summary>
        /// Draws a full-width line on the second-last window row, then writes the fixed text over
        /// it right-aligned, one column from the right edge.
        /// </summary>
        public void byQuareto()
        {
            var text = " By : Quareto (2013)";
            var top = Console.WindowHeight - 2;
            Console.CursorTop = top;
            drawThinLine(top, ConsoleColor.DarkBlue);
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.CursorTop = top;
            Console.CursorLeft = Console.WindowWidth - (text.Length + 1);
            Console.Write(text);
            Console.ForegroundColor = ConsoleColor.White;
        }
    }
}
