/* Stand-in for melvivik.dll, the tablet maker's native string module, which can't be had.
   MUILoadString gives the English text of the ids that BraneFen loads (numbers as in
   src/MELVIVIK/MUI.cs) and behaves as Windows' LoadString does. */
#include <windows.h>

static const struct { int id; const WCHAR *text; } strings[] = {
    { 6018, L"Easy menu" },                 /* IDS_PROP_EASY_MENU */
    { 6020, L"Enlarge title bar buttons" }, /* IDS_PROP_TITLEBAR_BTN */
    { 6021, L"OK" },                        /* IDS_TOSWNDCTL_OK */
    { 6022, L"Cancel" },                    /* IDS_TOSWNDCTL_CANCEL */
    { 6023, L"Apply" },                     /* IDS_TOSWNDCTL_APPLY */
    { 6025, L"On" },                        /* IDS_TOSWNDCTL_ON */
    { 6026, L"Off" },                       /* IDS_TOSWNDCTL_OFF */
    { 6028, L"Window Control Settings" },   /* IDS_PROP_TITLE_RIGEL */
    { 6029, L"Lock icon" },                 /* IDS_PROP_LOCKICON */
    { 6030, L"en-US" },                     /* IDS_TOSWNDCTL_MUI_IDENTIFY: the help folder */
};

/* Copies the string of id into buffer, cut to fit length characters with its NUL, and returns
   the number of characters copied without the NUL; an unknown id gives "" and 0. */
int WINAPI MUILoadString(int id, LPWSTR buffer, int length)
{
    int i, n = 0;
    if (length <= 0)
        return 0;
    for (i = 0; i < sizeof strings / sizeof strings[0]; i++)
        if (strings[i].id == id)
            for (; n < length - 1 && strings[i].text[n]; n++)
                buffer[n] = strings[i].text[n];
    buffer[n] = 0;
    return n;
}
