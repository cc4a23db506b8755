using System;
using System.Linq;
using System.Windows.Forms;
using Teigha.DatabaseServices;

namespace ZenneRex.Forms
{
    partial class FrmSelectToporules
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.tableLayoutPanelListFilter = new System.Windows.Forms.TableLayoutPanel();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lstRules = new System.Windows.Forms.ListView();
            this.groupBoxMethod = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelMethods = new System.Windows.Forms.TableLayoutPanel();
            this.radioButtonMethodRename = new System.Windows.Forms.RadioButton();
            this.radioButtonMethodSkip = new System.Windows.Forms.RadioButton();
            this.radioButtonMethodOverwrite = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanelMain.SuspendLayout();
            this.tableLayoutPanelButtons.SuspendLayout();
            this.tableLayoutPanelListFilter.SuspendLayout();
            this.groupBoxMethod.SuspendLayout();
            this.tableLayoutPanelMethods.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 2;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelButtons, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelListFilter, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.groupBoxMethod, 1, 0);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 2;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(571, 446);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // tableLayoutPanelButtons
            // 
            this.tableLayoutPanelButtons.ColumnCount = 4;
            this.tableLayoutPanelMain.SetColumnSpan(this.tableLayoutPanelButtons, 2);
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelButtons.Controls.Add(this.btnOK, 1, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btnCancel, 2, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btnHelp, 3, 0);
            this.tableLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelButtons.Location = new System.Drawing.Point(0, 416);
            this.tableLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
            this.tableLayoutPanelButtons.RowCount = 1;
            this.tableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.Size = new System.Drawing.Size(571, 30);
            this.tableLayoutPanelButtons.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnOK.Location = new System.Drawing.Point(274, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(94, 24);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancel.Location = new System.Drawing.Point(374, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(94, 24);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            this.btnHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnHelp.Location = new System.Drawing.Point(474, 3);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(94, 24);
            this.btnHelp.TabIndex = 2;
            this.btnHelp.Text = "Помощь";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // tableLayoutPanelListFilter
            // 
            this.tableLayoutPanelListFilter.ColumnCount = 2;
            this.tableLayoutPanelListFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelListFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelListFilter.Controls.Add(this.txtFilter, 1, 0);
            this.tableLayoutPanelListFilter.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanelListFilter.Controls.Add(this.lstRules, 0, 1);
            this.tableLayoutPanelListFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelListFilter.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelListFilter.Name = "tableLayoutPanelListFilter";
            this.tableLayoutPanelListFilter.RowCount = 2;
            this.tableLayoutPanelListFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelListFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelListFilter.Size = new System.Drawing.Size(345, 410);
            this.tableLayoutPanelListFilter.TabIndex = 0;
            // 
            // txtFilter
            // 
            this.txtFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFilter.Location = new System.Drawing.Point(103, 3);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(239, 20);
            this.txtFilter.TabIndex = 0;
            this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "С текстом:";
            // 
            // lstRules
            // 
            this.lstRules.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.lstRules.CheckBoxes = true;
            this.tableLayoutPanelListFilter.SetColumnSpan(this.lstRules, 2);
            this.lstRules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstRules.GridLines = true;
            this.lstRules.HideSelection = false;
            this.lstRules.Location = new System.Drawing.Point(3, 27);
            this.lstRules.Name = "lstRules";
            this.lstRules.Size = new System.Drawing.Size(339, 380);
            this.lstRules.TabIndex = 2;
            this.lstRules.UseCompatibleStateImageBehavior = false;
            this.lstRules.View = System.Windows.Forms.View.Details;
            this.lstRules.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lstRules_ItemChecked);
            this.lstRules.SelectedIndexChanged += new System.EventHandler(this.lstRules_SelectedIndexChanged);
            // 
            // groupBoxMethod
            // 
            this.groupBoxMethod.Controls.Add(this.tableLayoutPanelMethods);
            this.groupBoxMethod.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxMethod.Location = new System.Drawing.Point(354, 3);
            this.groupBoxMethod.Name = "groupBoxMethod";
            this.groupBoxMethod.Size = new System.Drawing.Size(214, 410);
            this.groupBoxMethod.TabIndex = 3;
            this.groupBoxMethod.TabStop = false;
            this.groupBoxMethod.Text = "Метод добавления существующих";
            // 
            // tableLayoutPanelMethods
            // 
            this.tableLayoutPanelMethods.ColumnCount = 1;
            this.tableLayoutPanelMethods.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMethods.Controls.Add(this.radioButtonMethodRename, 0, 0);
            this.tableLayoutPanelMethods.Controls.Add(this.radioButtonMethodSkip, 0, 1);
            this.tableLayoutPanelMethods.Controls.Add(this.radioButtonMethodOverwrite, 0, 2);
            this.tableLayoutPanelMethods.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMethods.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelMethods.Name = "tableLayoutPanelMethods";
            this.tableLayoutPanelMethods.RowCount = 4;
            this.tableLayoutPanelMethods.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelMethods.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelMethods.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelMethods.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMethods.Size = new System.Drawing.Size(208, 391);
            this.tableLayoutPanelMethods.TabIndex = 2;
            // 
            // radioButtonMethodRename
            // 
            this.radioButtonMethodRename.AutoSize = true;
            this.radioButtonMethodRename.Location = new System.Drawing.Point(3, 3);
            this.radioButtonMethodRename.Name = "radioButtonMethodRename";
            this.radioButtonMethodRename.Size = new System.Drawing.Size(106, 17);
            this.radioButtonMethodRename.TabIndex = 0;
            this.radioButtonMethodRename.TabStop = true;
            this.radioButtonMethodRename.Text = "Переименовать";
            this.radioButtonMethodRename.UseVisualStyleBackColor = true;
            // 
            // radioButtonMethodSkip
            // 
            this.radioButtonMethodSkip.AutoSize = true;
            this.radioButtonMethodSkip.Location = new System.Drawing.Point(3, 27);
            this.radioButtonMethodSkip.Name = "radioButtonMethodSkip";
            this.radioButtonMethodSkip.Size = new System.Drawing.Size(84, 17);
            this.radioButtonMethodSkip.TabIndex = 1;
            this.radioButtonMethodSkip.TabStop = true;
            this.radioButtonMethodSkip.Text = "Пропустить";
            this.radioButtonMethodSkip.UseVisualStyleBackColor = true;
            // 
            // radioButtonMethodOverwrite
            // 
            this.radioButtonMethodOverwrite.AutoSize = true;
            this.radioButtonMethodOverwrite.Location = new System.Drawing.Point(3, 51);
            this.radioButtonMethodOverwrite.Name = "radioButtonMethodOverwrite";
            this.radioButtonMethodOverwrite.Size = new System.Drawing.Size(75, 17);
            this.radioButtonMethodOverwrite.TabIndex = 2;
            this.radioButtonMethodOverwrite.TabStop = true;
            this.radioButtonMethodOverwrite.Text = "Заменить";
            this.radioButtonMethodOverwrite.UseVisualStyleBackColor = true;
            // 
            // FrmSelectToporules
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(571, 446);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "FrmSelectToporules";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Выбор правил";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelButtons.ResumeLayout(false);
            this.tableLayoutPanelListFilter.ResumeLayout(false);
            this.tableLayoutPanelListFilter.PerformLayout();
            this.groupBoxMethod.ResumeLayout(false);
            this.tableLayoutPanelMethods.ResumeLayout(false);
            this.tableLayoutPanelMethods.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        public TopoRulesManager.DublicateProcessMethod processMethod
        {
            get
            {
                if (radioButtonMethodRename.Checked) { return TopoRulesManager.DublicateProcessMethod.Rename; }
                else if (radioButtonMethodSkip.Checked) { return TopoRulesManager.DublicateProcessMethod.Skip; }
                else { return TopoRulesManager.DublicateProcessMethod.Overwrite; }
            }
            set
            {
                switch(value)
                {
                    case TopoRulesManager.DublicateProcessMethod.Rename:
                        radioButtonMethodRename.Checked = true;
                        break;
                    case TopoRulesManager.DublicateProcessMethod.Skip:
                        radioButtonMethodSkip.Checked = true;
                        break;
                    default:
                        radioButtonMethodOverwrite.Checked = true;
                        break;
                };
            }
        }
        public System.Collections.Generic.List<TopoRule> Rules = new System.Collections.Generic.List<TopoRule>();
        private System.Collections.Generic.List<TopoRule> FilteredRules = new System.Collections.Generic.List<TopoRule>();
        public System.Collections.Generic.List<TopoRule> CheckedRules = new System.Collections.Generic.List<TopoRule>();
        public string strFilter = "";
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelButtons;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelListFilter;
        private System.Windows.Forms.GroupBox groupBoxMethod;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMethods;
        private System.Windows.Forms.RadioButton radioButtonMethodRename;
        private System.Windows.Forms.RadioButton radioButtonMethodSkip;
        private System.Windows.Forms.RadioButton radioButtonMethodOverwrite;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView lstRules;

        public FrmSelectToporules(string strFltr = "", bool isImportMode = true, bool allowMultiSelect = true)
        {
            InitializeComponent();

            processMethod = TopoRulesManager.DublicateProcessMethod.Overwrite;

            lstRules.Columns.Add("Name", "Название", (int)(lstRules.Width * 0.3));
            lstRules.Columns.Add("Description", "Описание", (int)(lstRules.Width * 0.7));

            lstRules.MultiSelect = allowMultiSelect;
            lstRules.FullRowSelect = !allowMultiSelect;
            lstRules.CheckBoxes = allowMultiSelect;

            if (!isImportMode && !allowMultiSelect)
            {
                Rules = TopoRulesManager.CurrentRulesList.OrderBy(x => x.Name).ThenBy(x => x.Description).ToList();
                TopoRule rule = new TopoRule(false, false);
                rule.Name = "nil";
                rule.Description = "Не указывать правило для выбранного масштаба";
                Rules.Insert(0, rule);
            }

            UpdateList();

            if (!isImportMode)
            {
                groupBoxMethod.Visible = false;
                tableLayoutPanelMethods.Visible = false;
                foreach (Control ctrl in tableLayoutPanelMethods.Controls) { ctrl.Visible = false; }
                tableLayoutPanelMain.SetColumnSpan(tableLayoutPanelListFilter, 2);
            }

            strFilter = strFltr;
            txtFilter.Text = strFilter;
        }

        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            strFilter = txtFilter.Text.Trim().ToUpper();
            UpdateList();
        }

        public void UpdateList()
        {
            lstRules.Items.Clear();

            FilteredRules = strFilter == "" ? Rules.ToList() : Rules.Where(x => x.Name.Trim().ToUpper().Contains(strFilter) || x.Description.Trim().ToUpper().Contains(strFilter)).ToList();

            lstRules.ItemChecked -= lstRules_ItemChecked;
            lstRules.Items.AddRange(FilteredRules.Select(x => new System.Windows.Forms.ListViewItem(new[] { x.Name, x.Description })).ToArray());
            lstRules.ItemChecked += lstRules_ItemChecked;

            foreach (System.Windows.Forms.ListViewItem item in lstRules.Items)
            {
                if (CheckedRules.Any(x => x.Name == item.Text)) { item.Checked = true; }
            }
        }

        private void lstRules_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
        {
            if (e.Item.Checked && !CheckedRules.Any(x => x.Name == e.Item.Text))
            {
                CheckedRules.Add(Rules.First(x => x.Name == e.Item.Text));
            }
            else if (!e.Item.Checked && CheckedRules.Any(x => x.Name == e.Item.Text))
            {
                CheckedRules.RemoveAll(x => x.Name == e.Item.Text);
            }
        }

        public void CheckAll()
        {
            if (lstRules.Items.Count <= 10)
            {
                foreach (System.Windows.Forms.ListViewItem item in lstRules.Items)
                {
                    if (!CheckedRules.Any(x => x.Name == item.Text))
                        CheckedRules.Add(Rules.First(x => x.Name == item.Text));
                    item.Checked = true;
                }
            }
        }

        public string SelectedRule { get; private set; }

        private void lstRules_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstRules.SelectedItems.Count > 0)
            {
                SelectedRule = lstRules.SelectedItems[0].Text;
            }
        }

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnHelp;

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShowHelp(@"nabory.htm");
        }
    }
}
