/* Windows API stand-in: user32 GetKeyState, answered from the X server's keyboard (the display of
   DISPLAY, through libX11, loaded when first asked). Only the keys the suite asks for are known:
   Shift. Other keys, or no display, read as up. */
#include <dlfcn.h>
#include <stddef.h>
#include "winapi.h"

#define VK_SHIFT 0x10

typedef void *(*XOpenDisplayFn)(const char *);
typedef int (*XQueryKeymapFn)(void *, char *);
typedef unsigned char (*XKeysymToKeycodeFn)(void *, unsigned long);

static void *display;
static XQueryKeymapFn queryKeymap;
static XKeysymToKeycodeFn keysymToKeycode;

static int openDisplay(void)
{
	void *x11;
	XOpenDisplayFn open;
	if (display != NULL)
		return 1;
	x11 = dlopen("libX11.so.6", RTLD_LAZY);
	if (x11 == NULL)
		return 0;
	open = (XOpenDisplayFn)dlsym(x11, "XOpenDisplay");
	queryKeymap = (XQueryKeymapFn)dlsym(x11, "XQueryKeymap");
	keysymToKeycode = (XKeysymToKeycodeFn)dlsym(x11, "XKeysymToKeycode");
	if (open == NULL || queryKeymap == NULL || keysymToKeycode == NULL)
		return 0;
	display = open(NULL);
	return display != NULL;
}

/* The high bit (a negative value) while the key is down. */
SHORT GetKeyState(int nVirtKey)
{
	static const unsigned long shiftKeysyms[] = { 0xffe1, 0xffe2 };	/* Shift_L, Shift_R */
	char keymap[32];
	size_t i;
	if (nVirtKey != VK_SHIFT || !openDisplay())
		return 0;
	queryKeymap(display, keymap);
	for (i = 0; i < sizeof shiftKeysyms / sizeof shiftKeysyms[0]; i++) {
		unsigned char code = keysymToKeycode(display, shiftKeysyms[i]);
		if (code != 0 && (keymap[code / 8] >> (code % 8)) & 1)
			return (SHORT)0x8000;
	}
	return 0;
}
