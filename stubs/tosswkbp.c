/* Stand-in for tosswkbp.dll, the tablet maker's native screen module, which can't be had.
   GetMainScreen and GetSubScreen fill r with the rectangle of the primary monitor and of the
   first other monitor, in device pixels, and return nonzero, or 0 when there is no such monitor. */
#include <windows.h>

typedef struct { RECT *r; BOOL primary; BOOL found; } Search;

static BOOL CALLBACK FindScreen(HMONITOR monitor, HDC dc, LPRECT clip, LPARAM data)
{
    Search *s = (Search *)data;
    MONITORINFO info;
    info.cbSize = sizeof info;
    if (GetMonitorInfoW(monitor, &info) && !(info.dwFlags & MONITORINFOF_PRIMARY) == !s->primary) {
        *s->r = info.rcMonitor;
        s->found = TRUE;
        return FALSE;
    }
    return TRUE;
}

static int GetScreen(RECT *r, BOOL primary)
{
    Search s = { r, primary, FALSE };
    EnumDisplayMonitors(NULL, NULL, FindScreen, (LPARAM)&s);
    return s.found;
}

int WINAPI GetMainScreen(RECT *r)
{
    return GetScreen(r, TRUE);
}

int WINAPI GetSubScreen(RECT *r)
{
    return GetScreen(r, FALSE);
}
