/* Windows API stand-in: the advapi32 service control manager functions the configurators call
   (libwinapi.so). The service control manager of this machine is a state file, one service a
   line, "name state startType" (state: stopped, running, ...; startType: boot, system, auto,
   demand, disabled); its path is the setting WINAPI_SERVICES (default /tmp/winapi-services).
   A service is installed by adding its line. Start and stop change the state at once; other
   hosts than this machine are unreachable (RPC_S_SERVER_UNAVAILABLE). Errors are Windows error
   codes in errno, which Mono hands to Marshal.GetLastWin32Error. */
#define _GNU_SOURCE
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <unistd.h>
#include "winapi.h"

#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_SERVICE_CONTROL 1052
#define ERROR_SERVICE_ALREADY_RUNNING 1056
#define ERROR_SERVICE_DISABLED 1058
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_NOT_ACTIVE 1062
#define RPC_S_SERVER_UNAVAILABLE 1722

#define SERVICE_QUERY_CONFIG 0x0001
#define SERVICE_CHANGE_CONFIG 0x0002
#define SERVICE_QUERY_STATUS 0x0004
#define SERVICE_START 0x0010
#define SERVICE_STOP 0x0020
#define SERVICE_ALL_ACCESS 0xF01FF
#define SERVICE_NO_CHANGE 0xffffffff
#define SERVICE_CONTROL_STOP 1
#define SERVICE_CONTROL_INTERROGATE 4
#define SERVICE_STOPPED 1
#define SERVICE_RUNNING 4
#define SERVICE_WIN32_OWN_PROCESS 0x10
#define SERVICE_ACCEPT_STOP 1

typedef struct {
	DWORD dwServiceType, dwCurrentState, dwControlsAccepted, dwWin32ExitCode;
	DWORD dwServiceSpecificExitCode, dwCheckPoint, dwWaitHint;
} SERVICE_STATUS;

typedef struct {
	DWORD dwServiceType, dwStartType, dwErrorControl;
	char *lpBinaryPathName, *lpLoadOrderGroup;
	DWORD dwTagId;
	char *lpDependencies, *lpServiceStartName, *lpDisplayName;
} QUERY_SERVICE_CONFIGA;

/* A handle: the manager (name empty) or one service with the access it was opened for. */
typedef struct {
	DWORD magic, access;
	char name[256];
} SC_HANDLE_DATA;
#define HANDLE_MAGIC 0x53434d48

static const char *stateNames[] = { "", "stopped", "start_pending", "stop_pending", "running",
	"continue_pending", "pause_pending", "paused" };
static const char *startNames[] = { "boot", "system", "auto", "demand", "disabled" };

static int nameIndex(const char **names, int count, const char *s)
{
	for (int i = 0; i < count; i++)
		if (strcasecmp(names[i], s) == 0)
			return i;
	return -1;
}

/* Opens and locks the state file; NULL on failure. */
static FILE *openStateFile(void)
{
	const char *path = getenv("WINAPI_SERVICES");
	FILE *f = fopen(path && *path ? path : "/tmp/winapi-services", "a+");
	if (f)
		flock(fileno(f), LOCK_EX);
	return f;
}

static void closeStateFile(FILE *f)
{
	flock(fileno(f), LOCK_UN);
	fclose(f);
}

/* Finds the service's line (names compare without case, as Windows does): its state and start
   type; FALSE with ERROR_SERVICE_DOES_NOT_EXIST when it has none. */
static BOOL readService(FILE *f, const char *name, DWORD *state, DWORD *startType)
{
	char line[512], n[256], s[64], t[64];
	rewind(f);
	while (fgets(line, sizeof line, f)) {
		if (sscanf(line, "%255s %63s %63s", n, s, t) != 3 || strcasecmp(n, name) != 0)
			continue;
		int si = nameIndex(stateNames, 8, s), ti = nameIndex(startNames, 5, t);
		*state = si > 0 ? (DWORD)si : SERVICE_STOPPED;
		*startType = ti >= 0 ? (DWORD)ti : 3;
		return TRUE;
	}
	errno = ERROR_SERVICE_DOES_NOT_EXIST;
	return FALSE;
}

/* Rewrites the service's line with the new state and start type, keeping the other lines. */
static void writeService(FILE *f, const char *name, DWORD state, DWORD startType)
{
	char line[512], n[256], *rest = NULL;
	size_t size = 0;
	FILE *mem = open_memstream(&rest, &size);
	rewind(f);
	while (fgets(line, sizeof line, f)) {
		if (sscanf(line, "%255s", n) == 1 && strcasecmp(n, name) == 0)
			fprintf(mem, "%s %s %s\n", n, stateNames[state], startNames[startType]);
		else
			fputs(line, mem);
	}
	fclose(mem);
	if (ftruncate(fileno(f), 0) == 0) {
		fwrite(rest, 1, size, f);
		fflush(f);
	}
	free(rest);
}

