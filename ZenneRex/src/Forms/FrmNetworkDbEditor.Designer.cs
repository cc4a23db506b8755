namespace ZenneRex.Forms
{
    partial class FrmNetworkDbEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelTop = new System.Windows.Forms.TableLayoutPanel();
            label1 = new System.Windows.Forms.Label();
            cmbTable = new System.Windows.Forms.ComboBox();
            btnAdd = new System.Windows.Forms.Button();
            btnDel = new System.Windows.Forms.Button();
            gridViewSelectedTable = new System.Windows.Forms.DataGridView();
            contextMenuStripDataView = new System.Windows.Forms.ContextMenuStrip(components);
            ToolStripMenuItemAdd = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            ToolStripMenuItemFilter = new System.Windows.Forms.ToolStripMenuItem();
            tableLayoutPanelBottom = new System.Windows.Forms.TableLayoutPanel();
            btnCopy = new System.Windows.Forms.Button();
            btnImport = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            btnHelp = new System.Windows.Forms.Button();
            btnExport = new System.Windows.Forms.Button();
            tableLayoutPanelFilter = new System.Windows.Forms.TableLayoutPanel();
            cmbFilterValue = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            cmbFilterColumn = new System.Windows.Forms.ComboBox();
            toolTip = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanelMain.SuspendLayout();
            tableLayoutPanelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridViewSelectedTable).BeginInit();
            contextMenuStripDataView.SuspendLayout();
            tableLayoutPanelBottom.SuspendLayout();
            tableLayoutPanelFilter.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            tableLayoutPanelMain.ColumnCount = 1;
            tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelTop, 0, 0);
            tableLayoutPanelMain.Controls.Add(gridViewSelectedTable, 0, 2);
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelBottom, 0, 3);
            tableLayoutPanelMain.Controls.Add(tableLayoutPanelFilter, 0, 1);
            tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelMain.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            tableLayoutPanelMain.RowCount = 4;
            tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            tableLayoutPanelMain.Size = new System.Drawing.Size(800, 450);
            tableLayoutPanelMain.TabIndex = 0;
            // 
            // tableLayoutPanelTop
            // 
            tableLayoutPanelTop.ColumnCount = 4;
            tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            tableLayoutPanelTop.Controls.Add(label1, 0, 0);
            tableLayoutPanelTop.Controls.Add(cmbTable, 1, 0);
            tableLayoutPanelTop.Controls.Add(btnAdd, 2, 0);
            tableLayoutPanelTop.Controls.Add(btnDel, 3, 0);
            tableLayoutPanelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelTop.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanelTop.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanelTop.Name = "tableLayoutPanelTop";
            tableLayoutPanelTop.RowCount = 1;
            tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelTop.Size = new System.Drawing.Size(800, 27);
            tableLayoutPanelTop.TabIndex = 0;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = System.Windows.Forms.DockStyle.Fill;
            label1.Location = new System.Drawing.Point(3, 3);
            label1.Margin = new System.Windows.Forms.Padding(3);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(74, 21);
            label1.TabIndex = 1;
            label1.Text = "Таблица:";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbTable
            // 
            cmbTable.Dock = System.Windows.Forms.DockStyle.Fill;
            cmbTable.FormattingEnabled = true;
            cmbTable.Location = new System.Drawing.Point(83, 3);
            cmbTable.Name = "cmbTable";
            cmbTable.Size = new System.Drawing.Size(414, 21);
            cmbTable.TabIndex = 1;
            toolTip.SetToolTip(cmbTable, "Выбор таблицы для редактирования");
            cmbTable.SelectedIndexChanged += cmbTable_SelectedIndexChanged;
            // 
            // btnAdd
            // 
            btnAdd.Dock = System.Windows.Forms.DockStyle.Fill;
            btnAdd.Location = new System.Drawing.Point(503, 3);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new System.Drawing.Size(144, 21);
            btnAdd.TabIndex = 2;
            btnAdd.Text = "Добавить строку";
            toolTip.SetToolTip(btnAdd, "Добавляет новую строку. Желательно отключить сортировку!");
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += btnAdd_Click;
            // 
            // btnDel
            // 
            btnDel.Dock = System.Windows.Forms.DockStyle.Fill;
            btnDel.Location = new System.Drawing.Point(653, 3);
            btnDel.Name = "btnDel";
            btnDel.Size = new System.Drawing.Size(144, 21);
            btnDel.TabIndex = 3;
            btnDel.Text = "Удалить выделенные";
            toolTip.SetToolTip(btnDel, "Удаляет все строки, в которых есть выделенные ячейки");
            btnDel.UseVisualStyleBackColor = true;
            btnDel.Click += btnDel_Click;
            // 
            // gridViewSelectedTable
            // 
            gridViewSelectedTable.AllowUserToAddRows = false;
            gridViewSelectedTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridViewSelectedTable.ContextMenuStrip = contextMenuStripDataView;
            gridViewSelectedTable.Dock = System.Windows.Forms.DockStyle.Fill;
            gridViewSelectedTable.Location = new System.Drawing.Point(3, 57);
            gridViewSelectedTable.Name = "gridViewSelectedTable";
            gridViewSelectedTable.Size = new System.Drawing.Size(794, 363);
            gridViewSelectedTable.TabIndex = 1;
            toolTip.SetToolTip(gridViewSelectedTable, "Данные. Правой кнопкой можно вызвать меню для добавления строк или применения фильтра.");
            gridViewSelectedTable.CellEndEdit += gridViewSelectedTable_CellEndEdit;
            gridViewSelectedTable.CellFormatting += gridViewSelectedTable_CellFormatting;
            gridViewSelectedTable.DataError += gridViewSelectedTable_DataError;
            gridViewSelectedTable.RowsAdded += gridViewSelectedTable_RowsAdded;
            gridViewSelectedTable.SelectionChanged += gridViewSelectedTable_SelectionChanged;
            // 
            // contextMenuStripDataView
            // 
            contextMenuStripDataView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { ToolStripMenuItemAdd, toolStripSeparator1, ToolStripMenuItemFilter });
            contextMenuStripDataView.Name = "contextMenuStripDataView";
            contextMenuStripDataView.Size = new System.Drawing.Size(188, 54);
            // 
            // ToolStripMenuItemAdd
            // 
            ToolStripMenuItemAdd.Name = "ToolStripMenuItemAdd";
            ToolStripMenuItemAdd.Size = new System.Drawing.Size(187, 22);
            ToolStripMenuItemAdd.Text = "Добавить";
            ToolStripMenuItemAdd.Click += ToolStripMenuItemAdd_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(184, 6);
            // 
            // ToolStripMenuItemFilter
            // 
            ToolStripMenuItemFilter.Name = "ToolStripMenuItemFilter";
            ToolStripMenuItemFilter.Size = new System.Drawing.Size(187, 22);
            ToolStripMenuItemFilter.Text = "Фильтр по похожим";
            ToolStripMenuItemFilter.Click += ToolStripMenuItemFilter_Click;
            // 
            // tableLayoutPanelBottom
            // 
            tableLayoutPanelBottom.ColumnCount = 7;
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            tableLayoutPanelBottom.Controls.Add(btnCopy, 2, 0);
            tableLayoutPanelBottom.Controls.Add(btnImport, 0, 0);
            tableLayoutPanelBottom.Controls.Add(btnOK, 4, 0);
            tableLayoutPanelBottom.Controls.Add(btnCancel, 5, 0);
            tableLayoutPanelBottom.Controls.Add(btnHelp, 6, 0);
            tableLayoutPanelBottom.Controls.Add(btnExport, 1, 0);
            tableLayoutPanelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelBottom.Location = new System.Drawing.Point(0, 423);
            tableLayoutPanelBottom.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
            tableLayoutPanelBottom.RowCount = 1;
            tableLayoutPanelBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelBottom.Size = new System.Drawing.Size(800, 27);
            tableLayoutPanelBottom.TabIndex = 2;
            // 
            // btnCopy
            // 
            btnCopy.Dock = System.Windows.Forms.DockStyle.Fill;
            btnCopy.Image = Properties.Resources.DbCopy;
            btnCopy.Location = new System.Drawing.Point(63, 0);
            btnCopy.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            btnCopy.Name = "btnCopy";
            btnCopy.Size = new System.Drawing.Size(24, 27);
            btnCopy.TabIndex = 5;
            toolTip.SetToolTip(btnCopy, "Копировать БД");
            btnCopy.UseVisualStyleBackColor = true;
            btnCopy.Click += btnCopy_Click;
            // 
            // btnImport
            // 
            btnImport.Dock = System.Windows.Forms.DockStyle.Fill;
            btnImport.Image = Properties.Resources.DbImport;
            btnImport.Location = new System.Drawing.Point(3, 0);
            btnImport.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            btnImport.Name = "btnImport";
            btnImport.Size = new System.Drawing.Size(24, 27);
            btnImport.TabIndex = 4;
            toolTip.SetToolTip(btnImport, "Импорт данных");
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += btnImport_Click;
            // 
            // btnOK
            // 
            btnOK.Dock = System.Windows.Forms.DockStyle.Fill;
            btnOK.Location = new System.Drawing.Point(353, 3);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(144, 21);
            btnOK.TabIndex = 0;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            btnCancel.Location = new System.Drawing.Point(503, 3);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(144, 21);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Отмена";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            btnHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            btnHelp.Location = new System.Drawing.Point(653, 3);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new System.Drawing.Size(144, 21);
            btnHelp.TabIndex = 2;
            btnHelp.Text = "Помощь";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += btnHelp_Click;
            // 
            // btnExport
            // 
            btnExport.Dock = System.Windows.Forms.DockStyle.Fill;
            btnExport.Image = Properties.Resources.DbExport;
            btnExport.Location = new System.Drawing.Point(33, 0);
            btnExport.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            btnExport.Name = "btnExport";
            btnExport.Size = new System.Drawing.Size(24, 27);
            btnExport.TabIndex = 3;
            toolTip.SetToolTip(btnExport, "Экспорт данных");
            btnExport.UseVisualStyleBackColor = true;
            btnExport.Click += btnExport_Click;
            // 
            // tableLayoutPanelFilter
            // 
            tableLayoutPanelFilter.ColumnCount = 4;
            tableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            tableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 75F));
            tableLayoutPanelFilter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelFilter.Controls.Add(cmbFilterValue, 3, 0);
            tableLayoutPanelFilter.Controls.Add(label3, 2, 0);
            tableLayoutPanelFilter.Controls.Add(label2, 0, 0);
            tableLayoutPanelFilter.Controls.Add(cmbFilterColumn, 1, 0);
            tableLayoutPanelFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelFilter.Location = new System.Drawing.Point(0, 27);
            tableLayoutPanelFilter.Margin = new System.Windows.Forms.Padding(0);
            tableLayoutPanelFilter.Name = "tableLayoutPanelFilter";
            tableLayoutPanelFilter.RowCount = 1;
            tableLayoutPanelFilter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelFilter.Size = new System.Drawing.Size(800, 27);
            tableLayoutPanelFilter.TabIndex = 3;
            // 
            // cmbFilterValue
            // 
            cmbFilterValue.Dock = System.Windows.Forms.DockStyle.Fill;
            cmbFilterValue.FormattingEnabled = true;
            cmbFilterValue.Location = new System.Drawing.Point(500, 3);
            cmbFilterValue.Name = "cmbFilterValue";
            cmbFilterValue.Size = new System.Drawing.Size(297, 21);
            cmbFilterValue.TabIndex = 5;
            toolTip.SetToolTip(cmbFilterValue, "Значение столбца. Для числовых полей применимы знаки <, >");
            cmbFilterValue.TextChanged += cmbFilterValue_TextChanged;
            // Mono raises no TextChanged when an item of a drop-down list (a bool column's values) is picked.
            cmbFilterValue.SelectedIndexChanged += cmbFilterValue_TextChanged;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = System.Windows.Forms.DockStyle.Fill;
            label3.Location = new System.Drawing.Point(425, 3);
            label3.Margin = new System.Windows.Forms.Padding(3);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(69, 21);
            label3.TabIndex = 3;
            label3.Text = "Значение:";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Dock = System.Windows.Forms.DockStyle.Fill;
            label2.Location = new System.Drawing.Point(3, 3);
            label2.Margin = new System.Windows.Forms.Padding(3);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(114, 21);
            label2.TabIndex = 2;
            label2.Text = "Фильтр по столбцу:";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbFilterColumn
            // 
            cmbFilterColumn.Dock = System.Windows.Forms.DockStyle.Fill;
            cmbFilterColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbFilterColumn.FormattingEnabled = true;
            cmbFilterColumn.Location = new System.Drawing.Point(123, 3);
            cmbFilterColumn.Name = "cmbFilterColumn";
            cmbFilterColumn.Size = new System.Drawing.Size(296, 21);
            cmbFilterColumn.TabIndex = 4;
            toolTip.SetToolTip(cmbFilterColumn, "Выбор столбца для фильтра");
            cmbFilterColumn.SelectedIndexChanged += cmbFilterColumn_SelectedIndexChanged;
            // 
            // FrmNetworkDbEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(tableLayoutPanelMain);
            Name = "FrmNetworkDbEditor";
            Text = "Редактор БД Сетей";
            Load += FrmNetworkDbEditor_Load;
            tableLayoutPanelMain.ResumeLayout(false);
            tableLayoutPanelTop.ResumeLayout(false);
            tableLayoutPanelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)gridViewSelectedTable).EndInit();
            contextMenuStripDataView.ResumeLayout(false);
            tableLayoutPanelBottom.ResumeLayout(false);
            tableLayoutPanelFilter.ResumeLayout(false);
            tableLayoutPanelFilter.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelTop;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbTable;
        private System.Windows.Forms.DataGridView gridViewSelectedTable;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelBottom;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelFilter;
        private System.Windows.Forms.ComboBox cmbFilterValue;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbFilterColumn;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripDataView;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemAdd;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemFilter;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
