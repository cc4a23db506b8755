/*
 * Tests the hatch pattern editor and GcHatchDescription's writer. Each test writes a .pat file,
 * runs GcCommands.GcDtHatchEditor under FormDriver and scripts its menus and buttons. The file
 * dialogs and message boxes those steps open are answered, in order, by the handlers listed after
 * the steps. Saved files are read back in code page 1251 so that the Cyrillic names compare as
 * text, and the expected lines show every number with four decimals and a point, even under ru-RU.
 */
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ZenneRex.Tests
{
    public class HatchEditorTests
    {
        /// <summary>
        /// GcDtHatchEditor's path: steps run on the open editor (after the driver's handler returns,
        /// so the dialogs they open reach the next handlers), then the editor is closed.
        /// </summary>
        private static void Edit(Action<Form> steps, params Action<Form>[] dialogs)
        {
            // BeginInvoke queues the steps on the editor's message loop, so this handler returns
            // first and FormDriver's timer can hand each dialog the steps open to the next
            // handler. Closing the editor at the end lets the command return.
            Action<Form> editor = form => form.BeginInvoke(new Action(() => { steps(form); form.Close(); }));
            FormDriver.Run(() => new GcCommands().GcDtHatchEditor(), new[] { editor }.Concat(dialogs).ToArray());
        }

        /// <summary>
        /// When message is given, it receives the box's text before the button is pressed.
        /// </summary>
        private static Action<Form> Answer(string button, Action<string> message = null) => box =>
        {
            message?.Invoke(FormDriver.MessageText(box));
            box.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        };

        private static string[] Roots(Form form) =>
            FormDriver.Find<TreeView>(form, "treeRulesView").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

        [Fact]
        public void LoadedLineEditedAndSavedKeepsTheOtherPattern()
        {
            // Two patterns, with BBB first in the file. The tree lists them by name with AAA
            // first, while the save keeps the file's order.
            string file = DataFolder.Write("edit.pat", "*BBB,вторая\n45, 0,0, 0,2, 1,-1\n*AAA,first\n0,0,0,0,1\n");
            string[] roots = null;
            string preview = null;
            // Under ru-RU the current decimal separator is a comma, and it must not reach the
            // preview or the saved file.
            FormDriver.InCulture("ru-RU", () => Edit(form =>
            {
                FormDriver.Menu(form, "Загрузить...");
                roots = Roots(form);
                var tree = FormDriver.Find<TreeView>(form, "treeRulesView");
                // Nodes[1] is BBB after sorting; its first child is the 45-degree line whose
                // preview file is read next.
                tree.SelectedNode = tree.Nodes[1].Nodes[0];
                preview = File.ReadAllText(Directory.GetFiles(Environment.CurrentDirectory, "gchlp*.pat").Single());
                var grid = FormDriver.Find<PropertyGrid>(form, "propertyGridObject");
                // Sets AngleDegree through its property descriptor, as the grid would, to a value
                // with a fraction.
                System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject)["AngleDegree"].SetValue(grid.SelectedObject, 30.5);
                // The save goes to the loaded file with no file dialog, and its question is
                // answered Yes by the last handler.
                FormDriver.Menu(form, "Сохранить...");
            }, FormDriver.Pick(file), Answer("Yes")));

            Assert.Equal(new[] { "AAA, first", "BBB, вторая" }, roots);
            // The zero fields the file wrote as "0,0" come out in full, each to four decimals.
            Assert.Contains("\n45.0000,0.0000,0.0000,0.0000,2.0000,1.0000,-1.0000\n", preview);
            // Only the edited angle changes, to 30.5000, and AAA is rewritten in the same format.
            // The last empty element shows that the file ends with a blank line.
            Assert.Equal(new[] { "*BBB,вторая", "30.5000,0.0000,0.0000,0.0000,2.0000,1.0000,-1.0000", "*AAA,first", "0.0000,0.0000,0.0000,0.0000,1.0000", "" },
                         File.ReadAllLines(file, Encoding.GetEncoding(1251)));
        }

        [Fact]
        public void LineAddedAndEditedInTheListEditorIsGoneAfterCancelAndKeptAfterOk()
        {
            string file = DataFolder.Write("cancel.pat", "*AAA,first\n0,0,0,0,1\n");
            string[] listed = null;
            Edit(form =>
            {
                FormDriver.Menu(form, "Загрузить...");
                // First opening of the list editor, whose changes the first list handler cancels.
                FormDriver.OpenEditor(FormDriver.Find<PropertyGrid>(form, "propertyGridObject"), "Линии");
                // Second opening, in which a line is added and accepted.
                FormDriver.OpenEditor(FormDriver.Find<PropertyGrid>(form, "propertyGridObject"), "Линии");
                FormDriver.Menu(form, "Сохранить...");
            }, FormDriver.Pick(file), list =>
            {
                // Add makes a line whose default dash length is 0.1, as both the listing and the
                // saved file show.
                list.Controls.OfType<Button>().Single(b => b.Text == "Add").PerformClick();
                // Set as the grid sets a typed value; Mono's list editor then writes its items into the list.
                GridItem angle = FormDriver.Item(list.Controls.OfType<PropertyGrid>().Single(), "Угол");
                angle.GetType().GetMethod("SetValue").Invoke(angle, new object[] { 15.0, null });
                var items = list.Controls.OfType<ListBox>().Single();
                // GetItemText gives each item as the list shows it, here in the pattern line
                // format.
                listed = items.Items.Cast<object>().Select(items.GetItemText).ToArray();
                ((Button)list.CancelButton).PerformClick();
            }, list =>
            {
                list.Controls.OfType<Button>().Single(b => b.Text == "Add").PerformClick();
                ((Button)list.AcceptButton).PerformClick();
            }, Answer("Yes"));

            // The 15-degree line was listed while the first editor was open, yet only the default
            // line added in the second opening reaches the file.
            Assert.Equal(new[] { "0.0000,0.0000,0.0000,0.0000,1.0000", "15.0000,0.0000,0.0000,0.0000,0.1000" }, listed);
            Assert.Equal(new[] { "*AAA,first", "0.0000,0.0000,0.0000,0.0000,1.0000", "0.0000,0.0000,0.0000,0.0000,0.1000", "" },
                         File.ReadAllLines(file, Encoding.GetEncoding(1251)));
        }

        [Fact]
        public void ReadErrorNamesTheLineAndKeepsThePatternsReadBeforeIt()
        {
            // The fifth line has a non-numeric angle. AAA is complete before it, while BBB has had
            // one line read.
            string file = DataFolder.Write("bad.pat", "*AAA,first\n0,0,0,0,1\n*BBB,second\n45,0,0,0,1\nabc,0,0,0,1\n");
            string message = null;
            string[] roots = null;
            Edit(form =>
            {
                FormDriver.Menu(form, "Загрузить...");
                roots = Roots(form);
            }, FormDriver.Pick(file), Answer("OK", m => message = m));

            // The message starts with a newline, counts lines from 1 across the whole file and
            // quotes the bad line.
            Assert.StartsWith("\nОшибка чтения строки 5 (abc,0,0,0,1): ", message);
            // BBB, cut short by the error, is not listed; only the pattern before it stays.
            Assert.Equal(new[] { "AAA, first" }, roots);
        }

        [Fact]
        public void DeletedLineLeavesTheTreeAndTheLineBeforeItIsSelected()
        {
            string file = DataFolder.Write("del.pat", "*AAA,first\n0,0,0,0,1\n90,0,0,0,1\n");
            string[] lines = null;
            string selected = null;
            Edit(form =>
            {
                FormDriver.Menu(form, "Загрузить...");
                var tree = FormDriver.Find<TreeView>(form, "treeRulesView");
                tree.SelectedNode = tree.Nodes[0].Nodes[1];
                // The delete is confirmed by the Yes of the last handler.
                FormDriver.Click(form, "btnDel");
                lines = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                selected = tree.SelectedNode.Text;
            }, FormDriver.Pick(file), Answer("Yes"));

            Assert.Equal(new[] { "0.0000,0.0000,0.0000,0.0000,1.0000" }, lines);
            // The selection moves to the line left before the deleted one, not to the pattern
            // node.
            Assert.Equal(lines[0], selected);
        }

        [Fact]
        public void SaveAsThePlatformDefaultFileAsksAndNoChoosesAnotherName()
        {
            string file = DataFolder.Write("one.pat", "*AAA,first\n0,0,0,0,1\n");
            string question = null;
            Edit(form =>
            {
                FormDriver.Menu(form, "Загрузить...");
                // Save as opens the file dialog, where ncadiso.pat is picked, and the question
                // that follows is answered No. A second file dialog then picks other.pat.
                FormDriver.Menu(form, "Сохранить как...");
            }, FormDriver.Pick(file), FormDriver.Pick(DataFolder.Path + "ncadiso.pat"), Answer("No", m => question = m), FormDriver.Pick(DataFolder.Path + "other.pat"));

            Assert.Equal("Это имя файла используется как стандартное в платформе. Продолжить?", question);
            // Answering No leaves the platform's standard file unwritten.
            Assert.False(File.Exists(DataFolder.Path + "ncadiso.pat"));
            Assert.Equal(new[] { "*AAA,first", "0.0000,0.0000,0.0000,0.0000,1.0000", "" }, File.ReadAllLines(DataFolder.Path + "other.pat", Encoding.GetEncoding(1251)));
        }

        [Fact]
        public void PatternTextHasHeaderLinesAndDashesOnlyWithAGapInInvariantDecimals()
        {
            var hatch = new GcHatchDescription { HatchName = "ZZ", HatchDesc = "дуга" };
            hatch.Lines.Add(new GcHatchLineDescription { AngleDegree = 45, StartX = 1.5, OffsetY = 0.25, Lengths = { 0.5, -0.25 } });
            hatch.Lines.Add(new GcHatchLineDescription { Lengths = { 1 } });
            // SaveHatch takes a folder and names the file after HatchName, here ZZ.pat.
            FormDriver.InCulture("ru-RU", () => hatch.SaveHatch(DataFolder.Path));

            // StartX and OffsetY land in the second and fifth fields as 1.5000 and 0.2500. The
            // dash 0.5 and the gap -0.25 follow in that order.
            Assert.Equal(new[] { "*ZZ,дуга", "45.0000,1.5000,0.0000,0.0000,0.2500,0.5000,-0.2500", "0.0000,0.0000,0.0000,0.0000,0.1000", "" },
                         File.ReadAllLines(DataFolder.Path + "ZZ.pat"));
        }
    }
}
