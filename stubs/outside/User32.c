/* Stand-in for Windows' User32.DLL (libUser32.DLL.so beside DalroBex.exe under Mono): the two calls
   that MainForm makes to drag its window. No window manager moves windows here, so they do nothing. */
int ReleaseCapture(void) { return 1; }
int SendMessage(void *hwnd, unsigned int msg, int wparam, int lparam) { return 0; }
