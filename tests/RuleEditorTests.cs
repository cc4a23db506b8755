using System.Windows.Forms;
using Teigha.DatabaseServices;
using Xunit;
using ZenneRex.Forms;

namespace ZenneRex.Tests
{
    public class RuleEditorTests
    {
        private static void WriteRules(params string[] names) =>
            new TopoRuleSerializerTopoplan().Save(DataFolder.Path + "topoplan.rul",
                names.Select(x => new TopoRule(true, false) { Name = x, Description = x + " описание" }).ToList());

        private static void WriteSigns(params string[] names) =>
            new TopoSignSerializerTopoplan().Save(DataFolder.Path + "topoplan.sgn",
                names.Select(x => new TopoSign { Name = x, Description = x + " описание" }).ToList());

        private static string[] TreeRules(Form form) =>
            FormDriver.Find<TreeView>(form, "treeRulesView").Nodes.Cast<TreeNode>().Select(x => ((TopoRule)x.Tag).Name).ToArray();

        [Fact]
        public void EditRulesShowsTheFilteredRulesAndOkSavesAnAddedRule()
        {
            WriteSigns("Tree");
            WriteRules("Road", "Fence");
            FormDriver.Run(() => new ZenneRex().EditRules("roa"), form =>
            {
                Assert.Equal(new[] { "Road" }, TreeRules(form));
                FormDriver.Click(form, "btnAdd");
                FormDriver.Click(form, "btnOK");
            });
            Assert.Contains("Name = NewRule", DataFolder.Read("topoplan.rul"));

            // A second run reads the file again.
            FormDriver.Run(() => new ZenneRex().EditRules(""), form =>
            {
                Assert.Equal(new[] { "NewRule", "Fence", "Road" }, TreeRules(form));
                FormDriver.Click(form, "btnCancel");
            });
        }

        [Fact]
        public void CopiesOfARuleGetTheirOwnNamesAndCancelLeavesTheFileAsItWas()
        {
            WriteSigns("Tree");
            WriteRules("Road");
            string before = DataFolder.Read("topoplan.rul");
            string[] shown = null;
            FormDriver.Run(() => new ZenneRex().EditRules(""), form =>
            {
                var tree = FormDriver.Find<TreeView>(form, "treeRulesView");
                FormDriver.Click(form, "btnCopy");
                tree.SelectedNode = tree.Nodes[0];
                FormDriver.Click(form, "btnCopy");
                shown = TreeRules(form);
                FormDriver.Click(form, "btnCancel");
            });
            Assert.Equal(new[] { "Road", "Road_copy", "Road_copy_1" }, shown);
            Assert.Equal(before, DataFolder.Read("topoplan.rul"));
            Assert.Equal(new[] { "Road" }, TopoRulesManager.CurrentRulesList.Select(x => x.Name));
        }

        [Fact]
        public void EditTopolineRuleOpensTheEditorOnThePickedObjectsRuleEvenWithoutAViewer()
        {
            WriteSigns("Tree");
            WriteRules("Road", "Fence");
            File.Delete(DataFolder.Path + "Тополиния.dwg"); // the preview drawing can't be read: no viewer
            var picked = new Polyline();
            GcProxy.gcdtSetTopolineRule(picked.UnmanagedObject, System.Runtime.InteropServices.Marshal.StringToBSTR("Fence"));
            GcProxy.gcdtPickTopolineRule(picked.UnmanagedObject, out IntPtr rule);
            var clone = (DBObject)picked.Clone();

            FormDriver.Run(() => new ZenneRex().EditRules(System.Runtime.InteropServices.Marshal.PtrToStringBSTR(rule), clone), form =>
            {
                Assert.Equal(new[] { "Fence" }, TreeRules(form));
                Assert.Same(clone, ((FrmTopoRuleTreeEditor)form).objLinePreview);
                form.Close();
            });
        }

        [Fact]
        public void EditSignsFiltersTheListAndOkSavesAnEditedDescription()
        {
            WriteSigns("Tree", "Well");
            WriteRules("Road");
            TopoRulesManager.CurrentRulesList = null; // no command has loaded the manager yet
            FormDriver.Run(() => new ZenneRex().EditSigns(), form =>
            {
                FormDriver.Find<TextBox>(form, "txtFilter").Text = "wel";
                var list = FormDriver.Find<ListBox>(form, "lstSigns");
                Assert.Equal(new[] { "Well" }, list.Items.Cast<TopoSign>().Select(x => x.Name));
                ((TopoSign)FormDriver.Find<PropertyGrid>(form, "propertyGridSign").SelectedObject).Description = "Колодец";
                FormDriver.Click(form, "btnOK");
            });
            Assert.Contains("Name = Well\n;;Колодец", DataFolder.Read("topoplan.sgn").Replace("\r", ""));
        }

        [Fact]
        public void SignsButtonOpensTheSignEditorWhoseCancelKeepsTheSigns()
        {
            WriteSigns("Tree");
            WriteRules("Road");
            bool visibleAgain = false;
            // Mono does not tick the driver's timer again while a handler runs, so the nested
            // dialog is opened after the handler has returned.
            FormDriver.Run(() => new ZenneRex().EditRules(""), rules => rules.BeginInvoke((Action)(() =>
            {
                FormDriver.Click(rules, "btnSigns");
                visibleAgain = rules.Visible;
                FormDriver.Click(rules, "btnOK");
            })), signs =>
            {
                ((TopoSign)FormDriver.Find<PropertyGrid>(signs, "propertyGridSign").SelectedObject).Description = "Дерево";
                FormDriver.Click(signs, "btnCancel");
            });
            Assert.True(visibleAgain);
            Assert.Contains(";;Tree описание", DataFolder.Read("topoplan.sgn"));
        }

        [Fact]
        public void ASignWithEveryComponentTypeSurvivesSaveAndReload()
        {
            DataFolder.Write("topoplan.sgn", "[Sign]\nName = All ; Все\nBC 0.0,0.0,2.0\nS 1.5,2.0\nF 1\nW 0.25\nC 3\nM 1.0,-1.0\n"
                + "L 0.0,0.0,2.0,1.0\n_L 3.0,3.0\nP 0.0,0.0,1.0,0.0,1.0,1.0\n_P 0.0,1.0,1.0,2.0\nA 1.0,1.0,0.5\n_A 2.0\n"
                + "A 0.0,1.0,1.0,30.0,90.0\nDEF_STYLE \"Arial\",2.5,0.8,15.0\nT 0.5,0.5,\"Т1\",2\nTextdir 1\n");
            WriteRules();
            new GcProxy().gcdtInitManager();
            TopoSign sign = TopoRulesManager.CurrentSignsList.Single();
            Assert.Equal(Enum.GetValues(typeof(TopoSingComponentType)).Cast<TopoSingComponentType>().Skip(1),
                sign.Components.Select(x => x.ComponentType).OrderBy(x => x));

            TopoRulesManager.SaveData(false);
            TopoRulesManager.ReloadData(true);

            Assert.Equal(sign, TopoRulesManager.CurrentSignsList.Single());
        }
    }
}
