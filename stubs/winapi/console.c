/* Windows API stand-in: the console calls of kernel32 (AttachConsole, AllocConsole) and the
   window calls of user32 that go with them (FindWindow, ShowWindow), for programs that open a
   console when started with a command. On Linux a program's console is the terminal (or pipe)
   its standard output was handed by the process that started it. */
#include <errno.h>
#include <fcntl.h>
#include <unistd.h>
#include "winapi.h"

#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6

/* Attaching to the parent's console succeeds when the parent handed this process an output. */
BOOL AttachConsole(DWORD processId)
{
	(void)processId;
	if (fcntl(STDOUT_FILENO, F_GETFD) != -1)
		return TRUE;
	errno = ERROR_INVALID_HANDLE;
	return FALSE;
}

/* A process that has an output already has its console (ERROR_ACCESS_DENIED, as on Windows);
   one without gets the controlling terminal, if there is one, as its output. */
BOOL AllocConsole(void)
{
	int fd;
	if (fcntl(STDOUT_FILENO, F_GETFD) != -1) {
		errno = ERROR_ACCESS_DENIED;
		return FALSE;
	}
	fd = open("/dev/tty", O_RDWR);
	if (fd < 0)
		return FALSE;
	dup2(fd, STDOUT_FILENO);
	dup2(fd, STDERR_FILENO);
	if (fd > STDERR_FILENO)
		close(fd);
	return TRUE;
}

/* A console has no top-level window here: none is found by its title, and none is shown. */
void *FindWindow(const char *className, const char *windowName)
{
	(void)className; (void)windowName;
	return 0;
}

void *FindWindowA(const char *className, const char *windowName)
{
	return FindWindow(className, windowName);
}

BOOL ShowWindow(void *hWnd, int cmdShow)
{
	(void)hWnd; (void)cmdShow;
	return FALSE;
}
