/*
 * Tests the network database editor opened by GcNtDatabaseEditor against a SQLite file that each
 * test rebuilds from the shipped schema before the form runs. A test picks a table or filter
 * column through the form's combo boxes, types into grid cells the way a user does, and clicks
 * buttons through FormDriver. The file is then read back over a separate connection once Run has
 * returned. Every test except the missing-file one must call MakeDatabase first, because they all
 * share the single file at DbFile and expect its seeded rows.
 */
using System.Data.SQLite;
using System.Windows.Forms;
using Xunit;

namespace ZenneRex.Tests
{
    public class NetworkDbEditorTests
    {
        /// <summary>
        /// All tests use this one file, so any rows one test saves would be seen by the next unless
        /// MakeDatabase deletes and recreates it.
        /// </summary>
        private static readonly string DbFile = DataFolder.Path + "СЕТИ/NetNormInfo.sqlite";

        /// <summary>
        /// Makes the database afresh from the schema the build ships, as the README's start does.
        /// </summary>
        private static void MakeDatabase()
        {
            // The folder must exist before File.Delete, which throws for a missing directory but
            // not for a missing file, and before SQLite can create the new file.
            Directory.CreateDirectory(DataFolder.Path + "СЕТИ");
            File.Delete(DbFile);
            // Opening a connection to the just-deleted path creates an empty file, and the whole
            // schema script, read from beside the test assembly, runs as one multi-statement
            // command.
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetNormInfo.sql")));
        }

        /// <summary>
        /// Each call opens and disposes its own connection, so the test holds no connection open
        /// while the editor form works on the same file.
        /// </summary>
        private static void Execute(string sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + DbFile))
            {
                conn.Open();
                var cm = conn.CreateCommand();
                cm.CommandText = sql;
                cm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the values of the given column list for the pipe with this pipe_id, in the order
        /// they are listed. Some callers pass a scalar subquery such as group_concat as the
        /// "column" and use pipe 1 only to get exactly one row back.
        /// </summary>
        private static object[] ReadPipe(long id, string columns)
        {
            using (var conn = new SQLiteConnection("Data Source=" + DbFile))
            {
                conn.Open();
                var cm = conn.CreateCommand();
                cm.CommandText = $"SELECT {columns} FROM PIPE_DIAMETERS WHERE pipe_id = @id";
                cm.Parameters.AddWithValue("@id", id);
                using (var reader = cm.ExecuteReader())
                {
                    // Fails the test when no pipe has this id, for example when an added row never
                    // reached the file.
                    Assert.True(reader.Read());
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    return values;
                }
            }
        }

        private static DataGridView OpenPipeDiameters(Form form) => OpenTable(form, "PIPE_DIAMETERS");

        private static DataGridView OpenTable(Form form, string name)
        {
            var tables = FormDriver.Find<ComboBox>(form, "cmbTable");
            // The table is matched by TableInfo.Name, not by its caption. FindIndex gives -1 for
            // an unknown name, which clears the selection instead of throwing. The grid is fetched
            // after the selection is set so that the caller reads the chosen table's rows.
            tables.SelectedIndex = tables.Items.Cast<GcNetworkDbManager.TableInfo>().ToList().FindIndex(t => t.Name == name);
            return FormDriver.Find<DataGridView>(form, "gridViewSelectedTable");
        }

        /// <summary>
        /// Chooses the filter's column by its field name.
        /// </summary>
        private static void FilterColumn(Form form, string name)
        {
            var column = FormDriver.Find<ComboBox>(form, "cmbFilterColumn");
            // As with the table, a field name absent from the list gives index -1 and leaves no
            // filter column chosen.
            column.SelectedIndex = column.Items.Cast<GcNetworkDbManager.ColumnInfo>().ToList().FindIndex(c => c.Name == name);
        }

        /// <summary>
        /// Types the text into the cell and leaves it, as a user does.
        /// </summary>
        private static void Edit(DataGridView grid, int row, string column, string text)
        {
            // Making the cell current, editing through the editing control and then ending the
            // edit sends the text through the grid's own parsing and commit. The tests therefore
            // read typed values back as numbers.
            grid.CurrentCell = grid.Rows[row].Cells[column];
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        [Fact]
        public void EditorShowsTheTablesAndWritesAnEditedPipeBack()
        {
            MakeDatabase();
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var tables = FormDriver.Find<ComboBox>(form, "cmbTable").Items.Cast<GcNetworkDbManager.TableInfo>();
                // Tables are compared by their Desc captions in list order, so a change of sort
                // order also fails this line.
                Assert.Equal(new[] { "Группы узлов", "Диаметры труб", "Материалы" }, tables.Select(t => t.Desc));
                var grid = OpenPipeDiameters(form);
                // The key column stays in the grid for saving but is hidden from the user.
                Assert.False(grid.Columns["pipe_id"].Visible);
                Assert.True(grid.Columns["outer_diameter"].Visible);
                Assert.Equal("Наружный диаметр, мм", grid.Columns["outer_diameter"].HeaderText);
                var material = (DataGridViewComboBoxColumn)grid.Columns["material_id"];
                // The material column is a combo column whose DataTable source maps material_id to
                // material_name, so id 1 is looked up to its name.
                Assert.Equal("Сталь", ((System.Data.DataTable)material.DataSource).Select("material_id = 1").Single()["material_name"]);
                // Row 1 is the second seeded pipe, pipe_id 2, which ReadPipe checks below.
                Edit(grid, 1, "outer_diameter", "120");
                FormDriver.Click(form, "btnOK");
            });
            // Editing only the outer diameter recomputes the inner one from the unchanged wall:
            // 120 − 2 × 10 = 100. OK has written all four values to the file.
            Assert.Equal(new object[] { 120.0, 120.0, 10.0, 100.0 }, ReadPipe(2, "outer_diameter, passage_diameter, pipe_wall_width, inner_diameter"));
        }

