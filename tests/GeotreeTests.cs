/*
 * Tests the geotree panel editor. Each test writes a .ttd panel file, opens it through
 * ZenneRex.EditGeotreePanel under FormDriver, works the tree through its context menu and closes
 * with OK or Cancel, then compares the saved lines. Edit passes FormDriver a single handler, so
 * any further dialog the editor opens fails the run. Lines splits on both '\n' and '\r' and drops
 * empty entries, so the line endings the save writes do not affect the comparisons.
 */
using System.Windows.Forms;
using Xunit;

namespace ZenneRex.Tests
{
    public class GeotreeTests
    {
        /// <summary>
        /// GcDtEditGeotree's path: opens the panel file in the editor, lets edit use the tree, then
        /// presses the button.
        /// </summary>
        private static void Edit(string file, string button, Action<TreeView> edit)
        {
            FormDriver.Run(() => new ZenneRex().EditGeotreePanel(file), form =>
            {
                edit(FormDriver.Find<TreeView>(form, "treeGeotree"));
                FormDriver.Click(form, button);
            });
        }

        /// <summary>
        /// The string indexer finds an item by its Name, so item is a control name such as
        /// ToolStripMenuItemAddChild, not the menu text.
        /// </summary>
        private static void Menu(TreeView tree, string item) => tree.ContextMenuStrip.Items[item].PerformClick();

        private static string[] Lines(string name) => DataFolder.Read(name).Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void EditGeotreeAddsAChildSavesWithBackupAndShowsItNextTime()
        {
            // A level-1 command with one level-2 child, indented by one tab, whose line has more
            // fields than its parent's.
            string text = "1;Съёмка;\n\t2;Здание;gctcznak \"12\";12*;;\n";
            string file = DataFolder.Write("panel.ttd", text);

            Edit(file, "btnOK", tree =>
            {
                tree.SelectedNode = tree.Nodes[0];
                Menu(tree, "ToolStripMenuItemAddChild");
            });

            // On save every line ends in ";;", so the level-1 line gains an empty field. The new
            // child goes after Здание at level 2, named Новая команда.
            Assert.Equal(new[] { "1;Съёмка;;", "\t2;Здание;gctcznak \"12\";12*;;", "\t2;Новая команда;;" }, Lines("panel.ttd"));
            // The backup holds exactly the text the file had before the save.
            Assert.Equal(text, DataFolder.Read("panel.bak"));
            // A second run loads the file again, asking nothing about the panel left in memory.
            Edit(file, "btnCancel", tree =>
                Assert.Equal(new[] { "Здание", "Новая команда" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text)));
        }

        [Fact]
        public void LoadingAPanelWhoseFirstCommandHasNoChildrenLeavesTheGridEmpty()
        {
            string second = DataFolder.Write("second.ttd", "1;C;\n1;D;\n");
            // The first panel's first command A has a child, while the second panel's first
            // command C has none.
            Edit(DataFolder.Write("first.ttd", "1;A;\n\t2;B;\n"), "btnCancel", tree =>
            {
                var grid = FormDriver.Find<PropertyGrid>(tree.FindForm(), "propertyGridTreeRecord");
                Assert.Equal("A", ((GeotreeRecord)grid.SelectedObject).Name);
                // As the menu's Загрузить does once the file is picked.
                GeotreeRecord.GeotreeManager.LoadPanel(second, false);
                ((Forms.FrmEditGeotree)tree.FindForm()).ReloadPanelInfo();
                // After the reload the grid shows no object, rather than keeping A.
                Assert.Null(grid.SelectedObject);
            });
        }

        [Fact]
        public void MissingPathWithCancelledFileDialogOpensNoEditor()
        {
            // The only dialog expected is the file dialog; an editor opened after it fails the run.
            FormDriver.Run(() => new ZenneRex().EditGeotreePanel(DataFolder.Path + "none.ttd"), dlg => dlg.Close());
        }

        [Fact]
        public void LoadPanelNestsByLevelSiblingChildAndWalkingUp()
        {
            // There is one tab per level below 1. D (level 3) after C (level 2) becomes C's child,
            // E (level 2) walks back up under A, and G (level 3) right after F (level 1) still
            // nests under F.
            GeotreeRecord.GeotreeManager.LoadPanel(DataFolder.Write("levels.ttd", "1;A;\n\t2;B;\n\t2;C;\n\t\t3;D;\n\t2;E;\n1;F;\n3;G;\n"), false);

            // Prints each record's name, followed by its children in parentheses when it has any.
            string Shape(List<GeotreeRecord> records) => string.Join(",", records.Select(r => r.Name + (r.ChildRecords.Count > 0 ? "(" + Shape(r.ChildRecords) + ")" : "")));
            Assert.Equal("A(B,C(D),E),F(G)", Shape(GeotreeRecord.GeotreeManager.CurrentPanel));
        }

        [Fact]
        public void NewCommandAtTopLevelIsSavedBeforeTheSelectionAsShown()
        {
            string file = DataFolder.Write("top.ttd", "1;A;\n1;B;\n");

            Edit(file, "btnOK", tree =>
            {
                tree.SelectedNode = tree.Nodes[1];
                // With B selected, Add puts the new top-level command before B, in the tree and in
                // the file alike.
                Menu(tree, "ToolStripMenuItemAdd");
                Assert.Equal(new[] { "A", "Новая команда", "B" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            });

            Assert.Equal(new[] { "1;A;;", "1;Новая команда;;", "1;B;;" }, Lines("top.ttd"));
        }

        [Fact]
        public void DeletedNewChildIsNotSaved()
        {
            string file = DataFolder.Write("child.ttd", "1;A;\n");

            Edit(file, "btnOK", tree =>
            {
                tree.SelectedNode = tree.Nodes[0];
                Menu(tree, "ToolStripMenuItemAddChild");
                // The file keeps A alone, so Remove took the child that AddChild had just made.
                Menu(tree, "ToolStripMenuItemRemove");
            });

            Assert.Equal(new[] { "1;A;;" }, Lines("child.ttd"));
        }

        [Fact]
        public void CutCommandIsNotPastedInsideItsOwnSubtree()
        {
            string file = DataFolder.Write("cut.ttd", "1;A;\n\t2;B;\n");

            Edit(file, "btnOK", tree =>
            {
                tree.SelectedNode = tree.Nodes[0];
                Menu(tree, "ToolStripMenuItemCutAll");
                // B lies inside A's subtree, so pasting the cut A here is refused and the file is
                // saved unchanged apart from the trailing fields.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                // As Ctrl+V does, without the context menu's check.
                Menu(tree, "ToolStripMenuItemInsert");
            });

            Assert.Equal(new[] { "1;A;;", "\t2;B;;" }, Lines("cut.ttd"));
        }

        [Fact]
        public void PastedCopyKeepsIconPathAndName()
        {
            string file = DataFolder.Write("icon.ttd", "1;A;a;;icons\\a.png::/b;\n");

            Edit(file, "btnOK", tree =>
            {
                tree.SelectedNode = tree.Nodes[0];
                Menu(tree, "ToolStripMenuItemCopy");
                // With A still selected, the copy goes in at top level and its line matches A's,
                // icon path included.
                Menu(tree, "ToolStripMenuItemInsert");
            });

            Assert.Equal(new[] { "1;A;a;;icons\\a.png::/b;", "1;A;a;;icons\\a.png::/b;" }, Lines("icon.ttd"));
        }
    }
}
