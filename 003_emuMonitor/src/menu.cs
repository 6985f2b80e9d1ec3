/*
 * Declares an empty Menu class with only a parameterless constructor.
 */
namespace emuMonitor
{
    internal class Menu
    {
        public Menu()
        {
        }
    }
}
