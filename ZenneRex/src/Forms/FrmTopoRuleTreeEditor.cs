/*
 * A Windows Forms dialog for editing TopoRule objects as a tree of up to five levels: rules, their
 * graph views, line offsets, offset components and, under sign components, the components of the
 * referenced TopoSign. Each node's Tag holds the model object it shows. The property grid edits
 * that object directly. Add, delete, copy and move handlers change the model list first and then
 * rebuild only the affected nodes through UpdateNode. RefreshTree rebuilds every node from the
 * rule list through a text filter, and BeforeUpdateTree and AfterUpdateTree keep the selected rule
 * across such rebuilds. A preview control shows one object whose rule is switched by a native call
 * to the rule that owns the selection, while menu items reload defaults, import from XML, export
 * to XML or clear the lists, and OK, Apply and Cancel save or restore through TopoRulesManager.
 */
using ZenneRex.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing;

using System.Xml.Serialization;
using System.IO;

using Teigha.Runtime;
using Teigha.DatabaseServices;
using Teigha.Geometry;

using HostMgd.Properties;
using HostMgd.ApplicationServices;
using HostMgd.EditorInput;
using HostMgd.Runtime;
using app = HostMgd.ApplicationServices.Application;

namespace ZenneRex.Forms
{
    /////////////////////////////////////////////////////////////////////////////////////////////////

    public class FrmTopoRuleTreeEditor : BaseGeonicsForm
    {
        /// <summary>
        /// Rule list read from TopoRulesManager.CurrentRulesList; RefreshTree draws from it, and
        /// add, copy and delete modify it. It is read again after a default reload, since the
        /// manager may then hold a different list.
        /// </summary>
        public List<TopoRule> rules;
        /// <summary>
        /// Sign list read together with the rules, and read again after a default reload.
        /// </summary>
        public List<TopoSign> signs;
        /// <summary>
        /// Root Tag (a TopoRule) stored by BeforeUpdateTree so that AfterUpdateTree can select the
        /// same rule after RefreshTree has rebuilt every node; null means the first root node is
        /// selected instead.
        /// </summary>
        object selectedObject;

        /// <summary>
        /// Last root node expanded by a selection; it is collapsed when another root node is
        /// selected, so the previously opened rule folds up.
        /// </summary>
        TreeNode prevSelectedNode;
        
        /// <summary>
        /// Owning command object; here it is used to open the sign editor from btnSigns.
        /// </summary>
        private readonly ZenneRex editor;

        /// <summary>
        /// Preview control built in InitViewer; it stays null if its construction throws, and the
        /// try block in CreatePreviewObject and the ?. calls tolerate that.
        /// </summary>
        global::ZenneRex.Controls.PreviewUserControl DwgViewer = null;
        /// <summary>
        /// Object drawn in the preview; RefreshPreviewRule gives it the selected rule. While it is
        /// null, selection changes do not touch the preview.
        /// </summary>
        public DBObject objLinePreview = null;

        /// <summary>
        /// The order of steps matters: the tree must be filled and a node selected before
        /// CreatePreviewObject, because AddObjectPreview at once applies the rule of the selected
        /// root node; with an empty tree the preview object is stored but keeps its own rule.
        /// </summary>
        public FrmTopoRuleTreeEditor(ZenneRex edt, string strFilter, DBObject obj)
        {
            InitializeComponent();
            this.FormClosing += FrmTopoRuleTreeEditor_FormClosing;

            DialogName = "GcTopoRuleEditor";
            
            editor = edt;
            // Shared link through which the component list editor reaches this form;
            // FrmTopoRuleTreeEditor_FormClosing clears it again.
            ComponentListEditor.OwnerForm = this;

            // Данные правил для всех чертежей - загружаются в запуске команды
            rules = TopoRulesManager.CurrentRulesList;
            signs = TopoRulesManager.CurrentSignsList;

            InitViewer();           
            // RefreshTree runs here with the designer's empty filter, and again in FilterRules
            // with the passed text; that second pass decides what is shown.
            RefreshTree(false);
            FilterRules(strFilter);
            CreatePreviewObject(obj);
        }

        /// <summary>
        /// Chooses the preview object in three steps. A passed object is used as it is. Otherwise
        /// the first entity of runtime class GcDb3dPolylineParam found in a layout block of the
        /// viewer's drawing is cloned. Otherwise a temporary topoline is made natively for the
        /// first rule, cloned and erased. Any exception, including one from a null viewer or an
        /// empty rule list, ends the method with no preview set.
        /// </summary>
        private void CreatePreviewObject(DBObject objView)
        {
            // если объект уже передали - используем его
            if(objView != null)
            {
                AddObjectPreview(objView);
                return;
            }

            // объекта нет - есть ссылка на текущий чертеж, поищем там полилинию
            // иначе создадим заглушку

            try
            {
                Database db = DwgViewer.database;
                DBObject objCopy = null;

                using(OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    
                    // Only blocks marked IsLayout, such as model and paper space, are searched;
                    // ordinary block definitions are skipped.
                    foreach(ObjectId id in bt) // Задаем круг поиска до пространств
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);

                        if(btr.IsLayout) // это лэйаут //
                        {
                            foreach(ObjectId id2 in btr) // поиск в лэйауте
                            {
                                // A clone is kept because objects opened by an
                                // OpenCloseTransaction are closed when the transaction ends.
                                if(id2.ObjectClass.Name == "GcDb3dPolylineParam")
                                {
                                    DBObject polyline = tr.GetObject(id2, OpenMode.ForRead);
                                    objCopy = (DBObject)polyline.Clone();
                                }
                                // The two breaks stop both loops at the first match, so only the
                                // first such polyline is used.
                                if(objCopy != null)
                                    break;
                            }
                        }
                        if(objCopy != null)
                            break;
                    } //  конец поиска //
                    tr.Commit(); // закрываем транзакцию
                }
                if(objCopy != null)
                {
                    AddObjectPreview(objCopy);
                    return;
                }

                // Предварительный просмотр тополинии
                IntPtr bstrRuleName = System.Runtime.InteropServices.Marshal.StringToBSTR(TopoRulesManager.CurrentRulesList[0].Name);
                ObjectId idTopoline = new ObjectId(GcProxy.gcdtCreatePreviewTopoline(bstrRuleName));
                System.Runtime.InteropServices.Marshal.FreeBSTR(bstrRuleName);

                if(idTopoline == ObjectId.Null)
                    return;

