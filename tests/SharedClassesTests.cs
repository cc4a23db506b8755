/*
 * Checks two shared pieces: TopoPointDatabase loads its records from db0.txt in the native core's
 * data folder, and a form built on the base form opens with its caption and icon.
 */
using System.Windows.Forms;
using Xunit;
using ZenneRex.Forms;

namespace ZenneRex.Tests
{
    public class SharedClassesTests
    {
        [Fact]
        public void DataFilesAreReadFromTheNativeCoreDataFolder()
        {
            // One tab-separated record; its last field is expected as the record's Name.
            DataFolder.Write("db0.txt", "\"10\"\t0\t\"S/Tree\"\t0\t\"S/Tree\"\t0\t\"S/Tree\"\t0\t\"S/Tree\"\t0\t\"S/Tree\"\t0\t\"Колодец\"\n");
            Assert.True(TopoPointDatabase.Database.LoadData());
            Assert.Equal("Колодец", TopoPointDatabase.Database.Records.Single().Name);
        }

        [Fact]
        public void BaseFormOpensWithItsResources()
        {
            string shown = null;
            // The form's caption and icon show that its resources load.
            FormDriver.Run(() => new FrmPickImage("IDB_NODE_OPEN").ShowDialog(), form =>
            {
                shown = form.Text;
                Assert.NotNull(form.Icon);
                form.Close();
            });
            Assert.Equal("Выбор изображения", shown);
        }
    }
}
