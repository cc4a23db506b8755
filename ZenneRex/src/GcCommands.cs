/*
 * Registers the host command-line commands that open this plugin's editors. Most commands first
 * gather an input: a classifier code typed at a keyword prompt, a picked drawing object, or a
 * geotree panel file path. They then create a fresh ZenneRex instance and pass the input to one of
 * its Edit methods, which shows a modal form. Exceptions raised along the way are caught and shown
 * to the user instead of reaching the host. The network database command also subscribes to the
 * document's CommandEnded event, so a reload command runs after the editor closes.
 */
using ZenneRex.Forms;

using HostMgd.ApplicationServices;

using HostMgd.EditorInput;

using Microsoft.Win32;

using Teigha.DatabaseServices;
using Teigha.Runtime;

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Application = HostMgd.ApplicationServices.Application;
using Exception = System.Exception;

namespace ZenneRex
{
    /// <summary>
    /// No fields are kept, and every command builds its own ZenneRex object, so nothing carries
    /// over between runs except the event subscription made by GcNtDatabaseEditor.
    /// </summary>
    public class GcCommands
    {
        [CommandMethod("GcDtEditSigns")]
        public void GcDtEditSigns()
        {
            // Any exception, including one thrown while building the signs form, ends in an error
            // message box rather than escaping into the host.
            try
            {
                var te = new ZenneRex();
                te.EditSigns();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,"Ошибка!",MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        [CommandMethod("GcDtEditRules")]
        public void GcDtEditRules()
        {
            try {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // Ask the user to select the rule name.
                PromptKeywordOptions pko = new PromptKeywordOptions("");
                // The prompt has no keywords but allows arbitrary input, so whatever the user
                // types comes back in StringResult as the classifier code.
                pko.Message = "\nКод по классификатору:";
                pko.AllowNone = true;
                pko.AllowArbitraryInput = true;
                PromptResult pr = doc.Editor.GetKeywords(pko);
                // Pressing Enter on an empty prompt (None) or cancelling ends the command without
                // opening the editor; otherwise the typed text is passed on.
                if (pr.Status == PromptStatus.None || pr.Status == PromptStatus.Cancel)
                    return;
                var te = new ZenneRex();
                te.EditRules(pr.StringResult);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        [CommandMethod("GcDtEditTopolineRule")]
        public void GcDtEditTopolineRule()
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // Ask the user to select topoline rule name.
                PromptEntityResult per = doc.Editor.GetEntity("\nУкажите объект:");
                if (per.Status == PromptStatus.None || per.Status == PromptStatus.Cancel)
                    return;
                // The native picker returns the rule name as a BSTR pointer, which has to be
                // converted and then freed here.
                IntPtr bstrRuleName;
                DBObject selectedObject;
                using (Transaction tr = HostMgd.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    // The object is opened for write and passed by its unmanaged pointer to the
                    // native picker, which writes the chosen rule name into bstrRuleName.
                    DBObject pickedObject = tr.GetObject(per.ObjectId, OpenMode.ForWrite);
                    GcProxy.gcdtPickTopolineRule(pickedObject.UnmanagedObject, out bstrRuleName);
                    // The clone is taken inside the transaction, so the form gets a copy that
                    // stays usable after the transaction is disposed.
                    selectedObject = (DBObject)pickedObject.Clone();
                    tr.Commit();
                }
                // The conversion must come before FreeBSTR, because reading the pointer after it
                // is freed would touch released memory.
                string selRuleName = Marshal.PtrToStringBSTR(bstrRuleName);
                Marshal.FreeBSTR(bstrRuleName);
                GcUtilities.PrintAutocadMessage($"Selected rule name is '{selRuleName}'");
                var te = new ZenneRex();
                te.EditRules(selRuleName, selectedObject);
            }
            catch (Exception ex)
            {
                GcUtilities.ShowError(ex.Message);
            }
        }

        [CommandMethod("GcDtEditTopolineDbRecord")]
        public void GcDtEditTopolineDbRecord()
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // Ask the user to select the rule name.
                PromptKeywordOptions pko = new PromptKeywordOptions("");
                // This is the same keyword prompt as in GcDtEditRules, but here the code names a
                // topoplan database record rather than a rule.
                pko.Message = "\nКод по классификатору:";
                pko.AllowNone = true;
                pko.AllowArbitraryInput = true;
                PromptResult pr = doc.Editor.GetKeywords(pko);
                if (pr.Status == PromptStatus.None || pr.Status == PromptStatus.Cancel)
                    return;
                var te = new ZenneRex();
                te.EditDbRecord(pr.StringResult);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        [CommandMethod("GcDtEditGeotree")]
        public void GcDtEditGeotree()
        {
            try {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // Ask the user to select the rule name.
                PromptKeywordOptions pko = new PromptKeywordOptions("");
                pko.Message = "\nПуть к файлу описания панели геодерева:";
                // The keyword is registered with the global name _LoadDlg and the local name
                // LoadDlg. The check below accepts either name, plus the single letter Д, as a
                // request for the file dialog.
                pko.Keywords.Add("_LoadDlg", "LoadDlg", "Диалог выбора файла");
                pko.AllowNone = true;
                pko.AllowArbitraryInput = true;
                PromptResult pr = doc.Editor.GetKeywords(pko);
                if (pr.Status == PromptStatus.None || pr.Status == PromptStatus.Cancel)
                    return;
                // Any other typed text is used as the panel path as it stands, without checking
                // that the file exists.
                var panelName = pr.StringResult;
                // Show load file dialog
                if (pr.StringResult == "_LoadDlg" || pr.StringResult == "LoadDlg" || pr.StringResult == "Д") {
                    OpenFileDialog opf = new OpenFileDialog() { Filter = "Файлы геодерева (*.ttd)|*.ttd" };
                    // Cancelling the dialog, or picking a file that no longer exists, ends the
                    // command silently.
                    if (opf.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;
                    if (!System.IO.File.Exists(opf.FileName))
                        return;
                    panelName = opf.FileName;
                }
                var te = new ZenneRex();
                te.EditGeotreePanel(panelName);
            } catch (Exception ex) {
                GcUtilities.ShowError(ex.Message);
            }
        }

        [CommandMethod("GcNtDatabaseEditor")]
        public void GcNtDatabaseEditor()
        {
            try
            {
                // Access is the default, and Linux always uses SQLite. Otherwise the integer value
                // DatabaseType under the product key in HKEY_CURRENT_USER decides: a missing key
                // or value gives 0 (eAccess), and 1 gives eSqlite.
                GcNetworkDbManager.DatabaseType dbType = GcNetworkDbManager.DatabaseType.eAccess;
                if (GcProxy.isLinuxOS())
                    dbType = GcNetworkDbManager.DatabaseType.eSqlite;
                else
                {
                    // The path of the registry key comes from native code as a BSTR.
                    var regkey = Marshal.PtrToStringBSTR(GcProxy.gcdtRegistryProductKey());
                    using (var masterKey = Registry.CurrentUser.OpenSubKey(regkey))
                        dbType =
                            (GcNetworkDbManager.DatabaseType)(masterKey == null ? 0 : masterKey.GetValue("DatabaseType", 0));
                }
                var dbm = new GcNetworkDbManager(dbType);
                // StartEditor shows a modal form, so the subscription below runs only after the
                // editor closes. It is made even when StartEditor returned early with an error
                // message.
                dbm.StartEditor();
                // Check if some networks data was changed then reload it
                HostMgd.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandEnded += MdiActiveDocument_CommandEnded;
            }
            catch (Exception ex)
            {
                GcUtilities.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// This is a one-shot handler. It ignores other commands; when GcNtDatabaseEditor ends, it
        /// removes itself before sending _GcNtDatabaseReload, so each run of the editor queues one
        /// reload.
        /// </summary>
        private void MdiActiveDocument_CommandEnded(object sender, CommandEventArgs e)
        {
            if (e.GlobalCommandName == "GcNtDatabaseEditor")
            {
                HostMgd.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandEnded -= MdiActiveDocument_CommandEnded;
                HostMgd.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor
                    .Command("_GcNtDatabaseReload");
            }
        }

        [CommandMethod("GcDtHatchEditor")]
        public void GcDtHatchEditor()
        {
            // Unlike the commands above, this command and GcProjectConvert have no try/catch, so
            // an exception from the form goes to the host.
            var fm = new FrmEditHatch();
            fm.ShowDialog();
        }

        [CommandMethod("GcProjectConvert")]
        public void GcProjectConvert()
        {
            var fm = new FrmConvertProject();
            fm.ShowDialog();
        }
    }
}
