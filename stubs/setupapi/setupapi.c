/*
 * Stand-in for Windows' SetupAPI (setupapi.dll), for running the Gateway's piPortHelper under Mono.
 * It is not the real SetupAPI: it knows one device class, "Ports", whose devices are the instance ids
 * listed in the environment variable SETUPAPI_PORTS (separated by ';', e.g.
 * "ACPI\PNP0501\COM1;USB\VID_0403\COM2"). Each enable or disable is written as a line
 * "disable <instance id>" / "enable <instance id>" to the file named by SETUPAPI_LOG, or to stderr.
 * Only the functions that piPortHelper calls are here; strings are UTF-16, as the W functions take them.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_HANDLE 6
#define DIF_PROPERTYCHANGE 0x12
#define DICS_ENABLE 1
#define DICS_DISABLE 2
#define MAX_PORTS 64
#define MAX_ID 200

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { uint32_t cbSize; GUID classGuid; uint32_t devInst; void *reserved; } SP_DEVINFO_DATA;
typedef struct { uint32_t cbSize; uint32_t installFunction; uint32_t stateChange; uint32_t scope; uint32_t hwProfile; } SP_PROPCHANGE_PARAMS;
typedef struct { int magic; SP_PROPCHANGE_PARAMS params[MAX_PORTS]; int hasParams[MAX_PORTS]; } DEVINFO_SET;

static const GUID PORTS_GUID = { 0x4d36e978, 0xe325, 0x11ce, { 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18 } };
static char ports[MAX_PORTS][MAX_ID];
static int portEnabled[MAX_PORTS];
static int portCount = -1;

static void loadPorts(void)
{
    if (portCount >= 0)
        return;
    portCount = 0;
    const char *env = getenv("SETUPAPI_PORTS");
    if (env == NULL)
        return;
    char *copy = strdup(env), *save = NULL;
    for (char *tok = strtok_r(copy, ";", &save); tok != NULL && portCount < MAX_PORTS; tok = strtok_r(NULL, ";", &save)) {
        snprintf(ports[portCount], MAX_ID, "%s", tok);
        portEnabled[portCount++] = 1;
    }
    free(copy);
}

static int fail(int code)
{
    errno = code;
    return 0;
}

static void toAscii(const uint16_t *w, char *out, size_t max)
{
    size_t i = 0;
    for (; w != NULL && w[i] != 0 && i + 1 < max; i++)
        out[i] = (char)w[i];
    out[i] = 0;
}

static void logChange(const char *what, int port)
{
    const char *path = getenv("SETUPAPI_LOG");
    FILE *f = path ? fopen(path, "a") : stderr;
    if (f == NULL)
        return;
    fprintf(f, "%s %s\n", what, ports[port]);
    if (f != stderr)
        fclose(f);
}

static int validDevice(DEVINFO_SET *set, SP_DEVINFO_DATA *data)
{
    if (set == NULL || set->magic != 0x5e7 || data == NULL)
        return fail(ERROR_INVALID_HANDLE);
    if (data->cbSize != sizeof(SP_DEVINFO_DATA) || data->devInst >= (uint32_t)portCount)
        return fail(ERROR_INVALID_PARAMETER);
    return 1;
}

int SetupDiClassGuidsFromNameExW(const uint16_t *className, GUID *list, uint32_t listSize, uint32_t *required,
                                 const uint16_t *machine, void *reserved)
{
    char name[64];
    toAscii(className, name, sizeof name);
    int known = strcmp(name, "Ports") == 0;
    if (required != NULL)
        *required = known ? 1 : 0;
    if (!known)
        return 1;
    if (listSize < 1 || list == NULL)
        return fail(ERROR_INSUFFICIENT_BUFFER);
    list[0] = PORTS_GUID;
    return 1;
}

void *SetupDiGetClassDevsW(const GUID *classGuid, const uint16_t *enumerator, void *parent, uint32_t flags)
{
    loadPorts();
    DEVINFO_SET *set = calloc(1, sizeof(DEVINFO_SET));
    set->magic = 0x5e7;
    /* a class other than Ports gives an empty set */
    if (classGuid == NULL || memcmp(classGuid, &PORTS_GUID, sizeof(GUID)) != 0)
        set->magic = 0x5e8;
    return set;
}

int SetupDiEnumDeviceInfo(DEVINFO_SET *set, uint32_t index, SP_DEVINFO_DATA *data)
{
    if (set == NULL || (set->magic != 0x5e7 && set->magic != 0x5e8))
        return fail(ERROR_INVALID_HANDLE);
    if (data == NULL || data->cbSize != sizeof(SP_DEVINFO_DATA))
        return fail(ERROR_INVALID_PARAMETER);
    if (set->magic != 0x5e7 || index >= (uint32_t)portCount)
        return fail(ERROR_NO_MORE_ITEMS);
    data->classGuid = PORTS_GUID;
    data->devInst = index;
    data->reserved = NULL;
    return 1;
}

int SetupDiGetDeviceInstanceIdW(DEVINFO_SET *set, SP_DEVINFO_DATA *data, uint16_t *out, uint32_t outSize, uint32_t *required)
{
    if (!validDevice(set, data))
        return 0;
    const char *id = ports[data->devInst];
    uint32_t len = (uint32_t)strlen(id) + 1;
    if (required != NULL)
        *required = len;
    if (out == NULL || outSize < len)
        return fail(ERROR_INSUFFICIENT_BUFFER);
    for (uint32_t i = 0; i < len; i++)
        out[i] = (uint16_t)(unsigned char)id[i];
    return 1;
}

int SetupDiSetClassInstallParamsW(DEVINFO_SET *set, SP_DEVINFO_DATA *data, SP_PROPCHANGE_PARAMS *params, uint32_t size)
{
    if (!validDevice(set, data))
        return 0;
    if (params == NULL || params->cbSize != 2 * sizeof(uint32_t) || size < sizeof(SP_PROPCHANGE_PARAMS)
        || params->installFunction != DIF_PROPERTYCHANGE)
        return fail(ERROR_INVALID_PARAMETER);
    set->params[data->devInst] = *params;
    set->hasParams[data->devInst] = 1;
    return 1;
}

int SetupDiChangeState(DEVINFO_SET *set, SP_DEVINFO_DATA *data)
{
    if (!validDevice(set, data))
        return 0;
    uint32_t dev = data->devInst;
    if (!set->hasParams[dev])
        return fail(ERROR_INVALID_PARAMETER);
    if (set->params[dev].stateChange == DICS_ENABLE)
        portEnabled[dev] = 1;
    else if (set->params[dev].stateChange == DICS_DISABLE)
        portEnabled[dev] = 0;
    else
        return fail(ERROR_INVALID_PARAMETER);
    logChange(portEnabled[dev] ? "enable" : "disable", (int)dev);
    return 1;
}

int SetupDiDestroyDeviceInfoList(DEVINFO_SET *set)
{
    if (set == NULL || (set->magic != 0x5e7 && set->magic != 0x5e8))
        return fail(ERROR_INVALID_HANDLE);
    set->magic = 0;     /* kept, not freed, so that a second destroy is refused rather than a crash */
    return 1;
}
