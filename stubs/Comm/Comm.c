/* Stand-in for Comm.dll, the library that talks to the control panel over USB (013
 * Communication/CommDLL.cs). The control panel is a plain stand-in device: a folder named by the
 * environment variable COMM_DEVICE_DIR. While that folder exists the device counts as connected.
 * Its model is the first word of <folder>/DeviceType (default TSU9600), its battery level the
 * number in <folder>/BatteryLevel (default 100), its free space that of the folder's file system.
 * A configuration download copies the file into the folder with progress callbacks. A learned IR
 * code is the content of <folder>/LearnedIR.bin; codes sent are appended to <folder>/SentIR.bin.
 * Return codes are those of CommDllErrorCodeTranslator. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/statvfs.h>

enum {
    OK = 0, COMPOSITE_DEVICE_NOT_FOUND = -3, DOWNLOAD_FAILED = -7, INCORRECT_FILEPATH = -8,
    FILE_NOT_FOUND = -19, DISK_CAPACITY = -21, BATTERY_LEVEL = -24, NO_ACTIVE_SESSION = -30,
    ACTIVE_SESSION = -41, LEARN_TIMEOUT = -46
};
enum { JOB_IDLE = 0, JOB_DOWNLOAD = 1, JOB_LEARN = 2 };

typedef struct { int progressValue; int jobcode; void *data; } PROGRESS_INFO;
typedef void (*PROGRESS_DELEGATE)(int64_t totalFileSize, int64_t totalBytesTransferred, int64_t streamSize,
                                  int64_t streamBytesTransferred, int streamNumber, int callbackReason,
                                  int sourceFileHandle, int destinationFileHandle, PROGRESS_INFO data);

static int sessionOpen = 0;
static int currentJob = JOB_IDLE;

static const char *deviceDir(void)
{
    const char *dir = getenv("COMM_DEVICE_DIR");
    struct stat st;
    return (dir && *dir && stat(dir, &st) == 0 && S_ISDIR(st.st_mode)) ? dir : NULL;
}

static FILE *openDeviceFile(const char *name, const char *mode)
{
    char path[4096];
    const char *dir = deviceDir();
    if (!dir)
        return NULL;
    snprintf(path, sizeof path, "%s/%s", dir, name);
    return fopen(path, mode);
}

static void copyText(char *dst, int max, const char *src)
{
    if (dst && max > 0) {
        strncpy(dst, src, (size_t)max - 1);
        dst[max - 1] = '\0';
    }
}

static void deviceType(char *type, int max)
{
    char word[64] = "TSU9600";
    FILE *f = openDeviceFile("DeviceType", "r");
    if (f) {
        if (fscanf(f, "%63s", word) != 1)
            strcpy(word, "TSU9600");
        fclose(f);
    }
    copyText(type, max, word);
}

static int batteryLevel(void)
{
    int level = 100;
    FILE *f = openDeviceFile("BatteryLevel", "r");
    if (f) {
        if (fscanf(f, "%d", &level) != 1)
            level = 100;
        fclose(f);
    }
    return level;
}

static uint64_t freeSpace(void)
{
    struct statvfs vfs;
    const char *dir = deviceDir();
    return (dir && statvfs(dir, &vfs) == 0) ? (uint64_t)vfs.f_bavail * vfs.f_frsize : 0;
}

int IsConnectedMFCexp2Cs(const char *strDeviceType, int32_t *numberOfConnectedDevices)
{
    char type[64];
    *numberOfConnectedDevices = 0;
    if (!deviceDir())
        return OK;
    deviceType(type, sizeof type);
    if (!strDeviceType || !*strDeviceType || strcmp(strDeviceType, type) == 0)
        *numberOfConnectedDevices = 1;
    return OK;
}

int GetConnectedDeviceTypesMFCexp2Cs(char *deviceTypeNames, int32_t maxDeviceTypeNameLength, int32_t *numberOfConnectedDeviceTypes)
{
    if (!deviceDir() || *numberOfConnectedDeviceTypes < 1) {
        *numberOfConnectedDeviceTypes = 0;
        return OK;
    }
    memset(deviceTypeNames, 0, (size_t)maxDeviceTypeNameLength);
    deviceType(deviceTypeNames, maxDeviceTypeNameLength);
    *numberOfConnectedDeviceTypes = 1;
    return OK;
}

int GetFreeStorageSpaceMFCexp2Cs(const char *strDeviceType, int32_t connection, uint64_t *space)
{
    if (!deviceDir())
        return COMPOSITE_DEVICE_NOT_FOUND;
    *space = freeSpace();
    return OK;
}

int GetBatteryLevelMFCexp2Cs(const char *deviceType_, int32_t connection, int32_t *level)
{
    if (!deviceDir())
        return COMPOSITE_DEVICE_NOT_FOUND;
    *level = batteryLevel();
    return OK;
}

int GetBootInformationMFCexp2Cs(const char *type, int32_t connection, char *result, int32_t maxResultLen)
{
    if (!deviceDir())
        return COMPOSITE_DEVICE_NOT_FOUND;
    copyText(result, maxResultLen, "stand-in device boot 1.0");
    return OK;
}

int GetProductApplicationVersionMFCexp2Cs(const char *type, int32_t connection, char *result, int32_t maxResultLen)
{
    if (!deviceDir())
        return COMPOSITE_DEVICE_NOT_FOUND;
    copyText(result, maxResultLen, "1.0");
    return OK;
}

/* The device is no Windows drive: it has no drive letter. */
int GetDriveAssignmentMFCexp2Cs(const char *type, int32_t connection, char *driveLetter, int32_t max, int32_t *index)
{
    copyText(driveLetter, max, "");
    *index = -1;
    return deviceDir() ? OK : COMPOSITE_DEVICE_NOT_FOUND;
}

