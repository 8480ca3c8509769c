/* Stand-in for the Windows kernel32.dll call the editor makes: GetLongPathName.
 * Linux paths have no short 8.3 forms, so the long form of an existing path is the path itself.
 * As on Windows: 0 when the path does not exist, the needed size when the buffer is too small,
 * else the length copied. Strings arrive as UTF-8 (CharSet.Auto under Mono). */
#include <string.h>
#include <unistd.h>

int GetLongPathName(const char *path, char *longPath, int longPathLength)
{
    size_t n;
    if (path == NULL || access(path, F_OK) != 0)
        return 0;
    n = strlen(path);
    if ((int)n + 1 > longPathLength)
        return (int)n + 1;
    memcpy(longPath, path, n + 1);
    return (int)n;
}
