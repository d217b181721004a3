/* Windows API stand-in: winscard.dll. It replaces the Windows smart-card API the suite calls
   (the ANSI functions, with the Windows ABI: 32-bit DWORD and LONG, pointer-sized SCARDCONTEXT
   and SCARDHANDLE) and hands each call on to Debian's pcsclite (libpcsclite.so.1), whose DWORD
   and LONG are 64-bit on 64-bit Linux; the structures are copied field by field between the two
   layouts. Windows' smart-card database, which pcsclite lacks (SCardListCardsA,
   SCardGetCardTypeProviderNameA), is read from a text file: the setting WINAPI_SCARD_DB, by
   default smartcards.txt beside libwinapi.so. One card a line:
       name|ATR hex|ATR mask hex (empty = all FF)|CSP|card module|KSP
   '#' starts a comment line. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "winapi.h"

typedef int32_t LONG;
typedef uintptr_t SCARDCONTEXT;
typedef uintptr_t SCARDHANDLE;

/* pcsclite's types on this platform */
typedef long PLONG;
typedef unsigned long PDWORD;

typedef struct { DWORD dwProtocol, cbPciLength; } WIN_IO_REQUEST;
typedef struct { unsigned long dwProtocol, cbPciLength; } PCSC_IO_REQUEST;

typedef struct {
	const char *szReader;
	void *pvUserData;
	DWORD dwCurrentState, dwEventState, cbAtr;
	BYTE rgbAtr[36];
} WIN_READERSTATEA;

typedef struct {
	const char *szReader;
	void *pvUserData;
	unsigned long dwCurrentState, dwEventState, cbAtr;
	unsigned char rgbAtr[33];
} PCSC_READERSTATE;

#define SCARD_S_SUCCESS 0
#define SCARD_E_INVALID_PARAMETER ((LONG)0x80100004)
#define SCARD_E_NO_MEMORY ((LONG)0x80100006)
#define SCARD_E_INSUFFICIENT_BUFFER ((LONG)0x80100008)
#define SCARD_E_UNKNOWN_CARD ((LONG)0x8010000D)
#define SCARD_E_NO_SERVICE ((LONG)0x8010001D)
#define WIN_PROTOCOL_RAW 0x10000
#define PCSC_PROTOCOL_RAW 0x4

static void *lib;

static void *fn(const char *name)
{
	if (!lib)
		lib = dlopen("libpcsclite.so.1", RTLD_NOW | RTLD_LOCAL);
	return lib ? dlsym(lib, name) : NULL;
}

#define CALL(name, proto, ...) do { \
		PLONG (*f) proto = (PLONG (*) proto)fn(name); \
		if (!f) return SCARD_E_NO_SERVICE; \
		return (LONG)f(__VA_ARGS__); \
	} while (0)

static unsigned long proto_to_pcsc(DWORD p)
{
	return (p & ~(DWORD)WIN_PROTOCOL_RAW) | ((p & WIN_PROTOCOL_RAW) ? PCSC_PROTOCOL_RAW : 0);
}

static DWORD proto_to_win(unsigned long p)
{
	return (DWORD)(p & ~(unsigned long)PCSC_PROTOCOL_RAW) | ((p & PCSC_PROTOCOL_RAW) ? WIN_PROTOCOL_RAW : 0);
}

LONG SCardEstablishContext(DWORD scope, const void *r1, const void *r2, SCARDCONTEXT *ctx)
{
	PLONG h = 0, rv;
	PLONG (*f)(PDWORD, const void *, const void *, PLONG *) = fn("SCardEstablishContext");
	if (!f)
		return SCARD_E_NO_SERVICE;
	rv = f(scope, r1, r2, &h);
	if (ctx)
		*ctx = (SCARDCONTEXT)h;
	return (LONG)rv;
}

LONG SCardReleaseContext(SCARDCONTEXT ctx)
{
	CALL("SCardReleaseContext", (PLONG), (PLONG)ctx);
}

LONG SCardCancel(SCARDCONTEXT ctx)
{
	CALL("SCardCancel", (PLONG), (PLONG)ctx);
}

LONG SCardListReadersA(SCARDCONTEXT ctx, const char *groups, char *readers, DWORD *len)
{
	PDWORD n = len ? *len : 0;
	PLONG rv;
	PLONG (*f)(PLONG, const char *, char *, PDWORD *) = fn("SCardListReaders");
	if (!f)
		return SCARD_E_NO_SERVICE;
	rv = f((PLONG)ctx, groups, readers, &n);
	if (len)
		*len = (DWORD)n;
	return (LONG)rv;
}

LONG SCardConnectA(SCARDCONTEXT ctx, const char *reader, DWORD share, DWORD protocols,
		   SCARDHANDLE *card, DWORD *active)
{
	PLONG h = 0, rv;
	PDWORD p = 0;
	PLONG (*f)(PLONG, const char *, PDWORD, PDWORD, PLONG *, PDWORD *) = fn("SCardConnect");
	if (!f)
		return SCARD_E_NO_SERVICE;
	rv = f((PLONG)ctx, reader, share, proto_to_pcsc(protocols), &h, &p);
	if (card)
		*card = (SCARDHANDLE)h;
	if (active)
		*active = proto_to_win(p);
	return (LONG)rv;
}

