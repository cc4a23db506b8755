using System;
using System.Runtime.InteropServices;

namespace GcIfcManager
{
    class Oleaut32
    {
        /// <summary>
        /// Returns the count itself, not an HRESULT. For the calls below, PreserveSig = false
        /// makes a failing HRESULT throw an exception, so callers catch rather than check codes.
        /// </summary>
        [DllImport("oleaut32.dll")]
        public static extern int SafeArrayGetDim(IntPtr array);

        /// <summary>
        /// Dimensions count from 1.
        /// </summary>
        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern void SafeArrayGetLBound(IntPtr array, int dimension, out int lbound);

        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern void SafeArrayGetUBound(IntPtr array, int dimension, out int ubound);

        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern void SafeArrayGetElement(IntPtr array, int[] indices, out IntPtr element);

        /// <summary>
        /// Frees the array; never use the pointer afterwards.
        /// </summary>
        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern void SafeArrayDestroy(IntPtr array);
    }
}
