/* Stand-in for the Windows API's user32.dll, for running ChatAsst on a system that has none
 * (Mono on Linux). Built as libuser32.so beside ChatAsst.exe. It holds only the calls that the
 * program makes; there is no window manager behind it: each call answers success, and
 * SetWindowLong keeps the value that GetWindowLong reads back. */
#include <stdint.h>

typedef struct { void *hwnd; int index; int value; } window_long;
static window_long longs[256];
static int long_count;

static window_long *find_long(void *hwnd, int index, int add)
{
    for (int i = 0; i < long_count; i++)
        if (longs[i].hwnd == hwnd && longs[i].index == index)
            return &longs[i];
    if (!add || long_count == 256)
        return 0;
    longs[long_count] = (window_long){ hwnd, index, 0 };
    return &longs[long_count++];
}

int RegisterHotKey(void *hwnd, int id, int modifiers, int vk) { return 1; }
int UnregisterHotKey(void *hwnd, int id) { return 1; }
int SystemParametersInfo(unsigned action, unsigned param, void *pv, unsigned winIni) { return 1; }
int ReleaseCapture(void) { return 1; }
int SendMessage(void *hwnd, int msg, int wParam, int lParam) { return 1; }
int PostMessage(void *hwnd, int msg, void *wParam, void *lParam) { return 1; }
int IsIconic(void *hwnd) { return 0; }
int ShowWindowAsync(void *hwnd, int cmdShow) { return 1; }
int SetForegroundWindow(void *hwnd) { return 1; }

/* Registered messages lie in 0xC000..0xFFFF; the same name always gives the same id. */
unsigned RegisterWindowMessage(const char *name)
{
    uint32_t hash = 2166136261u;
    while (*name)
        hash = (hash ^ (unsigned char)*name++) * 16777619u;
    return 0xC000 + hash % 0x4000;
}

int GetWindowLong(void *hwnd, int index)
{
    window_long *entry = find_long(hwnd, index, 0);
    return entry ? entry->value : 0;
}

int SetWindowLong(void *hwnd, int index, int value)
{
    window_long *entry = find_long(hwnd, index, 1);
    int previous = entry ? entry->value : 0;
    if (entry)
        entry->value = value;
    return previous;
}
