/* Stand-in for sgmcbin.dll, the native crypto/keystore library of the LANVANIA client, built into libsgmcbin.so.
 * It serves the keystore functions the LANVANIA wrapper calls from a key file named by env LANVANIA_KEY_FILE
 * (default /tmp/LANVANIAKeys.txt), one key a line: name<TAB>GUID<TAB>type<TAB>key as 64 hex digits (type 2 marks
 * the Kepler key). Strings cross as UTF-16 (the wrapper's CharSet is Unicode); names and GUIDs are ASCII.
 * Functions return 0 on success, an error code otherwise. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define ERR_NOT_INITIALIZED 0x80100001u
#define ERR_NO_KEYSTORE     0x80100002u
#define ERR_BAD_HANDLE      0x80100003u
#define ERR_NO_MORE_KEYS    0x80100004u
#define ERR_KEY_NOT_FOUND   0x80100005u
#define ERR_BUFFER_TOO_SMALL 0x80100006u
#define ERR_KEY_UNAVAILABLE 0x80100007u
#define MAX_KEYS 64

typedef struct { char name[128]; char guid[64]; unsigned type; int hasKey; } Key;

static int initialized;
static Key keys[MAX_KEYS];
static int keyCount, storeOpen, enumPos;
static const uint32_t StoreHandle = 1;

static void ToUtf8(const uint16_t *in, char *out, size_t size)
{
    size_t i = 0;
    for (; in && *in && i + 1 < size; in++) out[i++] = (char)(*in < 128 ? *in : '?');
    out[i] = 0;
}

static uint32_t ToUtf16(const char *in, uint16_t *out, uint32_t length)
{
    size_t n = strlen(in);
    if (n + 1 > length) return ERR_BUFFER_TOO_SMALL;
    for (size_t i = 0; i <= n; i++) out[i] = (unsigned char)in[i];
    return 0;
}

static Key *Find(const uint16_t *name)
{
    char text[128];
    ToUtf8(name, text, sizeof text);
    for (int i = 0; i < keyCount; i++)
        if (strcmp(keys[i].name, text) == 0) return &keys[i];
    return NULL;
}

uint32_t CBIInitialize(void *initParams) { initialized = 1; return 0; }

uint32_t CBIFinalize(void) { initialized = 0; storeOpen = 0; return 0; }

uint32_t CBIKeyStoreOpen(const uint16_t *storeName, uint32_t cryptoHdlCert, uint32_t *pKeyStoreHdl)
{
    const char *path = getenv("LANVANIA_KEY_FILE");
    char line[512];
    FILE *file;
    if (!initialized) return ERR_NOT_INITIALIZED;
    file = fopen(path && *path ? path : "/tmp/LANVANIAKeys.txt", "r");
    if (!file) return ERR_NO_KEYSTORE;
    keyCount = 0;
    while (keyCount < MAX_KEYS && fgets(line, sizeof line, file)) {
        char hex[129] = "";
        Key *key = &keys[keyCount];
        if (sscanf(line, "%127[^\t]\t%63[^\t]\t%u\t%128s", key->name, key->guid, &key->type, hex) < 3) continue;
        key->hasKey = strlen(hex) == 64 && strspn(hex, "0123456789abcdefABCDEF") == 64;
        keyCount++;
    }
    fclose(file);
    storeOpen = 1;
    enumPos = 0;
    *pKeyStoreHdl = StoreHandle;
    return 0;
}

uint32_t CBIKeyStoreClose(uint32_t keyStoreHdl, int fClearKeys)
{
    if (!storeOpen || keyStoreHdl != StoreHandle) return ERR_BAD_HANDLE;
    storeOpen = 0;
    if (fClearKeys) keyCount = 0;
    return 0;
}

/* flags 0 starts the enumeration, any other value continues it; keyWildcard "*" (or NULL) matches every key,
 * anything else one key by name. */
uint32_t CBIKeyStoreEnumKey(uint32_t ksHdl, uint32_t flags, const uint16_t *keyWildcard, uint16_t *keyName, uint32_t length)
{
    char wildcard[128];
    if (!storeOpen || ksHdl != StoreHandle) return ERR_BAD_HANDLE;
    ToUtf8(keyWildcard, wildcard, sizeof wildcard);
    if (flags == 0) enumPos = 0;
    for (; enumPos < keyCount; enumPos++)
        if (!keyWildcard || strcmp(wildcard, "*") == 0 || strcmp(wildcard, keys[enumPos].name) == 0)
            return ToUtf16(keys[enumPos++].name, keyName, length);
    return ERR_NO_MORE_KEYS;
}

uint32_t CBIKeyStoreGetKeyName(uint32_t keyStoreHdl, const uint16_t *strKeyName, uint16_t *keyName, uint32_t length, uint32_t *keyType)
{
    Key *key;
    if (!storeOpen || keyStoreHdl != StoreHandle) return ERR_BAD_HANDLE;
    if (!(key = Find(strKeyName))) return ERR_KEY_NOT_FOUND;
    *keyType = key->type;
    return ToUtf16(key->name, keyName, length);
}

uint32_t CBIKeyStoreGetKeyGUID(uint32_t keyStoreHdl, const uint16_t *strKeyName, uint16_t *keyGUID, uint32_t length)
{
    Key *key;
    if (!storeOpen || keyStoreHdl != StoreHandle) return ERR_BAD_HANDLE;
    if (!(key = Find(strKeyName))) return ERR_KEY_NOT_FOUND;
    return ToUtf16(key->guid, keyGUID, length);
}

/* Hands out a key handle (its index + 1) when the key's material is in the store. */
uint32_t CBIKeyStoreGetKey(uint32_t keyStoreHdl, const uint16_t *strKeyName, uint32_t *pKeyHdl)
{
    Key *key;
    if (!storeOpen || keyStoreHdl != StoreHandle) return ERR_BAD_HANDLE;
    if (!(key = Find(strKeyName))) return ERR_KEY_NOT_FOUND;
    if (!key->hasKey) return ERR_KEY_UNAVAILABLE;
    *pKeyHdl = (uint32_t)(key - keys) + 1;
    return 0;
}