                // пример тополинии получаем и его клонируем
                using(Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The sample is opened for write so that it can be erased after cloning; once
                    // the transaction commits, only the clone remains for the preview and the
                    // drawing keeps no sample entity.
                    DBObject topoline = tr.GetObject(idTopoline, OpenMode.ForWrite);
                    objCopy = (DBObject)topoline.Clone();

                    topoline.Erase();
                    tr.Commit();
                }
                AddObjectPreview(objCopy);
            }
            catch(System.Exception) { } // неважно почему не нашли
        }

        /// <summary>
        /// Clears the link set in the constructor so that the component list editor no longer
        /// points at a form that is closing.
        /// </summary>
        private void FrmTopoRuleTreeEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            ComponentListEditor.OwnerForm = null;
        }

        /// <summary>
        /// Document of the preview viewer; reading it throws NullReferenceException if the viewer
        /// could not be built.
        /// </summary>
        public Document GetDocument
        {
            get
            {
                return DwgViewer.document;
            }
        }

        /// <summary>
        /// Database of the preview viewer, with the same dependence on the viewer existing.
        /// </summary>
        public Database GetDatabase
        {
            get
            {
                return DwgViewer.database;
            }
        }

        /// <summary>
        /// Сохранение настроек формы в редакторе
        /// </summary>
        public override void SaveDialogData()
        {
            // нужно сохранить ВСЕ данные формы
            base.SaveDialogData();

            // сохраним свойства формы
            SaveDialogData("splitInfoViewerDistance", splitInfoViewer.SplitterDistance);
            // Splitter positions are stored under fixed keys that LoadDialogData reads back.
            SaveDialogData("splitTreePropsDistance", splitTreeProps.SplitterDistance);
        }

        /// <summary>
        /// Загрузка настроек формы
        /// </summary>
        /// <returns></returns>
        public override bool LoadDialogData()
        {
            // Загрузим основные данные
            if (!base.LoadDialogData())
                return false;

            // загрузим данные по положению сплиттеров
            object val = LoadDialogData("splitInfoViewerDistance");
            // Each stored value is cast to int. A key with no stored value gives null and leaves
            // the splitter at its designer distance. If the base load fails, nothing is restored
            // and false is returned.
            if (val != null)
            {
                splitInfoViewer.SplitterDistance = (int)val;
            }

            val = LoadDialogData("splitTreePropsDistance");
            if (val != null)
            {
                splitTreeProps.SplitterDistance = (int)val;
            }

            return true;
        }

        /// <summary>
        /// Builds the preview control on a drawing file name and docks it to fill the right panel
        /// of splitInfoViewer; Fill docking overrides the location and size set after it. Any
        /// exception is swallowed, leaving DwgViewer null and the panel empty.
        /// </summary>
        private void InitViewer()
        {
            SuspendLayout();
            try
            {
                DwgViewer = new global::ZenneRex.Controls.PreviewUserControl("Тополиния.dwg");

                splitInfoViewer.Panel2.SuspendLayout();
                splitInfoViewer.Panel2.Controls.Add(DwgViewer);
                DwgViewer.Dock = System.Windows.Forms.DockStyle.Fill;
                DwgViewer.Location = new System.Drawing.Point(3, 299);
                DwgViewer.Name = "DwgViewer";
                DwgViewer.Size = new System.Drawing.Size(794, 120);
                DwgViewer.TabIndex = 4;
                splitInfoViewer.Panel2.ResumeLayout(false);
            }
            catch (System.Exception)
            {

            }

            ResumeLayout(false);
        }

        /// <summary>
        /// Sets the filter text from outside and rebuilds the tree without keeping the selection.
        /// </summary>
        public void FilterRules(string strFilter)
        {
            txtFilter.Text = strFilter;
            RefreshTree(false);
        }

        /// <summary>
        /// Обновление дерева правил для вывода (в соответствии с критерием поиска)
        /// </summary>
        /// <param name="bRememberItem"></param>
        private void RefreshTree(bool bRememberItem = false)
        {
            // Rebuilds every root node. With bRememberItem the rule that owns the selection is
            // stored first and selected again afterwards; otherwise the first root node is
            // selected. The filter matches Name or Description by upper-casing both sides, so case
            // is ignored, and an empty filter shows every rule; for example, the filter "road"
            // keeps a rule named "Main Road" and one described as "Road edge".
            if (rules == null)
                return;
            
            if (bRememberItem)
            {
                BeforeUpdateTree();
            }
            else
            {
                selectedObject = null;
            }

            treeRulesView.Nodes.Clear();

            // Получим список правил для отображения
            List<TopoRule> listRulesShow = txtFilter.Text == "" ? rules : rules.Where(x => x.Name.ToUpper().Contains(txtFilter.Text.ToUpper()) ||
                                                                                            x.Description.ToUpper().Contains(txtFilter.Text.ToUpper())).ToList();
            // The sort changes only the display order (Description first, then Name); the rules
            // list keeps its own order, which is the order in which it is saved.
            listRulesShow = listRulesShow.OrderBy(x => x.Description).ThenBy(x => x.Name).ToList();

            if (listRulesShow == null)
                return;

            // составим дерево правил для отображения
            treeRulesView.BeginUpdate();
            // Each rule goes through ReloadRule with bCreateNew set, which appends a new root node
            // with its whole subtree; BeginUpdate and EndUpdate batch these additions into one
            // redraw.
            foreach (TopoRule ruleItem in listRulesShow)
            {
                ReloadRule(ruleItem, true);
            }
            treeRulesView.EndUpdate();
            AfterUpdateTree();
        }

        /// <summary>
        /// Expands every grid item each time the grid gets a new object, so nested properties are
        /// shown open.
        /// </summary>
        private void propertyGridObject_SelectedObjectsChanged(object sender, EventArgs e)
        {
            // No Refresh here: under Mono it sets SelectedObjects again, which raises this event.
            (sender as PropertyGrid).ExpandAllGridItems();
        }

        /// <summary>
        /// If setting PropertySort raises this event again, the value Categorized fails the check,
        /// so the handler does not repeat.
        /// </summary>
        private void propertyGridObject_PropertySortChanged(object sender, EventArgs e)
        {
            if ((sender as PropertyGrid).PropertySort == PropertySort.CategorizedAlphabetical) // сортировка по категориям без алфавита
            {
                (sender as PropertyGrid).PropertySort = PropertySort.Categorized;
            }
        }

        /// <summary>
        /// After a value is edited in the grid, the selected node is rebuilt with its children so
        /// its labels show the new values; the grid is refreshed and expanded again because
        /// UpdateNode(bool) assigns its SelectedObject anew.
        /// </summary>
        private void propertyGridObject_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            (sender as PropertyGrid).Refresh();
            if (treeRulesView.SelectedNode != null)
            {
                UpdateNode(true);
                (sender as PropertyGrid).Refresh();
                (sender as PropertyGrid).ExpandAllGridItems();
                    
                // если обновляем весь узел - может схлопнуться дерево - нужно проверять состояние дерева
            }
        }

        /// <summary>
        /// Runs on every selection change. The buttons are updated first, even when nothing is
        /// selected, and the grid then shows the node's Tag. Only when a root rule node is selected
        /// does the previously opened rule collapse, the new one expand fully and the preview
        /// switch to this rule.
        /// </summary>
        private void treeRulesView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateButtons();

            if (treeRulesView.SelectedNode == null)
                return; 

            propertyGridObject.SelectedObject = treeRulesView.SelectedNode.Tag;
            if (e.Node != null && e.Node.Parent == null) // кому-то развернуть родителя!
            {
                // закрываем узел подробностей
                if (prevSelectedNode != null)
                {
                    prevSelectedNode.Collapse();
                }

                // выделяем и разворачиваем новый
                prevSelectedNode = treeRulesView.SelectedNode;
                treeRulesView.SelectedNode.ExpandAll();

                // Если есть линия предпросмотра - пересоздаем её и обновляем
                if(objLinePreview != null)
                {
                    RefreshPreviewRule();
                    DwgViewer?.AddObject(objLinePreview, true, true);                    
                }
            }

        }

        /// <summary>
        /// Получение узла верхнего уровня по параметру в дереве
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private TreeNode GetNodeByObject(object obj)
        {
            // Searches the root level only, comparing Tags by reference. The tree must hold at
            // least one node, since Nodes[0] throws on an empty tree; AfterUpdateTree checks for
            // that before calling.
            if (obj == null)
                return null;

            TreeNode nodeCurr = treeRulesView.Nodes[0];
            while(nodeCurr != null)
            {
                if (nodeCurr.Tag == obj)
                    return nodeCurr;
                nodeCurr = nodeCurr.NextNode;
            }
            return null;
        }

        /// <summary>
        /// Получение узла по параметру в заданном узле
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        private TreeNode GetNodeByObject(object obj, TreeNode parentNode)
        {
            // Depth-first search below parentNode by reference equality on Tag: the children of
            // each node are searched before its next sibling, and parentNode itself is not
            // compared.
            if (obj == null || parentNode == null)
                return null;
            
            TreeNode nodeCurr = parentNode.FirstNode;
            while(nodeCurr != null)
            {
                if (nodeCurr.Tag == obj)
                    return nodeCurr;

                TreeNode subNode = GetNodeByObject(obj, nodeCurr);
                if (subNode != null)
                    return subNode;

                nodeCurr = nodeCurr.NextNode;
            }

            return null;
        }

        /// <summary>
        /// Получение узла верхнего уровня для выделенного узла
        /// </summary>
        /// <returns></returns>
        private TreeNode CurrentRuleNode()
        {
            // Follows Parent links up from the selection to the root node, whose Tag is the
            // TopoRule owning the selection; returns null when nothing is selected.
            if (treeRulesView.SelectedNode == null)
                return null;

            TreeNode nodeCurr = treeRulesView.SelectedNode;
            while (true)
            {
                if (nodeCurr.Parent == null)
                    return nodeCurr;
                else
                    nodeCurr = nodeCurr.Parent;
            }
        }

        /// <summary>
        /// Перезагрузка дерева и/или узла
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="bCreateNew">Признак создания нового узла</param>
        /// <param name="bExpandNode">Признак, нужно ли разворачивать узел после создания</param>
        public void ReloadRule(TopoRule rule = null, bool bCreateNew = false, bool bExpandNode = false)
        {
            // Works in three modes. With no rule, the rule owning the selection is rebuilt in
            // place. With a rule and bCreateNew false, its existing root node is found and
            // rebuilt. With bCreateNew true, nodeCurr stays null, so UpdateNode creates a new root
            // node appended at the end. bCreateNew without a rule does nothing, and bExpandNode
            // selects, expands and scrolls to the resulting node.
            TreeNode nodeCurr = null;
            if (bCreateNew && rule == null)
                return;

            // получение родительского узла
            if (rule == null)
            {
                nodeCurr = CurrentRuleNode();
                if (nodeCurr == null)
                    return;

                rule = (TopoRule)nodeCurr.Tag;

                if (rule == null)
                    return;
            }
            else
            {
                if (!bCreateNew)
                {
                    nodeCurr = GetNodeByObject(rule);
                    if (nodeCurr == null)
                        return;
                    
                }

                    
            }

            // nodeCurr is passed by ref so that in create mode it comes back as the new node,
            // which the expand step below depends on.
            UpdateNode(rule, null, ref nodeCurr);

            if (bExpandNode)
            {
                treeRulesView.SelectedNode = nodeCurr;
                treeRulesView.SelectedNode.ExpandAll();
                treeRulesView.SelectedNode.EnsureVisible();
            }
        }

        /// <summary>
        /// Обновление текущего узла
        /// </summary>
        public void UpdateNode(bool ReCreateChilds = true)
        {
            // Rebuilds the selected node in place under its own parent and selects it again; the
            // grid is pointed at the node's Tag first. With ReCreateChilds false only the node's
            // own text and Tag are refreshed, although an OffsetComponent still rebuilds its sign
            // children.
            TreeNode nodeUpdate = treeRulesView.SelectedNode;
            if (treeRulesView.SelectedNode != null)
                propertyGridObject.SelectedObject = nodeUpdate.Tag;
            if (nodeUpdate == null)
                return;
            UpdateNode(nodeUpdate.Tag, nodeUpdate.Parent, ref nodeUpdate, ReCreateChilds);
            treeRulesView.SelectedNode = nodeUpdate;
            if (ReCreateChilds && treeRulesView.SelectedNode != null)
            {
                treeRulesView.SelectedNode.ExpandAll();
                treeRulesView.SelectedNode.EnsureVisible();
            }
        }

        /// <summary>
        /// Обновление данных узла и его "детей" по типу nodeToUpdate (создает "детей")
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="parentNode"></param>
        /// <param name="nodeToUpdate">если узел создали - то при возврате из функции он будет исходный узел</param>
        private void UpdateNode(object obj, TreeNode parentNode, ref TreeNode nodeToUpdate, bool ReCreateChilds = true, int viewNumber = 0)
        {
            // Builds or refreshes one node. If nodeToUpdate is null, a new node is created, filled
            // and appended under parentNode or at the root; otherwise the given node is reused and
            // never added again, so parentNode is then ignored. Types are matched exactly with
            // GetType(), so an object of a subclass gets no text or Tag. Children are built
            // recursively: a rule gives graph views, a view gives line offsets, and an offset
            // gives offset components, each child as a new node; viewNumber affects only
            // graph-view labels.
            if (obj == null)
                return;

            TreeNode node = nodeToUpdate == null ? new TreeNode() : nodeToUpdate;
            // Existing children are removed only when they are going to be rebuilt; with
            // ReCreateChilds false they are kept as they are.
            if (nodeToUpdate != null & ReCreateChilds)
            {
                node.Nodes.Clear();
            }

            if (obj.GetType() == typeof(TopoRule))
            {
                TopoRule rule = (TopoRule)obj;
                if (node.Text != rule.ToString())
                    node.Text = rule.ToString();
                node.Tag = rule;

                if (ReCreateChilds)
                {
                    // Graph views are numbered from 1 in list order; for example, a rule with
                    // three views gets children labelled with 1, 2 and 3 after each view's text.
                    int nViewPart = 0;

                    foreach (TopoRuleGraphView view in rule.GraphViews)
                    {
                        nViewPart++;
                        TreeNode nodeCurr = null;
                        UpdateNode(view, node, ref nodeCurr, ReCreateChilds, nViewPart);
                    }
                }
            }
            else if (obj.GetType() == typeof(TopoRuleGraphView))
            {
                TopoRuleGraphView view = (TopoRuleGraphView)obj;
                node.Tag = view;
                // A graph-view label is written only when its node is created, so rebuilding an
                // existing node keeps its number; after a move in SwapItems each node therefore
                // keeps the number of its position.
                if (nodeToUpdate == null)
                    node.Text = string.Format("{0} {1}", view.ToString(), viewNumber);

                if (ReCreateChilds)
                {
                    foreach (TopoRuleOffsetDescription offsetItem in view.LinesOffset)
                    {
                        TreeNode nodeCurr = null;
                        UpdateNode(offsetItem, node, ref nodeCurr, ReCreateChilds);
                    }
                }
            }
            else if (obj.GetType() == typeof(TopoRuleOffsetDescription))
            {
                TopoRuleOffsetDescription offset = (TopoRuleOffsetDescription)obj;
                node.Tag = offset;
                if (node.Text != offset.ToString())
                    node.Text = offset.ToString();
                
                if (ReCreateChilds)
                {
                    foreach (OffsetComponent component in offset.Components)
                    {
                        TreeNode nodeCurr = null;
                        UpdateNode(component, node, ref nodeCurr, ReCreateChilds);
                    }
                }
            }
            else if (obj.GetType() == typeof(OffsetComponent))
            {
                OffsetComponent component = (OffsetComponent)obj;
                node.Tag = component;

                // Sign children are always cleared and rebuilt here, whatever ReCreateChilds says,
                // and they are made directly as leaf nodes rather than through recursion.
                node.Nodes.Clear();

                if (component.ComponentType == OffsetComponentType.Sign)
                {
                    // For a sign component, Component is cast to OffsetComponentSign; a null Sign
                    // leaves the node with no children.
                    TopoSign ts = ((OffsetComponentSign)component.Component).Sign;
                    if (node.Text != component.ToString())
                        node.Text = component.ToString();

                    if(ts != null)
                    {
                        foreach (TopoSignComponent sign in ts.Components)
                        {
                            TreeNode nodeSign = new TreeNode() { Tag = sign, Text = sign.Component.ToString() };
                            node.Nodes.Add(nodeSign);
                        }
                    }
                }
                else
                {
                    if (node.Text != component.Component.ToString())
                        node.Text = component.Component.ToString();
                }
            }
            else if (obj.GetType() == typeof(TopoSignComponent))
            {
                TopoSignComponent sign = (TopoSignComponent)obj;
                node.Tag = sign;
                if (node.Text != sign.Component.ToString())
                    node.Text = sign.Component.ToString();
            }

            // Only a newly created node is attached to the tree; a reused node is already in
            // place.
            if (nodeToUpdate == null)
            {
                if (parentNode == null)
                    treeRulesView.Nodes.Add(node);
                else
                    parentNode.Nodes.Add(node);
            }

            nodeToUpdate = node;
        }

        /// <summary>
        /// Запоминание ветви дерева перед обновлением
        /// </summary>
        private void BeforeUpdateTree()
        {
            // Stores the root rule of the selection, not the selected child, so after a rebuild
            // the rule itself is selected.
            if (treeRulesView.SelectedNode == null)
            {
                selectedObject = null;
                return;
            }

            TreeNode nodeCurr = treeRulesView.SelectedNode;
            while (nodeCurr.Parent != null)
                nodeCurr = nodeCurr.Parent;
            selectedObject = nodeCurr.Tag;
        }

        /// <summary>
        /// Восстановление после обновления дерева
        /// </summary>
        private void AfterUpdateTree()
        {
            // Selects the stored rule if it is still shown, and otherwise the first root node, for
            // example when the filter now hides that rule. On an empty tree it does nothing, which
            // also keeps GetNodeByObject from reading Nodes[0] when there are no nodes.
            if (treeRulesView.Nodes.Count == 0)
                return;
            TreeNode node = GetNodeByObject(selectedObject);
            if (node != null)
            {
                treeRulesView.SelectedNode = node;
            }
            else
                treeRulesView.SelectedNode = treeRulesView.Nodes[0];
        }

        
        /// <summary>
        /// Only Enter applies the filter; other keys just edit the text, so the tree is not
        /// filtered again while typing.
        /// </summary>
        private void txtFilter_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                RefreshTree(false);
        }

        /// <summary>
        /// Adds the new item as the last sibling of the selected node. At root level, or with no
        /// selection, this is a new rule; otherwise it is an item of the selected node's type,
        /// added to the list held by the parent node's Tag.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            TreeNode nodeCurr = treeRulesView.SelectedNode;

            // если мы на верхнем уровне - новое    правило
            if (nodeCurr == null || nodeCurr.Parent == null)
            {
                TopoRule rule = new TopoRule(true, true);
                rules.Add(rule);
                // ReloadRule with bCreateNew and bExpandNode appends, selects and expands the node
                // of the new rule.
                ReloadRule(rule, true, true);
                return;
            }

            // получим верхний уровень
            TopoRule parentRule = (TopoRule)CurrentRuleNode().Tag;
            if (parentRule == null)
                return;
            object newItem = null;


            if (nodeCurr.Tag.GetType() == typeof(TopoRuleGraphView))
            {
                parentRule.GraphViews.Add(new TopoRuleGraphView(true));
                newItem = parentRule.GraphViews.Last();
            }
            else if (nodeCurr.Tag.GetType() == typeof(TopoRuleOffsetDescription))
            {
                TopoRuleGraphView parentGraphView = (TopoRuleGraphView)nodeCurr.Parent.Tag; // список линейных смещений - родитель текущего элемента
                if (parentGraphView == null)
                    return;
                parentGraphView.LinesOffset.Add(new TopoRuleOffsetDescription(true));
                newItem = parentGraphView.LinesOffset.Last();
            }
            else if (nodeCurr.Tag.GetType() == typeof(OffsetComponent))
            {
                TopoRuleOffsetDescription parentOffset = (TopoRuleOffsetDescription)nodeCurr.Parent.Tag; // список описания линейного смещения - родитель текущего элемента
                if (parentOffset == null)
                    return;
                parentOffset.Components.Add(new OffsetComponent());
                newItem = parentOffset.Components.Last();
            }
            else if (nodeCurr.Tag.GetType() == typeof(TopoSignComponent))
            {
                OffsetComponent parentComponent = (OffsetComponent)nodeCurr.Parent.Tag; // компонент смещения - родитель текущего элемента
                if (parentComponent == null)
                    return;
                OffsetComponentSign parentOffsetComponent = (OffsetComponentSign)parentComponent.Component; // сигнатура компонента смещения - родитель текущего элемента
                parentOffsetComponent.Sign.Components.Add(new TopoSignComponent());
                newItem = parentOffsetComponent.Sign.Components.Last();
            }

            TreeNode nodeNew = null;
            if (newItem != null)
            {
                // The new node is appended under the same parent, matching the model list where
                // Add put the item at its end. The last argument labels a new graph view: the view
                // count after adding equals its 1-based number, for example 3 when two views
                // existed before; the other types ignore it.
                UpdateNode(newItem, nodeCurr.Parent, ref nodeNew, true, parentRule.GraphViews.Count);
                if (nodeNew != null)
                {
                    nodeNew.ExpandAll();
                    treeRulesView.SelectedNode = nodeNew;
                }
            }
        }

        /// <summary>
        /// Deletes the model item and its node, then selects the sibling that now has the deleted
        /// index, or the one before it when the last sibling was removed. For example, deleting
        /// index 2 of three siblings leaves two, so 2 equals the count and the selection moves to
        /// index 1. Only deleting a rule asks for confirmation.
        /// </summary>
        private void btnDel_Click(object sender, EventArgs e)
        {
            TreeNode nodeCurr = treeRulesView.SelectedNode;
            if (nodeCurr == null)
                return;

            int indexCurr = nodeCurr.Index; // запомнили местоположение на случай удаления

            if (nodeCurr.Parent == null)
            { 
                // если мы на верхнем уровне - удаление правила
                TopoRule rule = (TopoRule)nodeCurr.Tag;
                if (rule == null)
                    return;
                string strMessage = "ВНИМАНИЕ! Удаление правила скажется на всех чертежах, где есть топознаки, построенные по этому правилу. "
                    + "Все равно удалить?";
                if (MessageBox.Show(strMessage, "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return;

                rules.Remove(rule);
                treeRulesView.Nodes.Remove(nodeCurr);


                // When the only root node is deleted, the index becomes -1 and nothing is
                // selected.
                if (indexCurr == treeRulesView.Nodes.Count)
                    indexCurr--;
                if (indexCurr >= 0)
                {
                    treeRulesView.SelectedNode = treeRulesView.Nodes[indexCurr];
                    return;
                }
                return;
            }

            // Taken before the node is removed, to be selected if the parent is left with no
            // children.
            TreeNode ruleNode = CurrentRuleNode();

            TreeNode parentNode = nodeCurr.Parent;
            // Each branch removes the Tag from the list held by the parent node's Tag; the tree
            // node itself is removed afterwards in one place.
            if (nodeCurr.Tag.GetType() == typeof(TopoRuleGraphView))
            {
                TopoRuleGraphView view = (TopoRuleGraphView)nodeCurr.Tag;
                TopoRule rule = (TopoRule)parentNode.Tag; // список view - родитель текущего элемента
                rule.GraphViews.Remove(view);
            }
            else if (nodeCurr.Tag.GetType() == typeof(TopoRuleOffsetDescription))
            {
                TopoRuleOffsetDescription offset = (TopoRuleOffsetDescription)nodeCurr.Tag;
                TopoRuleGraphView view = (TopoRuleGraphView)parentNode.Tag; // список линейных смещений - родитель текущего элемента
                view.LinesOffset.Remove(offset);
            }
            else if (nodeCurr.Tag.GetType() == typeof(OffsetComponent))
            {
                OffsetComponent component = (OffsetComponent)nodeCurr.Tag;
                TopoRuleOffsetDescription parentOffset = (TopoRuleOffsetDescription)parentNode.Tag; // список описания линейного смещения - родитель текущего элемента
                parentOffset.Components.Remove(component);
            }
            else if (nodeCurr.Tag.GetType() == typeof(TopoSignComponent))
            {
                TopoSignComponent signComponent = (TopoSignComponent)nodeCurr.Tag;
                OffsetComponent offsetComponent = (OffsetComponent)nodeCurr.Parent.Tag; // компонент смещения - родитель текущего элемента
                OffsetComponentSign parentComponent = (OffsetComponentSign)offsetComponent.Component; // сигнатура компонента смещения - родитель текущего элемента
                parentComponent.Sign.Components.Remove(signComponent);
            }


            parentNode.Nodes.Remove(nodeCurr);

            // The same index rule as for rules applies; if no siblings remain, the owning rule
            // node is selected instead of the now empty parent.
            if (indexCurr == parentNode.Nodes.Count)
                indexCurr--;
            if (indexCurr >= 0)
            {
                treeRulesView.SelectedNode = parentNode.Nodes[indexCurr];
                return;
            }

            // удалили последний элемент - устанавливаем родительский узел
            treeRulesView.SelectedNode = ruleNode;
        }

        /// <summary>
        /// The tree uses OwnerDrawText. The selected node is painted with highlight colours, so
        /// the selection stays visible while the property grid is being edited; when the tree is
        /// focused too, as Mono's default drawing gives it highlight text with no highlight fill.
        /// </summary>
        private void treeRulesView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Only the selected node is painted here: the whole bounds are filled with the
            // highlight brush, and the text uses the node's own font if it has one and the tree's
            // font otherwise. Every other node uses default drawing.
            if (e.Node == null)
                return;

            bool isSelected = (e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected;
            if (isSelected)
            {
                Font font = e.Node.NodeFont ?? e.Node.TreeView.Font;
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, SystemColors.HighlightText);
            }
            else 
                e.DrawDefault = true;

        }

        /// <summary>
        /// Saves the rules without closing and applies the selected rule to the preview again so
        /// that edits show there.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            UpdateAll();
        }

        /// <summary>
        /// Saves first, so the preview is redrawn from the rules as they were just saved.
        /// </summary>
        private void UpdateAll()
        {
            TopoRulesManager.SaveData(true);
            // пробуем перегенерировать тополинию

            RefreshPreviewRule();
        }


        /// <summary>
        /// Saves the form's layout settings and then the rules before closing.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            SaveDialogData();
            TopoRulesManager.SaveData(true);
            Close();
        }

        /// <summary>
        /// Calls TopoRulesManager.RulesRestore and saves the resulting state before closing; as the
        /// form's CancelButton it also runs when Escape is pressed.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            TopoRulesManager.RulesRestore();
            TopoRulesManager.SaveData(true);
            Close();
        }

        /// <summary>
        /// Копирование ветви дерева
        /// </summary>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            // Copies the selected item with its type's copy constructor and adds the copy to the
            // end of the same parent list, so it appears last among its siblings rather than next
            // to the original; a copied rule goes to the end of the root level, whatever order
            // RefreshTree would sort it into.
            TreeNode nodeCurr = treeRulesView.SelectedNode;
            if (nodeCurr == null)
                return;

            object original = nodeCurr.Tag;
            object copy = null;

            if (original.GetType() == typeof(TopoRule))
            {
                TopoRule rule = (TopoRule)original;
                // A copied rule is named "<name>_copy", for example "Road" becomes "Road_copy", and
                // a second copy "Road_copy_1".
                TopoRule ruleNew = new TopoRule(rule, TopoRulesManager.nextRuleName(string.Format("{0}_copy", rule.Name)), rule.CanGenerateNextName);
                
                rules.Add(ruleNew);
                copy = ruleNew;
            }
            else if (original.GetType() == typeof(TopoRuleGraphView))
            {
                TopoRule parentRule = (TopoRule)nodeCurr.Parent.Tag; // правило для родительского узла
                copy = new TopoRuleGraphView((TopoRuleGraphView)original);
                parentRule.GraphViews.Add((TopoRuleGraphView)copy);

            }
            else if (original.GetType() == typeof(TopoRuleOffsetDescription))
            {
                TopoRuleGraphView parentGraphView = (TopoRuleGraphView)nodeCurr.Parent.Tag; // линия, родительская к текущему описанию линейного смещения
                copy = new TopoRuleOffsetDescription((TopoRuleOffsetDescription)original);
                parentGraphView.LinesOffset.Add((TopoRuleOffsetDescription)copy);
            }
            else if (original.GetType() == typeof(OffsetComponent))
            {
                TopoRuleOffsetDescription parentOffset = (TopoRuleOffsetDescription)nodeCurr.Parent.Tag; // описание линейного смещения, родительское к текущей составляющей описания
                copy = new OffsetComponent((OffsetComponent)original);
                parentOffset.Components.Add((OffsetComponent)copy);
            }
            else if (original.GetType() == typeof(TopoSignComponent))
            {
                OffsetComponent parentComponent = (OffsetComponent)nodeCurr.Parent.Tag; // компонент смещения, родительский к текущему
                // A sign component is copied only under a sign-type offset component that has a
                // Sign; otherwise the method returns without changes.
                if (parentComponent.ComponentType != OffsetComponentType.Sign)
                    return;
                TopoSign parentSign = ((OffsetComponentSign)parentComponent.Component).Sign; // топознак, родительский к текущей компоненте
                if (parentSign == null)
                    return;
                copy = new TopoSignComponent((TopoSignComponent)original);
                parentSign.Components.Add((TopoSignComponent)copy);
            }
            else
                return;

            TreeNode nodeNew = null;
            // For a graph-view copy the parent is the rule, so the view count taken after adding
            // gives the copy its number; for the other types 0 or the count is passed and ignored.
            UpdateNode(copy, nodeCurr.Parent, ref nodeNew, true, (nodeCurr.Parent?.Tag as TopoRule)?.GraphViews.Count ?? 0);

            if (nodeNew != null)
            {
                nodeNew.ExpandAll();
                treeRulesView.SelectedNode = nodeNew;
                treeRulesView.SelectedNode.EnsureVisible();
            }
        }


        /// <summary>
        /// The form is hidden while the sign editor runs, then rebuilt with RefreshTree(true) so
        /// that sign changes appear in sign-component nodes and the selected rule stays selected.
        /// </summary>
        private void btnSigns_Click(object sender, EventArgs e)
        {
            Hide(); // временно скрываемся
            editor.EditSigns();
            Show(); // отображаем и проверяем все заново            
            RefreshTree(true);
        }

        /// <summary>
        /// Stores the object as the preview and at once gives it the rule of the current selection.
        /// </summary>
        public void AddObjectPreview(DBObject objCopy)
        {
            objLinePreview = objCopy;
            RefreshPreviewRule();
        }

        /// <summary>
        /// Поменять правило на текущее в линии (пример)
        /// </summary>
        private void RefreshPreviewRule()
        {
            // Needs both a preview object and a selection. The rule is taken from the root of the
            // selection, so any child node previews the rule that owns it. The name goes to the
            // native call as a BSTR while the active document is locked, the BSTR is freed after
            // the lock is released, and the viewer then redraws the object.
            if(objLinePreview == null)
                return;

            TreeNode nodeRule = CurrentRuleNode();
            if (nodeRule == null)
                return;

            TopoRule rule = nodeRule.Tag as TopoRule;
            IntPtr bstrRuleName = System.Runtime.InteropServices.Marshal.StringToBSTR(rule.Name);

            using (DocumentLock doclock = app.DocumentManager.MdiActiveDocument.LockDocument())
            {
                GcProxy.gcdtSetTopolineRule(objLinePreview.UnmanagedObject, bstrRuleName);
            }
            System.Runtime.InteropServices.Marshal.FreeBSTR(bstrRuleName);
            DwgViewer?.AddObject(objLinePreview, true, true);
        }

        /// <summary>
        /// After confirmation the manager reloads its defaults; the local lists are read again and
        /// the tree is rebuilt without keeping the selection.
        /// </summary>
        private void ToolStripMenuItemLoadDefault_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Внимание! При загрузке стандартного набора правил выполняется очистка текущего списка правил.", "Очистка", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return;
            TopoRulesManager.ReloadData(true, true);
            rules = TopoRulesManager.CurrentRulesList;
            signs = TopoRulesManager.CurrentSignsList;
            RefreshTree();
        }

        /// <summary>
        /// Imports chosen rules from an XML file in three passes: collect the sign names used by
        /// the checked rules, insert only those signs from the file with the chosen duplicate
        /// handling, then rewrite the sign references in each rule and insert it. A load failure
        /// shows a message and changes nothing, and cancelling the selection dialog also leaves the
        /// data as it was.
        /// </summary>
        private void ToolStripMenuItemLoadFromFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                DefaultExt = ".xml",
                Filter = "Файлы XML (*.xml)|*.xml",
            };
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            TopoXmlSerializer serializer = new TopoXmlSerializer(openFileDialog.FileName);
            if(!serializer.Load())
            {
                MessageBox.Show("Ошибка загрузки данных!");
                return;
            }
            FrmSelectToporules frmSelect = new FrmSelectToporules("", true, true)
            {
                Rules = serializer.Rules
            };
            frmSelect.UpdateList(); // все загрузилось - теперь обновляем список
            if (frmSelect.ShowDialog() != DialogResult.OK)
                return;

            // после выбора правил необходима загрузка структур из XML - здесь это происходит

            TopoRulesManager.DublicateProcessMethod method = frmSelect.processMethod;
            // Maps each sign name in the file to the name returned by TopoRulesManager.Insert for
            // that sign.
            Dictionary<string, string> insertedSignNames = new Dictionary<string, string>();
            // Distinct sign names used by the checked rules; signs in the file that no checked
            // rule uses are not imported.
            List<string> usedSigns = new List<string>();

            //-----------------------------------------------------------------
            // Сохраним из выбранных правил те топознаки, которые в них есть
            //-----------------------------------------------------------------
            foreach(TopoRule ruleDescriptionItem in frmSelect.CheckedRules)
            {
                foreach(string strSignName in ruleDescriptionItem.UsedSignsNames)
                {
                    if(!usedSigns.Contains(strSignName))
                        usedSigns.Add(strSignName);
                }
            }

            //-----------------------------------------------------------------
            // Обновим топознаки в выбранных правилах
            //-----------------------------------------------------------------
            foreach(TopoSign signDescriptionItem in serializer.Signs.Where(x => usedSigns.Contains(x.Name)).ToList())
            {
                string fileSignName = signDescriptionItem.Name;
                // A sign name that appears twice in the file is inserted once.
                if(insertedSignNames.ContainsKey(fileSignName))
                    continue;

                string strNewName = TopoRulesManager.Insert(signDescriptionItem, method);
                insertedSignNames.Add(fileSignName, strNewName);
            }

            //-----------------------------------------------------------------
            // Проверим список топознаков, которые могут пойти, в наборе топознаков
            //-----------------------------------------------------------------
            foreach(TopoRule ruleDescriptionItem in frmSelect.CheckedRules)
            {
                foreach(TopoRuleGraphView gvItem in ruleDescriptionItem.GraphViews)
                {
                    foreach(TopoRuleOffsetDescription linesOffsetItem in gvItem.LinesOffset)
                    {
                        foreach(OffsetComponent componentItem in linesOffsetItem.Components)
                        {
                            if(componentItem.ComponentType != OffsetComponentType.Sign) // не топознаки - не интересует
                                continue;
                            OffsetComponentSign offsetComponentSign = (OffsetComponentSign)componentItem.Component;
                            // Only references that match an imported sign are rewritten; for
                            // example, if Insert returned "Tree_2" for the file sign "Tree", a
                            // component whose SignNameForXML is "Tree" gets SignName "Tree_2".
                            if(insertedSignNames.ContainsKey(offsetComponentSign.SignNameForXML))
                                offsetComponentSign.SignName = insertedSignNames[offsetComponentSign.SignNameForXML];
                        }
                    }
                }
                // Each rule is inserted after its references have been rewritten, so it is stored
                // with the final sign names.
                TopoRulesManager.Insert(ruleDescriptionItem, method);
            }
            RefreshTree();
            MessageBox.Show("Загрузка завершена!");
        }

        /// <summary>
        /// Exports the checked rules and the signs they use to a chosen XML file, merging with what
        /// the file already holds: rules and signs of the same name in the file are replaced, and
        /// the others are kept. The selection dialog starts with the current filter text and every
        /// rule checked.
        /// </summary>
        private void ToolStripMenuItemSave_Click(object sender, EventArgs e)
        {
            FrmSelectToporules frmSelect = new FrmSelectToporules(txtFilter.Text, false, true)
            {
                Rules = TopoRulesManager.CurrentRulesList
            };
            frmSelect.UpdateList();
            frmSelect.CheckAll();

            if (frmSelect.ShowDialog() != DialogResult.OK)
                return;

            SaveFileDialog saveFileDialog = new SaveFileDialog() 
            {
                DefaultExt = ".xml",
                Filter = "Файлы XML (*.xml)|*.xml",
            };
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            TopoXmlSerializer serializer = new TopoXmlSerializer(saveFileDialog.FileName);
            // An existing file is read first to keep its other entries, and if it cannot be read
            // its contents are dropped; in both cases the file is deleted before saving. For
            // example, a file holding rules A and B, saved with A and C checked, ends with B, the
            // new A, then C.
            if(File.Exists(saveFileDialog.FileName))
            {
                if(!serializer.Load())
                {
                    serializer.Rules.Clear();
                    serializer.Signs.Clear();
                }
                File.Delete(saveFileDialog.FileName);
            }

            foreach(var rule in frmSelect.CheckedRules)
            {
                if(serializer.Rules.Exists(x => x.Name == rule.Name))
                {
                    serializer.Rules.RemoveAll(x => x.Name == rule.Name);
                }
                serializer.Rules.Add(rule);
            }

            // Tracks signs already written, so a sign shared by several rules is copied once; a
            // used sign name missing from the current sign list is skipped, and any copy of it in
            // the file stays removed.
            List<string> signsNamesAdded = new List<string>();

            foreach(var rule in frmSelect.CheckedRules)
            {
                foreach(var sign in rule.UsedSignsNames)
                {
                    if(signsNamesAdded.Contains(sign))
                        continue;

                    if(serializer.Signs.Exists(x => x.Name == sign))
                    {
                        serializer.Signs.RemoveAll(x => x.Name == sign);
                    }
                    TopoSign signForCopy = TopoRulesManager.CurrentSignsList.Find(x => x.Name == sign);
                    if(signForCopy != null)
                    {
                        serializer.Signs.Add(signForCopy);
                        signsNamesAdded.Add(signForCopy.Name);
                    }
                }
            }

            // Success and failure are reported only by a message box.
            if (!serializer.Save())
            {
                MessageBox.Show("Ошибка сохранения данных!");
                return;
            }
            MessageBox.Show("Файл успешно сохранен!");
        }

        /// <summary>
        /// After confirmation both manager lists are emptied, and the tree is rebuilt from rules.
        /// </summary>
        private void ToolStripMenuItemClear_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Внимание! Будут удалены все правила.", "Очистка", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return;

            TopoRulesManager.CurrentRulesList.Clear();
            TopoRulesManager.CurrentSignsList.Clear();
            RefreshTree();
        }

        /// <summary>
        /// Help page name shared by the menu item and the Help button.
        /// </summary>
        private static string strHelp = @"redpravil.htm";
        private void ToolStripMenuItemHelp_Click(object sender, EventArgs e)
        {
            ShowHelp(strHelp);
        }

       

        /// <summary>
        /// Передвинуть выделенный элемент на одну позицию вверх
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            SwapItems(true);
        }

        /// <summary>
        /// Передвинуть выделенный элемент на одну позицию вниз
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            SwapItems(false);
        }

        /// <summary>
        /// Moves the selected item one place among its siblings in both the model and the tree. The
        /// model list is changed by removing at the item's index and inserting at one less or one
        /// more; for example, [a, b, c] with b moved up gives nPos 1, then [a, c] after removal and
        /// [b, a, c] after inserting at 0. The tree nodes stay where they are: their Tags are
        /// exchanged, both nodes are rebuilt in place, and the selection follows the item to
        /// nodeSwap. Root rules are not moved, and the method relies on node order matching list
        /// order.
        /// </summary>
        private void SwapItems(bool bWithPrev = true)
        {
            TreeNode nodeCurr = treeRulesView.SelectedNode;
            if (nodeCurr == null)
                return;
            // A missing neighbour means the item is already first or last; UpdateButtons disables
            // the matching button in that case too.
            TreeNode nodeSwap = bWithPrev ? nodeCurr.PrevNode : nodeCurr.NextNode;

            if (nodeSwap == null)
                return;

            TreeNode nodeParent = nodeCurr.Parent;
            if (nodeParent == null)
                return; // обработка верхнего уровня пока не нужна (не сохраняется)

            object objectCurr = nodeCurr.Tag;
            // если мы стоим на каком то "описании ветви" или подобных файлах - нужно сохранить это состояние!

            if(nodeParent.Tag.GetType() == typeof(TopoRule))
            {
                TopoRule rule = (TopoRule)nodeParent.Tag;
                int nPos = rule.GraphViews.IndexOf((TopoRuleGraphView)objectCurr);
                rule.GraphViews.RemoveAt(nPos);
                rule.GraphViews.Insert(bWithPrev ? nPos - 1: nPos + 1, (TopoRuleGraphView)objectCurr);
            }
            else if(nodeParent.Tag.GetType() == typeof(TopoRuleGraphView))
            {
                TopoRuleGraphView graphView = (TopoRuleGraphView)nodeParent.Tag;
                int nPos = graphView.LinesOffset.IndexOf((TopoRuleOffsetDescription)objectCurr);
                graphView.LinesOffset.RemoveAt(nPos);
                graphView.LinesOffset.Insert(bWithPrev ? nPos - 1: nPos + 1, (TopoRuleOffsetDescription)objectCurr);
            }
            else if(nodeParent.Tag.GetType() == typeof(TopoRuleOffsetDescription))
            {
                TopoRuleOffsetDescription offset = (TopoRuleOffsetDescription)nodeParent.Tag;
                int nPos = offset.Components.IndexOf((OffsetComponent)objectCurr);
                offset.Components.RemoveAt(nPos);
                offset.Components.Insert(bWithPrev ? nPos - 1: nPos + 1, (OffsetComponent)objectCurr);
            }
            else if (nodeParent.Tag.GetType() == typeof(OffsetComponent))
            {
                OffsetComponent offsetComponent = (OffsetComponent)nodeParent.Tag; // компонент смещения - родитель текущего элемента
                // Sign components are moved only inside a sign-type component that has a Sign.
                if (offsetComponent.ComponentType != OffsetComponentType.Sign)
                    return;
                OffsetComponentSign component = (OffsetComponentSign)offsetComponent.Component; // сигнатура компонента смещения - родитель текущего элемента
                if (component.Sign == null)
                    return;
                TopoSign sign = component.Sign;
                int nPos = sign.Components.IndexOf((TopoSignComponent)objectCurr);
                sign.Components.RemoveAt(nPos);
                sign.Components.Insert(bWithPrev ? nPos - 1 : nPos + 1, (TopoSignComponent)objectCurr);
            }
            else
                return;

            object objCurrStored = nodeCurr.Tag;
            nodeCurr.Tag = nodeSwap.Tag;
            nodeSwap.Tag = objCurrStored;

            treeRulesView.BeginUpdate();
            // A null parent is harmless here because both nodes already exist and are only
            // rebuilt, not added again.
            UpdateNode(nodeCurr.Tag, null, ref nodeCurr);
            UpdateNode(nodeSwap.Tag, null, ref nodeSwap);
            treeRulesView.EndUpdate();
            treeRulesView.SelectedNode = nodeSwap;
        }

        /// <summary>
        /// Активировать кнопки в зависимости от того, выделен элемент или "корень" дерева
        /// </summary>
        private void UpdateButtons()
        {
            // Copy and delete need any selection; up and down need a non-root node with a
            // neighbour on that side. Called from AfterSelect, so the buttons match the state
            // after each selection change.
            TreeNode nodeCurr = treeRulesView.SelectedNode;

            // Если выделения нет - отключим все кнопки
            if (nodeCurr == null)
            {
                btnCopy.Enabled = false;
                btnDel.Enabled = false;
                btnUp.Enabled = false;
                btnDown.Enabled = false;
                return;
            }

            btnCopy.Enabled = true;
            btnDel.Enabled = true;
            // на корне перемещение недоступно
            if (nodeCurr.Parent == null)
            {
                btnUp.Enabled = false;
                btnDown.Enabled = false;
                return;
            }

            btnUp.Enabled = nodeCurr.PrevNode != null;
            btnDown.Enabled = nodeCurr.NextNode != null;
        }

        private void FrmTopoRuleTreeEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
         
        }

        /// <summary>
        /// Restores the splitter positions and other saved settings once the form has loaded.
        /// </summary>
        private void FrmTopoRuleTreeEditor_Load(object sender, EventArgs e)
        {
            LoadDialogData();
        }

        /// <summary>
        /// Applies the selected rule to the preview when the form is first shown.
        /// </summary>
        private void FrmTopoRuleTreeEditor_Shown(object sender, EventArgs e)
        {
            RefreshPreviewRule();
        }

        /// <summary>
        /// Открытие файла помощи
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShowHelp(strHelp);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer components when disposing, then the base form.
        /// </summary>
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
        /// Builds the layout: a menu at the top, then a main table whose first row holds
        /// splitInfoViewer and whose second row holds OK, Cancel, Apply and Help. splitInfoViewer
        /// has the rule tree and property grid on the left and, on the right, the preview panel
        /// that InitViewer fills. The tree is owner-drawn and keeps its selection shown when not
        /// focused, which treeRulesView_DrawNode relies on; the up and down buttons sit between two
        /// 50% rows that centre them.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitTreeProps = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelTopoSigns = new System.Windows.Forms.TableLayoutPanel();
            this.btnSigns = new System.Windows.Forms.Button();
            this.btnCopy = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDel = new System.Windows.Forms.Button();
            this.treeRulesView = new System.Windows.Forms.TreeView();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.tableLayoutPanelUpDown = new System.Windows.Forms.TableLayoutPanel();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.propertyGridObject = new System.Windows.Forms.PropertyGrid();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.splitInfoViewer = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.ToolStripMenuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemLoadDefault = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemLoadFromFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemClear = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitTreeProps)).BeginInit();
            this.splitTreeProps.Panel1.SuspendLayout();
            this.splitTreeProps.Panel2.SuspendLayout();
            this.splitTreeProps.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanelTopoSigns.SuspendLayout();
            this.tableLayoutPanelUpDown.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitInfoViewer)).BeginInit();
            this.splitInfoViewer.Panel1.SuspendLayout();
            this.splitInfoViewer.SuspendLayout();
            this.tableLayoutPanelButtons.SuspendLayout();
            this.menuMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitTreeProps
            // 
            this.splitTreeProps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitTreeProps.Location = new System.Drawing.Point(0, 0);
            this.splitTreeProps.Margin = new System.Windows.Forms.Padding(0);
            this.splitTreeProps.Name = "splitTreeProps";
            // 
            // splitTreeProps.Panel1
            // 
            this.splitTreeProps.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitTreeProps.Panel2
            // 
            this.splitTreeProps.Panel2.Controls.Add(this.groupBox2);
            this.splitTreeProps.Size = new System.Drawing.Size(707, 575);
            this.splitTreeProps.SplitterDistance = 352;
            this.splitTreeProps.SplitterWidth = 5;
            this.splitTreeProps.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tableLayoutPanelTopoSigns);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox1.Size = new System.Drawing.Size(352, 575);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Правила";
            // 
            // tableLayoutPanelTopoSigns
            // 
            this.tableLayoutPanelTopoSigns.ColumnCount = 5;
            this.tableLayoutPanelTopoSigns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanelTopoSigns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanelTopoSigns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanelTopoSigns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelTopoSigns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanelTopoSigns.Controls.Add(this.btnSigns, 4, 0);
            this.tableLayoutPanelTopoSigns.Controls.Add(this.btnCopy, 2, 0);
            this.tableLayoutPanelTopoSigns.Controls.Add(this.btnAdd, 0, 0);
            this.tableLayoutPanelTopoSigns.Controls.Add(this.btnDel, 1, 0);
            this.tableLayoutPanelTopoSigns.Controls.Add(this.treeRulesView, 0, 1);
            this.tableLayoutPanelTopoSigns.Controls.Add(this.txtFilter, 3, 0);
            this.tableLayoutPanelTopoSigns.Controls.Add(this.tableLayoutPanelUpDown, 4, 1);
            this.tableLayoutPanelTopoSigns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelTopoSigns.Location = new System.Drawing.Point(4, 19);
            this.tableLayoutPanelTopoSigns.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.tableLayoutPanelTopoSigns.Name = "tableLayoutPanelTopoSigns";
            this.tableLayoutPanelTopoSigns.RowCount = 2;
            this.tableLayoutPanelTopoSigns.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanelTopoSigns.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelTopoSigns.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanelTopoSigns.Size = new System.Drawing.Size(344, 553);
            this.tableLayoutPanelTopoSigns.TabIndex = 0;
            // 
            // btnSigns
            // 
            this.btnSigns.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnSigns.Location = new System.Drawing.Point(317, 3);
            this.btnSigns.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnSigns.Name = "btnSigns";
            this.btnSigns.Size = new System.Drawing.Size(23, 25);
            this.btnSigns.TabIndex = 5;
            this.btnSigns.Text = "З";
            this.btnSigns.UseVisualStyleBackColor = true;
            this.btnSigns.Click += new System.EventHandler(this.btnSigns_Click);
            // 
            // btnCopy
            // 
            this.btnCopy.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCopy.Image = global::ZenneRex.Properties.Resources.copy;
            this.btnCopy.Location = new System.Drawing.Point(66, 3);
            this.btnCopy.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(23, 25);
            this.btnCopy.TabIndex = 4;
            this.btnCopy.UseVisualStyleBackColor = true;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAdd.Image = global::ZenneRex.Properties.Resources.add;
            this.btnAdd.Location = new System.Drawing.Point(4, 3);
            this.btnAdd.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(23, 25);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDel
            // 
            this.btnDel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDel.Image = global::ZenneRex.Properties.Resources.delete;
            this.btnDel.Location = new System.Drawing.Point(35, 3);
            this.btnDel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(23, 25);
            this.btnDel.TabIndex = 1;
            this.btnDel.UseVisualStyleBackColor = true;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // treeRulesView
            // 
            this.tableLayoutPanelTopoSigns.SetColumnSpan(this.treeRulesView, 4);
            this.treeRulesView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeRulesView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeRulesView.FullRowSelect = true;
            this.treeRulesView.HideSelection = false;
            this.treeRulesView.Location = new System.Drawing.Point(4, 34);
            this.treeRulesView.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.treeRulesView.Name = "treeRulesView";
            this.treeRulesView.Size = new System.Drawing.Size(305, 516);
            this.treeRulesView.TabIndex = 2;
            this.treeRulesView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeRulesView_DrawNode);
            this.treeRulesView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeRulesView_AfterSelect);
            // 
            // txtFilter
            // 
            this.txtFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtFilter.Location = new System.Drawing.Point(97, 3);
            this.txtFilter.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(212, 23);
            this.txtFilter.TabIndex = 3;
            this.txtFilter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFilter_KeyPress);
            // 
            // tableLayoutPanelUpDown
            // 
            this.tableLayoutPanelUpDown.ColumnCount = 1;
            this.tableLayoutPanelUpDown.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelUpDown.Controls.Add(this.btnUp, 0, 1);
            this.tableLayoutPanelUpDown.Controls.Add(this.btnDown, 0, 2);
            this.tableLayoutPanelUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelUpDown.Location = new System.Drawing.Point(313, 31);
            this.tableLayoutPanelUpDown.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelUpDown.Name = "tableLayoutPanelUpDown";
            this.tableLayoutPanelUpDown.RowCount = 4;
            this.tableLayoutPanelUpDown.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelUpDown.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanelUpDown.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanelUpDown.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelUpDown.Size = new System.Drawing.Size(31, 522);
            this.tableLayoutPanelUpDown.TabIndex = 6;
            // 
            // btnUp
            // 
            this.btnUp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnUp.Image = global::ZenneRex.Properties.Resources.move_up;
            this.btnUp.Location = new System.Drawing.Point(4, 233);
            this.btnUp.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(23, 25);
            this.btnUp.TabIndex = 0;
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDown.Image = global::ZenneRex.Properties.Resources.move_down;
            this.btnDown.Location = new System.Drawing.Point(4, 264);
            this.btnDown.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(23, 25);
            this.btnDown.TabIndex = 1;
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.propertyGridObject);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.groupBox2.Size = new System.Drawing.Size(350, 575);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Параметры выделенного элемента";
            // 
            // propertyGridObject
            // 
            this.propertyGridObject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridObject.Location = new System.Drawing.Point(4, 19);
            this.propertyGridObject.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.propertyGridObject.Name = "propertyGridObject";
            this.propertyGridObject.Size = new System.Drawing.Size(342, 553);
            this.propertyGridObject.TabIndex = 0;
            this.propertyGridObject.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGridObject_PropertyValueChanged);
            this.propertyGridObject.PropertySortChanged += new System.EventHandler(this.propertyGridObject_PropertySortChanged);
            this.propertyGridObject.SelectedObjectsChanged += new System.EventHandler(this.propertyGridObject_SelectedObjectsChanged);
            // 
            // tableLayoutPanelMain
            // 
            this.tableLayoutPanelMain.ColumnCount = 4;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 187F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 187F));
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 187F));
            this.tableLayoutPanelMain.Controls.Add(this.splitInfoViewer, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.tableLayoutPanelButtons, 0, 1);
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(0, 24);
            this.tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 2;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 31F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(1303, 612);
            this.tableLayoutPanelMain.TabIndex = 1;
            // 
            // splitInfoViewer
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.splitInfoViewer, 4);
            this.splitInfoViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitInfoViewer.Location = new System.Drawing.Point(4, 3);
            this.splitInfoViewer.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.splitInfoViewer.Name = "splitInfoViewer";
            // 
            // splitInfoViewer.Panel1
            // 
            this.splitInfoViewer.Panel1.Controls.Add(this.splitTreeProps);
            this.splitInfoViewer.Size = new System.Drawing.Size(1295, 575);
            this.splitInfoViewer.SplitterDistance = 707;
            this.splitInfoViewer.SplitterWidth = 5;
            this.splitInfoViewer.TabIndex = 2;
            // 
            // tableLayoutPanelButtons
            // 
            this.tableLayoutPanelButtons.ColumnCount = 5;
            this.tableLayoutPanelMain.SetColumnSpan(this.tableLayoutPanelButtons, 4);
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 117F));
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 117F));
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 117F));
            this.tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 117F));
            this.tableLayoutPanelButtons.Controls.Add(this.btnOK, 1, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btnApply, 3, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btnCancel, 2, 0);
            this.tableLayoutPanelButtons.Controls.Add(this.btnHelp, 4, 0);
            this.tableLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelButtons.Location = new System.Drawing.Point(0, 581);
            this.tableLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
            this.tableLayoutPanelButtons.RowCount = 1;
            this.tableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelButtons.Size = new System.Drawing.Size(1303, 31);
            this.tableLayoutPanelButtons.TabIndex = 4;
            // 
            // btnOK
            // 
            this.btnOK.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnOK.Location = new System.Drawing.Point(839, 3);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(109, 25);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnApply
            // 
            this.btnApply.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnApply.Location = new System.Drawing.Point(1073, 3);
            this.btnApply.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(109, 25);
            this.btnApply.TabIndex = 3;
            this.btnApply.Text = "Применить";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancel.Location = new System.Drawing.Point(956, 3);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(109, 25);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnHelp.Location = new System.Drawing.Point(1190, 3);
            this.btnHelp.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(109, 25);
            this.btnHelp.TabIndex = 4;
            this.btnHelp.Text = "Помощь";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // menuMain
            // 
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemFile,
            this.ToolStripMenuItemHelp});
            this.menuMain.Location = new System.Drawing.Point(0, 0);
            this.menuMain.Name = "menuMain";
            this.menuMain.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
            this.menuMain.Size = new System.Drawing.Size(1303, 24);
            this.menuMain.TabIndex = 2;
            this.menuMain.Text = "menuStrip1";
            // 
            // ToolStripMenuItemFile
            // 
            this.ToolStripMenuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemLoad,
            this.ToolStripMenuItemSave,
            this.ToolStripMenuItemClear});
            this.ToolStripMenuItemFile.Name = "ToolStripMenuItemFile";
            this.ToolStripMenuItemFile.Size = new System.Drawing.Size(103, 20);
            this.ToolStripMenuItemFile.Text = "Список правил";
            // 
            // ToolStripMenuItemLoad
            // 
            this.ToolStripMenuItemLoad.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemLoadDefault,
            this.ToolStripMenuItemLoadFromFile});
            this.ToolStripMenuItemLoad.Name = "ToolStripMenuItemLoad";
            this.ToolStripMenuItemLoad.Size = new System.Drawing.Size(180, 22);
            this.ToolStripMenuItemLoad.Text = "Загрузить";
            // 
            // ToolStripMenuItemLoadDefault
            // 
            this.ToolStripMenuItemLoadDefault.Name = "ToolStripMenuItemLoadDefault";
            this.ToolStripMenuItemLoadDefault.Size = new System.Drawing.Size(184, 22);
            this.ToolStripMenuItemLoadDefault.Text = "Стандартный набор";
            this.ToolStripMenuItemLoadDefault.Click += new System.EventHandler(this.ToolStripMenuItemLoadDefault_Click);
            // 
            // ToolStripMenuItemLoadFromFile
            // 
            this.ToolStripMenuItemLoadFromFile.Name = "ToolStripMenuItemLoadFromFile";
            this.ToolStripMenuItemLoadFromFile.Size = new System.Drawing.Size(184, 22);
            this.ToolStripMenuItemLoadFromFile.Text = "Из файла...";
            this.ToolStripMenuItemLoadFromFile.Click += new System.EventHandler(this.ToolStripMenuItemLoadFromFile_Click);
            // 
            // ToolStripMenuItemSave
            // 
            this.ToolStripMenuItemSave.Name = "ToolStripMenuItemSave";
            this.ToolStripMenuItemSave.Size = new System.Drawing.Size(180, 22);
            this.ToolStripMenuItemSave.Text = "Сохранить...";
            this.ToolStripMenuItemSave.Click += new System.EventHandler(this.ToolStripMenuItemSave_Click);
            // 
            // ToolStripMenuItemClear
            // 
            this.ToolStripMenuItemClear.Name = "ToolStripMenuItemClear";
            this.ToolStripMenuItemClear.Size = new System.Drawing.Size(180, 22);
            this.ToolStripMenuItemClear.Text = "Очистить";
            this.ToolStripMenuItemClear.Click += new System.EventHandler(this.ToolStripMenuItemClear_Click);
            // 
            // ToolStripMenuItemHelp
            // 
            this.ToolStripMenuItemHelp.Name = "ToolStripMenuItemHelp";
            this.ToolStripMenuItemHelp.Size = new System.Drawing.Size(68, 20);
            this.ToolStripMenuItemHelp.Text = "Помощь";
            this.ToolStripMenuItemHelp.Click += new System.EventHandler(this.ToolStripMenuItemHelp_Click);
            // 
            // FrmTopoRuleTreeEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1303, 636);
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Controls.Add(this.menuMain);
            this.MainMenuStrip = this.menuMain;
            this.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.Name = "FrmTopoRuleTreeEditor";
            this.Text = "Редактор правил";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmTopoRuleTreeEditor_FormClosed);
            this.Load += new System.EventHandler(this.FrmTopoRuleTreeEditor_Load);
            this.Shown += new System.EventHandler(this.FrmTopoRuleTreeEditor_Shown);
            this.splitTreeProps.Panel1.ResumeLayout(false);
            this.splitTreeProps.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitTreeProps)).EndInit();
            this.splitTreeProps.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanelTopoSigns.ResumeLayout(false);
            this.tableLayoutPanelTopoSigns.PerformLayout();
            this.tableLayoutPanelUpDown.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.splitInfoViewer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitInfoViewer)).EndInit();
            this.splitInfoViewer.ResumeLayout(false);
            this.tableLayoutPanelButtons.ResumeLayout(false);
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Controls created in InitializeComponent and used by name in the handlers above.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitTreeProps;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelTopoSigns;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.PropertyGrid propertyGridObject;
        private System.Windows.Forms.TreeView treeRulesView;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.Button btnSigns;
        private System.Windows.Forms.SplitContainer splitInfoViewer;
        private System.Windows.Forms.MenuStrip menuMain;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemFile;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemLoad;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemLoadDefault;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemLoadFromFile;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSave;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemClear;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemHelp;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelUpDown;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelButtons;
        private System.Windows.Forms.Button btnHelp;
    }
}
