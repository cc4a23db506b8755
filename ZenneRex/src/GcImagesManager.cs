using System;
using System.Drawing;
using System.IO;
using System.Linq;
using GcIfcManager;

namespace ZenneRex
{
    /// <summary>
    /// Images for the geotree editor. The product's image library (GcSettings.DefaultImageLibraryName)
    /// is a Windows resource library that is not here, so its images are blank placeholders.
    /// </summary>
    public static class GcImagesManager
    {
        /// <summary>
        /// The names of the images in the product's image library.
        /// </summary>
        public static readonly string[] ImageNames = { "IDB_NODE_CLOSE", "IDB_NODE_OPEN" };

        public static Image GetBitmap(string strName)
        {
            return GetBitmap(GcSettings.DefaultImageLibraryName, strName, true);
        }

        /// <summary>
        /// An image of the product's library by name, or the image held in the file strPath.
        /// Returns null when it is not found.
        /// </summary>
        public static Image GetBitmap(string strPath, string strName, bool bSmallImage)
        {
            if (string.Equals(Path.GetFileName(strPath), GcSettings.DefaultImageLibraryName, StringComparison.OrdinalIgnoreCase))
                return ImageNames.Contains(strName) ? new Bitmap(16, 16) : null;

            if (!File.Exists(strPath))
                return null;
            try
            {
                return new Bitmap(strPath);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
