/* The one-dimensional SAFEARRAY of the oleaut32 stand-in, whose elements the IFC object lists fill. */
#include <stdint.h>

#define VT_BSTR 8

typedef struct { uint32_t cElements; int32_t lLbound; } SAFEARRAYBOUND;
typedef struct {
    uint16_t cDims, fFeatures;
    uint32_t cbElements, cLocks;
    void *pvData;
    SAFEARRAYBOUND rgsabound[1];
} SAFEARRAY;

SAFEARRAY *SafeArrayCreateVector(uint16_t vt, int32_t lLbound, uint32_t cElements);
