/*
 * Holds fixed string constants naming a native library, a platform file extension, an image
 * library and an icon file.
 */
using System.Windows.Forms;

namespace GcIfcManager
{
    class GcSettings
    {
        /// <summary>
        /// As const fields, these values are copied into callers at compile time, so changing one
        /// means rebuilding those callers.
        /// </summary>
        public const string UnmanagedLibraryName = "GcCommon";
        public const string PlatformVersion = "";
        public const string PlatformExtension = ".nrx";
        public const string ProductFolder = "";
        public const string DefaultImageLibraryName = "lannerel.dll";
        public const string ProductIconPath = "nAllalor.ico";
    }
}
