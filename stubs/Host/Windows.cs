// Stands in for the CAD host's managed API: its dialogs (HostMgd.Windows).
using Teigha.DatabaseServices;

namespace HostMgd.Windows
{
    /// <summary>
    /// Lets the user pick one of the active drawing's linetypes from a list.
    /// </summary>
    public sealed class LinetypeDialog
    {
        public bool IncludeByBlockByLayer { get; set; }

        /// <summary>
        /// The selected linetype; set before ShowDialog, it is selected in the list.
        /// </summary>
        public ObjectId Linetype { get; set; }

        public DialogResult ShowDialog()
        {
            var database = ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            var ids = new List<ObjectId>();
            var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            using (var transaction = database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (LinetypeTable)transaction.GetObject(database.LinetypeTableId, OpenMode.ForRead))
                {
                    var name = ((LinetypeTableRecord)transaction.GetObject(id, OpenMode.ForRead)).Name;
                    if (!IncludeByBlockByLayer && (name.Equals("ByBlock", StringComparison.OrdinalIgnoreCase) || name.Equals("ByLayer", StringComparison.OrdinalIgnoreCase)))
                        continue;
                    ids.Add(id);
                    list.Items.Add(name);
                }
                transaction.Commit();
            }
            list.SelectedIndex = ids.IndexOf(Linetype);

            var ok = new Button { Text = "ОК", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            using (var form = new Form
            {
                Text = "Тип линий",
                ClientSize = new Size(280, 240),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                MaximizeBox = false,
                MinimizeBox = false,
                ShowInTaskbar = false,
                AcceptButton = ok,
                CancelButton = cancel,
            })
            {
                form.Controls.Add(list);
                form.Controls.Add(buttons);
                var result = form.ShowDialog();
                if (result == DialogResult.OK && list.SelectedIndex >= 0)
                    Linetype = ids[list.SelectedIndex];
                return result;
            }
        }
    }
}
