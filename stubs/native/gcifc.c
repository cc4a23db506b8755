/* Stand-in for the native helper's calls that list the active drawing's objects for the IFC
 * export. The stand-in drawing holds no networks, surfaces or small architectural forms, so every
 * list is an empty SAFEARRAY: of BSTRs for surface names and semantics, of pointers otherwise. */
#include <stdint.h>

#define VT_BSTR 8
#define VT_I8 20
#define kIfcSurface 10

void *SafeArrayCreateVector(uint16_t vt, int32_t lLbound, uint32_t cElements);

void *gcIfcGetObjects(int nType, int nOwner)
{
    (void)nOwner;
    return SafeArrayCreateVector(nType == kIfcSurface ? VT_BSTR : VT_I8, 0, 0);
}

void *gcIfcGetSemantics(int nType, int nIndex)
{
    (void)nType;
    (void)nIndex;
    return SafeArrayCreateVector(VT_BSTR, 0, 0);
}