LONG SCardReconnect(SCARDHANDLE card, DWORD share, DWORD protocols, DWORD init, DWORD *active)
{
	PDWORD p = 0;
	PLONG rv;
	PLONG (*f)(PLONG, PDWORD, PDWORD, PDWORD, PDWORD *) = fn("SCardReconnect");
	if (!f)
		return SCARD_E_NO_SERVICE;
	rv = f((PLONG)card, share, proto_to_pcsc(protocols), init, &p);
	if (active)
		*active = proto_to_win(p);
	return (LONG)rv;
}

LONG SCardDisconnect(SCARDHANDLE card, DWORD disposition)
{
	CALL("SCardDisconnect", (PLONG, PDWORD), (PLONG)card, (PDWORD)disposition);
}

/* Windows reports the card state as one value (1 absent ... 6 specific); pcsclite as bits. */
LONG SCardStatusA(SCARDHANDLE card, char *names, DWORD *namesLen, DWORD *state, DWORD *protocol,
		  BYTE *atr, DWORD *atrLen)
{
	PDWORD nl = namesLen ? *namesLen : 0, st = 0, pr = 0, al = atrLen ? *atrLen : 0;
	PLONG rv;
	int i;
	PLONG (*f)(PLONG, char *, PDWORD *, PDWORD *, PDWORD *, BYTE *, PDWORD *) = fn("SCardStatus");
	if (!f)
		return SCARD_E_NO_SERVICE;
	rv = f((PLONG)card, names, namesLen ? &nl : NULL, &st, &pr, atr, atrLen ? &al : NULL);
	if (namesLen)
		*namesLen = (DWORD)nl;
	if (atrLen)
		*atrLen = (DWORD)al;
	if (protocol)
		*protocol = proto_to_win(pr);
	if (state) {
		*state = 0;
		for (i = 6; i >= 1; i--)
			if (st & (1UL << i)) {
				*state = (DWORD)i;
				break;
			}
	}
	return (LONG)rv;
}

LONG SCardTransmit(SCARDHANDLE card, const WIN_IO_REQUEST *sendPci, const BYTE *send, DWORD sendLen,
		   WIN_IO_REQUEST *recvPci, BYTE *recv, DWORD *recvLen)
{
	PCSC_IO_REQUEST s = { 1, sizeof(PCSC_IO_REQUEST) }, r = { 0, sizeof(PCSC_IO_REQUEST) };
	PDWORD rl = recvLen ? *recvLen : 0;
	PLONG rv;
	PLONG (*f)(PLONG, const PCSC_IO_REQUEST *, const BYTE *, PDWORD, PCSC_IO_REQUEST *, BYTE *, PDWORD *) =
		fn("SCardTransmit");
	if (!f)
		return SCARD_E_NO_SERVICE;
	if (sendPci)
		s.dwProtocol = proto_to_pcsc(sendPci->dwProtocol);
	rv = f((PLONG)card, &s, send, sendLen, recvPci ? &r : NULL, recv, &rl);
	if (recvPci)
		recvPci->dwProtocol = proto_to_win(r.dwProtocol);
	if (recvLen)
		*recvLen = (DWORD)rl;
	return (LONG)rv;
}

LONG SCardGetStatusChangeA(SCARDCONTEXT ctx, DWORD timeout, WIN_READERSTATEA *states, DWORD count)
{
	PCSC_READERSTATE *ps;
	PLONG rv;
	DWORD i;
	PLONG (*f)(PLONG, PDWORD, PCSC_READERSTATE *, PDWORD) = fn("SCardGetStatusChange");
	if (!f)
		return SCARD_E_NO_SERVICE;
	ps = calloc(count ? count : 1, sizeof *ps);
	if (!ps)
		return SCARD_E_NO_MEMORY;
	for (i = 0; i < count; i++) {
		ps[i].szReader = states[i].szReader;
		ps[i].pvUserData = states[i].pvUserData;
		ps[i].dwCurrentState = states[i].dwCurrentState;
		ps[i].dwEventState = states[i].dwEventState;
		ps[i].cbAtr = states[i].cbAtr > 33 ? 33 : states[i].cbAtr;
		memcpy(ps[i].rgbAtr, states[i].rgbAtr, ps[i].cbAtr);
	}
	rv = f((PLONG)ctx, timeout == 0xFFFFFFFF ? 0xFFFFFFFFUL : timeout, ps, count);
	for (i = 0; i < count; i++) {
		states[i].dwEventState = (DWORD)ps[i].dwEventState;
		states[i].cbAtr = (DWORD)ps[i].cbAtr;
		memcpy(states[i].rgbAtr, ps[i].rgbAtr, ps[i].cbAtr);
	}
	free(ps);
	return (LONG)rv;
}

