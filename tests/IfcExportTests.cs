/*
 * Tests the IFC export in two ways. GcCommands.GcProjectConvert is driven through its dialog under
 * FormDriver, and IfcBuilder.BuildIfcFile is called directly on a GcIfcManager filled by hand. The
 * written STEP text is then searched with regular expressions, after ReadIfc has turned its \X2\
 * hex runs into characters so that Cyrillic names match as plain text. Dialog buttons are pressed
 * through ClickLater; a click that throws is kept in clickFailure, and Convert asserts that it
 * stayed null. Each test writes a new file and then adds a second export to it.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GcIfcManager;
using GcIfcManager.Wrappers;
using Application = HostMgd.ApplicationServices.Application;
using Teigha.DatabaseServices;
using Xunit;
using Point3d = Teigha.Geometry.Point3d;

namespace ZenneRex.Tests
{
    public class IfcExportTests
    {
        [Fact]
        public void ProjectConvertWritesANewFileAndKeepsTheRadioChoice()
        {
            string file = DataFolder.Path + "convert.ifc";
            Form dialog = null;
            // The buttons are clicked after the handler returns, so the message boxes they show
            // reach the next handlers.
            Convert(form =>
            {
                dialog = form;
                FormDriver.Find<RadioButton>(form, "radNewFile").Checked = true;
                FormDriver.Find<TextBox>(form, "txtProjectName").Text = "Квартал";
                // Index 1 is millimetres, as the MILLI length unit checked below shows.
                FormDriver.Find<ComboBox>(form, "cmbUnits").SelectedIndex = 1;
                // The folder нет does not exist, so the first save fails and the dialog stays open
                // for a second try.
                FormDriver.Find<TextBox>(form, "txtFileName").Text = DataFolder.Path + "нет/convert.ifc";
                ClickLater(form, "btnOK");
            }, box =>
            {
                Answer("Не удалось сохранить файл " + DataFolder.Path + "нет/convert.ifc")(box);
                // dialog still holds the export form: its path is corrected and OK is pressed
                // again.
                FormDriver.Find<TextBox>(dialog, "txtFileName").Text = file;
                ClickLater(dialog, "btnOK");
            }, Answer("Экспорт успешно завершен!"));
            string text = ReadIfc(file);
            Assert.StartsWith("ISO-10303-21;", text);
            // The project name from the dialog is written in IFCPROJECT's third field.
            Assert.Matches(@"IFCPROJECT\('[^']+',#\d+,'Квартал'", text);
            Assert.Contains("IFCSIUNIT(*,.LENGTHUNIT.,.MILLI.,.METRE.)", text);

            // A millimetre project is not added to in metres: the builder refuses the existing project.
            Convert(form =>
            {
                dialog = form;
                // The dialog opens with the choice made in the previous run.
                Assert.True(FormDriver.Find<RadioButton>(form, "radNewFile").Checked);
                FormDriver.Find<RadioButton>(form, "radAddToFile").Checked = true;
                FormDriver.Find<TextBox>(form, "txtProjectName").Text = "Квартал";
                FormDriver.Find<TextBox>(form, "txtFileName").Text = file;
                ClickLater(form, "btnOK");
            }, box =>
            {
                // The refusal arrives as this message, and Cancel then closes the dialog.
                Answer("Failed create model")(box);
                ClickLater(dialog, "btnCancel");
            });
            // The refused run leaves the file exactly as the first run wrote it.
            Assert.Equal(text, ReadIfc(file));
            // In millimetres it is added to.
            Convert(form =>
            {
                // Now the add-to-file choice is the remembered one.
                Assert.True(FormDriver.Find<RadioButton>(form, "radAddToFile").Checked);
                FormDriver.Find<TextBox>(form, "txtProjectName").Text = "Квартал";
                FormDriver.Find<ComboBox>(form, "cmbUnits").SelectedIndex = 1;
                FormDriver.Find<TextBox>(form, "txtFileName").Text = file;
                ClickLater(form, "btnOK");
            }, Answer("Экспорт успешно завершен!"));
            // Adding to the file keeps a single project.
            Assert.Single(Regex.Matches(ReadIfc(file), @"IFCPROJECT\("));
        }

        [Fact]
        public void BuildIfcFileWritesNetworksSurfacesAndBlocksThenAddsToTheFile()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            var block = new BlockTableRecord("Скамья", false);
            db.Add(block);
            var face = new Face();
            // The fourth vertex repeats the third, so the face has three distinct corners.
            face.Vertices = new[] { new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(0, 1, 3), new Point3d(0, 1, 3) };
            foreach (var entity in new Entity[] { new Line { StartPoint = new Point3d(0, 0, 0), EndPoint = new Point3d(1, 2, 0) }, new Circle { Center = new Point3d(0.5, 0.5, 0), Radius = 0.25 }, face })
                block.Ids.Add(db.Add(entity));
            // The reference's handle becomes the MAF entry's m_ptrObjId below, which puts the
            // building at (100,200,5).
            ObjectId blockRef = db.AppendToModelSpace(new BlockReference { Position = new Point3d(100, 200, 5), BlockTableRecord = block.ObjectId });

            var manager = new GcIfcManager.GcIfcManager();
            // A new manager starts with empty lists, so only the entries added here are exported.
            Assert.Empty(manager.networks);
            Assert.Empty(manager.surfaces);
            Assert.Empty(manager.mafs);
            var none = new List<SemanticsInfo>();
            // Two vertices at (0,0) and (3,4), each with elevation 100 and red surface 102.5,
            // joined by one segment of diameter 0.2 with a 0.01 wall.
            manager.networks.Add(new NetworkInfo
            {
                network = new NetworkWrapper { m_strNetworkName = "В1", m_nVertexCount = 2 },
                vertexes = new List<VertexWrapper>
                {
                    new VertexWrapper { m_nVertexIndex = 1, m_strNumber = "1", m_nShape = 1, m_dDiameter = 1.0, m_dElevation = 100, m_dRedSurface = 102.5 },
                    new VertexWrapper { m_nVertexIndex = 2, m_strNumber = "2", m_nShape = 1, m_dDiameter = 1.0, m_dX = 3, m_dY = 4, m_dElevation = 100, m_dRedSurface = 102.5 },
                },
                segments = new List<SegmentWrapper> { new SegmentWrapper { m_nStartVertexIndex = 1, m_nEndVertexIndex = 2, m_dDiameter = 0.2, m_dWallWidth = 0.01 } },
                semantics = none,
            });
            // Three points (1,0,0), (0,1,0) and (0,0,7), and one face that lists them as 2, 1, 0.
            manager.surfaces.Add(new SurfaceInfo
            {
                Name = "Рельеф",
                points = new List<GcIfcManager.Wrappers.Point3d> { new GcIfcManager.Wrappers.Point3d { x = 1 }, new GcIfcManager.Wrappers.Point3d { y = 1 }, new GcIfcManager.Wrappers.Point3d { z = 7 } },
                faces = new List<Face3d> { new Face3d { m_nIndex1 = 2, m_nIndex2 = 1, m_nIndex3 = 0 } },
                semantics = none,
            });
            var properties = new Dictionary<string, string> { ["Тип"] = "Скамья" };
            manager.mafs.Add(new MafInfo { m_ptrObjId = new IntPtr(blockRef.Handle), semantics = new List<SemanticsInfo> { new SemanticsInfo { GroupName = "Свойства МАФ", PropertySet = properties } } });

            string file = DataFolder.Path + "build.ifc";
            // The last argument, 0, gives metres, as the length unit with no prefix checked below
            // shows.
            var builder = new IfcBuilder("Квартал", "Программа", 0);
            // A comma-decimal culture leaves the lengths as they are.
            FormDriver.InCulture("ru-RU", () => FormDriver.Run(() => Assert.True(builder.BuildIfcFile(manager, "Квартал", file, true)), Answer("Экспорт успешно завершен!")));
            string text = ReadIfc(file);
            Assert.Contains("IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.)", text);
            // The segment's 0.2 diameter plus two 0.01 walls makes 0.22, written as the outer
            // radius 0.11 together with the wall 0.01.
            Assert.Matches(@"IFCCIRCLEHOLLOWPROFILEDEF\(\.AREA\.,\$,#\d+,0\.11,0\.01\)", text);
            // The same 0.22 appears in the properties as 220, a value in millimetres.
            Assert.Matches(@"'04 Наружный диаметр','[^']*',IFCLENGTHMEASURE\(220\.\)", text);
            // The depth is red surface minus elevation: 102.5 − 100 = 2.5.
            Assert.Matches(@"'06 Глубина','[^']*',IFCLENGTHMEASURE\(2\.5\)", text);
            // Vertices (0,0) and (3,4) are 5 apart, which is the extrusion length of the segment's
            // solid.
            Assert.Matches(@"IFCEXTRUDEDAREASOLID\(#\d+,#\d+,#\d+,5\.\)", text);
            Assert.DoesNotContain("IFCDIRECTION((0.,0.,0.))", text);
            Assert.Matches(@"IFCSPATIALZONE\('[^']+',#\d+,'Рельеф'", text);
            // The loop starts at (0,0,7), index 2, because the face lists its indices as 2, 1, 0.
            Assert.Matches(new Regex(@"#(\d+)=IFCCARTESIANPOINT\(\(0\.,0\.,7\.\)\);.*IFCPOLYLOOP\(\(#\1,", RegexOptions.Singleline), text);
            // The block's name becomes the building's name.
            Assert.Matches(@"IFCBUILDING\('[^']+',#\d+,'Скамья'", text);
            // The block's geometry stays in block coordinates; the building sits at its insertion point.
            foreach (var point in new[] { "(1.,2.,0.)", "(2.,0.,0.)", "(0.,1.,3.)", "(100.,200.,5.)", "(0.,0.,7.)" })
                Assert.Contains("IFCCARTESIANPOINT(" + point + ")", text);
            // The block's circle keeps its radius of 0.25.
            Assert.Matches(@"IFCCIRCLE\(#\d+,0\.25\)", text);
            Assert.Single(Regex.Matches(text, "IFCPOLYLINE"));

            // Passing false adds to the file just written. Zones, network sites and buildings
            // double, while the project and the surfaces site stay single.
            FormDriver.Run(() => Assert.True(builder.BuildIfcFile(manager, "Квартал", file, false)), Answer("Экспорт успешно завершен!"));
            text = ReadIfc(file);
            Assert.Single(Regex.Matches(text, @"IFCPROJECT\("));
            // The surfaces site is named from the builder's second argument followed by " -
            // Поверхности".
            Assert.Single(Regex.Matches(text, @"IFCSITE\('[^']+',#\d+,'Программа - Поверхности'"));
            Assert.Equal(2, Regex.Matches(text, "IFCSPATIALZONE").Count);
            Assert.Equal(2, Regex.Matches(text, @"IFCSITE\('[^']+',#\d+,'Сеть В1'").Count);
            Assert.Equal(2, Regex.Matches(text, "IFCBUILDING").Count);
        }

        [Fact]
        public void ProjectConvertExportsTheHostDrawingsBenchesAndKeepsTheHeaderWhenAddingToTheFile()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // Opens the host's drawing, whose block references are the benches counted below.
            HostMgd.Program.OpenDrawing(db);
            string file = DataFolder.Path + "benches.ifc";
            var headers = new List<string>();
            try
            {
                // First a new file, then a second export added to it, both in the units at index
                // 0.
                foreach (bool newFile in new[] { true, false })
                {
                    Convert(form =>
                    {
                        FormDriver.Find<RadioButton>(form, newFile ? "radNewFile" : "radAddToFile").Checked = true;
                        FormDriver.Find<ComboBox>(form, "cmbUnits").SelectedIndex = 0;
                        FormDriver.Find<TextBox>(form, "txtFileName").Text = file;
                        ClickLater(form, "btnOK");
                    }, Answer("Экспорт успешно завершен!"));
                    // FILE_NAME's author, organisation, preprocessor and originating system.
                    headers.Add(Regex.Match(ReadIfc(file), @"FILE_NAME\('[^']*','[^']*',(\('[^']+'\),\('[^']+'\),'[^']+','[^']+'),").Groups[1].Value);
                }
            }
            finally
            {
                // The other tests start from a drawing without the benches.
                var modelSpace = (BlockTableRecord)((BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead)).First().GetObject(OpenMode.ForRead);
                // ToList collects the references before any is erased, so model space is not
                // changed while it is being enumerated.
                foreach (var reference in modelSpace.Cast<ObjectId>().Select(id => id.GetObject(OpenMode.ForWrite)).OfType<BlockReference>().ToList())
                    reference.Erase();
            }
            string text = ReadIfc(file);
            // The header is filled, and the add run keeps it as the new-file run wrote it.
            Assert.NotEqual("", headers[0]);
            Assert.Equal(headers[0], headers[1]);
            Assert.Single(Regex.Matches(text, @"IFCPROJECT\("));
            // Each bench sits at its reference's insertion point, shaped from the block's line, circle and face.
            var buildings = Regex.Matches(text, @"IFCBUILDING\('[^']+',#\d+,'Скамья',\$,'Скамья',#(\d+),").Cast<Match>()
                .Select(m => Regex.Match(text, "#" + m.Groups[1].Value + @"=IFCLOCALPLACEMENT\(\$,#(\d+)\)").Groups[1].Value)
                .Select(axis => Regex.Match(text, "#" + axis + @"=IFCAXIS2PLACEMENT3D\(#(\d+),").Groups[1].Value)
                .Select(point => Regex.Match(text, "#" + point + @"=IFCCARTESIANPOINT\((.*)\);").Groups[1].Value);
            // Two benches, repeated by the add run, give four buildings at two insertion points.
            Assert.Equal(new[] { "(20.,10.,0.)", "(25.,12.,0.5)", "(20.,10.,0.)", "(25.,12.,0.5)" }, buildings);
            // Each of the four buildings gets a solid representation of exactly three items.
            Assert.Equal(4, Regex.Matches(text, @"IFCSHAPEREPRESENTATION\(#\d+,'Block','Solid',\(#\d+,#\d+,#\d+\)\)").Count);
            Assert.Equal(4, Regex.Matches(text, @"IFCCIRCLE\(#\d+,0\.2\)").Count);
            Assert.Equal(4, Regex.Matches(text, @"IFCCARTESIANPOINT\(\(1\.5,0\.5,0\.45\)\)").Count);
        }

        /// <summary>
        /// Set by ClickLater when a queued click throws; Convert asserts it is still null after the
        /// run.
        /// </summary>
        private Exception clickFailure;

        /// <summary>
        /// Runs the job; a click that fails closes the dialog and fails the test.
        /// </summary>
        private void Convert(params Action<Form>[] handlers)
        {
            // The assert sits in finally, so a stored click failure is reported even when Run
            // throws as well.
            try { FormDriver.Run(() => new GcCommands().GcProjectConvert(), handlers); }
            finally { Assert.Null(clickFailure); }
        }

        /// <summary>
        /// BeginInvoke queues the click on the form's thread, so the handler returns to FormDriver
        /// first and the message boxes the click opens reach the next handlers. If the click
        /// throws, the exception is stored and the form closed, so the dialog ends and Convert can
        /// report the failure.
        /// </summary>
        private void ClickLater(Form form, string button) => form.BeginInvoke((Action)(() =>
        {
            try { FormDriver.Click(form, button); }
            catch (Exception ex) { clickFailure = ex; form.Close(); }
        }));

        private static Action<Form> Answer(string message) => box =>
        {
            // Only the start of the text is checked, and the box is closed without pressing any
            // button.
            Assert.StartsWith(message, FormDriver.MessageText(box));
            box.Close();
        };

        /// <summary>
        /// The IFC file with its \X2\ runs decoded.
        /// </summary>
        private static string ReadIfc(string file) => Regex.Replace(File.ReadAllText(file), @"\\X2\\([0-9A-F]*)\\X0\\",
            m => string.Concat(Regex.Matches(m.Groups[1].Value, "....").Cast<Match>().Select(h => (char)System.Convert.ToInt32(h.Value, 16))));
    }
}
