/*
 * Collects an IFC file path, a project name, units and the new-or-append choice, then passes them
 * with a newly read GcIfcManager to IfcBuilder. The constructor sets the radio buttons from the
 * saved setting. Each press of OK writes the setting back before the export runs, so the choice is
 * kept even when the export fails.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using GcIfcManager;
using ZenneRex.Properties;

namespace ZenneRex.Forms
{
    /// <summary>
    /// Exports the active drawing's networks, surfaces and small architectural forms to an IFC
    /// file: a new file, or added to the one there. The choice is kept in the user settings.
    /// </summary>
    public class FrmConvertProject : BaseGeonicsForm
    {
        private TextBox txtFileName;
        private TextBox txtProjectName;
        private ComboBox cmbUnits;
        private RadioButton radNewFile;
        private RadioButton radAddToFile;

        public FrmConvertProject()
        {
            InitializeComponent();
            DialogName = "frmConvertProject";
            // Any stored value other than 1 selects appending.
            radNewFile.Checked = Settings.Default.frmConvertProject_RadCopy == 1;
            radAddToFile.Checked = !radNewFile.Checked;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // OverwritePrompt is off because the chosen file may be added to rather than replaced.
            using (var dlg = new SaveFileDialog { Filter = "Файлы IFC (*.ifc)|*.ifc", FileName = txtFileName.Text, OverwritePrompt = false })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                    txtFileName.Text = dlg.FileName;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // 1 stands for a new file and 0 for appending, matching the test in the constructor.
            Settings.Default.frmConvertProject_RadCopy = radNewFile.Checked ? 1 : 0;
            Settings.Default.Save();

            string strProductName = typeof(FrmConvertProject).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
            // SelectedIndex is passed unchanged: 0 for metres and 1 for millimetres, in the order
            // the items are added in InitializeComponent.
            var builder = new IfcBuilder(txtProjectName.Text, strProductName, cmbUnits.SelectedIndex);
            // The builder reports success or failure itself; the dialog stays open after a failure.
            if (builder.BuildIfcFile(new GcIfcManager.GcIfcManager(), txtProjectName.Text, txtFileName.Text, radNewFile.Checked))
                DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            txtFileName = new TextBox { Name = "txtFileName", Dock = DockStyle.Fill };
            txtProjectName = new TextBox { Name = "txtProjectName", Dock = DockStyle.Fill, Text = "Проект" };
            cmbUnits = new ComboBox { Name = "cmbUnits", Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            cmbUnits.Items.AddRange(new object[] { "Метры", "Миллиметры" });
            cmbUnits.SelectedIndex = 0;
            radNewFile = new RadioButton { Name = "radNewFile", Text = "Создать новый файл", AutoSize = true };
            radAddToFile = new RadioButton { Name = "radAddToFile", Text = "Добавить в существующий файл", AutoSize = true };
            var btnBrowse = new Button { Name = "btnBrowse", Text = "...", Width = 30 };
            var btnOK = new Button { Name = "btnOK", Text = "OK", Dock = DockStyle.Right };
            var btnCancel = new Button { Name = "btnCancel", Text = "Отмена", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            btnBrowse.Click += btnBrowse_Click;
            btnOK.Click += btnOK_Click;

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, Padding = new Padding(6) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.Controls.Add(new Label { Text = "Файл IFC:", AutoSize = true }, 0, 0);
            table.Controls.Add(txtFileName, 1, 0);
            table.Controls.Add(btnBrowse, 2, 0);
            table.Controls.Add(new Label { Text = "Проект:", AutoSize = true }, 0, 1);
            table.Controls.Add(txtProjectName, 1, 1);
            table.Controls.Add(new Label { Text = "Единицы:", AutoSize = true }, 0, 2);
            table.Controls.Add(cmbUnits, 1, 2);
            table.Controls.Add(radNewFile, 1, 3);
            table.Controls.Add(radAddToFile, 1, 4);
            var panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 32, Padding = new Padding(4) };
            panelButtons.Controls.AddRange(new Control[] { btnOK, btnCancel });

            Controls.Add(table);
            Controls.Add(panelButtons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(480, 200);
            Text = "Экспорт в IFC";
        }
    }
}
