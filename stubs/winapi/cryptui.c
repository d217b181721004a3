/* Windows API stand-in: cryptui.dll's CryptUIDlgViewContext (libwinapi.so). Windows shows the
   certificate in its certificate dialog; here the certificate's details are written to standard
   output, and the call returns when they are written, as the dialog returns when closed. Under
   Mono, X509Certificate2.Handle is not a Windows CERT_CONTEXT but Mono's BoringSSL X509, so the
   details are printed by Mono's own libmono-btls-shared.so. */
#include <dlfcn.h>
#include <stdio.h>
#include "winapi.h"

#define CERT_STORE_CERTIFICATE_CONTEXT 1

BOOL CryptUIDlgViewContext(DWORD dwContextType, const void *pvContext, void *hwnd,
	const uint16_t *pwszTitle, DWORD dwFlags, void *pvReserved)
{
	void *(*bio_mem_new)(void);
	int (*bio_mem_get_data)(void *, void **);
	int (*bio_free)(void *);
	int (*x509_print)(const void *, void *);
	void *btls, *bio, *data = NULL;
	int len;

	if (dwContextType != CERT_STORE_CERTIFICATE_CONTEXT || pvContext == NULL)
		return FALSE;
	btls = dlopen("libmono-btls-shared.so", RTLD_NOW | RTLD_NOLOAD);
	if (btls == NULL)
		btls = dlopen("libmono-btls-shared.so", RTLD_NOW);
	if (btls == NULL)
		return FALSE;
	bio_mem_new = (void *(*)(void))dlsym(btls, "mono_btls_bio_mem_new");
	bio_mem_get_data = (int (*)(void *, void **))dlsym(btls, "mono_btls_bio_mem_get_data");
	bio_free = (int (*)(void *))dlsym(btls, "mono_btls_bio_free");
	x509_print = (int (*)(const void *, void *))dlsym(btls, "mono_btls_x509_print");
	if (!bio_mem_new || !bio_mem_get_data || !bio_free || !x509_print || !(bio = bio_mem_new()))
		return FALSE;
	if (x509_print(pvContext, bio) <= 0 || (len = bio_mem_get_data(bio, &data)) <= 0) {
		bio_free(bio);
		return FALSE;
	}
	fwrite(data, 1, len, stdout);
	fflush(stdout);
	bio_free(bio);
	return TRUE;
}
