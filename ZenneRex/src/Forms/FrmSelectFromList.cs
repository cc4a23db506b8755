/*
 * Provides a base dialog for picking one name, and two pickers built on it: FrmPickImage lists
 * GcImagesManager.ImageNames, and FrmSelectBlock lists the block definitions of the active
 * drawing. The base constructor builds the whole form. Derived classes only supply the caption,
 * the names and the current name, and expose the protected SelectedName under a property of their
 * own.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Teigha.DatabaseServices;
using Application = HostMgd.ApplicationServices.Application;

namespace ZenneRex.Forms
{
    /// <summary>
    /// A list of names to pick one from, with the current one selected. OK takes the selection,
    /// and with nothing selected it does not close the dialog.
    /// </summary>
    public class FrmSelectFromList : BaseGeonicsForm
    {
        /// <summary>
        /// The field initializer creates the list before the constructor body fills it.
        /// </summary>
        private readonly ListBox lstNames = new ListBox();

        public FrmSelectFromList(string strCaption, IEnumerable<string> names, string strCurrent)
        {
            Text = strCaption;
            ClientSize = new System.Drawing.Size(320, 400);

            // btnOK has no DialogResult of its own, so only the shared handler can close the
            // dialog with OK.
            var btnOK = new Button { Text = "OK", Dock = DockStyle.Right };
            var btnCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(4) };
            panelButtons.Controls.Add(btnOK);
            panelButtons.Controls.Add(btnCancel);

            lstNames.Dock = DockStyle.Fill;
            // Sorted is set before the items are added, so the names are listed alphabetically
            // whatever order they arrive in.
            lstNames.Sorted = true;
            foreach (var name in names)
                lstNames.Items.Add(name);
            // If strCurrent is null or is not one of the names, nothing is selected, and OK stays
            // inert until the user picks an item.
            lstNames.SelectedItem = strCurrent;
            // Double-clicking the list and pressing OK share this handler. For a modal dialog,
            // setting DialogResult is what closes it.
            EventHandler ok = (s, e) => { if (lstNames.SelectedItem != null) { DialogResult = DialogResult.OK; } };
            lstNames.DoubleClick += ok;
            btnOK.Click += ok;

            Controls.Add(lstNames);
            Controls.Add(panelButtons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// The chosen name, or "" when nothing is selected.
        /// </summary>
        protected string SelectedName => lstNames.SelectedItem as string ?? "";
    }

    public class FrmPickImage : FrmSelectFromList
    {
        public FrmPickImage(string currentImage)
            : base("Выбор изображения", GcImagesManager.ImageNames, currentImage)
        {
        }

        public string SelectedImageName => SelectedName;
    }

    /// <summary>
    /// The block definitions of the active drawing, layouts and anonymous blocks left out.
    /// </summary>
    public class FrmSelectBlock : FrmSelectFromList
    {
        public FrmSelectBlock(string currentBlock)
            : base("Выбор блока", BlockNames(), currentBlock)
        {
        }

        public string SelectedBlockName => SelectedName;

        /// <summary>
        /// Names are collected in block table order, and the sorted list box reorders them.
        /// </summary>
        private static List<string> BlockNames()
        {
            var names = new List<string>();
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId id in bt)
                {
                    var btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);
                    // IsLayout excludes the records behind model and paper space, and IsAnonymous
                    // excludes anonymous blocks.
                    if (!btr.IsLayout && !btr.IsAnonymous)
                        names.Add(btr.Name);
                }
                // Only reads took place, so the commit ends the transaction without changing the
                // drawing.
                tr.Commit();
            }
            return names;
        }
    }
}