        [Fact]
        public void PipeEditsKeepInnerEqualToOuterLessTwoWalls()
        {
            MakeDatabase();
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var grid = OpenPipeDiameters(form);
                // Holds the row's cells so each assertion reads the value as it stands after the
                // preceding edit.
                var pipe = grid.Rows[1].Cells;
                // Pipe 2 has an outer diameter of 110, so an inner diameter of 100 leaves (110 −
                // 100) / 2 = 5 for the wall.
                Edit(grid, 1, "inner_diameter", "100");
                Assert.Equal(5.0, pipe["pipe_wall_width"].Value);
                Edit(grid, 1, "pipe_wall_width", "60");
                // A 60 wall would give 110 − 2 × 60 = −10, yet the expected inner diameter is 0.
                Assert.Equal(0.0, pipe["inner_diameter"].Value);
                // Closing without OK writes nothing; this test checks only the grid.
                form.Close();
            });
        }

        [Fact]
        public void RowAddedUnderALookupFilterTakesTheFilterValue()
        {
            MakeDatabase();
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var grid = OpenPipeDiameters(form);
                FilterColumn(form, "material_id");
                // The filter value is chosen by material name, not by id. After this only pipe 1,
                // the steel one, stays visible, so the row added next is grid row 1.
                FormDriver.Find<ComboBox>(form, "cmbFilterValue").SelectedItem = "Сталь";
                FormDriver.Click(form, "btnAdd");
                Edit(grid, 1, "outer_diameter", "75");
                // Later, so that a save error's message box fails the test instead of waiting.
                form.BeginInvoke((Action)(() => FormDriver.Click(form, "btnOK")));
            });
            // The new pipe gets id 3 and the filter's material id 1 without the user ever setting
            // material_id.
            Assert.Equal(new object[] { 1L, 75.0 }, ReadPipe(3, "material_id, outer_diameter"));
        }

        [Fact]
        public void TwoRowsAddedInARowAreInTheGridAndTheFile()
        {
            MakeDatabase();
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var grid = OpenPipeDiameters(form);
                FormDriver.Click(form, "btnAdd");
                FormDriver.Click(form, "btnAdd");
                // Both added rows appear beside the two seeded pipes.
                Assert.Equal(4, grid.Rows.Count);
                FormDriver.Click(form, "btnOK");
            });
            // The ids 3 and 4 show that the second add did not reuse or overwrite the first one's
            // id.
            Assert.Equal("1,2,3,4", ReadPipe(1, "(SELECT group_concat(pipe_id) FROM PIPE_DIAMETERS)").Single());
        }

        [Fact]
        public void LettersLeftInANumberCellAreDroppedWhenARowIsAdded()
        {
            MakeDatabase();
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var grid = OpenPipeDiameters(form);
                grid.CurrentCell = grid.Rows[1].Cells["outer_diameter"];
                grid.BeginEdit(true);
                // The edit is left open with non-numeric text so that btnAdd has to deal with an
                // uncommitted, unparseable cell.
                grid.EditingControl.Text = "abc";
                FormDriver.Click(form, "btnAdd");
                Assert.Equal(3, grid.Rows.Count);
                // Switching to another table before OK checks that the added row is still saved
                // after the grid has left PIPE_DIAMETERS.
                FormDriver.Find<ComboBox>(form, "cmbTable").SelectedIndex = 0;
                FormDriver.Click(form, "btnOK");
            });
            // The original 110 and a count of 3 show that the letters never reached the file but
            // the added row did.
            Assert.Equal(new object[] { 110.0, 3L }, ReadPipe(2, "outer_diameter, (SELECT count(*) FROM PIPE_DIAMETERS)"));
        }

        [Fact]
        public void FilterByAFractionTypedWithACommaUnderRussianCulture()
        {
            MakeDatabase();
            FormDriver.InCulture("ru-RU", () => FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var grid = OpenPipeDiameters(form);
                FilterColumn(form, "pipe_wall_width");
                // Under ru-RU the comma is the decimal separator, so "3,5" must be parsed as 3.5
                // and matched against the wall widths.
                FormDriver.Find<ComboBox>(form, "cmbFilterValue").Text = "3,5";
                // Only pipe 1 has a 3.5 wall, so it alone remains after filtering.
                Assert.Equal(new object[] { 1L }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["pipe_id"].Value));
                form.Close();
            }));
        }

        [Fact]
        public void FilterByYesOnABooleanColumn()
        {
            MakeDatabase();
            // Adds a boolean column to MATERIALS that only material 1 has set, and registers it in
            // FIELDS_TYPE under the caption Металл so that the editor offers it as a filter
            // column.
            Execute("ALTER TABLE MATERIALS ADD COLUMN is_metal BOOLEAN NOT NULL DEFAULT 0; UPDATE MATERIALS SET is_metal = 1 WHERE material_id = 1;"
                + "INSERT INTO FIELDS_TYPE VALUES ('is_metal', 2, 'Металл', 1);");
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var grid = OpenTable(form, "MATERIALS");
                FilterColumn(form, "is_metal");
                // Index 1 of the value list must select the set value, because the only row
                // expected afterwards is material 1, Сталь.
                FormDriver.Find<ComboBox>(form, "cmbFilterValue").SelectedIndex = 1;
                Assert.Equal(new object[] { "Сталь" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["material_name"].Value));
                form.Close();
            });
        }

        [Fact]
        public void FirstOpeningShowsTheFirstTableWithItsCaptions()
        {
            MakeDatabase();
            // Removes any remembered table index so the editor opens as on first use. The ?. and
            // the false argument keep this step from failing when the key or the value is absent.
            Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\HostStandIn\TopoEditor\GcNetDbEditor", true)?.DeleteValue("CurrentTableIndex", false);
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                // DetGr_id belongs to the first table, so its caption proves both the default
                // selection and that captions were applied.
                Assert.Equal("Код группы", FormDriver.Find<DataGridView>(form, "gridViewSelectedTable").Columns["DetGr_id"].HeaderText);
                form.Close();
            });
        }

        [Fact]
        public void MaterialCellsShowTheMaterialNames()
        {
            MakeDatabase();
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var rows = OpenPipeDiameters(form).Rows.Cast<DataGridViewRow>();
                // The combo column shows the looked-up names in place of the stored ids, in the
                // seeded row order of pipe 1 then pipe 2.
                Assert.Equal(new[] { "Сталь", "Полиэтилен" }, rows.Select(r => r.Cells["material_id"].FormattedValue));
                form.Close();
            });
        }

        [Fact]
        public void DeletedPipeIsGoneFromTheFileAndTheOtherStays()
        {
            MakeDatabase();
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), form =>
            {
                var grid = OpenPipeDiameters(form);
                // The current cell picks the row that btnDel removes, here pipe 2.
                grid.CurrentCell = grid.Rows[1].Cells["outer_diameter"];
                FormDriver.Click(form, "btnDel");
                FormDriver.Click(form, "btnOK");
            });
            Assert.Equal("1", ReadPipe(1, "(SELECT group_concat(pipe_id) FROM PIPE_DIAMETERS)").Single());
        }

        [Fact]
        public void MissingDatabaseShowsAnErrorAndNoEditor()
        {
            // No MakeDatabase here: the file must be absent, so the only form Run sees is the
            // error box, not the editor.
            File.Delete(DbFile);
            string message = null;
            FormDriver.Run(() => new GcCommands().GcNtDatabaseEditor(), box =>
            {
                message = FormDriver.MessageText(box);
                box.Close();
            });
            // The message embeds the full path built from DataFolder.Path exactly as DbFile is.
            Assert.Equal($"Файл {DataFolder.Path}СЕТИ/NetNormInfo.sqlite БД сетей не найден!", message);
        }
    }
}
