using System;
using System.Runtime.InteropServices;

namespace GcIfcManager
{
    class Oleaut32
    {
        /// <summary>
        /// PreserveSig = false makes a failing HRESULT throw an exception, so callers catch rather
        /// than check codes.
        /// </summary>
        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern int SafeArrayGetDim(IntPtr array);

        /// <summary>
        /// Dimensions count from 1.
        /// </summary>
        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern int SafeArrayGetLBound(IntPtr array, int dimension, out int lbound);

        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern int SafeArrayGetUBound(IntPtr array, int dimension, out int ubound);

        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern int SafeArrayGetElement(IntPtr array, long[] indices, out IntPtr element);

        /// <summary>
        /// Frees the array; never use the pointer afterwards.
        /// </summary>
        [DllImport("oleaut32.dll", PreserveSig = false)]
        public static extern int SafeArrayDestroy(IntPtr array);
    }
}
