/* Windows API stand-in: the msi.dll (Windows Installer) functions the setup program calls.
   The database calls hand on to Debian's libmsi and read real .msi files; installing and removing
   a package records its ProductCode and ProductVersion in a state file (setting
   WINAPI_MSI_STATE, by default /tmp/winapi-msi-products, one "code<TAB>version<TAB>package" line
   per installed product), which MsiGetProductInfo reads. No files of the package are copied. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "winapi.h"
#include <libmsi.h>

/* Windows' MSIHANDLE is a 32-bit number; here it is pointer-sized, as the callers' IntPtr. */
typedef uintptr_t MSIHANDLE;

#define ERROR_SUCCESS 0
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_OPEN_FAILED 110
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INSTALL_FAILURE 1603
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608
#define ERROR_BAD_QUERY_SYNTAX 1615
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619
#define ERROR_INSTALL_TRANSFORM_FAILURE 1624
#define ERROR_FUNCTION_FAILED 1627
#define ERROR_PRODUCT_VERSION 1638
#define INSTALLSTATE_ABSENT 2

#define MAX_HANDLES 1024
static GObject *handles[MAX_HANDLES];
static GMutex lock;

static MSIHANDLE new_handle(gpointer object)
{
	MSIHANDLE h = 0;
	int i;
	g_mutex_lock(&lock);
	for (i = 0; i < MAX_HANDLES && !h; i++)
		if (!handles[i]) {
			handles[i] = object;
			h = i + 1;
		}
	g_mutex_unlock(&lock);
	if (!h)
		g_object_unref(object);
	return h;
}

static gpointer get_handle(MSIHANDLE h, GType type)
{
	gpointer object = h >= 1 && h <= MAX_HANDLES ? handles[h - 1] : NULL;
	return object && G_TYPE_CHECK_INSTANCE_TYPE(object, type) ? object : NULL;
}

/* The Windows error code for a libmsi error. */
static DWORD error_code(GError *error)
{
	static const DWORD codes[] = { ERROR_SUCCESS, 5, ERROR_INVALID_HANDLE, 8, 13, 14,
		ERROR_INVALID_PARAMETER, ERROR_OPEN_FAILED, 120, ERROR_MORE_DATA, 1168, 1246,
		ERROR_UNKNOWN_PROPERTY, ERROR_BAD_QUERY_SYNTAX, 1616, ERROR_FUNCTION_FAILED, 1628, 1629, 1804 };
	DWORD code = ERROR_FUNCTION_FAILED;
	if (error && error->domain == LIBMSI_RESULT_ERROR && error->code >= 0
			&& error->code < (int)(sizeof codes / sizeof codes[0]))
		code = codes[error->code];
	else if (error && error->domain != LIBMSI_RESULT_ERROR)
		code = ERROR_OPEN_FAILED;
	g_clear_error(&error);
	return code;
}

/* Copies s into buf as the Windows "get string" calls do: *cch is the buffer's size on entry and
   the string's length on return; a buffer too small gives ERROR_MORE_DATA. */
static DWORD copy_string(const char *s, char *buf, DWORD *cch)
{
	DWORD len = strlen(s), size = *cch;
	*cch = len;
	if (buf && size > 0) {
		strncpy(buf, s, size);
		buf[size - 1 < len ? size - 1 : len] = 0;
	}
	return buf && size > len ? ERROR_SUCCESS : ERROR_MORE_DATA;
}

DWORD MsiOpenDatabaseA(const char *path, const char *persist, MSIHANDLE *database)
{
	GError *error = NULL;
	uintptr_t mode = (uintptr_t)persist; /* MSIDBOPEN_READONLY 0, TRANSACT 1, DIRECT 2, CREATE 3 */
	LibmsiDatabase *db;
	if (!path || !database || mode > 4)
		return ERROR_INVALID_PARAMETER;
	db = libmsi_database_new(path, mode == 0 ? LIBMSI_DB_FLAGS_READONLY
			: mode >= 3 ? LIBMSI_DB_FLAGS_CREATE : 0, mode == 0 ? NULL : path, &error);
	if (!db)
		return error_code(error);
	*database = new_handle(db);
	return ERROR_SUCCESS;
}

