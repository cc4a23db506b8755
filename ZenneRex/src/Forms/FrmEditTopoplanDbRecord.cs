/*
 * Shows a topographic sign record (line, point or area), or any other object, in a property grid,
 * and picks the caption and help page from the record's runtime type. On OK it saves the database
 * that matches that type. The grid's context menu is built when it opens, from the selected grid
 * item: line records get rule selection and rule editing, area records get block hatch parameters.
 * Editing hatch parameters opens a second instance of this form in its generic-object mode and
 * hides this one until it closes. HatchDataSaved tells the caller whether that nested dialog saved
 * the hatch database.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;

namespace ZenneRex.Forms
{
    public partial class FrmEditTopoplanDbRecord : BaseGeonicsForm
    {
        /// <summary>
        /// Null when the generic constructor is used; every handler checks for null before running
        /// record-specific logic.
        /// </summary>
        private readonly TopoplanDatabaseRecord currentRecord;
        private readonly string strHelp;
        /// <summary>
        /// Set to true only when the nested hatch dialog closes with OK and the hatch database has
        /// been saved.
        /// </summary>
        public bool HatchDataSaved = false;

        public FrmEditTopoplanDbRecord(TopoplanDatabaseRecord rec)
        {
            InitializeComponent();

            currentRecord = rec;
            propertyGridTopolineRecord.SelectedObject = this.currentRecord;
            propertyGridTopolineRecord.PropertySort = PropertySort.Categorized;

            // Types are compared exactly, so a derived record type matches no branch; it keeps the
            // designer caption and leaves strHelp null.
            if (currentRecord.GetType() == typeof(TopoLineDatabaseRecord))
            {
                this.Text = "Редактор линейного топознака";
                this.strHelp = "topoline_editor.htm";
            }
            else if (currentRecord.GetType() == typeof(TopoPointDatabaseRecord))
            {
                this.Text = "Редактор точечного топознака";
                this.strHelp = "topopoint_editor.htm";
            }
            else if (currentRecord.GetType() == typeof(TopoAreaDatabaseRecord))
            {
                this.Text = "Редактор площадного топознака";
                this.strHelp = "topoarea_editor.htm";

                // Hatch data is loaded before SetRecordInfo is called. Indexes 0 to 4 stand for
                // scales 500, 1000, 2000, 5000 and 10000, the same mapping that
                // ToolStripMenuItemBlockHatchParams_Click uses.
                TopoHatchDatabase.Database.LoadData(true);
                var arearec = (TopoAreaDatabaseRecord)rec;
                arearec.HatchInfo500.SetRecordInfo(arearec.Code, 0);
                arearec.HatchInfo1000.SetRecordInfo(arearec.Code, 1);
                arearec.HatchInfo2000.SetRecordInfo(arearec.Code, 2);
                arearec.HatchInfo5000.SetRecordInfo(arearec.Code, 3);
                arearec.HatchInfo10000.SetRecordInfo(arearec.Code, 4);
            }
        }

        // Отображение в гриде произвольного объекта
        public FrmEditTopoplanDbRecord(object rec, string strCaption, string strHelpUrl)
        {
            InitializeComponent();

            // With currentRecord null, OK only closes with DialogResult.OK and saves nothing, so
            // the caller saves the object, as ToolStripMenuItemBlockHatchParams_Click does.
            this.strHelp = strHelpUrl;
            currentRecord = null;
            propertyGridTopolineRecord.SelectedObject = rec;
            propertyGridTopolineRecord.PropertySort = PropertySort.Categorized;

            this.Text = strCaption;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (this.currentRecord == null)
            {
                this.DialogResult = DialogResult.OK;
                return;
            }

            // Сохраняем топознак
            if (currentRecord.GetType() == typeof(TopoLineDatabaseRecord))
            {
                TopoLineDatabase.Database.SaveData("");
            }
            else if (currentRecord.GetType() == typeof(TopoPointDatabaseRecord))
            {
                TopoPointDatabase.Database.SaveData("");
            }
            else if (currentRecord.GetType() == typeof(TopoAreaDatabaseRecord))
            {
                TopoAreaDatabase.Database.SaveData("");
                // The area OK also saves the whole hatch database, because hatch settings are
                // edited through the area record.
                TopoHatchDatabase.Database.SaveData();
            }
            this.DialogResult = DialogResult.OK;
        }

        private void propertyGridTopolineRecord_PropertySortChanged(object sender, EventArgs e)
        {
            // Turning alphabetical sorting on is undone at once, so the grid always stays grouped
            // by category.
            if (propertyGridTopolineRecord.PropertySort == PropertySort.CategorizedAlphabetical)
                propertyGridTopolineRecord.PropertySort = PropertySort.Categorized;
        }

        private void contextMenuTopoline_Opening(object sender, CancelEventArgs e)
        {
            // Generic objects and point records never get a menu.
            if ((currentRecord == null) || (currentRecord.GetType() == typeof(TopoPointDatabaseRecord)))
            {
                e.Cancel = true;
                return;
            }

            if (currentRecord.GetType() == typeof(TopoLineDatabaseRecord))
            {
                // Whether a property is a rule is decided by its name starting with "Name". Its
                // draw type is found by replacing "Name" with "DrawType", so a property NameX is
                // paired with DrawTypeX.
                ToolStripMenuItemBlockHatchParams.Visible = false;

                // Проверяем выбранное свойство на принадлежность к группе правил начертания
                if (this.propertyGridTopolineRecord.SelectedGridItem?.PropertyDescriptor == null ||
                    !this.propertyGridTopolineRecord.SelectedGridItem.PropertyDescriptor.Name.StartsWith("Name"))
                {
                    e.Cancel = true;
                    return;
                }

                // Проверяем тип начертания линии - если сплошная линия, кнопки не показываем
                PropertyInfo drawTypeProperty = currentRecord.GetType().GetProperty(this.propertyGridTopolineRecord.SelectedGridItem.PropertyDescriptor.Name.Replace("Name", "DrawType"));
                // When a rule property has no matching DrawType property, the menu is suppressed.
                if (drawTypeProperty == null)
                {
                    e.Cancel = true;
                    return;
                }

                // The cast expects the property to hold a TopolineDrawType. The menu is hidden for
                // plain polylines, which use no rule.
                TopolineDrawType type = (TopolineDrawType)drawTypeProperty.GetValue(currentRecord);
                e.Cancel = (type == TopolineDrawType.TopolineDrawTypePolyline);
            }
            else if (currentRecord.GetType() == typeof(TopoAreaDatabaseRecord))
            {
                ToolStripMenuItemSelectFromList.Visible = false;
                ToolStripMenuItemEditRule.Visible = false;

                // Показываем только если свойство = иконке блока
                object value = this.propertyGridTopolineRecord.SelectedGridItem.Value;
                // Matching is done on the displayed string of the value, not on its type.
                e.Cancel = (value == null) || (value.ToString() != TopoAreaDatabaseRecord.HatchByBlockDisplayValue);
            }
        }
        private void ToolStripMenuItemSelectFromList_Click(object sender, EventArgs e)
        {
            // This form stays hidden while the nested dialog is open and is shown again whatever
            // the result.
            this.Hide();
            // Taken before the nested dialog: a disabled grid may lose its selection meanwhile.
            GridItem item = this.propertyGridTopolineRecord.SelectedGridItem;
            string oldRule = item.Value.ToString();
            using FrmSelectToporules dlg = new FrmSelectToporules(oldRule, false, false);
            // Cancelling, or choosing an empty rule, leaves the property unchanged.
            if ((dlg.ShowDialog() == DialogResult.OK) && (!string.IsNullOrEmpty(dlg.SelectedRule)))
            {
                // The value is written through the descriptor onto the grid's selected object, and
                // Refresh then redraws the grid.
                item.PropertyDescriptor.SetValue(
                    this.propertyGridTopolineRecord.SelectedObject, 
                    dlg.SelectedRule);

                this.propertyGridTopolineRecord.Refresh();
            }
            this.Show();
        }

        private void ToolStripMenuItemEditRule_Click(object sender, EventArgs e)
        {
            this.Hide();
            // The rule editor is opened by the selected value's text, and nothing is written back
            // to the grid afterwards.
            string rule = this.propertyGridTopolineRecord.SelectedGridItem.Value.ToString();
            ZenneRex topoEd = new ZenneRex();
            topoEd.EditRules(rule, null);
            this.Show();
        }

        private void ToolStripMenuItemBlockHatchParams_Click(object sender, EventArgs e)
        {
            TopoAreaDatabaseRecord selectedTopomark = (TopoAreaDatabaseRecord)this.propertyGridTopolineRecord.SelectedObject;
            int index;
            // Property names map to the scale indexes set in the constructor. Any other name,
            // HatchInfo1000 included, falls back to index 1.
            switch (this.propertyGridTopolineRecord.SelectedGridItem.PropertyDescriptor.Name)
            {
                case "HatchInfo500" : index = 0; break;
                case "HatchInfo2000": index = 2; break;
                case "HatchInfo5000": index = 3; break;
                case "HatchInfo10000" : index = 4; break;
                default: index = 1; break;
            }
            TopoHatchData hatchRec = TopoHatchDatabase.Database.Record(selectedTopomark.Code, index, true);
            // A copy is taken before editing so that a cancelled dialog can restore the record.
            TopoHatchData opened = new TopoHatchData().CopyFrom(hatchRec);

            string helpUrl = "topoarea_editor.htm";
            using FrmEditTopoplanDbRecord frmTopoHatch = new FrmEditTopoplanDbRecord(hatchRec, "Редактор параметров штриховки", helpUrl);
            this.Hide();
            // The type editor's owner points at the nested form only while it is shown and is
            // cleared afterwards.
            BlockSelectorTypeEditor.OwnerForm = frmTopoHatch;
            if (frmTopoHatch.ShowDialog() == DialogResult.OK)
            {
                TopoHatchDatabase.Database.SaveData();
                this.HatchDataSaved = true;
            }
            else
                // Otherwise its old values are put back, as the area editor's OK saves the whole hatch database.
                hatchRec.CopyFrom(opened);
            BlockSelectorTypeEditor.OwnerForm = null;
            this.Show();
        }

        private void propertyGridTopolineRecord_Click(object sender, EventArgs e)
        {

        }

        private void propertyGridTopolineRecord_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if(this.currentRecord != null)
            {
                // Проверяем на изменение свойости описывающей правило (начертания или обозначения)
                if ((currentRecord.GetType() == typeof(TopoPointDatabaseRecord)) || (currentRecord.GetType() == typeof(TopoLineDatabaseRecord)))
                {
                    // Here any property whose name contains "Name" counts, unlike the StartsWith
                    // check used by the menu. A value cleared to an empty string is stored as
                    // "nil".
                    if (e.ChangedItem.PropertyDescriptor.Name.Contains("Name") == true)
                    {
                        var prop = this.currentRecord.GetType().GetProperty(e.ChangedItem.PropertyDescriptor.Name);
                        object val = prop.GetValue(this.currentRecord);
                        if (val.ToString() == "")
                        {
                            prop.SetValue(this.currentRecord, "nil");
                        }
                    }
                }
            }

            // The grid is refreshed after every change so it shows the substituted value.
            this.propertyGridTopolineRecord.Refresh();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // In generic mode strHelp holds the URL passed to the constructor.
            this.ShowHelp(strHelp);
        }
    }
}
