/* Windows API stand-in: the user32 functions the suite calls (libwinapi.so). Mono's windows are
   not Win32 windows, so drawing cannot be held back here; the lock itself is kept as Windows keeps
   it: one locked window at a time. */
#include <stddef.h>
#include "winapi.h"

static void *lockedWindow;

/* Locks hWndLock, or unlocks with NULL; FALSE when another window is already locked. */
BOOL LockWindowUpdate(void *hWndLock)
{
	if (hWndLock == NULL) {
		lockedWindow = NULL;
		return TRUE;
	}
	if (lockedWindow != NULL && lockedWindow != hWndLock)
		return FALSE;
	lockedWindow = hWndLock;
	return TRUE;
}
