/* Stand-in for the Windows libraries that src/app.cs calls through DllImport: user32.dll (window title, show state,
 * cursors, desktop wallpaper) and U3DWindowEventsControl.dll (the game's helper that hooks the Unity player window).
 * There is no window here: the library keeps the state those calls set and answers from it.
 * Built by Win32.targets into one shared library that is placed under the names the .NET runtime probes on Linux. */
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef void (*fullscreen_callback)(void);
typedef void (*log_callback)(const char *);

#define WINDOW_HANDLE ((void *)0x1000)
#define DEFAULT_CURSOR ((void *)0x10003)
#define SW_HIDE 0

static char window_title[512];
static int window_titled;              /* the player names its window after the product, unknown here: the first title looked for is taken */
static int window_visible = 1;
static void *current_cursor = DEFAULT_CURSOR;
static void *hooked_cursor = DEFAULT_CURSOR;
static uintptr_t next_cursor = 0x20000;
static char wallpaper[1024];
static fullscreen_callback on_fullscreen;
static log_callback on_log;
static int intercepting;

/* user32.dll */

void *LoadCursorFromFile(const char *filename)
{
    if (filename == NULL || access(filename, R_OK) != 0)
        return NULL;
    return (void *)next_cursor++;
}

void *FindWindow(const char *class_name, const char *window_name)
{
    (void)class_name;
    if (window_name == NULL)
        return WINDOW_HANDLE;
    if (!window_titled) {
        strncpy(window_title, window_name, sizeof window_title - 1);
        window_titled = 1;
    }
    return strcmp(window_title, window_name) == 0 ? WINDOW_HANDLE : NULL;
}

int SetWindowText(void *hwnd, const char *text)
{
    if (hwnd != WINDOW_HANDLE)
        return 0;
    strncpy(window_title, text ? text : "", sizeof window_title - 1);
    window_titled = 1;
    return 1;
}

void *GetForegroundWindow(void)
{
    return WINDOW_HANDLE;
}

int ShowWindow(void *hwnd, int cmd_show)
{
    int was_visible = window_visible;
    if (hwnd == WINDOW_HANDLE)
        window_visible = cmd_show != SW_HIDE;
    return was_visible;
}

void *SetCursor(void *cursor)
{
    void *previous = current_cursor;
    current_cursor = cursor;
    return previous;
}

void *GetCursor(void)
{
    return current_cursor;
}

int SystemParametersInfo(unsigned action, unsigned param, const char *pv_param, unsigned win_ini)
{
    (void)param; (void)win_ini;
    if (action == 20 && pv_param != NULL)      /* SPI_SETDESKWALLPAPER */
        strncpy(wallpaper, pv_param, sizeof wallpaper - 1);
    return 1;
}

/* U3DWindowEventsControl.dll */

void win32_proc_set_fullscreen_callback(fullscreen_callback callback)
{
    on_fullscreen = callback;
}

void win32_proc_set_log_callback(log_callback callback)
{
    on_log = callback;
}

int win32_proc_intercept_init(void)
{
    intercepting = 1;
    return 1;
}

void win32_proc_intercept_release(void)
{
    intercepting = 0;
    on_fullscreen = NULL;
    on_log = NULL;
}

void win32_proc_set_cursor(void *cursor)
{
    hooked_cursor = cursor;
}

void *win32_proc_get_cursor(void)
{
    return hooked_cursor;
}

void *win32_proc_get_default_cursor(void)
{
    return DEFAULT_CURSOR;
}
