/* Windows API stand-in: the Windows types the stand-in's functions take, as the Windows ABI has
   them (32-bit DWORD and BOOL), for libwinapi.so on Linux. */
#ifndef WINAPI_STUB_H
#define WINAPI_STUB_H
#include <stdint.h>

typedef uint32_t DWORD;
typedef int32_t BOOL;
typedef uint8_t BYTE;
typedef uint16_t WORD;
typedef int16_t SHORT;

#define TRUE 1
#define FALSE 0

#endif
