// Stands in for the CAD host's managed API: the command line (HostMgd.EditorInput), read from standard input.
using System.Globalization;
using HostMgd.ApplicationServices;
using HostMgd.Runtime;
using Teigha.DatabaseServices;

namespace HostMgd.EditorInput
{
    public enum PromptStatus
    {
        None,
        Cancel,
        OK,
        Error,
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    public sealed class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId objectId)
            : base(status, null)
        {
            ObjectId = objectId;
        }

        public ObjectId ObjectId { get; }
    }

    public sealed class KeywordCollection
    {
        internal readonly List<(string GlobalName, string LocalName, string DisplayName)> Items = new List<(string, string, string)>();

        internal KeywordCollection()
        {
        }

        public void Add(string globalName, string localName, string displayName)
        {
            Items.Add((globalName, localName, displayName));
        }
    }

    public sealed class PromptKeywordOptions
    {
        public PromptKeywordOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public bool AllowNone { get; set; }

        public bool AllowArbitraryInput { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    /// <summary>
    /// The command line of a document: prompts go to standard output, answers are lines of
    /// standard input.
    /// </summary>
    public sealed class Editor
    {
        private readonly Document document;

        internal Editor(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// The keywords are shown in brackets after the message. An empty line ends the prompt with
        /// None when AllowNone is set, and asks again otherwise; end of input gives None. A typed
        /// keyword, local or global name in any case, gives its global name.
        /// </summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            var keywords = options.Keywords.Items;
            var prompt = options.Message;
            if (keywords.Count > 0)
                prompt = prompt.TrimEnd().TrimEnd(':') + " [" + string.Join("/", keywords.Select(k => k.DisplayName)) + "]:";

            while (true)
            {
                var line = Ask(prompt);
                if (line == null || (line.Length == 0 && options.AllowNone))
                    return new PromptResult(PromptStatus.None, "");
                if (line.Length == 0)
                    continue;

                foreach (var keyword in keywords)
                {
                    if (string.Equals(line, keyword.LocalName, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(line, keyword.GlobalName, StringComparison.OrdinalIgnoreCase))
                        return new PromptResult(PromptStatus.OK, keyword.GlobalName);
                }

                return options.AllowArbitraryInput
                    ? new PromptResult(PromptStatus.OK, line)
                    : new PromptResult(PromptStatus.Error, "");
            }
        }

        /// <summary>
        /// The answer is the hexadecimal handle of an entity in this document's drawing.
        /// </summary>
        public PromptEntityResult GetEntity(string message)
        {
            var line = Ask(message);
            if (long.TryParse(line?.Trim(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var handle))
            {
                var id = new ObjectId(new IntPtr(handle));
                if (Database.Lookup(id) is Entity entity && entity.Database == document.Database && !entity.IsErased)
                    return new PromptEntityResult(PromptStatus.OK, id);
            }
            return new PromptEntityResult(PromptStatus.Error, ObjectId.Null);
        }

        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        /// <summary>
        /// Runs a command as if it were typed at the host's command prompt.
        /// </summary>
        public void Command(string name)
        {
            CommandTable.Run(name);
        }

        private static string Ask(string prompt)
        {
            Console.Write(prompt.EndsWith(" ") ? prompt : prompt + " ");
            return Console.In.ReadLine();
        }
    }
}