/* ---- the smart-card database ---- */

#define SCARD_PROVIDER_PRIMARY 1
#define SCARD_PROVIDER_CSP 2
#define SCARD_PROVIDER_KSP 3
#define SCARD_PROVIDER_CARD_MODULE 0x80000001

static FILE *open_db(void)
{
	const char *path = getenv("WINAPI_SCARD_DB");
	char buf[4096];
	Dl_info info;
	if (path && *path)
		return fopen(path, "r");
	if (!dladdr((void *)open_db, &info) || !info.dli_fname)
		return NULL;
	snprintf(buf, sizeof buf, "%s", info.dli_fname);
	if (strrchr(buf, '/'))
		strcpy(strrchr(buf, '/') + 1, "smartcards.txt");
	else
		strcpy(buf, "smartcards.txt");
	return fopen(buf, "r");
}

/* Splits a line into its fields (at most 6); returns how many. */
static int split(char *line, char **field)
{
	int n = 0;
	char *p = line;
	line[strcspn(line, "\r\n")] = 0;
	while (n < 6) {
		field[n++] = p;
		p = strchr(p, '|');
		if (!p)
			break;
		*p++ = 0;
	}
	for (int i = n; i < 6; i++)
		field[i] = "";
	return n;
}

static int hex(const char *s, BYTE *out, int max)
{
	int n = 0;
	unsigned v;
	while (*s) {
		if (isspace((unsigned char)*s) || *s == ':') {
			s++;
			continue;
		}
		if (n >= max || sscanf(s, "%2x", &v) != 1 || !isxdigit((unsigned char)s[1]))
			return -1;
		out[n++] = (BYTE)v;
		s += 2;
	}
	return n;
}

static int atr_matches(char **field, const BYTE *atr, DWORD atrLen)
{
	BYTE a[36], m[36];
	int al = hex(field[1], a, 36), ml = hex(field[2], m, 36), i;
	if (al <= 0 || (DWORD)al != atrLen)
		return 0;
	if (ml != al)
		memset(m, 0xFF, sizeof m);
	for (i = 0; i < al; i++)
		if ((atr[i] & m[i]) != (a[i] & m[i]))
			return 0;
	return 1;
}

/* Copies a string or multi-string of len characters (terminators included) to out. */
static LONG give(const char *s, DWORD len, char *out, DWORD *outLen)
{
	if (!outLen)
		return SCARD_E_INVALID_PARAMETER;
	if (out && *outLen < len) {
		*outLen = len;
		return SCARD_E_INSUFFICIENT_BUFFER;
	}
	if (out)
		memcpy(out, s, len);
	*outLen = len;
	return SCARD_S_SUCCESS;
}

LONG SCardListCardsA(SCARDCONTEXT ctx, const BYTE *atr, const void *guids, DWORD guidCount,
		     char *cards, DWORD *cardsLen)
{
	char line[1024], list[8192], *field[6];
	DWORD len = 0;
	FILE *db = open_db();
	(void)ctx; (void)guids; (void)guidCount;
	if (db) {
		while (fgets(line, sizeof line, db)) {
			if (line[0] == '#' || split(line, field) < 2 || !*field[0])
				continue;
			if (atr) {
				BYTE a[36];
				int n = hex(field[1], a, 36);
				if (n <= 0 || !atr_matches(field, atr, (DWORD)n))
					continue;
			}
			if (len + strlen(field[0]) + 2 > sizeof list)
				break;
			strcpy(list + len, field[0]);
			len += strlen(field[0]) + 1;
		}
		fclose(db);
	}
	list[len++] = 0;
	if (len == 1)
		list[len++] = 0;
	return give(list, len, cards, cardsLen);
}

LONG SCardGetCardTypeProviderNameA(SCARDCONTEXT ctx, const char *cardName, DWORD providerId,
				   char *provider, DWORD *providerLen)
{
	char line[1024], *field[6];
	const char *value = NULL;
	char found[1024];
	FILE *db = open_db();
	(void)ctx;
	if (!cardName)
		return SCARD_E_INVALID_PARAMETER;
	if (db) {
		while (fgets(line, sizeof line, db)) {
			if (line[0] == '#' || split(line, field) < 2 || strcmp(field[0], cardName))
				continue;
			switch (providerId) {
			case SCARD_PROVIDER_CSP: value = field[3]; break;
			case SCARD_PROVIDER_CARD_MODULE: value = field[4]; break;
			case SCARD_PROVIDER_KSP: value = field[5]; break;
			default: value = NULL;
			}
			if (value && !*value)
				value = NULL;
			if (value) {
				snprintf(found, sizeof found, "%s", value);
				value = found;
			}
			break;
		}
		fclose(db);
	}
	if (!value)
		return SCARD_E_UNKNOWN_CARD;
	return give(value, (DWORD)strlen(value) + 1, provider, providerLen);
}
