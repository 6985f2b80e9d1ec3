// Stand-in for the Windows console window of the licence server: mono's terminal driver throws on
// setting WindowHeight or WindowWidth, so those two setters do nothing; the rest goes to
// System.Console.
namespace SocketTest
{
    static class Console
    {
        public static int LargestWindowHeight { get { return System.Console.LargestWindowHeight; } }
        public static int LargestWindowWidth { get { return System.Console.LargestWindowWidth; } }
        public static int WindowHeight { get { return System.Console.WindowHeight; } set { } }
        public static int WindowWidth { get { return System.Console.WindowWidth; } set { } }

        public static string ReadLine()
        {
            return System.Console.ReadLine();
        }
    }
}
