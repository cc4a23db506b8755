/* Stand-in for the native helper's calls that list the active drawing's objects for the IFC
 * export. Networks and surfaces are objects of the product's native core, which is not rebuilt,
 * so their lists are empty SAFEARRAYs (of BSTRs for surface names, of pointers otherwise). The
 * small architectural forms are the drawing's block references, which the host tells of as it
 * appends and erases them; each one's semantics is the group "Свойства МАФ" with "Тип" = its
 * block's name. */
#include <stdlib.h>
#include <string.h>
#include "safearray.h"

#define VT_I8 20
#define kIfcSurface 10
#define kIfcMAF 100

typedef uint16_t wchar16;
void *make_bstr(const char *utf8);
wchar16 *copy_bstr(const wchar16 *bstr);

static struct { void *objId; wchar16 *blockName; } *mafs;
static int mafCount;

void gcIfcAddMaf(void *objId, const wchar16 *bstrBlockName)
{
    mafs = realloc(mafs, (mafCount + 1) * sizeof *mafs);
    mafs[mafCount].objId = objId;
    mafs[mafCount++].blockName = copy_bstr(bstrBlockName);
}

/* An erased block reference leaves the list. */
void gcIfcEraseMaf(void *objId)
{
    int i;
    for (i = 0; i < mafCount && mafs[i].objId != objId; i++)
        ;
    if (i < mafCount) {
        free((uint32_t *)mafs[i].blockName - 1);
        memmove(mafs + i, mafs + i + 1, (--mafCount - i) * sizeof *mafs);
    }
}

void *gcIfcGetObjects(int nType, int nOwner)
{
    int n = nType == kIfcMAF ? mafCount : 0, i;
    SAFEARRAY *psa = SafeArrayCreateVector(nType == kIfcSurface ? VT_BSTR : VT_I8, 0, n);
    (void)nOwner;
    for (i = 0; i < n; i++)
        ((void **)psa->pvData)[i] = mafs[i].objId;
    return psa;
}

void *gcIfcGetSemantics(int nType, int nIndex)
{
    int n = nType == kIfcMAF && nIndex >= 0 && nIndex < mafCount ? 3 : 0;
    SAFEARRAY *psa = SafeArrayCreateVector(VT_BSTR, 0, n);
    if (n) {
        void **values = psa->pvData;
        values[0] = make_bstr("Свойства МАФ");
        values[1] = make_bstr("Тип");
        values[2] = copy_bstr(mafs[nIndex].blockName);
    }
    return psa;
}
