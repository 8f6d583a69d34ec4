/* Stand-in for Windows' user32.dll under Mono: AnimateWindow does nothing and reports success.
   Built as <program folder>/libuser32.dll.so:  gcc -shared -fPIC -o libuser32.dll.so stubs/user32.c */
int AnimateWindow(void *hwnd, int time, int flags) { return 1; }
