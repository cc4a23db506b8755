using System.Runtime.InteropServices;
using GcIfcManager;

namespace ZenneRex
{
    /// <summary>
    /// Functions of the CAD program itself, called through the native helper library.
    /// </summary>
    public class AcadExe
    {
        /// <summary>
        /// Shows the CAD program's hatch palette. Returns false when the user cancels it.
        /// </summary>
        [DllImport(GcSettings.UnmanagedLibraryName, CharSet = CharSet.Unicode)]
        public static extern bool acedHatchPalletteDialog(string currentPattern, bool loadBitmaps, out string patternName);
    }
}
