/* Stand-in for the Windows API's dwmapi.dll, for running ChatAsst on a system that has none
 * (Mono on Linux). Built as libdwmapi.so beside ChatAsst.exe. There is no desktop window
 * manager behind it: both calls answer S_OK. */
int DwmSetWindowAttribute(void *hwnd, int attribute, int *value, int size) { return 0; }
int DwmExtendFrameIntoClientArea(void *hwnd, void *margins) { return 0; }
