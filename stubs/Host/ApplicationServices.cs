// Stands in for the CAD host's managed API: the application and its documents (HostMgd.ApplicationServices).
using HostMgd.EditorInput;
using Teigha.DatabaseServices;

namespace HostMgd.ApplicationServices
{
    public static class Application
    {
        /// <summary>
        /// The host has one drawing open, made when the API is first used.
        /// </summary>
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection(new Document());
    }

    public sealed class DocumentCollection
    {
        internal DocumentCollection(Document document)
        {
            MdiActiveDocument = document;
        }

        public Document MdiActiveDocument { get; }

        public Document CurrentDocument => MdiActiveDocument;
    }

    public sealed class Document
    {
        internal Document()
        {
            Database = new Database();
            Editor = new Editor(this);
        }

        public Database Database { get; }

        public Editor Editor { get; }

        public TransactionManager TransactionManager => Database.TransactionManager;

        /// <summary>
        /// Raised after a command has run to its end.
        /// </summary>
        public event EventHandler<CommandEventArgs> CommandEnded;

        /// <summary>
        /// Commands run one at a time on the host's one thread, so the lock has nothing to hold.
        /// </summary>
        public DocumentLock LockDocument()
        {
            return new DocumentLock();
        }

        internal void RaiseCommandEnded(string globalCommandName)
        {
            CommandEnded?.Invoke(this, new CommandEventArgs(globalCommandName));
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        internal DocumentLock()
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; }
    }
}
