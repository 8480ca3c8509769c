/* Stand-in for the Windows user32.dll calls the editor makes outside the window system:
 * RegisterWindowMessage hands out one id (0xC000-0xFFFF) per message name, the same id for the
 * same name in any letter case; GetWindowLong/SetWindowLong keep the values set per window and
 * index (a value never set reads 0); SendMessage finds no window of this library to take the
 * message, so it answers 0 as Windows does for an unhandled message; DestroyIcon frees the icon
 * handle of Bitmap.GetHicon, under Mono a GDI+ image of libgdiplus. Mono's own windows do not go
 * through this library. */
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_MESSAGES (0x10000 - 0xC000)

static char *messages[MAX_MESSAGES];
static int messageCount;

unsigned int RegisterWindowMessage(const char *name)
{
    int i;
    if (name == NULL || *name == '\0')
        return 0;
    for (i = 0; i < messageCount; i++)
        if (strcasecmp(messages[i], name) == 0)
            return 0xC000 + i;
    if (messageCount == MAX_MESSAGES)
        return 0;
    messages[messageCount] = strdup(name);
    return 0xC000 + messageCount++;
}

struct windowLong { void *hwnd; int index; int value; struct windowLong *next; };
static struct windowLong *windowLongs;

static struct windowLong *find(void *hwnd, int index)
{
    struct windowLong *w;
    for (w = windowLongs; w != NULL; w = w->next)
        if (w->hwnd == hwnd && w->index == index)
            return w;
    return NULL;
}

int GetWindowLong(void *hwnd, int index)
{
    struct windowLong *w = find(hwnd, index);
    return w != NULL ? w->value : 0;
}

int SetWindowLong(void *hwnd, int index, int value)
{
    struct windowLong *w = find(hwnd, index);
    int previous;
    if (w == NULL)
    {
        w = calloc(1, sizeof *w);
        w->hwnd = hwnd;
        w->index = index;
        w->next = windowLongs;
        windowLongs = w;
    }
    previous = w->value;
    w->value = value;
    return previous;
}

long SendMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}

long SendMessageW(void *hwnd, int msg, void *wparam, void *lparam)
{
    return SendMessage(hwnd, msg, wparam, lparam);
}

int DeleteObject(void *handle);

/* Under Mono both handles are GDI+ images, so gdi32.c's DeleteObject (linked in) frees the icon. */
int DestroyIcon(void *icon)
{
    return DeleteObject(icon);
}
