// Stands in for the CAD host program: it loads plug-ins and runs their commands as typed on standard input.
using System.Reflection;
using HostMgd.Properties;
using HostMgd.Runtime;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace HostMgd
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: paths of plug-in assemblies; without any, ZenneRex.dll beside this program.
        /// The drawing is filled first, standing for the drawing the user opened. Then each line read
        /// is a command name; an empty line or the end of input quits.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var paths = args.Length > 0 ? args : new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenneRex.dll") };
            foreach (var path in paths)
                CommandTable.Load(Assembly.LoadFrom(path));

            OpenDrawing(ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database);

            while (true)
            {
                Console.Write(Messages.CommandPrompt);
                var line = Console.In.ReadLine()?.Trim();
                if (string.IsNullOrEmpty(line))
                    break;
                CommandTable.Run(line);
                // Takes down the windows the command closed before waiting for the next line.
                System.Windows.Forms.Application.DoEvents();
            }
            Console.WriteLine();
        }

        /// <summary>
        /// Puts in the drawing one polyline and two references of a bench block made of a line, a
        /// circle and a 3D face, and prints their handles.
        /// </summary>
        internal static void OpenDrawing(Database database)
        {
            Console.Write(Messages.Polyline, database.AppendToModelSpace(new Polyline { Vertices = { new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 5) } }).Handle);
            var face = new Face { Vertices = { [0] = new Point3d(0, 0, 0), [1] = new Point3d(1.5, 0, 0), [2] = new Point3d(1.5, 0.5, 0.45), [3] = new Point3d(0, 0.5, 0.45) } };
            var bench = database.AddBlock("Скамья", new Line { StartPoint = new Point3d(0, 0, 0), EndPoint = new Point3d(1.5, 0, 0) }, new Circle { Center = new Point3d(0.75, 0.25, 0), Radius = 0.2 }, face);
            foreach (var position in new[] { new Point3d(20, 10, 0), new Point3d(25, 12, 0.5) })
                Console.Write(Messages.BlockReference, database.InsertBlock(bench, position).Handle);
        }
    }
}

namespace HostMgd.Properties
{
    /// <summary>
    /// The host's own messages. The prompts and messages start a new line, as command-line messages do.
    /// </summary>
    internal static class Messages
    {
        internal const string Polyline = "Полилиния: {0:X}";

        internal const string BlockReference = "\nВставка блока: {0:X}";

        internal const string CommandPrompt = "\nКоманда: ";

        internal const string UnknownCommand = "\nНеизвестная команда \"{0}\".";
    }
}
