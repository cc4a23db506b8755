/*
 * Declares an empty GcHatchManager class with only a parameterless constructor.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace ZenneRex
{
    class GcHatchManager
    {
        public GcHatchManager()
        {
        }

    }
}
