// Stands in for the CAD host's managed API: runtime types (Teigha.Runtime) and the host's command table (HostMgd.Runtime).
using System.Reflection;
using System.Threading;
using HostMgd.Properties;
using Teigha.Runtime;

namespace Teigha.Runtime
{
    /// <summary>
    /// Marks a public method as a command the host runs by its global name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    /// <summary>
    /// Run-time class of a database object; its name is the object's class name.
    /// </summary>
    public sealed class RXClass
    {
        internal RXClass(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Base of the wrapped host objects. UnmanagedObject is a number given to each object once and
    /// never reused.
    /// </summary>
    public abstract class DisposableWrapper : IDisposable
    {
        private static long lastObject;

        protected DisposableWrapper()
        {
            TakeNewUnmanagedObject();
        }

        public IntPtr UnmanagedObject { get; private set; }

        /// <summary>
        /// Nothing unmanaged is held, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        internal void TakeNewUnmanagedObject()
        {
            UnmanagedObject = new IntPtr(Interlocked.Increment(ref lastObject));
        }
    }
}

namespace HostMgd.Runtime
{
    /// <summary>
    /// The commands of the loaded plug-ins, by global name, case-insensitive. Both the host
    /// program's prompt and Editor.Command run commands through here.
    /// </summary>
    internal static class CommandTable
    {
        private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        internal static void Load(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes())
            {
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                {
                    var attribute = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (attribute != null)
                        commands[attribute.GlobalName] = method;
                }
            }
        }

        /// <summary>
        /// Runs the command on a new instance of its class, then raises CommandEnded on the active
        /// document. A leading underscore (the global-name prefix of typed input) is ignored. An
        /// exception from the command or from a CommandEnded handler is printed.
        /// </summary>
        internal static void Run(string name)
        {
            if (!commands.TryGetValue(name.TrimStart('_'), out var method))
            {
                Console.Write(Messages.UnknownCommand, name);
                return;
            }

            try
            {
                method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                var globalName = method.GetCustomAttribute<CommandMethodAttribute>().GlobalName;
                ApplicationServices.Application.DocumentManager.MdiActiveDocument.RaiseCommandEnded(globalName);
            }
            catch (Exception e)
            {
                Console.Write("\n" + ((e as TargetInvocationException)?.InnerException ?? e));
            }
        }
    }
}
