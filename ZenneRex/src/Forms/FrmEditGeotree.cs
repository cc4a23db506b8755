/*
 * Edits a geotree panel, a hierarchy of GeotreeRecord objects held by
 * GeotreeRecord.GeotreeManager, shown as a TreeView beside a PropertyGrid. ReloadPanelInfo
 * rebuilds the view from the manager's current panel. Each later edit (add, paste, cut, remove,
 * move) first changes the record model, through the manager or the record, and then patches the
 * TreeView to match, so no full reload is needed. Every TreeNode carries its record in Tag, and
 * each handler casts it back. Copy and cut only store a source node in form fields until Insert
 * uses it. Commands holding a gctcznak code are tied to the line, point and area topo sign
 * databases, and OK or Apply save the panel and ask GcProxy to reload the geotree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace ZenneRex.Forms
{
    public class FrmEditGeotree : BaseGeonicsForm
    {
        /// <summary>
        /// ImageList keys for the closed and open folder images. The expand and collapse handlers
        /// swap between them, and nodes with no icon of their own that have children start out
        /// closed.
        /// </summary>
        string strImageNodeClose = "IDB_NODE_CLOSE";
        string strImageNodeOpen = "IDB_NODE_OPEN";
        /// <summary>
        /// ImageList key of a blank 16x16 bitmap. Nodes with no usable icon get it, so every node
        /// takes up the same indent whether or not it shows a picture.
        /// </summary>
        private string strEmpty = "NODE_NONE";
        /// <summary>
        /// Clipboard state shared by Copy, Copy All, Cut All and Insert. nodeToCopy is the source
        /// node, copyAllNodes says whether its subtree goes with it, and cutNodes says the source
        /// is removed after a paste.
        /// </summary>
        TreeNode nodeToCopy;
        bool copyAllNodes;
        bool cutNodes;

        /// <summary>
        /// Topo database record matched to the right-clicked node's gctcznak code.
        /// contextMenuTree_Opened sets it, and Edit or Delete Topo reads it once and clears it.
        /// </summary>
        TopoplanDatabaseRecord _CurrentContextRecord;

        /// <summary>
        /// Help page passed to both topo sign dialogs opened from
        /// ToolStripMenuItemCreateCommandByTopoCode_Click.
        /// </summary>
        private const string TopoSignMasterHelpUrl = "mastertopo.htm";

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanelMain;
        private Button btnCancel;
        private Button btnOK;
        private Button btnApply;
        private SplitContainer splitTreeView;
        private GroupBox groupGeotreePanel;
        private GroupBox groupGeotreeRecord;
        private PropertyGrid propertyGridTreeRecord;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem ToolStripMenuItemGeotreePanel;
        private ToolStripMenuItem ToolStripMenuItemLoad;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem ToolStripMenuItemSave;
        private ToolStripMenuItem ToolStripMenuItemSaveAs;
        private TreeView treeGeotree;
        private ContextMenuStrip contextMenuTree;
        private ToolStripMenuItem ToolStripMenuItemAdd;
        private ToolStripMenuItem ToolStripMenuItemAddChild;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem ToolStripMenuItemCopy;
        private ToolStripMenuItem ToolStripMenuItemCopyAll;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem ToolStripMenuItemInsert;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem ToolStripMenuItemRemove;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem ToolStripMenuItemMoveUp;
        private ToolStripMenuItem ToolStripMenuItemMoveDown;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem ToolStripMenuItemCutAll;
        private ToolStripSeparator toolStripSeparatorGeoLine;
        private ToolStripMenuItem ToolStripMenuItemEditTopo;
        private ToolStripMenuItem ToolStripMenuItemDeleteTopo;
        private ToolStripMenuItem ToolStripMenuItemCreateTopo;
        private ToolStripMenuItem ToolStripMenuItemCreateTopoLine;
        private ToolStripMenuItem ToolStripMenuItemCreateTopoArea;
        private ToolStripMenuItem ToolStripMenuItemCreateTopoPoint;
        private Button btnHelp;
        private ToolStripMenuItem ToolStripMenuItemCreateCommandByTopoCode;

        /// <summary>
        /// Builds the controls and fills the tree's ImageList, then loads the current panel.
        /// ReloadPanelInfo must run last, because ReloadTree calls UpdateTreeNodeIcon, which looks
        /// up the keys added here.
        /// </summary>
        public FrmEditGeotree()
        {
            InitializeComponent();
            // The same switch is made again in propertyGridTreeRecord_PropertySortChanged whenever
            // the user picks the categorized view, so the grid always stays alphabetical.
            if (propertyGridTreeRecord.PropertySort == PropertySort.CategorizedAlphabetical)
            {
                //  Замена на алфавитную сортировку
                propertyGridTreeRecord.PropertySort = PropertySort.Alphabetical;
            }

            //  Загружаем все иконки для геодерева
            if (treeGeotree.ImageList == null)
            {
                treeGeotree.ImageList = new ImageList();
            }
            treeGeotree.ImageList.Images.Add(strEmpty, new System.Drawing.Bitmap(16, 16));
            Image image = GcImagesManager.GetBitmap(strImageNodeClose);
            treeGeotree.ImageList.Images.Add(strImageNodeClose, image);

            image = GcImagesManager.GetBitmap(strImageNodeOpen);
            treeGeotree.ImageList.Images.Add(strImageNodeOpen, image);

            // These handlers swap the folder image only, so a node keeps its own icon when it is
            // expanded or collapsed.
            treeGeotree.AfterExpand += TreeGeotree_AfterExpand;
            treeGeotree.AfterCollapse += TreeGeotree_AfterCollapse;

            ReloadPanelInfo();

            AcceptButton = btnOK;
        }

        /// <summary>
        /// Shows the manager's current panel. If that panel has no records, the tree, title and
        /// grid keep their old content. Otherwise the title is renamed and the whole tree is
        /// rebuilt. When the first root has children, it is expanded and selected, which raises
        /// AfterSelect and fills the grid with that root's record.
        /// </summary>
        public void ReloadPanelInfo()
        {
            if (GeotreeRecord.GeotreeManager.CurrentPanel.Any())
            {
                SuspendLayout();

                groupGeotreePanel.Text = $"Панель геодерева \"{GeotreeRecord.GeotreeManager.CurrentPanelName}\"";

                ReloadTree(null, GeotreeRecord.GeotreeManager.CurrentPanel);
                // The grid lets go of the previous panel's record, as no node is selected now.
                propertyGridTreeRecord.SelectedObject = null;

                if (treeGeotree.Nodes.Count > 0 && treeGeotree.Nodes[0].Nodes.Count > 0)
                {
                    treeGeotree.Nodes[0].Expand();
                    treeGeotree.SelectedNode = treeGeotree.Nodes[0];
                }
                ResumeLayout();
            }
        }

        /// <summary>
        /// Changes the image only for nodes showing the open folder image, so nodes with a custom
        /// icon or the blank image stay as they are.
        /// </summary>
        private void TreeGeotree_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node.ImageKey == strImageNodeOpen)
            {
                e.Node.ImageKey = strImageNodeClose;
                e.Node.SelectedImageKey = strImageNodeClose;
            }
        }

        /// <summary>
        /// Mirrors the collapse handler: only a node showing the closed folder image is switched to
        /// the open one.
        /// </summary>
        private void TreeGeotree_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (e.Node.ImageKey == strImageNodeClose)
            {
                e.Node.ImageKey = strImageNodeOpen;
                e.Node.SelectedImageKey = strImageNodeOpen;
            }
        }

        /// <summary>
        /// Lets the manager load a panel, then rebuilds the view from its new current panel. If the
        /// loaded panel is empty, ReloadPanelInfo leaves the old tree on screen.
        /// </summary>
        private void ToolStripMenuItemLoad_Click(object sender, EventArgs e)
        {
            GeotreeRecord.GeotreeManager.LoadPanel("", true);
            ReloadPanelInfo();
        }

        /// <summary>
        /// Saves the current panel, then refreshes the group title from CurrentPanelName. The tree
        /// itself is not rebuilt.
        /// </summary>
        private void ToolStripMenuItemSave_Click(object sender, EventArgs e)
        {
            GeotreeRecord.GeotreeManager.SavePanel();
            SuspendLayout();
            groupGeotreePanel.Text = $"Панель геодерева \"{GeotreeRecord.GeotreeManager.CurrentPanelName}\"";
            ResumeLayout();
        }

        /// <summary>
        /// Same as Save, but passes true to SavePanel. The title is then read again from
        /// CurrentPanelName.
        /// </summary>
        private void ToolStripMenuItemSaveAs_Click(object sender, EventArgs e)
        {
            //  Сохранение панели 
            GeotreeRecord.GeotreeManager.SavePanel(true);

            SuspendLayout();
            groupGeotreePanel.Text = $"Панель геодерева \"{GeotreeRecord.GeotreeManager.CurrentPanelName}\"";
            ResumeLayout();
        }

        /// <summary>
        /// Builds nodes depth first from the record lists. A null parent means a full rebuild: the
        /// root nodes are cleared first and new nodes go to the top level. Each node's Tag holds
        /// its record, and its icon is chosen before the node is attached. Recursing into
        /// ChildRecords reproduces the whole hierarchy, for example a root with two children and
        /// one grandchild gives four nodes.
        /// </summary>
        private void ReloadTree(TreeNode parent, List<GeotreeRecord> records)
        {
            if (parent == null)
            {
                treeGeotree.Nodes.Clear();
            }

            foreach (GeotreeRecord rec in records)
            {
                TreeNode node = new TreeNode();
                node.Text = rec.Name;
                node.Tag = rec;
                UpdateTreeNodeIcon(node);
                if (parent == null)
                {
                    treeGeotree.Nodes.Add(node);
                }
                else
                {
                    parent.Nodes.Add(node);
                }
                ReloadTree(node, rec.ChildRecords);
            }
        }

        /// <summary>
        /// Picks the node's image key from its record and loads each image into the shared
        /// ImageList only once, cached by key. Files whose extension contains "ico" are keyed by
        /// their full path and loaded as Icon objects. Any other image is fetched through
        /// GcImagesManager by path and IconName. Records without IconName or IconPath get the
        /// closed folder image if they have children, and the blank image if not.
        /// </summary>
        private void UpdateTreeNodeIcon(TreeNode node)
        {
            GeotreeRecord rec = (GeotreeRecord)node.Tag;

            if (!string.IsNullOrEmpty(rec.IconName) || !string.IsNullOrEmpty(rec.IconPath))
            {
                string iconName = rec.IconName;
                // When IconPath is empty, the icon is looked up in the product's image library by
                // IconName.
                string iconPath = string.IsNullOrEmpty(rec.IconPath) ? GcIfcManager.GcSettings.DefaultImageLibraryName : rec.IconPath;

                // Example: for "C:\icons\road.ICO" the extension ".ICO" is lowercased to ".ico",
                // so the icon is keyed by that full path instead of IconName.
                bool isIcon = Path.GetExtension(iconPath).ToLower().Contains("ico");
                if(isIcon)
                {
                    iconName = iconPath;
                }

                if (!treeGeotree.ImageList.Images.ContainsKey(iconName))
                {
                    if(isIcon)
                    {
                        if(File.Exists(iconPath))
                        {
                            // If the icon file cannot be read, no entry is added. The ContainsKey
                            // test below then fails, so the node keeps whatever image key it had.
                            try
                            {
                                Icon icon = new Icon(iconPath);
                                treeGeotree.ImageList.Images.Add(iconName, icon);
                            }
                            catch {
                            }
                        }
                    }
                    else
                    {
                        Image bitmap = GcImagesManager.GetBitmap(iconPath, iconName, true);
                        // A failed bitmap lookup falls back to the blank image key, which the
                        // check below then applies.
                        if (bitmap == null)
                        {
                            iconName = strEmpty;
                        }
                        else
                        {
                            treeGeotree.ImageList.Images.Add(iconName, bitmap);
                        }
                    }
                }

                if (treeGeotree.ImageList.Images.ContainsKey(iconName))
                {
                    //  Есть иконки такого типа
                    node.ImageKey = iconName;
                    node.SelectedImageKey = iconName;
                }
            }
            else
            {
                if (rec.ChildRecords.Count > 0 && treeGeotree.ImageList.Images.ContainsKey(strImageNodeClose))
                {
                    node.ImageKey = strImageNodeClose;
                    node.SelectedImageKey = strImageNodeClose;
                }
                else if (treeGeotree.ImageList.Images.ContainsKey(strEmpty))
                {
                    node.ImageKey = strEmpty;
                    node.SelectedImageKey = strEmpty;
                }
            }
        }

        /// <summary>
        /// Shows the selected node's record in the property grid. ImageSelectorTypeEditor.FilePath
        /// is set to that record's IconPath, so the icon editor works from the record now being
        /// edited.
        /// </summary>
        private void treeGeotree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (treeGeotree.SelectedNode == null || treeGeotree.SelectedNode.Tag == null)
            {
                return;
            }
            propertyGridTreeRecord.SelectedObject = treeGeotree.SelectedNode.Tag;

            if (treeGeotree.SelectedNode.Tag != null)
            {
                ImageSelectorTypeEditor.FilePath = ((GeotreeRecord)treeGeotree.SelectedNode.Tag).IconPath;
            }
        }

        /// <summary>
        /// Keeps the selected node in step with edits made in the grid. A Name edit renames the
        /// node, and an IconName or IconPath edit reloads its icon. A Command edit that contains
        /// gctcznak copies the quoted code into LayerName, followed by "*".
        /// </summary>
        private void propertyGridTreeRecord_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.PropertyDescriptor.Name == "Name")
            {
                treeGeotree.SelectedNode.Text = e.ChangedItem.Value.ToString();
            }
            else if (e.ChangedItem.PropertyDescriptor.Name == "IconName" || e.ChangedItem.PropertyDescriptor.Name == "IconPath")
            {
                UpdateTreeNodeIcon(treeGeotree.SelectedNode);
            }
            else if (e.ChangedItem.PropertyDescriptor.Name == "Command" && e.ChangedItem.Value != null && e.ChangedItem.Value.ToString().ToLower().Contains("gctcznak"))
            {
                //  Модификация слоя
                string command = e.ChangedItem.Value.ToString().ToLower();
                // Example: for gctcznak "123" the first quote is at 9 and the last at 13, so
                // Substring(10, 3) gives "123" and the layer becomes "123*". Two adjacent quotes
                // fail the index2 > index1 + 1 test, and the layer is left unchanged. The code
                // comes from the lowercased command, so any letters in it end up in lower case.
                int index1 = command.IndexOf("\"");
                int index2 = command.LastIndexOf("\"");
                if (index1 > 0 && index2 > index1 + 1)
                {
                    try
                    {
                        GeotreeRecord rec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;
                        string code = command.Substring(index1 + 1, index2 - index1 - 1);
                        rec.LayerName = code + "*";
                        propertyGridTreeRecord.Refresh();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Creates a blank record through the manager, next to the selected one or at top level
        /// when nothing is selected. In the view the new node is inserted at the selected node's
        /// index among its siblings, which pushes the selected node one place down. The new node is
        /// then selected so the grid shows it.
        /// </summary>
        private void ToolStripMenuItemAdd_Click(object sender, EventArgs e)
        {
            GeotreeRecord selectedRec = null;
            if (treeGeotree.SelectedNode != null)
            {
                selectedRec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;
            }

            GeotreeRecord newRec = GeotreeRecord.GeotreeManager.InsertRecord(selectedRec, null, false);

            TreeNode node = new TreeNode();
            node.Text = newRec.Name;
            node.Tag = newRec;
            node.ImageKey = strEmpty;
            node.SelectedImageKey = strEmpty;

            if (treeGeotree.SelectedNode == null)
            {
                treeGeotree.Nodes.Add(node);
            }
            else if (treeGeotree.SelectedNode.Parent == null)
            {
                int index = treeGeotree.SelectedNode.Index;
                treeGeotree.Nodes.Insert(index, node);
            }
            else
            {
                int index = treeGeotree.SelectedNode.Index;
                treeGeotree.SelectedNode.Parent.Nodes.Insert(index, node);
            }

            treeGeotree.SelectedNode = node;
        }

        /// <summary>
        /// Appends a new child record at TreeLevel + 1 directly to the selected record's
        /// ChildRecords, without going through the manager. It then adds the node as the last
        /// child.
        /// </summary>
        private void ToolStripMenuItemAddChild_Click(object sender, EventArgs e)
        {
            if (treeGeotree.SelectedNode == null)
            {
                return;
            }

            GeotreeRecord selectedRec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;

            GeotreeRecord newRec = new GeotreeRecord(null, false, selectedRec.TreeLevel + 1, selectedRec);
            selectedRec.ChildRecords.Add(newRec);

            TreeNode node = new TreeNode();
            node.Text = newRec.Name;
            node.Tag = newRec;
            node.ImageKey = strEmpty;
            node.SelectedImageKey = strEmpty;
            treeGeotree.SelectedNode.Nodes.Add(node);
            // The parent's icon is refreshed because a parent with no icon of its own switches
            // from the blank image to the folder image once it has children.
            UpdateTreeNodeIcon(treeGeotree.SelectedNode);

            treeGeotree.SelectedNode = node;
        }

        /// <summary>
        /// Marks the selected node for a paste of that node alone. Nothing is copied until Insert
        /// runs, so later edits to the source show up in the paste.
        /// </summary>
        private void ToolStripMenuItemCopy_Click(object sender, EventArgs e)
        {
            nodeToCopy = treeGeotree.SelectedNode;
            copyAllNodes = false;
            cutNodes = false;
        }

        /// <summary>
        /// Marks the selected node for a paste together with its subtree. Ctrl+C also ends up here
        /// through treeGeotree_KeyPress.
        /// </summary>
        private void ToolStripMenuItemCopyAll_Click(object sender, EventArgs e)
        {
            nodeToCopy = treeGeotree.SelectedNode;
            copyAllNodes = nodeToCopy == null ?  false : true;
            cutNodes = false;
        }

        /// <summary>
        /// Pastes the clipboard node at the selected position through InsertRecord, or at top level
        /// when nothing is selected. The new node goes in at the selected node's index, like Add.
        /// </summary>
        private void ToolStripMenuItemInsert_Click(object sender, EventArgs e)
        {
            if (nodeToCopy == null)
            {
                return;
            }

            GeotreeRecord selectedRec = null;
            if (treeGeotree.SelectedNode != null)
            {
                selectedRec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;
                // As in the context menu, a cut is not pasted inside its own subtree, which the
                // delete of its source would take with it. Ctrl+V comes here without the menu.
                if (cutNodes && selectedRec.IsChildOf((GeotreeRecord)nodeToCopy.Tag))
                    return;
            }

            GeotreeRecord insertRec = GeotreeRecord.GeotreeManager.InsertRecord(selectedRec, (GeotreeRecord)nodeToCopy.Tag, copyAllNodes);

            TreeNode node = new TreeNode();
            node.Text = insertRec.Name;
            node.Tag = insertRec;
            UpdateTreeNodeIcon(node);

            if (treeGeotree.SelectedNode == null)
            {
                treeGeotree.Nodes.Add(node);
            }
            else if (treeGeotree.SelectedNode.Parent == null)
            {
                int index = treeGeotree.SelectedNode.Index;
                treeGeotree.Nodes.Insert(index, node);
            }
            else
            {
                int index = treeGeotree.SelectedNode.Index;
                treeGeotree.SelectedNode.Parent.Nodes.Insert(index, node);
            }

            // Only the root node was built above, so for a paste with children the subtree nodes
            // are built from the inserted record's children.
            if (copyAllNodes)
            {
                ReloadTree(node, insertRec.ChildRecords);
            }

            // A cut is finished only after the copy is in place. The source is then removed
            // without asking. Since RemoveNode sees the source is the clipboard node, it also
            // clears the clipboard, so a cut can be pasted only once.
            if (cutNodes)
            {
                cutNodes = false;
                RemoveNode(nodeToCopy, true);
            }

            treeGeotree.SelectedNode = node;
        }

        private void ToolStripMenuItemRemove_Click(object sender, EventArgs e)
        {
            RemoveNode(treeGeotree.SelectedNode);
        }

        /// <summary>
        /// Deletes a node's record and then its TreeNode. The user is asked to confirm only when
        /// the node has children and silent is false. On "No" nothing changes. A null node does
        /// nothing.
        /// </summary>
        private void RemoveNode(TreeNode node, bool silent = false)
        {
            if (node == null)
            {
                return;
            }
            GeotreeRecord rec = (GeotreeRecord)node.Tag;
            if (node.Nodes.Count == 0 | silent || System.Windows.Forms.MessageBox.Show("Будут удалены и все дочерние команды. Продолжить?", "Удаление команды", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                rec.Delete();
                // The clipboard is cleared when its source, or a node above it, is deleted, so
                // Insert never works from a removed record.
                if (nodeToCopy == node || (nodeToCopy != null && ((GeotreeRecord)nodeToCopy.Tag).IsChildOf(rec)))
                {
                    nodeToCopy = null;
                    copyAllNodes = false;
                }
                node.Remove();
            }
        }

        /// <summary>
        /// Sets the menu up for the node under the mouse, which the right-click handlers select
        /// beforehand. Paste needs a clipboard node and is turned off for a cut into its own
        /// subtree. Node actions need a selection, and Move Up and Move Down are turned off at the
        /// first and last sibling. Topo items depend on whether the node's gctcznak code is found
        /// in the topo databases.
        /// </summary>
        private void contextMenuTree_Opened(object sender, EventArgs e)
        {
            ToolStripMenuItemInsert.Enabled = nodeToCopy != null;
            if (cutNodes && treeGeotree.SelectedNode != null)
            {
                GeotreeRecord selectedRec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;
                if (selectedRec.IsChildOf((GeotreeRecord)nodeToCopy.Tag))
                {
                    //  Проверка на попытку вырезать и вставить себя в себя
                    ToolStripMenuItemInsert.Enabled = false;
                }
            }

            bool nodeSelected = treeGeotree.SelectedNode != null;
            ToolStripMenuItemAddChild.Enabled = nodeSelected;
            ToolStripMenuItemCopy.Enabled = nodeSelected;
            ToolStripMenuItemCopyAll.Enabled = nodeSelected;
            ToolStripMenuItemCutAll.Enabled = nodeSelected;
            ToolStripMenuItemRemove.Enabled = nodeSelected;
            ToolStripMenuItemMoveUp.Enabled = nodeSelected;
            ToolStripMenuItemMoveDown.Enabled = nodeSelected;

            if(nodeSelected)
            {
                if (treeGeotree.SelectedNode.PrevNode == null)
                {
                    ToolStripMenuItemMoveUp.Enabled = false;
                }
                if (treeGeotree.SelectedNode.NextNode == null)
                {
                    ToolStripMenuItemMoveDown.Enabled = false;
                }

                //  Строка панели геодерева
                GeotreeRecord rec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;

                if (rec.Command.ToUpper().Contains("GCTCZNAK"))
                {
                    // Example: gctcznak "123" becomes GCTCZNAK "123", then "123" with its quotes
                    // after the keyword is removed and trimmed, then 123 after the quotes are
                    // trimmed. The lookup tries the line database first, then point, then area,
                    // and the first match wins.
                    string code = rec.Command.ToUpper().Replace("GCTCZNAK", "").Trim().Trim('"');
                    _CurrentContextRecord = TopoLineDatabase.Database.Record(code);
                    if (_CurrentContextRecord == null)
                    {
                        _CurrentContextRecord = TopoPointDatabase.Database.Record(code);
                        if (_CurrentContextRecord == null)
                        {
                            _CurrentContextRecord = TopoAreaDatabase.Database.Record(code);
                        }
                    }

                    // A code found in no database offers only Create, and a known code offers Edit
                    // and Delete.
                    ToolStripMenuItemCreateTopo.Visible = _CurrentContextRecord == null;
                    ToolStripMenuItemEditTopo.Visible = _CurrentContextRecord != null;
                    ToolStripMenuItemDeleteTopo.Visible = _CurrentContextRecord != null;
                }
                else
                {
                    ToolStripMenuItemCreateTopo.Visible = false;
                    ToolStripMenuItemEditTopo.Visible = false;
                    ToolStripMenuItemDeleteTopo.Visible = false;
                }
            }
        }

        /// <summary>
        /// Moves the record one place up through the manager, then does the same in the view. The
        /// node is taken out of its sibling collection and put back at index - 1, for example from
        /// 2 to 1. It is selected again afterwards, because removing it clears the selection.
        /// </summary>
        private void ToolStripMenuItemMoveUp_Click(object sender, EventArgs e)
        {
            if(treeGeotree.SelectedNode == null || treeGeotree.SelectedNode.PrevNode == null)
            {
                return;
            }
            GeotreeRecord rec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;
            GeotreeRecord.GeotreeManager.MoveRecord(rec, true);

            TreeNode node = treeGeotree.SelectedNode;
            int index = node.Index;
            TreeNodeCollection nodesCollection = treeGeotree.SelectedNode.Parent == null ? treeGeotree.Nodes : treeGeotree.SelectedNode.Parent.Nodes;
            nodesCollection.Remove(node);
            nodesCollection.Insert(index - 1, node);
            treeGeotree.SelectedNode = node;
        }

        /// <summary>
        /// Same as Move Up, but the node goes back in at index + 1. The NextNode check keeps the
        /// last sibling from moving past the end.
        /// </summary>
        private void ToolStripMenuItemMoveDown_Click(object sender, EventArgs e)
        {
            if (treeGeotree.SelectedNode == null || treeGeotree.SelectedNode.NextNode == null)
            {
                return;
            }
            GeotreeRecord rec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;
            GeotreeRecord.GeotreeManager.MoveRecord(rec, false);

            TreeNode node = treeGeotree.SelectedNode;
            int index = node.Index;
            TreeNodeCollection nodesCollection = treeGeotree.SelectedNode.Parent == null ? treeGeotree.Nodes : treeGeotree.SelectedNode.Parent.Nodes;
            nodesCollection.Remove(node);
            nodesCollection.Insert(index + 1, node);
            treeGeotree.SelectedNode = node;
        }

        /// <summary>
        /// Selects the node under a right click so that the context menu actions apply to it and
        /// not to the previous selection.
        /// </summary>
        private void treeGeotree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                treeGeotree.SelectedNode = e.Node;
            }
        }

        private void propertyGridTreeRecord_PropertySortChanged(object sender, EventArgs e)
        {
            if (propertyGridTreeRecord.PropertySort == PropertySort.CategorizedAlphabetical)
            {
                // Замена на алфавитную сортировку
                propertyGridTreeRecord.PropertySort = PropertySort.Alphabetical;
            }
        }

        /// <summary>
        /// Ctrl+C (0x03) copies with children, Ctrl+V (0x16) pastes and Ctrl+X (0x18) cuts with
        /// children. '+' moves the node down and '-' moves it up. These calls skip
        /// contextMenuTree_Opened, so each handler checks its own conditions.
        /// </summary>
        private void treeGeotree_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\x3')
            {
                ToolStripMenuItemCopyAll_Click(sender, e);
            }
            else if (e.KeyChar == '\x16')
            {
                ToolStripMenuItemInsert_Click(sender, e);
            }
            else if (e.KeyChar == '\x18')
            {
                ToolStripMenuItemCutAll_Click(sender, e);
            }
            else if (e.KeyChar == '+')
            {
                ToolStripMenuItemMoveDown_Click(sender, e);
            }
            else if (e.KeyChar == '-')
            {
                ToolStripMenuItemMoveUp_Click(sender, e);
            }
        }

        /// <summary>
        /// Marks the selected node alone for a cut.
        /// </summary>
        private void ToolStripMenuItemCut_Click(object sender, EventArgs e)
        {
            nodeToCopy = treeGeotree.SelectedNode;
            copyAllNodes = false;
            cutNodes = true;
        }

        /// <summary>
        /// Marks the selected node and its subtree for a cut. Insert removes the source after
        /// pasting it.
        /// </summary>
        private void ToolStripMenuItemCutAll_Click(object sender, EventArgs e)
        {
            nodeToCopy = treeGeotree.SelectedNode;
            copyAllNodes = treeGeotree.SelectedNode == null ? false : true;
            cutNodes = true;
        }

        /// <summary>
        /// Takes the record picked when the menu opened and clears the field, so it is used only
        /// once. The form is hidden while the record dialog is open. The topo database is reloaded
        /// if the dialog returns OK, and also if hatch data was saved without OK. Errors are shown,
        /// and the form is shown again either way.
        /// </summary>
        private void ToolStripMenuItemEditTopo_Click(object sender, EventArgs e)
        {
            var dbRec = _CurrentContextRecord;
            _CurrentContextRecord = null;
            if (dbRec == null)
            {
                return;
            }
            Hide();
            try
            {
                using FrmEditTopoplanDbRecord frm = new FrmEditTopoplanDbRecord(dbRec);

                var result = frm.ShowDialog();
                if (result == DialogResult.OK || frm.HatchDataSaved)
                {
                    GcProxy.gcdtReloadDb();
                }
            }
            catch (Exception ex)
            {
                GcUtilities.ShowError(ex.Message);
            }
            Show();
        }

        /// <summary>
        /// Uses the record picked when the menu opened and clears the field before asking. Removal
        /// happens only after the user answers Yes.
        /// </summary>
        private void ToolStripMenuItemDeleteTopo_Click(object sender, EventArgs e)
        {
            var dbRec = _CurrentContextRecord;
            _CurrentContextRecord = null;
            if (dbRec == null)
            {
                return;
            }

            if (System.Windows.Forms.MessageBox.Show("Вы уверены, что хотите удалить запись из базы топознаков?", "Удаление топознака", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            dbRec.Remove(true);
        }

        /// <summary>
        /// Saves the panel, closes the form, then asks GcProxy to reload the geotree so the saved
        /// panel is used.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            GeotreeRecord.GeotreeManager.SavePanel();
            Close();

            //  Формируем панели контекстного меню
            GcProxy.gcdtReloadGeotree();
        }

        /// <summary>
        /// Like OK but keeps the form open. The title is refreshed after the save, and the geotree
        /// is reloaded.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            GeotreeRecord.GeotreeManager.SavePanel();

            SuspendLayout();
            groupGeotreePanel.Text = $"Панель геодерева \"{GeotreeRecord.GeotreeManager.CurrentPanelName}\"";
            ResumeLayout();

            //  Формируем панели контекстного меню
            GcProxy.gcdtReloadGeotree();
        }

        private void FrmEditGeotree_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Closes without calling SavePanel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ToolStripMenuItemCreateTopoPoint_Click(object sender, EventArgs e)
        {
            CreateTopoRecord(TopoType.ePoint);
        }

        private void ToolStripMenuItemCreateTopoLine_Click(object sender, EventArgs e)
        {
            CreateTopoRecord(TopoType.eLine);
        }

        private void ToolStripMenuItemCreateTopoArea_Click(object sender, EventArgs e)
        {
            CreateTopoRecord(TopoType.eArea);
        }

        /// <summary>
        /// Creates a topo record of the given type from the selected command. The code is the text
        /// between the first and last quote of the command. The name is the node's name with that
        /// code removed, for example "123 Дом" gives "Дом". The form is hidden while the dialog is
        /// open. If anything fails, such as a command without quotes, the error is shown, and the
        /// form is shown again in finally.
        /// </summary>
        private void CreateTopoRecord(TopoType nDbType)
        {
            Hide();
            try
            {
                GeotreeRecord rec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;
                int index1 = rec.Command.IndexOf("\"");
                int index2 = rec.Command.LastIndexOf("\"");
                string topoCode = rec.Command.Substring(index1 + 1, index2 - index1 - 1);
                string topoName = rec.Name.Replace(topoCode, "").Trim();
                CreateTopoDatabaseRecord(nDbType, topoName, topoCode);
            }
            catch (System.Exception ex)
            {
                GcUtilities.ShowError(ex.Message);
            }
            finally
            {
                Show();
            }
        }

        /// <summary>
        /// Builds a new record of the requested type and opens it in the edit dialog. The record is
        /// inserted and the database reloaded only on OK, which is the only case that returns true.
        /// Any other TopoType returns false without showing a dialog.
        /// </summary>
        private bool CreateTopoDatabaseRecord(TopoType nDbType, string name, string code)
        {
            TopoplanDatabaseRecord newRec;
            if (nDbType == TopoType.ePoint)
            {
                newRec = new TopoPointDatabaseRecord(code, name);
            }
            else if (nDbType == TopoType.eLine)
            {
                newRec = new TopoLineDatabaseRecord(code, name);
            }
            else if (nDbType == TopoType.eArea)
            {
                newRec = new TopoAreaDatabaseRecord(code, name);
            }
            else
            {
                return false;
            }

            FrmEditTopoplanDbRecord frm = new FrmEditTopoplanDbRecord(newRec);

            if (frm.ShowDialog() == DialogResult.OK)
            {
                newRec.Insert(true);
                GcProxy.gcdtReloadDb();
                return true;
            }

            return false;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShowHelp("topoext1_2.htm");
        }

        /// <summary>
        /// Asks for a topo sign code, repeating the dialog until the code is not empty or the user
        /// cancels. The code is looked up in the line, point and area databases, in that order. An
        /// unknown code is first created as a new sign. Finally a gctcznak command for the code is
        /// inserted at the selected position, with its name, layer and help page filled in.
        /// </summary>
        private void ToolStripMenuItemCreateCommandByTopoCode_Click(object sender, EventArgs e)
        {
            /// Создание новой команды по коду топознака 
            TopoSignMasterBase codeInput = new TopoSignMasterBase();
            FrmEditTopoplanDbRecord frm = new FrmEditTopoplanDbRecord(codeInput, "Код топознака", TopoSignMasterHelpUrl);

            do
            {
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                if (string.IsNullOrEmpty(codeInput.Code))
                {
                    System.Windows.Forms.MessageBox.Show("Код знака не может быть пустым!");
                }
            }
            while (string.IsNullOrEmpty(codeInput.Code));

            string code = codeInput.Code;

            //  Выполняем поиск записи в базе
            _CurrentContextRecord = TopoLineDatabase.Database.Record(code);
            if (_CurrentContextRecord == null)
            {
                _CurrentContextRecord = TopoPointDatabase.Database.Record(code);
                if (_CurrentContextRecord == null)
                {
                    _CurrentContextRecord = TopoAreaDatabase.Database.Record(code);
                }
            }

            TopoSignMaster sign = new TopoSignMaster(code);

            if (_CurrentContextRecord == null)
            {
                //  Создание нового топознака по введенному коду

                FrmEditTopoplanDbRecord frmEdit = new FrmEditTopoplanDbRecord(sign, "Создание топознака", TopoSignMasterHelpUrl);

                if (frmEdit.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                if (!CreateTopoDatabaseRecord(sign.SignType, sign.SignName, sign.Code))
                {
                    return;
                }

                // The type suffix is added only after the database record is created, so the
                // database keeps the plain sign name and only the tree entry carries the suffix.
                sign.SignName = sign.SignName + TopoplanDatabaseRecord.Suffix(sign.SignType);
            }
            else
            {
                //  Запись с таким кодом найдена: название знака и слой берутся из базы топознаков

                sign.SignName = _CurrentContextRecord.Name + TopoplanDatabaseRecord.Suffix(TopoplanDatabaseRecord.TopoSignType(_CurrentContextRecord));
                // For a known sign, the layer is the database record's Code, not the value taken
                // from the creation dialog.
                sign.SignLayer = _CurrentContextRecord.Code;
            }

            //  Вставка элемента и установка свойствойстроки
            GeotreeRecord selectedRec = null;
            if(treeGeotree.SelectedNode != null)
            {
                selectedRec = (GeotreeRecord)treeGeotree.SelectedNode.Tag;
            }

            // Example: code 123 with sign name "Дом" plus its suffix gives command gctcznak "123",
            // a name starting "123 Дом", and help page topo.chm::/123.htm.
            GeotreeRecord rec = GeotreeRecord.GeotreeManager.InsertRecord(selectedRec, null, false);
            rec.Command = string.Format("gctcznak \"{0}\"", sign.Code);
            rec.Name = sign.Code + " " + sign.SignName;
            rec.LayerName = sign.SignLayer;
            rec.HelpPage = string.Format("topo.chm::/{0}.htm", sign.Code);

            TreeNode node = new TreeNode();
            node.Text = rec.Name;
            node.Tag = rec;
            node.ImageKey = strEmpty;
            node.SelectedImageKey = strEmpty;
            if (treeGeotree.SelectedNode == null)
            {
                treeGeotree.Nodes.Add(node);
            }
            else if (treeGeotree.SelectedNode.Parent == null)
            {
                int index = treeGeotree.SelectedNode.Index;
                treeGeotree.Nodes.Insert(index, node);
            }
            else
            {
                int index = treeGeotree.SelectedNode.Index;
                treeGeotree.SelectedNode.Parent.Nodes.Insert(index, node);
            }
            treeGeotree.SelectedNode = node;
        }

        /// <summary>
        /// Disposes the designer container, which owns the context menu, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the form. A five-column table gives the split tree and grid the full width on
        /// the top row, and puts the OK, Cancel, Apply and Help buttons in four 160-pixel columns
        /// on a 27-pixel bottom row. The context menu is attached to the tree, and its Opened
        /// handler sets up each item before the menu is used. Cancel is the form's CancelButton and
        /// has DialogResult Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tableLayoutPanelMain = new TableLayoutPanel();
            btnApply = new Button();
            btnCancel = new Button();
            btnOK = new Button();
            splitTreeView = new SplitContainer();
            groupGeotreePanel = new GroupBox();
            treeGeotree = new TreeView();
            contextMenuTree = new ContextMenuStrip(components);
            ToolStripMenuItemAdd = new ToolStripMenuItem();
            ToolStripMenuItemAddChild = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            ToolStripMenuItemCopy = new ToolStripMenuItem();
            ToolStripMenuItemCopyAll = new ToolStripMenuItem();
            toolStripSeparator6 = new ToolStripSeparator();
            ToolStripMenuItemCutAll = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            ToolStripMenuItemInsert = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            ToolStripMenuItemRemove = new ToolStripMenuItem();
            toolStripSeparator5 = new ToolStripSeparator();
            ToolStripMenuItemMoveUp = new ToolStripMenuItem();
            ToolStripMenuItemMoveDown = new ToolStripMenuItem();
            toolStripSeparatorGeoLine = new ToolStripSeparator();
            ToolStripMenuItemCreateTopo = new ToolStripMenuItem();
            ToolStripMenuItemCreateTopoPoint = new ToolStripMenuItem();
            ToolStripMenuItemCreateTopoLine = new ToolStripMenuItem();
            ToolStripMenuItemCreateTopoArea = new ToolStripMenuItem();
            ToolStripMenuItemEditTopo = new ToolStripMenuItem();
            ToolStripMenuItemDeleteTopo = new ToolStripMenuItem();
            groupGeotreeRecord = new GroupBox();
            propertyGridTreeRecord = new PropertyGrid();
            btnHelp = new Button();
            menuStrip1 = new MenuStrip();
            ToolStripMenuItemGeotreePanel = new ToolStripMenuItem();
            ToolStripMenuItemLoad = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            ToolStripMenuItemSave = new ToolStripMenuItem();
            ToolStripMenuItemSaveAs = new ToolStripMenuItem();
            ToolStripMenuItemCreateCommandByTopoCode = new ToolStripMenuItem();
            tableLayoutPanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitTreeView).BeginInit();
            splitTreeView.Panel1.SuspendLayout();
            splitTreeView.Panel2.SuspendLayout();
            splitTreeView.SuspendLayout();
            groupGeotreePanel.SuspendLayout();
            contextMenuTree.SuspendLayout();
            groupGeotreeRecord.SuspendLayout();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            tableLayoutPanelMain.ColumnCount = 5;
            tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            tableLayoutPanelMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            tableLayoutPanelMain.Controls.Add(btnApply, 3, 1);
            tableLayoutPanelMain.Controls.Add(btnCancel, 2, 1);
            tableLayoutPanelMain.Controls.Add(btnOK, 1, 1);
            tableLayoutPanelMain.Controls.Add(splitTreeView, 0, 0);
            tableLayoutPanelMain.Controls.Add(btnHelp, 4, 1);
            tableLayoutPanelMain.Dock = DockStyle.Fill;
            tableLayoutPanelMain.Location = new Point(0, 24);
            tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            tableLayoutPanelMain.RowCount = 2;
            tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            tableLayoutPanelMain.Size = new Size(939, 510);
            tableLayoutPanelMain.TabIndex = 2;
            // 
            // btnApply
            // 
            btnApply.Dock = DockStyle.Fill;
            btnApply.Location = new Point(622, 486);
            btnApply.Name = "btnApply";
            btnApply.Size = new Size(154, 21);
            btnApply.TabIndex = 3;
            btnApply.Text = "Применить";
            btnApply.UseVisualStyleBackColor = true;
            btnApply.Click += new EventHandler(btnApply_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Dock = DockStyle.Fill;
            btnCancel.Location = new Point(462, 486);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(154, 21);
            btnCancel.TabIndex = 0;
            btnCancel.Text = "Отмена";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // btnOK
            // 
            btnOK.Dock = DockStyle.Fill;
            btnOK.Location = new Point(302, 486);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(154, 21);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(btnOK_Click);
            // 
            // splitTreeView
            // 
            tableLayoutPanelMain.SetColumnSpan(splitTreeView, 5);
            splitTreeView.Dock = DockStyle.Fill;
            splitTreeView.Location = new Point(3, 3);
            splitTreeView.Name = "splitTreeView";
            splitTreeView.Panel1.Controls.Add(groupGeotreePanel);
            splitTreeView.Panel2.Controls.Add(groupGeotreeRecord);
            splitTreeView.Size = new Size(933, 477);
            splitTreeView.SplitterDistance = 311;
            splitTreeView.TabIndex = 4;
            // 
            // groupGeotreePanel
            // 
            groupGeotreePanel.Controls.Add(treeGeotree);
            groupGeotreePanel.Dock = DockStyle.Fill;
            groupGeotreePanel.Location = new Point(0, 0);
            groupGeotreePanel.Name = "groupGeotreePanel";
            groupGeotreePanel.Size = new Size(311, 477);
            groupGeotreePanel.TabIndex = 0;
            groupGeotreePanel.TabStop = false;
            groupGeotreePanel.Text = "Панель геодерева";
            // 
            // treeGeotree
            // 
            treeGeotree.ContextMenuStrip = contextMenuTree;
            treeGeotree.Dock = DockStyle.Fill;
            treeGeotree.Location = new Point(3, 16);
            treeGeotree.Name = "treeGeotree";
            treeGeotree.Size = new Size(305, 458);
            treeGeotree.TabIndex = 0;
            treeGeotree.AfterSelect += new TreeViewEventHandler(treeGeotree_AfterSelect);
            treeGeotree.NodeMouseClick += new TreeNodeMouseClickEventHandler(treeGeotree_NodeMouseClick);
            // Mono opens the menu on the right button's release before NodeMouseClick is raised, so
            // the press selects the node under the mouse for the menu to read.
            treeGeotree.MouseDown += (s, e) => { if (e.Button == MouseButtons.Right) treeGeotree.SelectedNode = treeGeotree.GetNodeAt(e.Location) ?? treeGeotree.SelectedNode; };
            treeGeotree.KeyPress += new KeyPressEventHandler(treeGeotree_KeyPress);
            // 
            // contextMenuTree
            // 
            contextMenuTree.Items.AddRange(new ToolStripItem[] {
                ToolStripMenuItemAdd,
                ToolStripMenuItemAddChild,
                toolStripSeparator4,
                ToolStripMenuItemCopy,
                ToolStripMenuItemCopyAll,
                toolStripSeparator6,
                ToolStripMenuItemCutAll,
                toolStripSeparator2,
                ToolStripMenuItemInsert,
                toolStripSeparator3,
                ToolStripMenuItemRemove,
                toolStripSeparator5,
                ToolStripMenuItemMoveUp,
                ToolStripMenuItemMoveDown,
                toolStripSeparatorGeoLine,
                ToolStripMenuItemCreateTopo,
                ToolStripMenuItemEditTopo,
                ToolStripMenuItemDeleteTopo,
                ToolStripMenuItemCreateCommandByTopoCode});
            contextMenuTree.Name = "contextMenuTree";
            contextMenuTree.Size = new Size(258, 348);
            contextMenuTree.Opened += new EventHandler(contextMenuTree_Opened);
            // 
            // ToolStripMenuItemAdd
            // 
            ToolStripMenuItemAdd.Name = "ToolStripMenuItemAdd";
            ToolStripMenuItemAdd.Size = new Size(257, 22);
            ToolStripMenuItemAdd.Text = "Создать";
            ToolStripMenuItemAdd.Click += new EventHandler(ToolStripMenuItemAdd_Click);
            // 
            // ToolStripMenuItemAddChild
            // 
            ToolStripMenuItemAddChild.Name = "ToolStripMenuItemAddChild";
            ToolStripMenuItemAddChild.Size = new Size(257, 22);
            ToolStripMenuItemAddChild.Text = "Создать дочернюю команду";
            ToolStripMenuItemAddChild.Click += new EventHandler(ToolStripMenuItemAddChild_Click);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(254, 6);
            // 
            // ToolStripMenuItemCopy
            // 
            ToolStripMenuItemCopy.Name = "ToolStripMenuItemCopy";
            ToolStripMenuItemCopy.Size = new Size(257, 22);
            ToolStripMenuItemCopy.Text = "Копировать";
            ToolStripMenuItemCopy.Click += new EventHandler(ToolStripMenuItemCopy_Click);
            // 
            // ToolStripMenuItemCopyAll
            // 
            ToolStripMenuItemCopyAll.Name = "ToolStripMenuItemCopyAll";
            ToolStripMenuItemCopyAll.Size = new Size(257, 22);
            ToolStripMenuItemCopyAll.Text = "Копировать с вложенным";
            ToolStripMenuItemCopyAll.Click += new EventHandler(ToolStripMenuItemCopyAll_Click);
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new Size(254, 6);
            // 
            // ToolStripMenuItemCutAll
            // 
            ToolStripMenuItemCutAll.Name = "ToolStripMenuItemCutAll";
            ToolStripMenuItemCutAll.Size = new Size(257, 22);
            ToolStripMenuItemCutAll.Text = "Вырезать";
            ToolStripMenuItemCutAll.Click += new EventHandler(ToolStripMenuItemCutAll_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(254, 6);
            // 
            // ToolStripMenuItemInsert
            // 
            ToolStripMenuItemInsert.Name = "ToolStripMenuItemInsert";
            ToolStripMenuItemInsert.Size = new Size(257, 22);
            ToolStripMenuItemInsert.Text = "Вставить";
            ToolStripMenuItemInsert.Click += new EventHandler(ToolStripMenuItemInsert_Click);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(254, 6);
            // 
            // ToolStripMenuItemRemove
            // 
            ToolStripMenuItemRemove.Name = "ToolStripMenuItemRemove";
            ToolStripMenuItemRemove.Size = new Size(257, 22);
            ToolStripMenuItemRemove.Text = "Удалить";
            ToolStripMenuItemRemove.Click += new EventHandler(ToolStripMenuItemRemove_Click);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new Size(254, 6);
            // 
            // ToolStripMenuItemMoveUp
            // 
            ToolStripMenuItemMoveUp.Name = "ToolStripMenuItemMoveUp";
            ToolStripMenuItemMoveUp.Size = new Size(257, 22);
            ToolStripMenuItemMoveUp.Text = "Поднять";
            ToolStripMenuItemMoveUp.Click += new EventHandler(ToolStripMenuItemMoveUp_Click);
            // 
            // ToolStripMenuItemMoveDown
            // 
            ToolStripMenuItemMoveDown.Name = "ToolStripMenuItemMoveDown";
            ToolStripMenuItemMoveDown.Size = new Size(257, 22);
            ToolStripMenuItemMoveDown.Text = "Опустить";
            ToolStripMenuItemMoveDown.Click += new EventHandler(ToolStripMenuItemMoveDown_Click);
            // 
            // toolStripSeparatorGeoLine
            // 
            toolStripSeparatorGeoLine.Name = "toolStripSeparatorGeoLine";
            toolStripSeparatorGeoLine.Size = new Size(254, 6);
            // 
            // ToolStripMenuItemCreateTopo
            // 
            ToolStripMenuItemCreateTopo.DropDownItems.AddRange(new ToolStripItem[] {
                ToolStripMenuItemCreateTopoPoint,
                ToolStripMenuItemCreateTopoLine,
                ToolStripMenuItemCreateTopoArea});
            ToolStripMenuItemCreateTopo.Name = "ToolStripMenuItemCreateTopo";
            ToolStripMenuItemCreateTopo.Size = new Size(257, 22);
            ToolStripMenuItemCreateTopo.Text = "Создать топознак";
            // 
            // ToolStripMenuItemCreateTopoPoint
            // 
            ToolStripMenuItemCreateTopoPoint.Name = "ToolStripMenuItemCreateTopoPoint";
            ToolStripMenuItemCreateTopoPoint.Size = new Size(180, 22);
            ToolStripMenuItemCreateTopoPoint.Text = "Точечный...";
            ToolStripMenuItemCreateTopoPoint.Click += new EventHandler(ToolStripMenuItemCreateTopoPoint_Click);
            // 
            // ToolStripMenuItemCreateTopoLine
            // 
            ToolStripMenuItemCreateTopoLine.Name = "ToolStripMenuItemCreateTopoLine";
            ToolStripMenuItemCreateTopoLine.Size = new Size(180, 22);
            ToolStripMenuItemCreateTopoLine.Text = "Линейный...";
            ToolStripMenuItemCreateTopoLine.Click += new EventHandler(ToolStripMenuItemCreateTopoLine_Click);
            // 
            // ToolStripMenuItemCreateTopoArea
            // 
            ToolStripMenuItemCreateTopoArea.Name = "ToolStripMenuItemCreateTopoArea";
            ToolStripMenuItemCreateTopoArea.Size = new Size(180, 22);
            ToolStripMenuItemCreateTopoArea.Text = "Площадной...";
            ToolStripMenuItemCreateTopoArea.Click += new EventHandler(ToolStripMenuItemCreateTopoArea_Click);
            // 
            // ToolStripMenuItemEditTopo
            // 
            ToolStripMenuItemEditTopo.Name = "ToolStripMenuItemEditTopo";
            ToolStripMenuItemEditTopo.Size = new Size(257, 22);
            ToolStripMenuItemEditTopo.Text = "Редактировать топознак...";
            ToolStripMenuItemEditTopo.Click += new EventHandler(ToolStripMenuItemEditTopo_Click);
            // 
            // ToolStripMenuItemDeleteTopo
            // 
            ToolStripMenuItemDeleteTopo.Name = "ToolStripMenuItemDeleteTopo";
            ToolStripMenuItemDeleteTopo.Size = new Size(257, 22);
            ToolStripMenuItemDeleteTopo.Text = "Удалить топознак...";
            ToolStripMenuItemDeleteTopo.Click += new EventHandler(ToolStripMenuItemDeleteTopo_Click);
            // 
            // groupGeotreeRecord
            // 
            groupGeotreeRecord.Controls.Add(propertyGridTreeRecord);
            groupGeotreeRecord.Dock = DockStyle.Fill;
            groupGeotreeRecord.Location = new Point(0, 0);
            groupGeotreeRecord.Name = "groupGeotreeRecord";
            groupGeotreeRecord.Size = new Size(618, 477);
            groupGeotreeRecord.TabIndex = 1;
            groupGeotreeRecord.TabStop = false;
            groupGeotreeRecord.Text = "Параметры строки";
            // 
            // propertyGridTreeRecord
            // 
            propertyGridTreeRecord.Dock = DockStyle.Fill;
            propertyGridTreeRecord.Location = new Point(3, 16);
            propertyGridTreeRecord.Name = "propertyGridTreeRecord";
            propertyGridTreeRecord.Size = new Size(612, 458);
            propertyGridTreeRecord.TabIndex = 0;
            propertyGridTreeRecord.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGridTreeRecord_PropertyValueChanged);
            propertyGridTreeRecord.PropertySortChanged += new EventHandler(propertyGridTreeRecord_PropertySortChanged);
            // 
            // btnHelp
            // 
            btnHelp.Dock = DockStyle.Fill;
            btnHelp.Location = new Point(782, 486);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(154, 21);
            btnHelp.TabIndex = 5;
            btnHelp.Text = "Помощь";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += new EventHandler(btnHelp_Click);
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] {
                ToolStripMenuItemGeotreePanel});
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(939, 24);
            menuStrip1.TabIndex = 3;
            menuStrip1.Text = "menuPanel";
            // 
            // ToolStripMenuItemGeotreePanel
            // 
            ToolStripMenuItemGeotreePanel.DropDownItems.AddRange(new ToolStripItem[] {
                ToolStripMenuItemLoad,
                toolStripSeparator1,
                ToolStripMenuItemSave,
                ToolStripMenuItemSaveAs});
            ToolStripMenuItemGeotreePanel.Name = "ToolStripMenuItemGeotreePanel";
            ToolStripMenuItemGeotreePanel.Size = new Size(119, 20);
            ToolStripMenuItemGeotreePanel.Text = "Панели геодерева";
            // 
            // ToolStripMenuItemLoad
            // 
            ToolStripMenuItemLoad.Name = "ToolStripMenuItemLoad";
            ToolStripMenuItemLoad.Size = new Size(163, 22);
            ToolStripMenuItemLoad.Text = "Загрузить...";
            ToolStripMenuItemLoad.Click += new EventHandler(ToolStripMenuItemLoad_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(160, 6);
            // 
            // ToolStripMenuItemSave
            // 
            ToolStripMenuItemSave.Name = "ToolStripMenuItemSave";
            ToolStripMenuItemSave.Size = new Size(163, 22);
            ToolStripMenuItemSave.Text = "Сохранить";
            ToolStripMenuItemSave.Click += new EventHandler(ToolStripMenuItemSave_Click);
            // 
            // ToolStripMenuItemSaveAs
            // 
            ToolStripMenuItemSaveAs.Name = "ToolStripMenuItemSaveAs";
            ToolStripMenuItemSaveAs.Size = new Size(163, 22);
            ToolStripMenuItemSaveAs.Text = "Сохранить как...";
            ToolStripMenuItemSaveAs.Click += new EventHandler(ToolStripMenuItemSaveAs_Click);
            // 
            // ToolStripMenuItemCreateCommandByTopoCode
            // 
            ToolStripMenuItemCreateCommandByTopoCode.Name = "ToolStripMenuItemCreateCommandByTopoCode";
            ToolStripMenuItemCreateCommandByTopoCode.Size = new Size(257, 22);
            ToolStripMenuItemCreateCommandByTopoCode.Text = "Создать команду для топознака...";
            ToolStripMenuItemCreateCommandByTopoCode.Click += new EventHandler(ToolStripMenuItemCreateCommandByTopoCode_Click);
            // 
            // FrmEditGeotree
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(939, 534);
            Controls.Add(tableLayoutPanelMain);
            Controls.Add(menuStrip1);
            Name = "FrmEditGeotree";
            Text = "Редактор геодерева";
            FormClosing += new FormClosingEventHandler(FrmEditGeotree_FormClosing);
            tableLayoutPanelMain.ResumeLayout(false);
            splitTreeView.Panel1.ResumeLayout(false);
            splitTreeView.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitTreeView).EndInit();
            splitTreeView.ResumeLayout(false);
            groupGeotreePanel.ResumeLayout(false);
            contextMenuTree.ResumeLayout(false);
            groupGeotreeRecord.ResumeLayout(false);
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
