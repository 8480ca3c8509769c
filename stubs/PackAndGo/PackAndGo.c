/* Stand-in for PackAndGo.exe, the installer that the editor puts at the front of every Pack & Go
 * file (013 Project.cs DoPackAndGo). Run as the Pack & Go file, it reads the package that follows
 * it from the end backwards (marker "PAGO_PEP2.0", comments, installer name, Comm.dll,
 * ConfigEdit.bin, model), shows the model, installer and comments, writes ConfigEdit.bin and
 * Comm.dll into a folder (-x FOLDER, default the current one) and, unless -x was given,
 * downloads ConfigEdit.bin to the control panel through that Comm.dll. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int progressValue; int jobcode; void *data; } PROGRESS_INFO;
typedef void (*PROGRESS_DELEGATE)(int64_t, int64_t, int64_t, int64_t, int, int, int, int, PROGRESS_INFO);
typedef int (*SESSION_FN)(const char *, int32_t);
typedef int (*DOWNLOAD_FN)(const char *, int32_t, const char *, PROGRESS_DELEGATE, void *);

static unsigned char *pkg;
static long pos;

static int32_t readInt(void)
{
    int32_t v;
    pos -= 4;
    memcpy(&v, pkg + pos, 4);
    return v;
}

static int writeFile(const char *dir, const char *name, const unsigned char *data, long len, char *path)
{
    sprintf(path, "%s/%s", dir, name);
    FILE *f = fopen(path, "wb");
    if (!f || fwrite(data, 1, (size_t)len, f) != (size_t)len) {
        fprintf(stderr, "cannot write %s\n", path);
        return 0;
    }
    return fclose(f) == 0;
}

static void progress(int64_t total, int64_t done, int64_t s, int64_t sd, int n, int r, int a, int b, PROGRESS_INFO info)
{
    printf("\rDownloading: %3d%%", info.progressValue);
    fflush(stdout);
}

int main(int argc, char **argv)
{
    const char *dir = ".";
    int extractOnly = argc > 2 && strcmp(argv[1], "-x") == 0;
    char binPath[4096], commPath[4096];
    FILE *f = fopen("/proc/self/exe", "rb");
    long size;

    if (extractOnly)
        dir = argv[2];
    if (!f)
        return 1;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    pkg = malloc((size_t)size);
    fseek(f, 0, SEEK_SET);
    if (!pkg || fread(pkg, 1, (size_t)size, f) != (size_t)size)
        return 1;
    fclose(f);

    pos = size - 11;
    if (pos < 0 || memcmp(pkg + pos, "PAGO_PEP2.0", 11) != 0) {
        fprintf(stderr, "This is the Pack & Go installer alone: it holds no configuration.\n");
        return 2;
    }
    int32_t commentsLen = readInt();
    pos -= commentsLen;
    printf("Comments: %.*s\n", commentsLen, (char *)pkg + pos);
    int32_t installerLen = readInt();
    pos -= installerLen;
    printf("Installer: %.*s\n", installerLen, (char *)pkg + pos);
    int32_t commLen = readInt();
    int32_t commStart = readInt();
    pos = commStart;
    int32_t binLen = readInt();
    int32_t binStart = readInt();
    /* Before the bin: the name "ConfigEdit.bin" and its length, and before those the model as a
     * length-prefixed string (one length byte for short strings). */
    int32_t nameLen;
    memcpy(&nameLen, pkg + binStart - 4, 4);
    long typeEnd = binStart - 4 - nameLen, typeStart = typeEnd;
    while (typeStart > 0 && pkg[typeStart - 1] != typeEnd - typeStart)
        typeStart--;
    printf("Control panel: %.*s\n", (int)(typeEnd - typeStart), (char *)pkg + typeStart);

    if (!writeFile(dir, "ConfigEdit.bin", pkg + binStart, binLen, binPath) ||
        !writeFile(dir, "Comm.dll", pkg + commStart, commLen, commPath))
        return 3;
    printf("Written: %s (%d bytes), %s (%d bytes)\n", binPath, binLen, commPath, commLen);
    if (extractOnly)
        return 0;

    char full[4096];
    if (commPath[0] != '/' && realpath(commPath, full))
        strcpy(commPath, full);
    void *comm = dlopen(commPath, RTLD_NOW);
    if (!comm) {
        fprintf(stderr, "%s\n", dlerror());
        return 4;
    }
    SESSION_FN start = (SESSION_FN)dlsym(comm, "StartDownloadSessionMFCexp2Cs");
    SESSION_FN close = (SESSION_FN)dlsym(comm, "CloseDownloadSessionMFCexp2Cs");
    DOWNLOAD_FN download = (DOWNLOAD_FN)dlsym(comm, "DownloadConfigurationFileMFCexp2Cs");
    if (!start || !close || !download)
        return 4;
    int rc = start("", 0);
    if (rc == 0) {
        rc = download("", 0, binPath, progress, NULL);
        close("", 0);
    }
    printf(rc == 0 ? "\nDownload done.\n" : "\nDownload failed: error %d\n", rc);
    return rc == 0 ? 0 : 5;
}
