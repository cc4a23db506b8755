namespace ZenneRex.Forms
{
    partial class FrmEditTopoplanDbRecord
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.PropertyGrid propertyGridTopolineRecord;
        private System.Windows.Forms.ContextMenuStrip contextMenuTopoline;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSelectFromList;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemEditRule;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemBlockHatchParams;
        private System.Windows.Forms.Button btnHelp;

        /// <summary>
        /// Clean up any resources being used.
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.propertyGridTopolineRecord = new System.Windows.Forms.PropertyGrid();
            this.contextMenuTopoline = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItemSelectFromList = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemEditRule = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemBlockHatchParams = new System.Windows.Forms.ToolStripMenuItem();
            this.btnHelp = new System.Windows.Forms.Button();
            this.tableLayoutPanelMain.SuspendLayout();
            this.contextMenuTopoline.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 6;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanelMain.Controls.Add(this.btnOK, 1, 1);
            this.tableLayoutPanelMain.Controls.Add(this.btnCancel, 3, 1);
            this.tableLayoutPanelMain.Controls.Add(this.propertyGridTopolineRecord, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.btnHelp, 5, 1);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 2;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(576, 582);
            this.tableLayoutPanelMain.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnOK.Location = new System.Drawing.Point(269, 558);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(94, 21);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "ОК";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancel.Location = new System.Drawing.Point(374, 558);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(94, 21);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // propertyGridTopolineRecord
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.propertyGridTopolineRecord, 6);
            this.propertyGridTopolineRecord.ContextMenuStrip = this.contextMenuTopoline;
            // Mono gives the grid a menu of its own, which would win over the strip.
            this.propertyGridTopolineRecord.ContextMenu = null;
            this.propertyGridTopolineRecord.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridTopolineRecord.Location = new System.Drawing.Point(3, 3);
            this.propertyGridTopolineRecord.Name = "propertyGridTopolineRecord";
            this.propertyGridTopolineRecord.Size = new System.Drawing.Size(570, 549);
            this.propertyGridTopolineRecord.TabIndex = 2;
            this.propertyGridTopolineRecord.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGridTopolineRecord_PropertyValueChanged);
            this.propertyGridTopolineRecord.PropertySortChanged += new System.EventHandler(this.propertyGridTopolineRecord_PropertySortChanged);
            this.propertyGridTopolineRecord.Click += new System.EventHandler(this.propertyGridTopolineRecord_Click);
            // 
            // contextMenuTopoline
            // 
            this.contextMenuTopoline.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemSelectFromList,
            this.ToolStripMenuItemEditRule,
            this.ToolStripMenuItemBlockHatchParams});
            this.contextMenuTopoline.Name = "contextMenuTopoline";
            this.contextMenuTopoline.Size = new System.Drawing.Size(259, 70);
            this.contextMenuTopoline.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuTopoline_Opening);
            // 
            // ToolStripMenuItemSelectFromList
            // 
            this.ToolStripMenuItemSelectFromList.Name = "ToolStripMenuItemSelectFromList";
            this.ToolStripMenuItemSelectFromList.Size = new System.Drawing.Size(258, 22);
            this.ToolStripMenuItemSelectFromList.Text = "Выбрать из списка правил...";
            this.ToolStripMenuItemSelectFromList.Click += new System.EventHandler(this.ToolStripMenuItemSelectFromList_Click);
            // 
            // ToolStripMenuItemEditRule
            // 
            this.ToolStripMenuItemEditRule.Name = "ToolStripMenuItemEditRule";
            this.ToolStripMenuItemEditRule.Size = new System.Drawing.Size(258, 22);
            this.ToolStripMenuItemEditRule.Text = "Перейти к редактору правила...";
            this.ToolStripMenuItemEditRule.Click += new System.EventHandler(this.ToolStripMenuItemEditRule_Click);
            // 
            // ToolStripMenuItemBlockHatchParams
            // 
            this.ToolStripMenuItemBlockHatchParams.Name = "ToolStripMenuItemBlockHatchParams";
            this.ToolStripMenuItemBlockHatchParams.Size = new System.Drawing.Size(258, 22);
            this.ToolStripMenuItemBlockHatchParams.Text = "Параметры штриховки блоком...";
            this.ToolStripMenuItemBlockHatchParams.Click += new System.EventHandler(this.ToolStripMenuItemBlockHatchParams_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnHelp.Location = new System.Drawing.Point(479, 558);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(94, 21);
            this.btnHelp.TabIndex = 3;
            this.btnHelp.Text = "Помощь";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // FrmEditTopoplanDbRecord
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(576, 582);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "FrmEditTopoplanDbRecord";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Редактор линейного топознака";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.contextMenuTopoline.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
