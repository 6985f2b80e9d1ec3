/* Stand-in for the Windows calls the licence server makes while it loads: kernel32's
   GetConsoleWindow and user32's SetWindowPos. There is no console window to move here. */
void *GetConsoleWindow(void)
{
    return 0;
}

void *SetWindowPos(void *window, int insertAfter, int x, int y, int cx, int cy, int flags)
{
    return 0;
}
