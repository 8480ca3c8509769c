/* Stand-in for GalleryDbImport.dll, the library that imports a gallery exported in the older
 * "database" form (a .gef whose zip comment is V_1_0_0_0) into the gallery folder (013
 * GalleryManager.cs and ProntoScriptManager.cs). The layout of that older form is not known here:
 * this stand-in takes the unpacked archive as gallery content and merges it into the output
 * folder, file by file, keeping the folder structure and replacing files of the same name.
 * GetProgress reports the share of the announced file count done so far, in percent.
 * Paths come as UTF-16 strings (CharSet.Unicode); backslashes are taken as folder separators. */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

static volatile int progress = 0;
static int filesDone = 0;
static int filesTotal = 0;

/* UTF-16 to UTF-8, with '\' turned into '/'. */
static void toPath(const uint16_t *in, char *out, size_t max)
{
    size_t pos = 0;
    while (in && *in && pos + 4 < max) {
        uint32_t c = *in++;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c == '\\')
            c = '/';
        if (c < 0x80) {
            out[pos++] = (char)c;
        } else if (c < 0x800) {
            out[pos++] = (char)(0xC0 | (c >> 6));
            out[pos++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[pos++] = (char)(0xE0 | (c >> 12));
            out[pos++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[pos++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[pos++] = (char)(0xF0 | (c >> 18));
            out[pos++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[pos++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[pos++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[pos] = '\0';
}

static int copyFile(const char *from, const char *to)
{
    char buffer[65536];
    size_t n;
    int ok = 1;
    FILE *in = fopen(from, "rb");
    FILE *out;
    if (!in)
        return 0;
    out = fopen(to, "wb");
    if (!out) {
        fclose(in);
        return 0;
    }
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
        if (fwrite(buffer, 1, n, out) != n)
            ok = 0;
    fclose(in);
    if (fclose(out) != 0)
        ok = 0;
    return ok;
}

static int mergeFolder(const char *from, const char *to)
{
    DIR *dir = opendir(from);
    struct dirent *entry;
    int ok = 1;
    if (!dir)
        return 0;
    if (mkdir(to, 0777) != 0 && errno != EEXIST) {
        closedir(dir);
        return 0;
    }
    while ((entry = readdir(dir)) != NULL) {
        char src[4096], dst[4096];
        struct stat st;
        if (strcmp(entry->d_name, ".") == 0 || strcmp(entry->d_name, "..") == 0)
            continue;
        snprintf(src, sizeof src, "%s/%s", from, entry->d_name);
        snprintf(dst, sizeof dst, "%s/%s", to, entry->d_name);
        if (stat(src, &st) != 0) {
            ok = 0;
            continue;
        }
        if (S_ISDIR(st.st_mode)) {
            ok = mergeFolder(src, dst) && ok;
        } else {
            ok = copyFile(src, dst) && ok;
            filesDone++;
            if (filesTotal > 0)
                progress = filesDone >= filesTotal ? 100 : filesDone * 100 / filesTotal;
        }
    }
    closedir(dir);
    return ok;
}

int ImportGalleryFromGefDb(const uint16_t *inputGalleryDir, const uint16_t *outputGalleryDir, int fileCount)
{
    char from[4096], to[4096];
    int ok;
    toPath(inputGalleryDir, from, sizeof from);
    toPath(outputGalleryDir, to, sizeof to);
    progress = 0;
    filesDone = 0;
    filesTotal = fileCount;
    ok = mergeFolder(from, to);
    progress = 100;
    return ok;
}

int GetProgress(void)
{
    return progress;
}
