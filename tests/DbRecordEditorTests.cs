/*
 * Drives the topographic-sign record editor end to end. Each test writes tab-separated tables into
 * the shared data folder, answers the command's code prompt through standard input, and scripts
 * each window the command opens with one handler, in the order the windows appear. Assertions then
 * check window captions, compare the table files byte for byte, and reload the hatch data to see
 * what was saved. The tables and the data folder are shared by every test, so each test rewrites
 * the files it checks. The assembly-wide setting in DataFolder.cs keeps the tests from running at
 * once.
 */
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ZenneRex.Tests
{
    public class DbRecordEditorTests
    {
        /// <summary>
        /// One record per line, with the quoted code first and the display name last; the point
        /// tests rename that last field.
        /// </summary>
        const string Points =
            "\"2201\"\t1\t\"S/Дерево\"\t0\t\"S/Дерево\"\t0\t\"S/Дерево\"\t1\t\"S/Дерево\"\t0\t\"Т/Дерево\"\t1\t\"Дерево отдельное\"\n" +
            "\"2202\"\t0\t\"Столб\"\t0\t\"S/Столб\"\t0\t\"S/Столб\"\t0\t\"S/Столб\"\t0\t\"S/Столб\"\t0\t\"Столб\"\n";

        /// <summary>
        /// Splitting the first record on tabs gives fields[0] = "1101", fields[1] = "Забор",
        /// fields[2] = 8 and fields[3] = "Забор"; the line test expects the rule name it picks to
        /// land in fields[3].
        /// </summary>
        const string Lines =
            "\"1101\"\t\"Забор\"\t8\t\"Забор\"\t8\t\"Забор\"\t8\t\"Забор\"\t8\t\"Забор\"\t8\t0\t0.13\t0.2\t5\t\"Забор деревянный\"\n" +
            "\"1102\"\t\"CONTINUOUS\"\t0\t\"CONTINUOUS\"\t0\t\"CONTINUOUS\"\t0\t\"CONTINUOUS\"\t0\t\"CONTINUOUS\"\t0\t1\t0.00\t0.0\t256\t\"Граница\"\n";

        const string Areas =
            "\"3301\"\t\"Контур\"\t\"Контур\"\t3\t0\t1\t\"ByBlock\"\t\"ANSI31\"\t\"ANSI31\"\t\"SOLID\"\t\"SOLID\"\t\"Кустарник\"\n" +
            "\"3302\"\t\"CONTINUOUS\"\t\"CONTINUOUS\"\t256\t7\t0\t\"ANSI31\"\t\"ANSI31\"\t\"ANSI31\"\t\"ANSI31\"\t\"ANSI31\"\t\"Пашня\"\n";

        // Hatch by block at 1:500 for 3301: step 7 along X, block "Куст".
        const string HatchData = "<ArrayOfTopoHatchRecord><TopoHatchRecord Code=\"3301\"><HatchScale><TopoHatchScaleData ScaleValue=\"0\">" +
            "<HatchData><StepX>7</StepX><BlockName>Куст</BlockName></HatchData></TopoHatchScaleData></HatchScale></TopoHatchRecord></ArrayOfTopoHatchRecord>";

        /// <summary>
        /// GcDtEditTopolineDbRecord as typed: the code answers the prompt, then edit uses the editor.
        /// </summary>
        static void Job(string code, params Action<Form>[] handlers)
        {
            // The command reads the sign code from standard input, so the code plus a newline
            // answers its prompt.
            Console.SetIn(new StringReader(code + "\n"));
            FormDriver.Run(() => new GcCommands().GcDtEditTopolineDbRecord(), handlers);
        }

        /// <summary>
        /// The table file holds the text in code page 1251, byte for byte.
        /// </summary>
        static void AssertTable(string name, string text)
        {
            // Both checks are needed: File.ReadAllText follows a byte order mark even when an
            // encoding is given, so a UTF-8 file with a BOM would pass the text check and fail
            // only the byte check.
            Assert.Equal(text, DataFolder.Read(name));
            Assert.Equal(Encoding.GetEncoding(1251).GetBytes(text), File.ReadAllBytes(DataFolder.Path + name));
        }

        static PropertyGrid Grid(Form form) => FormDriver.Find<PropertyGrid>(form, "propertyGridTopolineRecord");

        /// <summary>
        /// Right-clicks the row and picks the menu item after the handler returns, so that the
        /// dialog it opens goes to the next handler; then presses OK.
        /// </summary>
        static void MenuThenOk(Form form, string row, string menuItem)
        {
            var grid = Grid(form);
            grid.SelectedGridItem = FormDriver.Item(grid, row);
            grid.ContextMenuStrip.Show(grid, System.Drawing.Point.Empty);
            // PerformClick opens the dialog modally and blocks, so btnOK is pressed only once the
            // next handler has closed that dialog.
            form.BeginInvoke((Action)(() =>
            {
                grid.ContextMenuStrip.Items[menuItem].PerformClick();
                FormDriver.Click(form, "btnOK");
            }));
        }

        [Fact]
        public void PointCodeOpensThePointEditorAndOkRewritesDb0WithTheNewName()
        {
            DataFolder.Write("db0.txt", Points);
            // LoadData runs after the file is written, so the table in memory matches db0.txt
            // before the command starts.
            TopoPointDatabase.Database.LoadData();
            string caption = null;
            Job("2201", form =>
            {
                caption = form.Text;
                var grid = Grid(form);
                // The name is set through the grid's property descriptor, as an edit in the grid
                // would set it, so the change reaches the record object the grid shows.
                FormDriver.Item(grid, "Название").PropertyDescriptor.SetValue(grid.SelectedObject, "Дерево хвойное");
                FormDriver.Click(form, "btnOK");
            });
            Assert.Equal("Редактор точечного топознака", caption);
            // Only the last field of the 2201 line changes; the rest of both lines must be written
            // back exactly.
            AssertTable("db0.txt", Points.Replace("Дерево отдельное", "Дерево хвойное"));
        }

        [Fact]
        public void LineCodeOpensTheLineEditorWhoseRuleNamesArePickedFromTheRules()
        {
            DataFolder.Write("db1.txt", Lines);
            TopoLineDatabase.Database.LoadData();
            DataFolder.Write("topoplan.rul", "[Rule]\nName = Забор; Забор деревянный\n[Rule]\nName = Забор каменный\n");
            new GcProxy().gcdtInitManager();
            string caption = null;
            Job("1101", form =>
            {
                caption = form.Text;
                // A right click shows the form's menu only when the grid has no menu of its own.
                Assert.Null(Grid(form).ContextMenu);
                MenuThenOk(form, "Знак 1000", "ToolStripMenuItemSelectFromList");
            }, picker =>
            {
                var list = FormDriver.Find<ListView>(picker, "lstRules");
                // Single fails the test if the picker lists that rule name zero times or more than
                // once.
                list.Items.Cast<ListViewItem>().Single(x => x.Text == "Забор каменный").Selected = true;
                FormDriver.Click(picker, "btnOK");
            });
            Assert.Equal("Редактор линейного топознака", caption);
            string[] fields = Lines.Split('\n')[0].Split('\t');
            // The expected table is the original with only the first record's fourth field
            // replaced; the second record stays as it was.
            fields[3] = "\"Забор каменный\"";
            AssertTable("db1.txt", Lines.Replace(Lines.Split('\n')[0], string.Join("\t", fields)));
        }

        [Fact]
        public void AreaCodeOpensTheAreaEditorWithHatchByBlockParametersFromTheDataFolder()
        {
            DataFolder.Write("db2.txt", Areas);
            TopoAreaDatabase.Database.LoadData();
            // Written after the tables are read: the editor itself must load it.
            File.WriteAllText(DataFolder.Path + "HatchBlockData.xml", HatchData);
            string caption = null, hatchCaption = null, block = null;
            Job("3301", form =>
            {
                caption = form.Text;
                MenuThenOk(form, "Штриховка 500", "ToolStripMenuItemBlockHatchParams");
            }, hatch =>
            {
                hatchCaption = hatch.Text;
                var grid = Grid(hatch);
                block = ((TopoHatchData)grid.SelectedObject).BlockName;
                // The step is changed in the hatch dialog from the 7 in HatchData to 10.
                FormDriver.Item(grid, "Шаг по X(мм)").PropertyDescriptor.SetValue(grid.SelectedObject, 10.0);
                FormDriver.Click(hatch, "btnOK");
            });
            Assert.Equal("Редактор площадного топознака", caption);
            Assert.Equal("Редактор параметров штриховки", hatchCaption);
            Assert.Equal("Куст", block);
            // OK on the hatch parameters must not rewrite the area table, so db2.txt stays exactly
            // as written.
            AssertTable("db2.txt", Areas);
            // Reading HatchBlockData.xml again shows that the new step was saved to the file and
            // not only held in the dialog's object.
            Assert.True(TopoHatchDatabase.Database.LoadData());
            Assert.Equal(10.0, TopoHatchDatabase.Database.Record("3301", 0).StepX);
        }

        [Fact]
        public void AreaCodeOpensWhileAnotherProgramReadsTheTableAndTheHatchData()
        {
            DataFolder.Write("db2.txt", Areas);
            File.WriteAllText(DataFolder.Path + "HatchBlockData.xml", HatchData);
            string caption = null;
            // Both files stay open for reading with FileShare.Read. While these streams are open,
            // any attempt to open either file for writing, or without sharing reading, fails with
            // an IOException.
            using (new FileStream(DataFolder.Path + "db2.txt", FileMode.Open, FileAccess.Read, FileShare.Read))
            using (new FileStream(DataFolder.Path + "HatchBlockData.xml", FileMode.Open, FileAccess.Read, FileShare.Read))
                Job("3301", form =>
                {
                    // Closing the form is all the handler does, so the test checks only that the
                    // editor opened and that the hatch record was read.
                    caption = form.Text;
                    form.Close();
                });
            Assert.Equal("Редактор площадного топознака", caption);
            Assert.Equal("Куст", TopoHatchDatabase.Database.Record("3301", 0).BlockName);
        }

        [Fact]
        public void HatchParametersCancelledThenAreaOkLeaveHatchBlockDataAsItWas()
        {
            DataFolder.Write("db2.txt", Areas);
            File.WriteAllText(DataFolder.Path + "HatchBlockData.xml", HatchData);
            Job("3301", form => MenuThenOk(form, "Штриховка 500", "ToolStripMenuItemBlockHatchParams"), hatch =>
            {
                var grid = Grid(hatch);
                // A step of 15 is entered and then cancelled. The reload below must still find the
                // 7 from HatchData, even though the area editor itself takes OK through
                // MenuThenOk.
                FormDriver.Item(grid, "Шаг по X(мм)").PropertyDescriptor.SetValue(grid.SelectedObject, 15.0);
                FormDriver.Click(hatch, "btnCancel");
            });
            Assert.True(TopoHatchDatabase.Database.LoadData());
            Assert.Equal(7.0, TopoHatchDatabase.Database.Record("3301", 0).StepX);
        }

        [Fact]
        public void CancelledEditIsNotKeptAndOkOnAnotherRecordWritesOnlyThatChange()
        {
            DataFolder.Write("db0.txt", Points);
            // Builds a handler that renames the selected record and then presses the given button,
            // so the same steps can end in Cancel or in OK.
            Action<Form> rename(string name, string button) => form =>
            {
                var grid = Grid(form);
                FormDriver.Item(grid, "Название").PropertyDescriptor.SetValue(grid.SelectedObject, name);
                FormDriver.Click(form, button);
            };
            // This first command is cancelled. If its rename were kept in the shared table, the OK
            // on 2202 would write it out too.
            Job("2201", rename("Дерево хвойное", "btnCancel"));
            Job("2202", rename("Опора", "btnOK"));
            // Replacing "Столб" followed by a newline touches only the last field of the 2202
            // line, because the other "Столб" field is followed by a tab.
            AssertTable("db0.txt", Points.Replace("\"Столб\"\n", "\"Опора\"\n"));
        }

        [Fact]
        public void BlockSelectorOkWithNothingSelectedKeepsTheBlockName()
        {
            DataFolder.Write("db2.txt", Areas);
            File.WriteAllText(DataFolder.Path + "HatchBlockData.xml", HatchData);
            string block = null;
            // The hatch handler posts its steps with BeginInvoke because OpenEditor opens the
            // block picker modally, and that picker must reach the third handler. The block name
            // is read once the picker closes, and then the dialog is cancelled.
            Job("3301", form => MenuThenOk(form, "Штриховка 500", "ToolStripMenuItemBlockHatchParams"), hatch => hatch.BeginInvoke((Action)(() =>
            {
                var grid = Grid(hatch);
                FormDriver.OpenEditor(grid, "Имя блока");
                block = ((TopoHatchData)grid.SelectedObject).BlockName;
                FormDriver.Click(hatch, "btnCancel");
            })), picker =>
            {
                // "Куст" is not among the drawing's blocks, so nothing is selected.
                ((Button)picker.AcceptButton).PerformClick();
                // DialogResult None means the accept button did not close the picker, so Cancel is
                // pressed to close it.
                Assert.Equal(DialogResult.None, picker.DialogResult);
                ((Button)picker.CancelButton).PerformClick();
            });
            // Neither the refused OK nor the Cancel replaced the block name.
            Assert.Equal("Куст", block);
        }

        [Fact]
        public void UnknownCodeShowsAnErrorAndNoEditor()
        {
            DataFolder.Write("db0.txt", Points);
            TopoPointDatabase.Database.LoadData();
            string message = null;
            Job("9999", box =>
            {
                // The error arrives as a message box, handled like any other window; its text
                // names the code in quotes.
                message = FormDriver.MessageText(box);
                box.Close();
            });
            Assert.Equal("Топознак с кодом \"9999\" не найден.", message);
        }
    }
}
