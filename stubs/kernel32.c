/*
 * Stand-in for kernel32.dll's GetVersionEx, which OSInfo.OsVer calls: fills the major, minor and
 * build numbers from uname's release ("6.1.0-28-amd64" gives 6, 1 and 0). Loaded with LD_PRELOAD,
 * since Mono looks kernel32 imports up in the process itself.
 */
#include <stdio.h>
#include <sys/utsname.h>

typedef struct
{
    int dwOSVersionInfoSize;
    int dwMajorVersion;
    int dwMinorVersion;
    int dwBuildNumber;
} OSVERSIONINFOEX;

int GetVersionEx(OSVERSIONINFOEX *info)
{
    struct utsname name;
    if (uname(&name) != 0)
    {
        return 0;
    }
    info->dwMajorVersion = info->dwMinorVersion = info->dwBuildNumber = 0;
    sscanf(name.release, "%d.%d.%d", &info->dwMajorVersion, &info->dwMinorVersion, &info->dwBuildNumber);
    return 1;
}
