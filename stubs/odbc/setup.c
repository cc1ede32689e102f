/*
 * Stands in for the setup part of SQL Server's ODBC driver on Windows: the ConfigDSN that
 * SQLConfigDataSource calls for the "SQL Server" driver. unixODBC's SQLConfigDataSource calls
 * ConfigDSN in the Setup library of the driver's odbcinst.ini entry, with the system or user
 * odbc.ini already chosen (a SYS request reaches it as the plain one), and writes nothing itself.
 * This adds, configures and removes the DSN with unixODBC's own ini calls.
 * Attributes: "key=value" pairs, each ended by '\0', the list ended by a second '\0'.
 */
#include <string.h>
#include <strings.h>

typedef int BOOL;
typedef unsigned short WORD;
typedef unsigned int DWORD;
typedef short RETCODE;
typedef void *HWND;
typedef const char *LPCSTR;

#define TRUE 1
#define FALSE 0

/* odbcinst.h (unixODBC's headers are in unixodbc-dev, which is not needed otherwise) */
#define ODBC_ADD_DSN 1
#define ODBC_CONFIG_DSN 2
#define ODBC_REMOVE_DSN 3
#define ODBC_ERROR_INVALID_REQUEST_TYPE 5
#define ODBC_ERROR_INVALID_KEYWORD_VALUE 8
#define ODBC_ERROR_INVALID_DSN 9
#define ODBC_ERROR_REQUEST_FAILED 11

BOOL SQLValidDSN(LPCSTR dsn);
BOOL SQLWriteDSNToIni(LPCSTR dsn, LPCSTR driver);
BOOL SQLRemoveDSNFromIni(LPCSTR dsn);
BOOL SQLWritePrivateProfileString(LPCSTR section, LPCSTR entry, LPCSTR value, LPCSTR file);
int SQLGetPrivateProfileString(LPCSTR section, LPCSTR entry, LPCSTR defaultValue, char *buffer, int size, LPCSTR file);
RETCODE SQLPostInstallerError(DWORD errorCode, LPCSTR message);

#define ODBC_INI "ODBC.INI"
#define MAX_TEXT 512

static BOOL fail(DWORD errorCode, LPCSTR message)
{
    SQLPostInstallerError(errorCode, message);
    return FALSE;
}

/* Copies the value of key from the attributes into value (empty when it is not there). */
static void find_attribute(LPCSTR attributes, LPCSTR key, char *value)
{
    size_t keyLength = strlen(key);
    value[0] = '\0';
    for (LPCSTR pair = attributes; pair != NULL && *pair != '\0'; pair += strlen(pair) + 1)
    {
        if (strncasecmp(pair, key, keyLength) == 0 && pair[keyLength] == '=')
        {
            strncpy(value, pair + keyLength + 1, MAX_TEXT - 1);
            value[MAX_TEXT - 1] = '\0';
            return;
        }
    }
}

/* Lists the DSN's entries: unixODBC caches single values for 20 seconds, but not lists. */
static BOOL dsn_exists(LPCSTR dsn)
{
    char entries[4096];
    return SQLGetPrivateProfileString(dsn, NULL, "", entries, sizeof(entries), ODBC_INI) > 0;
}

/* Writes every attribute but DSN into the DSN's section. */
static BOOL write_attributes(LPCSTR dsn, LPCSTR attributes)
{
    char key[MAX_TEXT];
    for (LPCSTR pair = attributes; pair != NULL && *pair != '\0'; pair += strlen(pair) + 1)
    {
        const char *equals = strchr(pair, '=');
        size_t keyLength = equals == NULL ? 0 : (size_t)(equals - pair);
        if (keyLength == 0 || keyLength >= sizeof(key))
        {
            return fail(ODBC_ERROR_INVALID_KEYWORD_VALUE, "Attribute is not key=value.");
        }
        memcpy(key, pair, keyLength);
        key[keyLength] = '\0';
        if (strcasecmp(key, "DSN") != 0 && !SQLWritePrivateProfileString(dsn, key, equals + 1, ODBC_INI))
        {
            return fail(ODBC_ERROR_REQUEST_FAILED, "Could not write the DSN's attribute.");
        }
    }
    return TRUE;
}

BOOL ConfigDSN(HWND hwndParent, WORD fRequest, LPCSTR lpszDriver, LPCSTR lpszAttributes)
{
    char dsn[MAX_TEXT];
    (void)hwndParent;
    find_attribute(lpszAttributes, "DSN", dsn);
    if (dsn[0] == '\0' || !SQLValidDSN(dsn))
    {
        return fail(ODBC_ERROR_INVALID_DSN, "The attributes name no valid DSN.");
    }
    switch (fRequest)
    {
        case ODBC_ADD_DSN:
            if (!SQLWriteDSNToIni(dsn, lpszDriver))
            {
                return fail(ODBC_ERROR_REQUEST_FAILED, "Could not add the DSN.");
            }
            return write_attributes(dsn, lpszAttributes);
        case ODBC_CONFIG_DSN:
            if (!dsn_exists(dsn))
            {
                return fail(ODBC_ERROR_INVALID_DSN, "The DSN does not exist.");
            }
            return write_attributes(dsn, lpszAttributes);
        case ODBC_REMOVE_DSN:
            if (!dsn_exists(dsn))
            {
                return fail(ODBC_ERROR_INVALID_DSN, "The DSN does not exist.");
            }
            if (!SQLRemoveDSNFromIni(dsn))
            {
                return fail(ODBC_ERROR_REQUEST_FAILED, "Could not remove the DSN.");
            }
            return TRUE;
        default:
            return fail(ODBC_ERROR_INVALID_REQUEST_TYPE, "Unknown request.");
    }
}
