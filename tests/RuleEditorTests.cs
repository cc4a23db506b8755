/*
 * Tests the topo rule and sign editors reached through GcCommands. Each test first writes
 * topoplan.rul and topoplan.sgn into the data folder, either through the serializers or as raw
 * text. The command's prompt is answered by replacing console input, and the handlers passed to
 * FormDriver.Run then answer the forms the command shows, listed in the order the test expects
 * them to appear. Results are checked in the saved files, in the editor's tree, or in
 * TopoRulesManager's static lists, which outlive a single command and so must be reset where a
 * test needs a fresh load.
 */
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Xunit;
using ZenneRex.Forms;

namespace ZenneRex.Tests
{
    public class RuleEditorTests
    {
        /// <summary>
        /// Every name becomes a rule whose description is the name plus " описание", which lets
        /// tests tell untouched descriptions from edited ones.
        /// </summary>
        private static void WriteRules(params string[] names) =>
            new TopoRuleSerializerTopoplan().Save(DataFolder.Path + "topoplan.rul",
                names.Select(x => new TopoRule(true, false) { Name = x, Description = x + " описание" }).ToList());

        private static void WriteSigns(params string[] names) =>
            new TopoSignSerializerTopoplan().Save(DataFolder.Path + "topoplan.sgn",
                names.Select(x => new TopoSign { Name = x, Description = x + " описание" }).ToList());

        /// <summary>
        /// Runs a command with the line typed at its prompt; the handlers answer the forms it shows.
        /// </summary>
        private static void Run(Action command, string answer, params Action<Form>[] handlers)
        {
            // The newline ends the single line the prompt reads; an empty answer still gives an
            // empty line rather than end of input.
            Console.SetIn(new StringReader(answer + "\n"));
            FormDriver.Run(command, handlers);
        }

        /// <summary>
        /// Lists only top-level nodes, by the name of the TopoRule each node carries in its Tag.
        /// </summary>
        private static string[] TreeRules(Form form) =>
            FormDriver.Find<TreeView>(form, "treeRulesView").Nodes.Cast<TreeNode>().Select(x => ((TopoRule)x.Tag).Name).ToArray();

        /// <summary>
        /// A polyline in the active drawing whose topoline rule the native core knows; returns its handle.
        /// </summary>
        private static string PolylineWithRule(string rule)
        {
            // Two vertices suffice for a polyline the native core can tag with a rule.
            var line = new Polyline { Vertices = { new Point2d(0, 0), new Point2d(4, 2) } };
            var id = HostMgd.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.AppendToModelSpace(line);
            // The rule is attached by name through the native core, passed as a BSTR.
            GcProxy.gcdtSetTopolineRule(line.UnmanagedObject, Marshal.StringToBSTR(rule));
            // The handle in hex is the text the tests type at GcDtEditTopolineRule's prompt to
            // pick this polyline.
            return id.Handle.ToString("X");
        }

        [Fact]
        public void EditRulesShowsTheFilteredRulesAndOkSavesAnAddedRule()
        {
            WriteSigns("Tree");
            WriteRules("Road", "Fence");
            // "roa" keeps Road and drops Fence, so the prompt text filters the rules by name
            // without regard to case.
            Run(new GcCommands().GcDtEditRules, "roa", form =>
            {
                Assert.Equal(new[] { "Road" }, TreeRules(form));
                FormDriver.Click(form, "btnAdd");
                FormDriver.Click(form, "btnOK");
            });
            // btnAdd creates a rule named NewRule, and OK writes it to the file.
            Assert.Contains("Name = NewRule", DataFolder.Read("topoplan.rul"));

            // A second run reads the file again; an empty reply opens nothing.
            Run(new GcCommands().GcDtEditRules, "new", form =>
            {
                Assert.Equal(new[] { "NewRule" }, TreeRules(form));
                form.Close();
            });
            // With no handlers, any form the empty reply opened would be left unanswered.
            Run(new GcCommands().GcDtEditRules, "");
        }

