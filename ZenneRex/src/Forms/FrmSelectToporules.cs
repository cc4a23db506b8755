using System.Windows.Forms;

namespace ZenneRex.Forms
{
    public partial class FrmSelectToporules : BaseGeonicsForm
    {
    }
}
