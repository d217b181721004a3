/* Windows API stand-in: the kernel32 functions the suite calls, doing the same work on Linux. */
#define _GNU_SOURCE
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/syscall.h>
#include <unistd.h>
#include "winapi.h"

DWORD GetCurrentThreadId(void)
{
	return (DWORD)syscall(SYS_gettid);
}

/* OSVERSIONINFOEXA as the ANSI GetVersionEx fills it (156 bytes). */
typedef struct {
	DWORD dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
	char szCSDVersion[128];
	SHORT wServicePackMajor, wServicePackMinor, wSuiteMask;
	BYTE wProductType, wReserved;
} OSVERSIONINFOEXA;

/* The version reported is the setting WINAPI_WINVER, "major.minor.build.servicePack.productType"
   (product type 1 workstation, 2 domain controller, 3 server); by default Windows Server 2008 R2
   SP1, "6.1.7601.1.3". */
BOOL GetVersionExA(OSVERSIONINFOEXA *info)
{
	unsigned major = 6, minor = 1, build = 7601, sp = 1, type = 3;
	const char *setting = getenv("WINAPI_WINVER");
	if (!info || info->dwOSVersionInfoSize < 148) {
		errno = 87; /* ERROR_INVALID_PARAMETER */
		return FALSE;
	}
	if (setting)
		sscanf(setting, "%u.%u.%u.%u.%u", &major, &minor, &build, &sp, &type);
	info->dwMajorVersion = major;
	info->dwMinorVersion = minor;
	info->dwBuildNumber = build;
	info->dwPlatformId = 2; /* VER_PLATFORM_WIN32_NT */
	memset(info->szCSDVersion, 0, sizeof info->szCSDVersion);
	if (sp)
		snprintf(info->szCSDVersion, sizeof info->szCSDVersion, "Service Pack %u", sp);
	if (info->dwOSVersionInfoSize >= sizeof(OSVERSIONINFOEXA)) {
		info->wServicePackMajor = (SHORT)sp;
		info->wServicePackMinor = 0;
		info->wSuiteMask = 0;
		info->wProductType = (BYTE)type;
		info->wReserved = 0;
	}
	return TRUE;
}

BOOL GetVersionEx(OSVERSIONINFOEXA *info)
{
	return GetVersionExA(info);
}
