/* Stand-in for the product's native core (the host side of the plug-in, not rebuilt here).
 * It does the plain thing for each call the plug-in makes. Strings are BSTRs laid out as Mono's
 * Marshal.PtrToStringBSTR reads them: a 4-byte byte count, then UTF-16 characters, then a NUL. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

/* Also used by the IFC object lists, built into the same library. */
void *make_bstr(const char *utf8)
{
    size_t n = strlen(utf8), len = 0, i = 0;
    uint32_t *block = malloc(4 + (n + 1) * 2);
    wchar16 *out = (wchar16 *)(block + 1);
    while (i < n) {
        unsigned char c = (unsigned char)utf8[i];
        uint32_t cp;
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        cp = extra == 0 ? c : c & (0x3F >> extra);
        for (i++; extra > 0 && i < n; extra--, i++)
            cp = (cp << 6) | ((unsigned char)utf8[i] & 0x3F);
        if (cp >= 0x10000) {
            cp -= 0x10000;
            out[len++] = (wchar16)(0xD800 + (cp >> 10));
            out[len++] = (wchar16)(0xDC00 + (cp & 0x3FF));
        } else
            out[len++] = (wchar16)cp;
    }
    out[len] = 0;
    block[0] = (uint32_t)(len * 2);
    return out;
}

/* Also used by the oleaut32 stand-in, built into the same library. */
wchar16 *copy_bstr(const wchar16 *bstr)
{
    uint32_t bytes = bstr ? ((const uint32_t *)bstr)[-1] : 0;
    uint32_t *block = malloc(4 + bytes + 2);
    wchar16 *out = (wchar16 *)(block + 1);
    block[0] = bytes;
    if (bytes)
        memcpy(out, bstr, bytes);
    out[bytes / 2] = 0;
    return out;
}

/* The data folder comes from GC_DATA_PATH, always with its trailing separator. */
void *gcdtGetDataPath(void)
{
    const char *dir = getenv("GC_DATA_PATH");
    char buf[4096];
    size_t n;
    snprintf(buf, sizeof buf - 1, "%s", dir ? dir : ".");
    n = strlen(buf);
    if (n == 0 || buf[n - 1] != '/')
        strcpy(buf + n, "/");
    return make_bstr(buf);
}

void *gcdtRegistryProductKey(void)
{
    return make_bstr("Software\\HostStandIn\\");
}

int isLinuxOS(void)
{
#ifdef __linux__
    return 1;
#else
    return 0;
#endif
}

void gcdtReloadDb(void)
{
    printf("\n[host] the symbol database would be reloaded now.\n");
    fflush(stdout);
}

void gcdtReloadGeotree(void)
{
    printf("\n[host] the geotree panels would be reloaded now.\n");
    fflush(stdout);
}

/* The topoline rule of each object, kept by the object's pointer. */
struct rule_entry { void *obj; wchar16 *rule; struct rule_entry *next; };
static struct rule_entry *rules;

void gcdtSetTopolineRule(void *obj, const wchar16 *bstrRule)
{
    struct rule_entry *e;
    for (e = rules; e && e->obj != obj; e = e->next)
        ;
    if (!e) {
        e = calloc(1, sizeof *e);
        e->obj = obj;
        e->next = rules;
        rules = e;
    } else
        free((uint32_t *)e->rule - 1);
    e->rule = copy_bstr(bstrRule);
}

void gcdtPickTopolineRule(void *obj, void **bstrRule)
{
    struct rule_entry *e;
    for (e = rules; e && e->obj != obj; e = e->next)
        ;
    *bstrRule = e ? copy_bstr(e->rule) : make_bstr("");
}

/* No preview topoline is made: 0 is the null object id, which the rule editor treats as no preview. */
void *gcdtCreatePreviewTopoline(const wchar16 *bstrRule)
{
    (void)bstrRule;
    return 0;
}

/* The CAD program's hatch palette: the stand-in has none, so it answers as a cancelled palette
 * and hands back the current name unchanged. */
int acedHatchPalletteDialog(const wchar16 *currentPattern, int loadBitmaps, wchar16 **patternName)
{
    size_t n = 0;
    (void)loadBitmaps;
    while (currentPattern && currentPattern[n])
        n++;
    *patternName = malloc((n + 1) * 2);
    if (n)
        memcpy(*patternName, currentPattern, n * 2);
    (*patternName)[n] = 0;
    return 0;
}