        [Fact]
        public void CopiesOfARuleGetTheirOwnNamesAndCancelLeavesTheFileAsItWas()
        {
            WriteSigns("Tree");
            WriteRules("Road");
            string before = DataFolder.Read("topoplan.rul");
            string[] shown = null;
            Run(new GcCommands().GcDtEditRules, "road", form =>
            {
                var tree = FormDriver.Find<TreeView>(form, "treeRulesView");
                FormDriver.Click(form, "btnCopy");
                // Reselects Road so the second copy is made from it. The expected Road_copy_1, not
                // a second Road_copy, shows that copy names are made unique.
                tree.SelectedNode = tree.Nodes[0];
                FormDriver.Click(form, "btnCopy");
                shown = TreeRules(form);
                FormDriver.Click(form, "btnCancel");
            });
            Assert.Equal(new[] { "Road", "Road_copy", "Road_copy_1" }, shown);
            // Cancel leaves the file byte-for-byte as it was and the manager's list holding only
            // Road.
            Assert.Equal(before, DataFolder.Read("topoplan.rul"));
            Assert.Equal(new[] { "Road" }, TopoRulesManager.CurrentRulesList.Select(x => x.Name));
        }

        [Fact]
        public void ACopiedRuleKeepsItsSignNameInTheXmlExport()
        {
            WriteSigns("Tree");
            // A rule whose line offset draws sign Tree, written as raw text so the sign reference
            // is exact.
            DataFolder.Write("topoplan.rul", "[Rule]\nName = Road\n\nGraphView = 1\n\nLineOffset1\nsign = Tree, s=2\n");
            string file = DataFolder.Path + "export.xml";
            File.Delete(file);
            // The clicks run after the handler returns because the menu opens further dialogs: a
            // selection form answered with OK, a save dialog given the file, and a closing message
            // box.
            Run(new GcCommands().GcDtEditRules, "road", form => form.BeginInvoke(new Action(() =>
            {
                FormDriver.Click(form, "btnCopy");
                FormDriver.Menu(form, "Сохранить...");
                form.Close();
            })), select => FormDriver.Click(select, "btnOK"), FormDriver.Pick(file, "Save"), box => box.Close());
            // Two matches mean both the original and the copy carry Tree as their sign.
            Assert.Equal(2, Regex.Matches(File.ReadAllText(file), ">Tree</Sign>").Count);
        }