static BOOL isThisMachine(const char *machine)
{
	char host[256];
	if (machine == NULL)
		return TRUE;
	while (*machine == '\\')
		machine++;
	if (*machine == 0 || strcmp(machine, ".") == 0 || strcasecmp(machine, "localhost") == 0)
		return TRUE;
	return gethostname(host, sizeof host) == 0 && strcasecmp(machine, host) == 0;
}

static SC_HANDLE_DATA *newHandle(const char *name, DWORD access)
{
	SC_HANDLE_DATA *h = calloc(1, sizeof *h);
	h->magic = HANDLE_MAGIC;
	h->access = access;
	snprintf(h->name, sizeof h->name, "%s", name);
	return h;
}

/* The service handle h with the access right asked for, or NULL with the error set. */
static SC_HANDLE_DATA *checkService(void *h, DWORD right)
{
	SC_HANDLE_DATA *s = h;
	if (s == NULL || s->magic != HANDLE_MAGIC || s->name[0] == 0) {
		errno = ERROR_INVALID_HANDLE;
		return NULL;
	}
	if ((s->access & right) != right) {
		errno = ERROR_ACCESS_DENIED;
		return NULL;
	}
	return s;
}

void *OpenSCManagerA(const char *lpMachineName, const char *lpDatabaseName, DWORD dwDesiredAccess)
{
	FILE *f;
	if (!isThisMachine(lpMachineName)) {
		errno = RPC_S_SERVER_UNAVAILABLE;
		return NULL;
	}
	if ((f = openStateFile()) == NULL) {
		errno = ERROR_ACCESS_DENIED;
		return NULL;
	}
	closeStateFile(f);
	return newHandle("", dwDesiredAccess);
}

void *OpenServiceA(void *hSCManager, const char *lpServiceName, DWORD dwDesiredAccess)
{
	SC_HANDLE_DATA *m = hSCManager;
	DWORD state, startType;
	BOOL found;
	FILE *f;
	if (m == NULL || m->magic != HANDLE_MAGIC || m->name[0] != 0) {
		errno = ERROR_INVALID_HANDLE;
		return NULL;
	}
	if (lpServiceName == NULL || *lpServiceName == 0) {
		errno = ERROR_INVALID_PARAMETER;
		return NULL;
	}
	if ((f = openStateFile()) == NULL) {
		errno = ERROR_ACCESS_DENIED;
		return NULL;
	}
	found = readService(f, lpServiceName, &state, &startType);
	closeStateFile(f);
	if (!found)
		return NULL;
	return newHandle(lpServiceName, dwDesiredAccess);
}

BOOL CloseServiceHandle(void *hSCObject)
{
	SC_HANDLE_DATA *h = hSCObject;
	if (h == NULL || h->magic != HANDLE_MAGIC) {
		errno = ERROR_INVALID_HANDLE;
		return FALSE;
	}
	h->magic = 0;
	free(h);
	return TRUE;
}

/* Reads the service's state and start type; FALSE with the error set. */
static BOOL getService(SC_HANDLE_DATA *s, DWORD *state, DWORD *startType)
{
	FILE *f = openStateFile();
	BOOL found;
	if (f == NULL) {
		errno = ERROR_ACCESS_DENIED;
		return FALSE;
	}
	found = readService(f, s->name, state, startType);
	closeStateFile(f);
	return found;
}

static void fillStatus(SERVICE_STATUS *status, DWORD state)
{
	memset(status, 0, sizeof *status);
	status->dwServiceType = SERVICE_WIN32_OWN_PROCESS;
	status->dwCurrentState = state;
	status->dwControlsAccepted = state == SERVICE_RUNNING ? SERVICE_ACCEPT_STOP : 0;
}

BOOL QueryServiceStatus(void *hService, SERVICE_STATUS *lpServiceStatus)
{
	SC_HANDLE_DATA *s = checkService(hService, SERVICE_QUERY_STATUS);
	DWORD state, startType;
	if (s == NULL || !getService(s, &state, &startType))
		return FALSE;
	fillStatus(lpServiceStatus, state);
	return TRUE;
}

/* Changes the state when the service allows it; FALSE with the error set. */
static BOOL changeState(SC_HANDLE_DATA *s, DWORD from, DWORD to, DWORD error, DWORD *result)
{
	FILE *f = openStateFile();
	DWORD state, startType;
	BOOL ok;
	if (f == NULL) {
		errno = ERROR_ACCESS_DENIED;
		return FALSE;
	}
	ok = readService(f, s->name, &state, &startType);
	if (ok && to == SERVICE_RUNNING && startType == 4) {
		errno = ERROR_SERVICE_DISABLED;
		ok = FALSE;
	} else if (ok && state != from) {
		errno = error;
		ok = FALSE;
	}
	if (ok) {
		writeService(f, s->name, to, startType);
		state = to;
	}
	closeStateFile(f);
	if (result)
		*result = state;
	return ok;
}

