/* Stand-in for the SafeArray calls of Windows' oleaut32.dll, which GcIfcManager.dll.config maps to
 * this library. Arrays are one-dimensional SAFEARRAYs of pointer-sized elements: BSTRs, copied out
 * and freed with the array, or plain values (pointers, object ids), copied as they are. */
#include <stdlib.h>
#include <string.h>
#include "safearray.h"

#define FADF_BSTR 0x100
#define DISP_E_BADINDEX ((int32_t)0x8002000B)

uint16_t *copy_bstr(const uint16_t *bstr);

SAFEARRAY *SafeArrayCreateVector(uint16_t vt, int32_t lLbound, uint32_t cElements)
{
    SAFEARRAY *psa = calloc(1, sizeof *psa);
    psa->cDims = 1;
    psa->fFeatures = vt == VT_BSTR ? FADF_BSTR : 0;
    psa->cbElements = sizeof(void *);
    psa->pvData = calloc(cElements ? cElements : 1, psa->cbElements);
    psa->rgsabound[0].cElements = cElements;
    psa->rgsabound[0].lLbound = lLbound;
    return psa;
}

int32_t SafeArrayGetLBound(SAFEARRAY *psa, uint32_t nDim, int32_t *plLbound)
{
    if (nDim != 1)
        return DISP_E_BADINDEX;
    *plLbound = psa->rgsabound[0].lLbound;
    return 0;
}

int32_t SafeArrayGetUBound(SAFEARRAY *psa, uint32_t nDim, int32_t *plUbound)
{
    if (nDim != 1)
        return DISP_E_BADINDEX;
    *plUbound = psa->rgsabound[0].lLbound + (int32_t)psa->rgsabound[0].cElements - 1;
    return 0;
}

int32_t SafeArrayGetElement(SAFEARRAY *psa, const int32_t *rgIndices, void *pv)
{
    int64_t i = (int64_t)rgIndices[0] - psa->rgsabound[0].lLbound;
    char *element = (char *)psa->pvData + i * psa->cbElements;
    if (i < 0 || i >= psa->rgsabound[0].cElements)
        return DISP_E_BADINDEX;
    if (psa->fFeatures & FADF_BSTR)
        *(void **)pv = copy_bstr(*(uint16_t **)element);
    else
        memcpy(pv, element, psa->cbElements);
    return 0;
}

int32_t SafeArrayDestroy(SAFEARRAY *psa)
{
    uint32_t i;
    if (!psa)
        return 0;
    for (i = 0; (psa->fFeatures & FADF_BSTR) && i < psa->rgsabound[0].cElements; i++)
        if (((void **)psa->pvData)[i])
            free((uint32_t *)((void **)psa->pvData)[i] - 1);
    free(psa->pvData);
    free(psa);
    return 0;
}
