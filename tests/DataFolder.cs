using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenneRex.Tests
{
    /// <summary>
    /// The product's data folder for the whole test run. The native core stand-in reads it from
    /// GC_DATA_PATH, and the plug-in's tables read it once, so it is set before any test runs.
    /// </summary>
    internal static class DataFolder
    {
        public static readonly string Path = Create();

        /// <summary>
        /// Runs when the test assembly loads: Mono may build the plug-in's static tables as soon
        /// as a test method that names them is compiled.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => _ = Path;

        private static string Create()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gcdata-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GC_DATA_PATH", dir);
            return dir + "/";
        }

        /// <summary>
        /// Writes a data file in code page 1251, as the product's tables are.
        /// </summary>
        public static string Write(string name, string text)
        {
            string file = Path + name;
            File.WriteAllText(file, text, Encoding.GetEncoding(1251));
            return file;
        }

        public static string Read(string name) => File.ReadAllText(Path + name, Encoding.GetEncoding(1251));
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