        [Fact]
        public void RuleFilesThatCannotBeReadOrWrittenShowAnError()
        {
            WriteSigns("Tree");
            // Both names contain "road", so the filter shows both.
            string file = DataFolder.Write("topoplan.rul", "[Rule]\nName = Road\n[Rule]\nName = Roadside\n");
            string[] shown = null;
            var messages = new List<string>();
            Action<Form> answer = box =>
            {
                // Each box's caption and text are recorded in the order the boxes are answered. An
                // empty caption leaves the leading space seen in the first expected entry.
                messages.Add(box.Text + " " + FormDriver.MessageText(box));
                box.Close();
            };
            // Another program reads the file: the editor loads it, and neither the export to a
            // missing folder nor OK can write.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                Run(new GcCommands().GcDtEditRules, "road", form => form.BeginInvoke(new Action(() =>
                {
                    shown = TreeRules(form);
                    FormDriver.Menu(form, "Сохранить...");
                    FormDriver.Click(form, "btnOK");
                })), select => FormDriver.Click(select, "btnOK"), FormDriver.Pick(DataFolder.Path + "нет/export.xml", "Save"), answer, answer);
            // Another program holds the file shut: reading it fails.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                Run(new GcCommands().GcDtEditRules, "road", answer, form => form.Close());
            // The read-only share still lets the editor load both rules.
            Assert.Equal(new[] { "Road", "Roadside" }, shown);
            Assert.Equal(" Ошибка сохранения данных!", messages[0]);
            Assert.StartsWith("Ошибка! ", messages[1]);
            Assert.StartsWith("Ошибка! ", messages[2]);
        }

        [Fact]
        public void EditTopolineRuleOpensTheEditorOnThePickedPolylinesRule()
        {
            WriteSigns("Tree");
            WriteRules("Road", "Fence");
            DataFolder.Write("Тополиния.dwg", "");
            Run(new GcCommands().GcDtEditTopolineRule, PolylineWithRule("Fence"), form =>
            {
                Assert.Equal(new[] { "Fence" }, TreeRules(form));
                Assert.IsType<Polyline>(((FrmTopoRuleTreeEditor)form).objLinePreview);
                form.Close();
            });
        }

        [Fact]
        public void EditTopolineRuleShowsAnErrorForAHandleNotInTheDrawingAndOpensWithoutAViewer()
        {
            WriteSigns("Tree");
            WriteRules("Road", "Fence");
            string shown = null;
            Run(new GcCommands().GcDtEditTopolineRule, "FFFFFF", box =>
            {
                shown = box.Text;
                box.Close();
            });
            // A handle with no object in the drawing gives an error box and no editor.
            Assert.Equal("Ошибка!", shown);

            File.Delete(DataFolder.Path + "Тополиния.dwg"); // the preview drawing can't be read
            Run(new GcCommands().GcDtEditTopolineRule, PolylineWithRule("Road"), form =>
            {
                Assert.Equal(new[] { "Road" }, TreeRules(form));
                Assert.NotNull(((FrmTopoRuleTreeEditor)form).objLinePreview);
                form.Close();
            });
        }

        [Fact]
        public void EditSignsFiltersTheListAndOkSavesAnEditedDescription()
        {
            WriteSigns("Tree", "Well");
            WriteRules("Road");
            // Clearing the list makes GcDtEditSigns load the data itself instead of reusing a list
            // from an earlier test.
            TopoRulesManager.CurrentRulesList = null; // no command has loaded the manager yet
            FormDriver.Run(new GcCommands().GcDtEditSigns, form =>
            {
                // "wel" keeps Well and drops Tree, a case-insensitive name filter.
                FormDriver.Find<TextBox>(form, "txtFilter").Text = "wel";
                var list = FormDriver.Find<ListBox>(form, "lstSigns");
                Assert.Equal(new[] { "Well" }, list.Items.Cast<TopoSign>().Select(x => x.Name));
                ((TopoSign)FormDriver.Find<PropertyGrid>(form, "propertyGridSign").SelectedObject).Description = "Колодец";
                FormDriver.Click(form, "btnOK");
            });
            // Line endings are normalized so the check works whatever the serializer writes. The
            // edited description follows the name line after ";;".
            Assert.Contains("Name = Well\n;;Колодец", DataFolder.Read("topoplan.sgn").Replace("\r", ""));
        }

        [Fact]
        public void ASignComponentEditedInTheComponentListEditorIsSavedOnOk()
        {
            // One text component with Textdir 1, written raw so the flag's starting value is
            // known.
            DataFolder.Write("topoplan.sgn", "[Sign]\nName = Label ; Надпись\nT 0.5,0.5,\"Т1\",2\nTextdir 1\n");
            WriteRules("Road");
            TopoRulesManager.CurrentRulesList = null;
            // The list editor is modal, so it is opened after the handler has returned.
            FormDriver.Run(new GcCommands().GcDtEditSigns, signs => signs.BeginInvoke((Action)(() =>
            {
                // Opens the property grid's editor for the Компоненты property; the second handler
                // answers it.
                FormDriver.OpenEditor(FormDriver.Find<PropertyGrid>(signs, "propertyGridSign"), "Компоненты");
                FormDriver.Click(signs, "btnOK");
            })), list =>
            {
                var items = list.Controls.OfType<ListBox>().Single();
                items.ClearSelected(); // the list selects several items
                items.SelectedIndex = 1;
                // The flag is set through its property descriptor on the parent item's value, so
                // the component object itself changes, not just the grid row.
                GridItem flag = FormDriver.Item(list.Controls.OfType<PropertyGrid>().Single(), "Переворачивать текст");
                flag.PropertyDescriptor.SetValue(flag.Parent.Value, false);
                ((Button)list.AcceptButton).PerformClick();
            });
            // Clearing the text-flip flag is written back as Textdir 0 once the list editor and
            // the sign editor are both accepted.
            Assert.Contains("\nTextdir 0\n", DataFolder.Read("topoplan.sgn").Replace("\r", ""));
        }

        [Fact]
        public void SignsButtonOpensTheSignEditorWhoseCloseBoxKeepsTheSignsAndWhoseOkRenewsTheRuleTree()
        {
            WriteSigns("Tree");
            DataFolder.Write("topoplan.rul", "[Rule]\nName = Road\nGraphView = 1\nLineOffset1\nsign = Tree\n");
            bool visibleAgain = false;
            string afterClose = null;
            string[] afterOk = null;
            // Both sign editors receive the same edit, so only how each one is closed decides
            // whether it is kept.
            Action<Form> describe = signs => ((TopoSign)FormDriver.Find<PropertyGrid>(signs, "propertyGridSign").SelectedObject).Description = "Дерево";
            // Mono does not tick the driver's timer again while a handler runs, so the nested
            // dialog is opened after the handler has returned.
            Run(new GcCommands().GcDtEditRules, "road", rules => rules.BeginInvoke((Action)(() =>
            {
                FormDriver.Click(rules, "btnSigns");
                // The rule editor must be visible again after the sign editor is dismissed.
                visibleAgain = rules.Visible;
                // The close box discarded the edit, so the manager still holds the original
                // description.
                afterClose = TopoRulesManager.CurrentSignsList.Single().Description;
                FormDriver.Click(rules, "btnSigns");
                // Flattens the whole node tree, nested nodes included, to their texts so the
                // sign's new description can be found at any depth.
                afterOk = FormDriver.Flatten(FormDriver.Find<TreeView>(rules, "treeRulesView").Nodes.Cast<TreeNode>(), x => x.Nodes.Cast<TreeNode>()).Select(x => x.Text).ToArray();
                FormDriver.Click(rules, "btnOK");
            })), signs =>
            {
                describe(signs);
                signs.Close(); // the close box
            }, signs =>
            {
                describe(signs);
                FormDriver.Click(signs, "btnOK");
            });
            Assert.True(visibleAgain);
            Assert.Equal("Tree описание", afterClose);
            // After OK in the sign editor, the rule tree is rebuilt with the new description
            // beside the sign name.
            Assert.Contains("Значок Дерево (Tree)", afterOk);
            Assert.Contains(";;Дерево", DataFolder.Read("topoplan.sgn"));
        }

        [Fact]
        public void ASignWithEveryComponentTypeSurvivesSaveAndReload()
        {
            // One line per component type, so a type that fails to read or write shows up as a
            // missing or changed component.
            DataFolder.Write("topoplan.sgn", "[Sign]\nName = All ; Все\nBC 0.0,0.0,2.0\nS 1.5,2.0\nF 1\nW 0.25\nC 3\nM 1.0,-1.0\n"
                + "L 0.0,0.0,2.0,1.0\n_L 3.0,3.0\nP 0.0,0.0,1.0,0.0,1.0,1.0\n_P 0.0,1.0,1.0,2.0\nA 1.0,1.0,0.5\n_A 2.0\n"
                + "A 0.0,1.0,1.0,30.0,90.0\nDEF_STYLE \"Arial\",2.5,0.8,15.0\nT 0.5,0.5,\"Т1\",2\nTextdir 1\n");
            // An empty rules file, so only the sign data matters.
            WriteRules();
            new GcProxy().gcdtInitManager();
            TopoSign sign = TopoRulesManager.CurrentSignsList.Single();
            // The sorted component types must equal every enum value after the first, one of each.
            Assert.Equal(Enum.GetValues(typeof(TopoSingComponentType)).Cast<TopoSingComponentType>().Skip(1),
                sign.Components.Select(x => x.ComponentType).OrderBy(x => x));

            TopoRulesManager.SaveData(false);
            TopoRulesManager.ReloadData(true);

            // The sign reloaded from the saved file must compare equal to the one read before
            // saving.
            Assert.Equal(sign, TopoRulesManager.CurrentSignsList.Single());
        }
    }
}
