/* Stand-in for the Windows gdi32.dll DeleteObject call the editor makes on bitmap handles.
 * Under Mono a bitmap handle from Bitmap.GetHbitmap is a GDI+ image of libgdiplus, so deleting
 * the object disposes that image. */
#include <dlfcn.h>
#include <stddef.h>

int DeleteObject(void *handle)
{
    static int (*dispose)(void *);
    if (handle == NULL)
        return 0;
    if (dispose == NULL)
    {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
        if (gdiplus != NULL)
            dispose = (int (*)(void *))dlsym(gdiplus, "GdipDisposeImage");
        if (dispose == NULL)
            return 0;
    }
    return dispose(handle) == 0;
}