DWORD MsiDatabaseOpenViewA(MSIHANDLE database, const char *query, MSIHANDLE *view)
{
	GError *error = NULL;
	LibmsiDatabase *db = get_handle(database, LIBMSI_TYPE_DATABASE);
	LibmsiQuery *q;
	if (!db)
		return ERROR_INVALID_HANDLE;
	if (!query || !view)
		return ERROR_INVALID_PARAMETER;
	q = libmsi_query_new(db, query, &error);
	if (!q)
		return error_code(error);
	*view = new_handle(q);
	return ERROR_SUCCESS;
}

DWORD MsiViewExecute(MSIHANDLE view, MSIHANDLE record)
{
	GError *error = NULL;
	LibmsiQuery *q = get_handle(view, LIBMSI_TYPE_QUERY);
	LibmsiRecord *rec = record ? get_handle(record, LIBMSI_TYPE_RECORD) : NULL;
	if (!q || (record && !rec))
		return ERROR_INVALID_HANDLE;
	return libmsi_query_execute(q, rec, &error) ? ERROR_SUCCESS : error_code(error);
}

DWORD MsiViewFetch(MSIHANDLE view, MSIHANDLE *record)
{
	GError *error = NULL;
	LibmsiQuery *q = get_handle(view, LIBMSI_TYPE_QUERY);
	LibmsiRecord *rec;
	if (!q)
		return ERROR_INVALID_HANDLE;
	if (!record)
		return ERROR_INVALID_PARAMETER;
	rec = libmsi_query_fetch(q, &error);
	if (!rec)
		return error ? error_code(error) : ERROR_NO_MORE_ITEMS;
	*record = new_handle(rec);
	return ERROR_SUCCESS;
}

DWORD MsiRecordGetStringA(MSIHANDLE record, DWORD field, char *buf, DWORD *cch)
{
	LibmsiRecord *rec = get_handle(record, LIBMSI_TYPE_RECORD);
	gchar *s;
	DWORD r;
	if (!rec)
		return ERROR_INVALID_HANDLE;
	if (!cch)
		return ERROR_INVALID_PARAMETER;
	s = libmsi_record_get_string(rec, field);
	r = copy_string(s ? s : "", buf, cch);
	g_free(s);
	return r;
}

DWORD MsiCloseHandle(MSIHANDLE h)
{
	GObject *object = NULL;
	if (!h)
		return ERROR_SUCCESS;
	g_mutex_lock(&lock);
	if (h <= MAX_HANDLES) {
		object = handles[h - 1];
		handles[h - 1] = NULL;
	}
	g_mutex_unlock(&lock);
	if (!object)
		return ERROR_INVALID_HANDLE;
	g_object_unref(object);
	return ERROR_SUCCESS;
}

/* The installed products: the state file's lines. */
static char *state_path(void)
{
	const char *setting = getenv("WINAPI_MSI_STATE");
	return g_strdup(setting ? setting : "/tmp/winapi-msi-products");
}

/* The line of an installed product, or NULL; lines[] is the whole file, to be freed. */
static char *find_product(const char *code, char ***lines)
{
	char *path = state_path(), *text = NULL, **l;
	g_file_get_contents(path, &text, NULL, NULL);
	*lines = g_strsplit(text ? text : "", "\n", -1);
	g_free(text);
	g_free(path);
	for (l = *lines; code && *l; l++)
		if (g_str_has_prefix(*l, code) && (*l)[strlen(code)] == '\t')
			return *l;
	return NULL;
}

/* Writes the state file without product code, plus the line add when not NULL. */
static DWORD write_products(const char *code, const char *add)
{
	char **lines, **l, *path = state_path();
	GString *out = g_string_new("");
	gboolean ok;
	find_product(NULL, &lines);
	for (l = lines; *l; l++)
		if (**l && !(g_str_has_prefix(*l, code) && (*l)[strlen(code)] == '\t'))
			g_string_append_printf(out, "%s\n", *l);
	if (add)
		g_string_append_printf(out, "%s\n", add);
	ok = g_file_set_contents(path, out->str, -1, NULL);
	g_string_free(out, TRUE);
	g_strfreev(lines);
	g_free(path);
	return ok ? ERROR_SUCCESS : ERROR_INSTALL_FAILURE;
}

