using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Application = HostMgd.ApplicationServices.Application;

namespace ZenneRex
{
    /// <summary>
    /// Messages, host commands and help shared by the commands and forms.
    /// </summary>
    public static class GcUtilities
    {
        public static void ShowError(string strMessage)
        {
            MessageBox.Show(strMessage, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void PrintAutocadMessage(string strMessage)
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(strMessage);
        }

        public static void ExecuteCommand(string strCommand)
        {
            Application.DocumentManager.MdiActiveDocument.Editor.Command(strCommand);
        }

        /// <summary>
        /// Opens a page of the product's help file, topo.chm in the data folder.
        /// </summary>
        public static void ShowHelp(IntPtr ownerHandle, string helpPage)
        {
            string strHelpFile = Marshal.PtrToStringBSTR(GcProxy.gcdtGetDataPath()) + "topo.chm";
            Help.ShowHelp(Control.FromHandle(ownerHandle), strHelpFile, HelpNavigator.Topic, helpPage);
        }
    }
}
