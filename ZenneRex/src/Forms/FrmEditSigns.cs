/*
 * The list box works on the manager's own List<TopoSign>, so adding, copying and deleting change
 * that list at once, and property-grid edits change the sign objects themselves. The constructor
 * takes two snapshots that match index for index: the sign objects in their order, and field
 * copies of them. The FormClosing handler uses both to undo everything unless DialogResult is OK.
 * RefreshList rebuilds the filtered view after each change and decides which sign is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZenneRex.Forms
{
    /// <summary>
    /// Sign editor: the manager's signs in a list filtered by name or description, and the
    /// selected sign in the property grid. OK writes the files through TopoRulesManager.SaveData;
    /// closing it any other way (Cancel, Esc, the close box) puts back the signs as they were when
    /// the editor opened and writes nothing. The rules hold the sign objects themselves, so their
    /// contents are restored in place.
    /// </summary>
    public class FrmEditSigns : BaseGeonicsForm
    {
        /// <summary>
        /// This is TopoRulesManager.CurrentSignsList itself, not a copy.
        /// </summary>
        private readonly List<TopoSign> signs;
        /// <summary>
        /// Holds the sign objects present on opening, in order. Entry i matches copiesOnOpen[i].
        /// </summary>
        private readonly List<TopoSign> signsOnOpen;
        /// <summary>
        /// Copies made with the TopoSign copy constructor. They hold the values that the closing
        /// handler writes back.
        /// </summary>
        private readonly List<TopoSign> copiesOnOpen;

        private TextBox txtFilter;
        private ListBox lstSigns;
        private PropertyGrid propertyGridSign;
        private Button btnAdd;
        private Button btnCopy;
        private Button btnDel;
        private Button btnOK;
        private Button btnCancel;

        public FrmEditSigns(TopoRulesManager manager)
        {
            InitializeComponent();
            DialogName = "GcTopoSignEditor";
            // The component list editor of the property grid needs its owner form; the rule
            // editor that opened this one gets it back on closing.
            Form ownerForm = ComponentListEditor.OwnerForm;
            ComponentListEditor.OwnerForm = this;
            this.FormClosing += (sender, e) => ComponentListEditor.OwnerForm = ownerForm;
            this.Load += (sender, e) => LoadDialogData();

            signs = TopoRulesManager.CurrentSignsList;
            // ToList makes a separate list, so later Add and Remove calls on signs leave this
            // snapshot as it is.
            signsOnOpen = signs.ToList();
            copiesOnOpen = signs.Select(x => new TopoSign(x)).ToList();
            RefreshList(null);
        }

        private void RefreshList(TopoSign selectSign)
        {
            // Both sides are upper-cased, so the filter ignores case. For example, "ab" matches a
            // sign named "AB1".
            string strFilter = txtFilter.Text.ToUpper();
            lstSigns.BeginUpdate();
            lstSigns.Items.Clear();
            foreach (var sign in signs.Where(x => x.Name.ToUpper().Contains(strFilter) || x.Description.ToUpper().Contains(strFilter)))
            {
                lstSigns.Items.Add(sign);
            }
            lstSigns.EndUpdate();

            // The first listed sign is selected when the wanted one is null or filtered out. The
            // grid is cleared only when the list is empty.
            if (selectSign != null && lstSigns.Items.Contains(selectSign))
                lstSigns.SelectedItem = selectSign;
            else if (lstSigns.Items.Count > 0)
                lstSigns.SelectedIndex = 0;
            else
                propertyGridSign.SelectedObject = null;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            var sign = new TopoSign(true);
            sign.Name = TopoRulesManager.nextSignName(sign.Name);
            signs.Add(sign);
            // Clearing the filter makes sure the new sign is listed and can be selected, whatever
            // text was typed.
            txtFilter.Text = "";
            RefreshList(sign);
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            if (!(lstSigns.SelectedItem is TopoSign selected))
                return;
            var sign = new TopoSign(selected);
            sign.Name = TopoRulesManager.nextSignName(selected.Name + "_copy");
            sign.CanGenerateNextName = true;
            signs.Add(sign);
            // The filter is kept here. A copy whose name and description do not match it stays
            // hidden, and the first listed sign is selected instead.
            RefreshList(sign);
        }

        private void btnDel_Click(object sender, EventArgs e)
        {
            if (!(lstSigns.SelectedItem is TopoSign selected))
                return;
            if (MessageBox.Show($"Удалить значок \"{selected.Name}\"?", "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // Only the list entry is removed. A cancel puts the sign back, because signsOnOpen
            // still holds it.
            signs.Remove(selected);
            RefreshList(null);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            SaveDialogData();
            TopoRulesManager.SaveData(true);
            // Setting DialogResult closes the form. The closing handler then sees OK and keeps the
            // edits.
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void FrmEditSigns_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
                return;
            for (int i = 0; i < signsOnOpen.Count; i++)
            {
                TopoSign sign = signsOnOpen[i];
                bool canGenerateNextName = sign.CanGenerateNextName;
                // The flag is turned off while the old name is written back, then given its
                // previous value again.
                sign.CanGenerateNextName = false;
                sign.Name = copiesOnOpen[i].Name;
                sign.CanGenerateNextName = canGenerateNextName;
                sign.Description = copiesOnOpen[i].Description;
                sign.Bound = copiesOnOpen[i].Bound;
                // After a cancel, the sign holds the copy's Components value.
                sign.Components = copiesOnOpen[i].Components;
            }
            // Clear and AddRange work on the same list object. This restores the first order and
            // drops added signs while the manager keeps its reference to the list.
            signs.Clear();
            signs.AddRange(signsOnOpen);
        }

        private void InitializeComponent()
        {
            txtFilter = new TextBox { Name = "txtFilter", Dock = DockStyle.Top };
            lstSigns = new ListBox { Name = "lstSigns", Dock = DockStyle.Fill, IntegralHeight = false };
            propertyGridSign = new PropertyGrid { Name = "propertyGridSign", Dock = DockStyle.Fill, PropertySort = PropertySort.Categorized };
            btnAdd = new Button { Name = "btnAdd", Text = "Добавить", Dock = DockStyle.Left };
            btnCopy = new Button { Name = "btnCopy", Text = "Копировать", Width = 90, Dock = DockStyle.Left };
            btnDel = new Button { Name = "btnDel", Text = "Удалить", Dock = DockStyle.Left };
            btnOK = new Button { Name = "btnOK", Text = "OK", Dock = DockStyle.Right };
            btnCancel = new Button { Name = "btnCancel", Text = "Отмена", Dock = DockStyle.Right };

            var panelListButtons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            panelListButtons.Controls.AddRange(new Control[] { btnDel, btnCopy, btnAdd });
            var splitSigns = new SplitContainer { Width = 900, Dock = DockStyle.Fill, SplitterDistance = 300 };
            splitSigns.Panel1.Controls.AddRange(new Control[] { lstSigns, txtFilter, panelListButtons });
            splitSigns.Panel2.Controls.Add(propertyGridSign);
            var panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 32, Padding = new Padding(4) };
            panelButtons.Controls.AddRange(new Control[] { btnOK, btnCancel });

            txtFilter.TextChanged += (sender, e) => RefreshList(lstSigns.SelectedItem as TopoSign);
            lstSigns.SelectedIndexChanged += (sender, e) => propertyGridSign.SelectedObject = lstSigns.SelectedItem;
            propertyGridSign.PropertyValueChanged += (sender, e) => lstSigns.Items[lstSigns.SelectedIndex] = lstSigns.SelectedItem;
            btnAdd.Click += btnAdd_Click;
            btnCopy.Click += btnCopy_Click;
            btnDel.Click += btnDel_Click;
            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;
            FormClosing += FrmEditSigns_FormClosing;

            Controls.Add(splitSigns);
            Controls.Add(panelButtons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Text = "Редактор значков";
        }
    }
}
