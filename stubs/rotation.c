/* Stand-in for the tablet's rotation utility: announces a rotation by posting the registered
   message "TOSWNDCTL_BeginRotation" to all top-level windows, with the wParam given as the first
   argument in hex, 80000001 when none is given. */
#include <windows.h>
#include <stdlib.h>

int main(int argc, char **argv)
{
    WPARAM wParam = strtoul(argc > 1 ? argv[1] : "80000001", NULL, 16);
    return !PostMessageA(HWND_BROADCAST, RegisterWindowMessageA("TOSWNDCTL_BeginRotation"), wParam, 0);
}
