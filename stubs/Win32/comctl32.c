/* Stand-in for the Windows comctl32.dll image list calls the editor makes for drag images.
 * An image list keeps its image size and the images added to it; a drag is tracked (image,
 * hotspot, window, position, shown) as ImageList_BeginDrag ... ImageList_EndDrag describe it.
 * The drag image itself is not drawn: Mono's windows are not reachable from this library.
 * Results follow Windows: TRUE/FALSE, and -1 from ImageList_Add on failure. */
#include <stdlib.h>

struct imagelist { int cx, cy, flags, count, capacity, destroyed; void **images; };

static struct { struct imagelist *list; int image, dx, dy, x, y, shown; void *window; } drag;

void *ImageList_Create(int cx, int cy, int flags, int initial, int grow)
{
    struct imagelist *list = calloc(1, sizeof *list);
    (void)grow;
    list->cx = cx;
    list->cy = cy;
    list->flags = flags;
    list->capacity = initial > 0 ? initial : 1;
    list->images = calloc(list->capacity, sizeof(void *));
    return list;
}

int ImageList_Destroy(struct imagelist *list)
{
    /* As on Windows, a list destroyed before is refused; its small record is kept for that. */
    if (list == NULL || list->destroyed)
        return 0;
    if (drag.list == list)
        drag.list = NULL;
    free(list->images);
    list->images = NULL;
    list->destroyed = 1;
    return 1;
}

int ImageList_Add(struct imagelist *list, void *bitmap, void *mask)
{
    (void)mask;
    if (list == NULL || list->destroyed || bitmap == NULL)
        return -1;
    if (list->count == list->capacity)
    {
        list->capacity *= 2;
        list->images = realloc(list->images, list->capacity * sizeof(void *));
    }
    list->images[list->count] = bitmap;
    return list->count++;
}

int ImageList_BeginDrag(struct imagelist *list, int image, int dx, int dy)
{
    if (list == NULL || list->destroyed || image < 0 || image >= list->count)
        return 0;
    drag.list = list;
    drag.image = image;
    drag.dx = dx;
    drag.dy = dy;
    drag.shown = 0;
    return 1;
}

void ImageList_EndDrag(void)
{
    drag.list = NULL;
    drag.shown = 0;
}

int ImageList_DragEnter(void *window, int x, int y)
{
    drag.window = window;
    drag.x = x;
    drag.y = y;
    drag.shown = 1;
    return 1;
}

int ImageList_DragLeave(void *window)
{
    if (window == drag.window)
        drag.shown = 0;
    return 1;
}

int ImageList_DragMove(int x, int y)
{
    if (drag.list == NULL)
        return 0;
    drag.x = x;
    drag.y = y;
    return 1;
}

int ImageList_DragShowNolock(int show)
{
    int was = drag.shown;
    drag.shown = show != 0;
    return was;
}
