/*
 * Stand-in for Windows' user32 and comctl32, for machines without Windows: not the real
 * libraries. It keeps the raw input devices and window subclasses that the caller registers, and
 * plays one keyboard: StandInPressKey sends a key's WM_INPUT down and up to a registered window's
 * subclass procedure, as Windows would. The structs follow the native definitions.
 *
 * Built as user32.dll.so, with comctl32.dll.so a link to the same file, so that both names load
 * one library and share its state (the tests' project builds both beside the test assembly).
 */
#include <stdint.h>
#include <string.h>

typedef uint16_t USHORT;
typedef uint32_t UINT, DWORD, ULONG;
typedef int32_t BOOL;
typedef void *HANDLE, *HWND, *HRAWINPUT;
typedef uintptr_t WPARAM, UINT_PTR, DWORD_PTR;
typedef intptr_t LPARAM, LRESULT;

typedef struct { USHORT usUsagePage, usUsage; DWORD dwFlags; HWND hwndTarget; } RAWINPUTDEVICE;
typedef struct { DWORD dwType, dwSize; HANDLE hDevice; WPARAM wParam; } RAWINPUTHEADER;
typedef struct { USHORT MakeCode, Flags, Reserved, VKey; UINT Message; ULONG ExtraInformation; } RAWKEYBOARD;
typedef struct { RAWINPUTHEADER header; RAWKEYBOARD keyboard; } RAWINPUT;
typedef LRESULT (*SUBCLASSPROC)(HWND, UINT, WPARAM, LPARAM, UINT_PTR, DWORD_PTR);

#define RID_INPUT 0x10000003
#define RIM_TYPEKEYBOARD 1
#define RI_KEY_BREAK 1
#define WM_INPUT 0x00FF
#define WM_KEYDOWN 0x0100
#define WM_KEYUP 0x0101
#define MAX_ENTRIES 16

static RAWINPUTDEVICE devices[MAX_ENTRIES];
static int device_count;

static struct { HWND hWnd; SUBCLASSPROC proc; UINT_PTR id; DWORD_PTR ref; } subclasses[MAX_ENTRIES];
static int subclass_count;

/* The input being delivered: its address is the HRAWINPUT handed in lParam. */
static RAWINPUT current;

BOOL RegisterRawInputDevices(const RAWINPUTDEVICE *pRawInputDevices, UINT uiNumDevices, UINT cbSize)
{
    if (cbSize != sizeof(RAWINPUTDEVICE) || pRawInputDevices == NULL || device_count + uiNumDevices > MAX_ENTRIES)
        return 0;
    memcpy(devices + device_count, pRawInputDevices, uiNumDevices * sizeof(RAWINPUTDEVICE));
    device_count += uiNumDevices;
    return 1;
}

UINT GetRawInputData(HRAWINPUT hRawInput, UINT uiCommand, void *pData, UINT *pcbSize, UINT cbSizeHeader)
{
    if (cbSizeHeader != sizeof(RAWINPUTHEADER) || uiCommand != RID_INPUT || hRawInput != &current || pcbSize == NULL)
        return (UINT)-1;
    if (pData == NULL)
    {
        *pcbSize = sizeof(RAWINPUT);
        return 0;
    }
    if (*pcbSize < sizeof(RAWINPUT))
        return (UINT)-1;
    memcpy(pData, &current, sizeof(RAWINPUT));
    return sizeof(RAWINPUT);
}

BOOL SetWindowSubclass(HWND hWnd, SUBCLASSPROC pfnSubclass, UINT_PTR uIdSubclass, DWORD_PTR dwRefData)
{
    int i = 0;
    while (i < subclass_count && subclasses[i].hWnd != hWnd)
        i++;
    if (i == MAX_ENTRIES || pfnSubclass == NULL)
        return 0;
    if (i == subclass_count)
        subclass_count++;
    subclasses[i].hWnd = hWnd;
    subclasses[i].proc = pfnSubclass;
    subclasses[i].id = uIdSubclass;
    subclasses[i].ref = dwRefData;
    return 1;
}

LRESULT DefSubclassProc(HWND hWnd, UINT uMsg, WPARAM wParam, LPARAM lParam)
{
    return 0;
}

/* The stand-in's keyboard: presses and releases VKey for a window that a keyboard (usage page 1,
 * usage 6) was registered for and that has a subclass procedure. */
BOOL StandInPressKey(HWND hWnd, USHORT VKey)
{
    int d = 0, s = 0;
    while (d < device_count && !(devices[d].hwndTarget == hWnd && devices[d].usUsagePage == 1 && devices[d].usUsage == 6))
        d++;
    while (s < subclass_count && subclasses[s].hWnd != hWnd)
        s++;
    if (d == device_count || s == subclass_count)
        return 0;
    for (int up = 0; up < 2; up++)
    {
        memset(&current, 0, sizeof current);
        current.header.dwType = RIM_TYPEKEYBOARD;
        current.header.dwSize = sizeof(RAWINPUT);
        current.header.hDevice = &devices[d];
        current.keyboard.VKey = VKey;
        current.keyboard.Flags = up ? RI_KEY_BREAK : 0;
        current.keyboard.Message = up ? WM_KEYUP : WM_KEYDOWN;
        subclasses[s].proc(hWnd, WM_INPUT, 0, (LPARAM)&current, subclasses[s].id, subclasses[s].ref);
    }
    return 1;
}
