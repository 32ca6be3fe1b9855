/*
 * Stand-in for the phone's native coredll.dll: the calls that the programs reach through
 * P/Invoke. GetSystemMetrics reports the phone's 480x640 screen, GetDeviceUniqueID gives stable
 * bytes of this machine, GetDiskFreeSpaceEx asks statvfs, CeRunAppAtTime records the program and
 * the time in \Windows\CeRunAppAtTime.log (one line each), RegisterWindowMessage gives the same
 * nonzero id for the same name, NLedGetDeviceInfo counts two LEDs. The power, idle-timer, LED,
 * window, message and blend calls succeed and do nothing. Strings arrive as UTF-8 (the declarations use the default charset).
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <sys/statvfs.h>

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

/* The phone's file system lies at the root of this host (see shared/HOST.md). */
static void phone_path(const char *in, char *out, size_t size)
{
    size_t i;
    for (i = 0; in[i] && i + 1 < size; i++)
        out[i] = in[i] == '\\' ? '/' : in[i];
    out[i] = 0;
    if (i == 0 && size > 1) { out[0] = '/'; out[1] = 0; }
}

uint32_t GetTickCount(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint32_t)(ts.tv_sec * 1000u + ts.tv_nsec / 1000000u);
}

int GetSystemMetrics(uint32_t index)
{
    switch (index) {
    case 0: return 480; /* SM_CXSCREEN */
    case 1: return 640; /* SM_CYSCREEN */
    default: return 0;
    }
}

int GetDeviceUniqueID(uint8_t *appdata, int cbappdata, int version, uint8_t *output, uint32_t *outsize)
{
    char id[64] = "";
    uint32_t h = 2166136261u;
    FILE *f = fopen("/etc/machine-id", "r");
    if (f) {
        if (!fgets(id, sizeof id, f)) id[0] = 0;
        fclose(f);
    }
    /* 20 bytes from the machine id and the application data, the same on every call. */
    for (int i = 0; i < 20; i++) {
        for (const char *c = id; *c && *c != '\n'; c++) h = (h ^ (uint8_t)*c) * 16777619u;
        for (int j = 0; appdata && j < cbappdata; j++) h = (h ^ appdata[j]) * 16777619u;
        h = (h ^ (uint32_t)(version + i)) * 16777619u;
        output[i] = (uint8_t)(h >> 24);
    }
    if (outsize) *outsize = 20;
    return 0;
}

int GetDiskFreeSpaceEx(const char *dir, int64_t *freeToCaller, int64_t *total, int64_t *totalFree)
{
    char path[4096];
    struct statvfs st;
    phone_path(dir ? dir : "", path, sizeof path);
    if (statvfs(path, &st) != 0) return 0;
    if (freeToCaller) *freeToCaller = (int64_t)st.f_bavail * st.f_frsize;
    if (total) *total = (int64_t)st.f_blocks * st.f_frsize;
    if (totalFree) *totalFree = (int64_t)st.f_bfree * st.f_frsize;
    return 1;
}

int CeRunAppAtTime(const char *app, SYSTEMTIME *t)
{
    FILE *f = fopen("/Windows/CeRunAppAtTime.log", "a");
    if (!f) return 0;
    fprintf(f, "%s\t%04u-%02u-%02u %02u:%02u:%02u\n", app ? app : "", t->wYear, t->wMonth, t->wDay,
            t->wHour, t->wMinute, t->wSecond);
    fclose(f);
    return 1;
}

uint32_t RegisterWindowMessage(const char *name)
{
    uint32_t h = 2166136261u;
    for (const char *c = name ? name : ""; *c; c++) h = (h ^ (uint8_t)*c) * 16777619u;
    return 0xC000u + h % 0x4000u;
}

int PowerPolicyNotify(int message, int data) { return 1; }
uint32_t SetSystemPowerState(const void *state, uint32_t flags, uint32_t options) { return 0; }
void SystemIdleTimerReset(void) { }
/* NLED_COUNT_INFO (id 0): a phone with a notification LED and a vibrator has two. */
int NLedGetDeviceInfo(uint32_t id, void *info) { if (id == 0 && info) *(int32_t *)info = 2; return 1; }
int NLedSetDevice(uint32_t id, void *info) { return 1; }
int ShowWindow(void *hwnd, int cmd) { return 1; }
intptr_t SendMessage(void *hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
int AlphaBlend(void *dst, int xd, int yd, int wd, int hd, void *src, int xs, int ys, int ws, int hs, uint32_t blend) { return 1; }