/* Nothing calls it; the stand-in has no key to give. */
int GetEncryptionKeyMFCexp2Cs(const char *type, int32_t connection, const char *hash, unsigned char *key, uint32_t *keyLength)
{
    *keyLength = 0;
    return deviceDir() ? OK : COMPOSITE_DEVICE_NOT_FOUND;
}

int StartDownloadSessionMFCexp2Cs(const char *type, int32_t connection)
{
    if (!deviceDir())
        return COMPOSITE_DEVICE_NOT_FOUND;
    if (sessionOpen)
        return ACTIVE_SESSION;
    sessionOpen = 1;
    return OK;
}

int CloseDownloadSessionMFCexp2Cs(const char *type, int32_t connection)
{
    if (!sessionOpen)
        return NO_ACTIVE_SESSION;
    sessionOpen = 0;
    return OK;
}

static int storeFile(const char *srcPath, PROGRESS_DELEGATE callback, void *data)
{
    const char *name;
    FILE *in, *out;
    char path[4096], buffer[16384];
    size_t n;
    int64_t total, done = 0;

    if (!deviceDir())
        return COMPOSITE_DEVICE_NOT_FOUND;
    if (!sessionOpen)
        return NO_ACTIVE_SESSION;
    if (!srcPath || !*srcPath || strlen(srcPath) >= sizeof path)
        return INCORRECT_FILEPATH;
    if (batteryLevel() < 2)
        return BATTERY_LEVEL;
    /* The editor builds its paths with Windows separators. */
    strcpy(path, srcPath);
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    in = fopen(path, "rb");
    if (!in)
        return FILE_NOT_FOUND;
    fseek(in, 0, SEEK_END);
    total = ftell(in);
    fseek(in, 0, SEEK_SET);
    if ((uint64_t)total > freeSpace()) {
        fclose(in);
        return DISK_CAPACITY;
    }
    name = strrchr(path, '/');
    out = openDeviceFile(name ? name + 1 : path, "wb");
    if (!out) {
        fclose(in);
        return DOWNLOAD_FAILED;
    }
    currentJob = JOB_DOWNLOAD;
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0) {
        if (fwrite(buffer, 1, n, out) != n)
            break;
        done += (int64_t)n;
        if (callback) {
            PROGRESS_INFO info = { total ? (int)(done * 100 / total) : 100, currentJob, data };
            callback(total, done, total, done, 1, 0, 0, 0, info);
        }
    }
    currentJob = JOB_IDLE;
    fclose(in);
    return fclose(out) == 0 && done == total ? OK : DOWNLOAD_FAILED;
}

int DownloadConfigurationFileMFCexp2Cs(const char *type, int32_t connection, const char *srcPath, PROGRESS_DELEGATE callback, void *data)
{
    return storeFile(srcPath, callback, data);
}

int DownloadFirmwareMFCexp2Cs(const char *type, int32_t connection, const char *srcPath)
{
    return storeFile(srcPath, NULL, NULL);
}

static int learn(unsigned char *data, uint32_t *length)
{
    FILE *f;
    if (!deviceDir())
        return COMPOSITE_DEVICE_NOT_FOUND;
    f = openDeviceFile("LearnedIR.bin", "rb");
    if (!f) {
        *length = 0;
        return LEARN_TIMEOUT;
    }
    *length = (uint32_t)fread(data, 1, *length, f);
    fclose(f);
    return OK;
}

int LearnIRCodeMFCexp2Cs(const char *type, int32_t connection, unsigned char *data, uint32_t *length, int rawLearn)
{
    return learn(data, length);
}

int StartFastLearnMFCexp2Cs(const char *type, int32_t connection)
{
    if (!deviceDir())
        return COMPOSITE_DEVICE_NOT_FOUND;
    currentJob = JOB_LEARN;
    return OK;
}

int FastLearnIRCodeMFCexp2Cs(const char *type, int32_t connection, int32_t timeout, unsigned char *data, uint32_t *length, int rawLearn)
{
    return learn(data, length);
}

int CancelFastLearnMFCexp2Cs(const char *type, int32_t connection)
{
    currentJob = JOB_IDLE;
    return OK;
}

int SendIRCodeMFCexp2Cs(const char *type, int32_t connection, uint32_t duration, uint32_t sizeOfECF, const unsigned char *data)
{
    FILE *f = openDeviceFile("SentIR.bin", "ab");
    if (!f)
        return COMPOSITE_DEVICE_NOT_FOUND;
    fwrite(data, 1, sizeOfECF, f);
    fclose(f);
    return OK;
}

int StopIRCodeMFCexp2Cs(const char *type, int32_t connection)
{
    return deviceDir() ? OK : COMPOSITE_DEVICE_NOT_FOUND;
}

int GetJob(int32_t *jobCode)
{
    *jobCode = currentJob;
    return OK;
}

int GetJobDescriptorMFCexp2Cs(int32_t jobCode, char *descriptor, int32_t max)
{
    copyText(descriptor, max, jobCode == JOB_DOWNLOAD ? "Downloading" : jobCode == JOB_LEARN ? "Learning" : "Idle");
    return OK;
}

int GetErrorDescriptorMFCexp2Cs(int32_t errorCode, char *descriptor, int32_t max)
{
    char text[64];
    snprintf(text, sizeof text, errorCode == OK ? "No error" : "Error %d", errorCode);
    copyText(descriptor, max, text);
    return OK;
}
