/* Stand-in for the Windows API's user32.dll, for running ChatAsst on a system that has none
 * (Mono on Linux). Built as libuser32.so beside ChatAsst.exe. It holds only the calls that the
 * program makes; there is no window manager behind it: each call answers success, SetWindowLong
 * keeps the value that GetWindowLong reads back, and SystemParametersInfo keeps the non-client
 * metrics, refusing a NONCLIENTMETRICSW of another size as Windows does. */
#include <stdint.h>

typedef struct { void *hwnd; int index; int value; } window_long;
static window_long longs[256];
static int long_count;

typedef struct {
    int32_t height, width, escapement, orientation, weight;
    uint8_t italic, underline, strike_out, char_set, out_precision, clip_precision, quality, pitch_and_family;
    uint16_t face_name[32];
} log_font;

typedef struct {
    uint32_t size;
    int32_t border_width, scroll_width, scroll_height, caption_width, caption_height;
    log_font caption_font;
    int32_t small_caption_width, small_caption_height;
    log_font small_caption_font;
    int32_t menu_width, menu_height;
    log_font menu_font, status_font, message_font;
    int32_t padded_border_width;
} non_client_metrics;

#define SPI_GETNONCLIENTMETRICS 0x29
#define SPI_SETNONCLIENTMETRICS 0x2A
#define SYSTEM_FONT { -12, 0, 0, 0, 400 }
static non_client_metrics metrics = { sizeof(non_client_metrics), 1, 17, 17, 22, 22, SYSTEM_FONT, 22, 22,
    SYSTEM_FONT, 19, 19, SYSTEM_FONT, SYSTEM_FONT, SYSTEM_FONT, 0 };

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

int SystemParametersInfo(unsigned action, unsigned param, void *pv, unsigned winIni)
{
    non_client_metrics *given = pv;
    if (action != SPI_GETNONCLIENTMETRICS && action != SPI_SETNONCLIENTMETRICS)
        return 1;
    if (param != sizeof metrics || given->size != sizeof metrics)
        return 0;
    if (action == SPI_GETNONCLIENTMETRICS)
        *given = metrics;
    else
        metrics = *given;
    return 1;
}
