/*
 * Stand-in for the native SafeGuard logging library SGM_LogStatn.dll (the log service's client side).
 * Mono loads it as libSGM_LogStatn.so for DllImport("SGM_LogStatn.dll").
 * LogMessageXML appends one line per message (event id, user SID, app id, XML arguments, tab separated)
 * to the log file named by the environment variable SGM_LOG_FILE (default /tmp/SGM_Log.log).
 * Calls on a handle that is not open return LOG_ERROR_NOT_OPEN.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <unistd.h>

#define LOG_ERROR_NOT_OPEN 30081u
#define LOG_ERROR_BUFFER 30082u
#define LOG_ERROR_WRITE 30083u
#define SERVICE_RUNNING 4
#define SERVICE_AUTO_START 2

typedef struct log_handle { struct log_handle *next; unsigned int userType; } log_handle;

static log_handle *open_handles = NULL;

static int is_open(log_handle *h)
{
    for (log_handle *p = open_handles; p != NULL; p = p->next)
        if (p == h)
            return 1;
    return 0;
}

static const char *log_file(void)
{
    const char *file = getenv("SGM_LOG_FILE");
    return (file != NULL && *file != '\0') ? file : "/tmp/SGM_Log.log";
}

unsigned int LogInitialize(void) { return 0; }

unsigned int LogUnInitialize(void) { return 0; }

unsigned int fOpenLog(void **pHandle, unsigned int uiTypeOfUser)
{
    log_handle *h = calloc(1, sizeof(log_handle));
    h->userType = uiTypeOfUser;
    h->next = open_handles;
    open_handles = h;
    *pHandle = h;
    return 0;
}

unsigned int fCloseLog(void **pHandle)
{
    log_handle *h = *pHandle;
    if (!is_open(h))
        return LOG_ERROR_NOT_OPEN;
    for (log_handle **p = &open_handles; *p != NULL; p = &(*p)->next)
        if (*p == h) { *p = h->next; break; }
    free(h);
    *pHandle = NULL;
    return 0;
}

unsigned int GetLogServiceStatusEx(intptr_t *pdwStartStatus, intptr_t *pdwStartType)
{
    *pdwStartStatus = SERVICE_RUNNING;
    *pdwStartType = SERVICE_AUTO_START;
    return 0;
}

/* Writes the current user's id as UTF-16LE, terminated by a zero character. */
unsigned int GetLoggingUser(void *pHandle, unsigned char *strUser, int size)
{
    char id[32];
    if (!is_open(pHandle))
        return LOG_ERROR_NOT_OPEN;
    int n = snprintf(id, sizeof id, "%u", (unsigned int)getuid());
    if ((n + 1) * 2 > size)
        return LOG_ERROR_BUFFER;
    memset(strUser, 0, size);
    for (int i = 0; i < n; i++)
        strUser[2 * i] = (unsigned char)id[i];
    return 0;
}

unsigned int LogMessageXML(void *pHandle, unsigned int dwEventID, const char *strSID, const char *appID, const char *strArgList)
{
    if (!is_open(pHandle))
        return LOG_ERROR_NOT_OPEN;
    FILE *f = fopen(log_file(), "a");
    if (f == NULL)
        return LOG_ERROR_WRITE;
    fprintf(f, "%u\t%s\t%s\t%s\n", dwEventID, strSID ? strSID : "", appID ? appID : "", strArgList ? strArgList : "");
    fclose(f);
    return 0;
}