BOOL StartServiceA(void *hService, DWORD dwNumServiceArgs, const char **lpServiceArgVectors)
{
	SC_HANDLE_DATA *s = checkService(hService, SERVICE_START);
	return s != NULL && changeState(s, SERVICE_STOPPED, SERVICE_RUNNING, ERROR_SERVICE_ALREADY_RUNNING, NULL);
}

BOOL ControlService(void *hService, DWORD dwControl, SERVICE_STATUS *lpServiceStatus)
{
	SC_HANDLE_DATA *s;
	DWORD state, startType;
	if (dwControl == SERVICE_CONTROL_INTERROGATE) {
		s = checkService(hService, 0x0080); /* SERVICE_INTERROGATE */
		if (s == NULL || !getService(s, &state, &startType))
			return FALSE;
		fillStatus(lpServiceStatus, state);
		return TRUE;
	}
	if (dwControl != SERVICE_CONTROL_STOP) {
		errno = ERROR_INVALID_SERVICE_CONTROL;
		return FALSE;
	}
	s = checkService(hService, SERVICE_STOP);
	if (s == NULL || !changeState(s, SERVICE_RUNNING, SERVICE_STOPPED, ERROR_SERVICE_NOT_ACTIVE, &state))
		return FALSE;
	fillStatus(lpServiceStatus, state);
	return TRUE;
}

/* Only the start type is kept here; the other settings are accepted unchanged. */
BOOL ChangeServiceConfigA(void *hService, DWORD dwServiceType, DWORD dwStartType, DWORD dwErrorControl,
	const char *lpBinaryPathName, const char *lpLoadOrderGroup, DWORD *lpdwTagId,
	const char *lpDependencies, const char *lpServiceStartName, const char *lpPassword,
	const char *lpDisplayName)
{
	SC_HANDLE_DATA *s = checkService(hService, SERVICE_CHANGE_CONFIG);
	DWORD state, startType;
	FILE *f;
	if (s == NULL)
		return FALSE;
	if (dwStartType != SERVICE_NO_CHANGE && dwStartType > 4) {
		errno = ERROR_INVALID_PARAMETER;
		return FALSE;
	}
	if ((f = openStateFile()) == NULL) {
		errno = ERROR_ACCESS_DENIED;
		return FALSE;
	}
	if (!readService(f, s->name, &state, &startType)) {
		closeStateFile(f);
		return FALSE;
	}
	if (dwStartType != SERVICE_NO_CHANGE)
		writeService(f, s->name, state, dwStartType);
	closeStateFile(f);
	return TRUE;
}

/* Fills QUERY_SERVICE_CONFIGA with its strings after it; the display name is the service name,
   the other strings are empty. */
BOOL QueryServiceConfigA(void *hService, QUERY_SERVICE_CONFIGA *lpServiceConfig, DWORD cbBufSize,
	DWORD *pcbBytesNeeded)
{
	SC_HANDLE_DATA *s = checkService(hService, SERVICE_QUERY_CONFIG);
	DWORD state, startType, needed;
	char *p;
	if (s == NULL || !getService(s, &state, &startType))
		return FALSE;
	needed = sizeof(QUERY_SERVICE_CONFIGA) + 5 + strlen(s->name) + 1;
	if (pcbBytesNeeded)
		*pcbBytesNeeded = needed;
	if (lpServiceConfig == NULL || cbBufSize < needed) {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return FALSE;
	}
	memset(lpServiceConfig, 0, needed);
	lpServiceConfig->dwServiceType = SERVICE_WIN32_OWN_PROCESS;
	lpServiceConfig->dwStartType = startType;
	lpServiceConfig->dwErrorControl = 1; /* SERVICE_ERROR_NORMAL */
	p = (char *)(lpServiceConfig + 1);
	lpServiceConfig->lpBinaryPathName = p++;
	lpServiceConfig->lpLoadOrderGroup = p++;
	lpServiceConfig->lpDependencies = p; /* double NUL */
	p += 2;
	lpServiceConfig->lpServiceStartName = p++;
	lpServiceConfig->lpDisplayName = p;
	strcpy(p, s->name);
	return TRUE;
}

/* The names without the A suffix, as an ANSI caller may look them up. */
void *OpenSCManager(const char *m, const char *d, DWORD a) { return OpenSCManagerA(m, d, a); }
void *OpenService(void *h, const char *n, DWORD a) { return OpenServiceA(h, n, a); }
BOOL StartService(void *h, DWORD n, const char **v) { return StartServiceA(h, n, v); }
BOOL ChangeServiceConfig(void *h, DWORD t, DWORD s, DWORD e, const char *b, const char *g, DWORD *tag,
	const char *d, const char *n, const char *p, const char *dn)
{
	return ChangeServiceConfigA(h, t, s, e, b, g, tag, d, n, p, dn);
}
BOOL QueryServiceConfig(void *h, QUERY_SERVICE_CONFIGA *c, DWORD n, DWORD *needed)
{
	return QueryServiceConfigA(h, c, n, needed);
}