DWORD MsiGetProductInfoA(const char *product, const char *property, char *buf, DWORD *cch)
{
	char **lines, *line, **fields;
	DWORD r;
	if (!product || !property || !cch)
		return ERROR_INVALID_PARAMETER;
	line = find_product(product, &lines);
	if (!line)
		r = ERROR_UNKNOWN_PRODUCT;
	else if (strcmp(property, "VersionString"))
		r = ERROR_UNKNOWN_PROPERTY;
	else {
		fields = g_strsplit(line, "\t", 3);
		r = copy_string(fields[1] ? fields[1] : "", buf, cch);
		g_strfreev(fields);
	}
	g_strfreev(lines);
	return r;
}

/* A property of an open package, or NULL. */
static char *package_property(LibmsiDatabase *db, const char *name)
{
	char *query = g_strdup_printf("select `Value` from `Property` where `Property` = '%s'", name), *value = NULL;
	LibmsiQuery *q = libmsi_query_new(db, query, NULL);
	LibmsiRecord *rec = q && libmsi_query_execute(q, NULL, NULL) ? libmsi_query_fetch(q, NULL) : NULL;
	if (rec) {
		value = libmsi_record_get_string(rec, 1);
		g_object_unref(rec);
	}
	if (q)
		g_object_unref(q);
	g_free(query);
	return value;
}

/* Installs the package: records its ProductCode and ProductVersion. The command line's
   TRANSFORMS= transform is applied to the package first; REMOVE=ALL removes the product. */
DWORD MsiInstallProductA(const char *package, const char *commandLine)
{
	LibmsiDatabase *db;
	char *code, *version, *line, **lines, *transforms;
	DWORD r = ERROR_SUCCESS;
	if (!package)
		return ERROR_INVALID_PARAMETER;
	db = libmsi_database_new(package, LIBMSI_DB_FLAGS_READONLY, NULL, NULL);
	if (!db)
		return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
	transforms = commandLine ? strstr(commandLine, "TRANSFORMS=") : NULL;
	if (transforms) {
		transforms = g_strndup(transforms + 11, strcspn(transforms + 11, " "));
		if (!libmsi_database_apply_transform(db, transforms, NULL))
			r = ERROR_INSTALL_TRANSFORM_FAILURE;
		g_free(transforms);
	}
	code = package_property(db, "ProductCode");
	version = package_property(db, "ProductVersion");
	g_object_unref(db);
	if (r == ERROR_SUCCESS && (!code || !version))
		r = ERROR_INSTALL_FAILURE;
	if (r == ERROR_SUCCESS) {
		line = find_product(code, &lines);
		if (commandLine && strstr(commandLine, "REMOVE=ALL"))
			r = line ? write_products(code, NULL) : ERROR_UNKNOWN_PRODUCT;
		else if (line)
			r = ERROR_PRODUCT_VERSION; /* another version of this product is installed */
		else {
			line = g_strdup_printf("%s\t%s\t%s", code, version, package);
			r = write_products(code, line);
			g_free(line);
		}
		g_strfreev(lines);
	}
	g_free(code);
	g_free(version);
	return r;
}

/* Only removal (INSTALLSTATE_ABSENT) changes anything; other states keep an installed product. */
DWORD MsiConfigureProductA(const char *product, int installLevel, int installState)
{
	char **lines;
	int installed;
	if (!product)
		return ERROR_INVALID_PARAMETER;
	installed = find_product(product, &lines) != NULL;
	g_strfreev(lines);
	if (!installed)
		return ERROR_UNKNOWN_PRODUCT;
	return installState == INSTALLSTATE_ABSENT ? write_products(product, NULL) : ERROR_SUCCESS;
}
