// Small stand-in for the Xbim toolkit: IfcStore, editor credentials and the IFC STEP (ISO 10303-21) writer and reader.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.UtilityResource;
using Xbim.IO;

namespace Xbim.Ifc
{
    /// <summary>Who edits the model and with which application; written into the owner history.</summary>
    public sealed class XbimEditorCredentials
    {
        public string ApplicationDevelopersName { get; set; }
        public string ApplicationFullName { get; set; }
        public string ApplicationIdentifier { get; set; }
        public string ApplicationVersion { get; set; }
        public string EditorsFamilyName { get; set; }
        public string EditorsGivenName { get; set; }
        public string EditorsOrganisationName { get; set; }
    }

    /// <summary>An in-memory IFC4 model that is saved to and opened from an IFC STEP file.</summary>
    public sealed class IfcStore : IDisposable
    {
        private readonly XbimEditorCredentials m_credentials;

        private IfcStore(XbimEditorCredentials credentials)
        {
            m_credentials = credentials;
            Instances = new EntityCollection(this);
        }

        public EntityCollection Instances { get; }

        /// <summary>The owner history given to every new rooted entity.</summary>
        internal IfcOwnerHistory OwnerHistory { get; private set; }

        /// <summary>
        /// A new empty model; the owner history (person, organisation, application) is made from
        /// the credentials at once. Only IFC4 in memory exists here.
        /// </summary>
        public static IfcStore Create(XbimEditorCredentials credentials, XbimSchemaVersion schema, XbimStoreType storeType)
        {
            var store = new IfcStore(credentials);
            var instances = store.Instances;
            var user = instances.New<IfcPersonAndOrganization>(po =>
            {
                po.ThePerson = instances.New<IfcPerson>(p =>
                {
                    p.FamilyName = credentials.EditorsFamilyName;
                    p.GivenName = credentials.EditorsGivenName;
                });
                po.TheOrganization = instances.New<IfcOrganization>(o => o.Name = credentials.EditorsOrganisationName);
            });
            var application = instances.New<IfcApplication>(a =>
            {
                a.ApplicationDeveloper = instances.New<IfcOrganization>(o => o.Name = credentials.ApplicationDevelopersName);
                a.Version = credentials.ApplicationVersion;
                a.ApplicationFullName = credentials.ApplicationFullName;
                a.ApplicationIdentifier = credentials.ApplicationIdentifier;
            });
            store.OwnerHistory = instances.New<IfcOwnerHistory>(h =>
            {
                h.OwningUser = user;
                h.OwningApplication = application;
                h.CreationDate = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            });
            return store;
        }

        /// <summary>
        /// Reads an IFC STEP file into a new model. New entities get labels after the file's
        /// highest one and share the file's first owner history.
        /// </summary>
        public static IfcStore Open(string path)
        {
            // Only STEP text is read here, whatever the file's extension; Xbim's IfcStore.Open
            // also opens ifcXML and zipped IFC files, chosen by extension.
            var store = new IfcStore(new XbimEditorCredentials());
            // The header's author, organisation and originating system are written again on save.
            var fileName = StepReader.Read(File.ReadAllText(path), store.Instances);
            store.m_credentials.EditorsGivenName = (string)((List<object>)fileName[2])[0];
            store.m_credentials.EditorsOrganisationName = (string)((List<object>)fileName[3])[0];
            store.m_credentials.ApplicationFullName = (string)fileName[5];
            store.OwnerHistory = store.Instances.OfType<IfcOwnerHistory>().FirstOrDefault();
            return store;
        }

        /// <summary>
        /// The name is ignored here, unlike Xbim, which keeps it as the transaction's name.
        /// </summary>
        public XbimTransaction BeginTransaction(string name)
        {
            return new XbimTransaction();
        }

        /// <summary>Writes the model as an IFC4 STEP file; the progress callback is not used.</summary>
        public void SaveAs(string path, StorageType storageType, Action<int, object> progress)
        {
            // The file is always written as ASCII STEP text, whatever storageType says; Xbim's
            // SaveAs writes ifcXML or zipped IFC when that type asks for it.
            using (var writer = new StreamWriter(path, false, Encoding.ASCII))
            {
                StepWriter.Write(writer, Path.GetFileName(path), m_credentials, Instances.All);
            }
        }

        /// <summary>
        /// Does nothing here, whereas Xbim's IfcStore releases its model when it is disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Xbim.IO
{
    internal static class StepWriter
    {
        public static void Write(TextWriter writer, string fileName, XbimEditorCredentials credentials, IEnumerable<PersistEntity> entities)
        {
            var author = $"{credentials?.EditorsGivenName} {credentials?.EditorsFamilyName}".Trim();
            var timeStamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            writer.WriteLine("ISO-10303-21;");
            writer.WriteLine("HEADER;");
            writer.WriteLine("FILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');");
            writer.WriteLine($"FILE_NAME({Text(fileName)},{Text(timeStamp)},({Text(author)}),({Text(credentials?.EditorsOrganisationName)}),"
                + $"'Xbim stand-in',{Text(credentials?.ApplicationFullName)},'');");
            writer.WriteLine("FILE_SCHEMA(('IFC4'));");
            writer.WriteLine("ENDSEC;");
            writer.WriteLine("DATA;");
            foreach (var entity in entities)
            {
                var type = ExpressType.Of(entity.GetType());
                var values = type.Names.Select((name, i) => name == "*" ? "*"
                    : type.Properties[i] == null ? "$"
                    : Value(type.Properties[i].GetValue(entity), type.Properties[i].PropertyType));
                writer.WriteLine($"#{entity.EntityLabel}={type.StepName}({string.Join(",", values)});");
            }
            writer.WriteLine("ENDSEC;");
            writer.WriteLine("END-ISO-10303-21;");
        }

        /// <summary>One attribute value; <paramref name="declared"/> is the attribute's type.</summary>
        private static string Value(object value, Type declared)
        {
            switch (value)
            {
                case null:
                    return "$";
                case PersistEntity entity:
                    return "#" + entity.EntityLabel;
                case IExpressValue measure:
                    if (measure.Value == null)
                    {
                        return "$";
                    }
                    // A value in a select position (an interface such as IfcValue) names its type.
                    var inner = Value(measure.Value, measure.Value.GetType());
                    return declared.IsInterface ? $"{value.GetType().Name.ToUpperInvariant()}({inner})" : inner;
                case string text:
                    return Text(text);
                case double real:
                    return Real(real);
                case int _:
                case long _:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                case bool flag:
                    return flag ? ".T." : ".F.";
                case Enum _:
                    return $".{value}.";
                case IList list:
                    var itemType = declared.GetGenericArguments()[0];
                    return "(" + string.Join(",", list.Cast<object>().Select(item => Value(item, itemType))) + ")";
            }
            throw new NotSupportedException($"Cannot write a {value.GetType().Name} to STEP");
        }

        /// <summary>A real with a decimal point, in the shortest form that reads back the same.</summary>
        private static string Real(double value)
        {
            var text = value.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOf('.') < 0)
            {
                int exponent = text.IndexOf('E');
                text = exponent < 0 ? text + "." : text.Insert(exponent, ".");
            }
            return text;
        }

        /// <summary>
        /// A quoted STEP string: apostrophes and backslashes doubled, printable ASCII kept, and each
        /// run of other characters as \X2\ (4 hex digits each) or, if it holds a character beyond
        /// U+FFFF, as \X4\ (8 hex digits each), closed by \X0\.
        /// </summary>
        internal static string Text(string value)
        {
            var result = new StringBuilder("'");
            var text = value ?? "";
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c >= ' ' && c <= '~')
                {
                    result.Append(c == '\'' ? "''" : c == '\\' ? "\\\\" : c.ToString());
                    i++;
                    continue;
                }
                var codePoints = new List<int>();
                while (i < text.Length && (text[i] < ' ' || text[i] > '~'))
                {
                    bool pair = char.IsSurrogatePair(text, i);
                    codePoints.Add(pair ? char.ConvertToUtf32(text, i) : text[i]);
                    i += pair ? 2 : 1;
                }
                bool wide = codePoints.Any(cp => cp > 0xFFFF);
                result.Append(wide ? "\\X4\\" : "\\X2\\");
                foreach (var cp in codePoints)
                {
                    result.Append(cp.ToString(wide ? "X8" : "X4"));
                }
                result.Append("\\X0\\");
            }
            return result.Append('\'').ToString();
        }
    }

    /// <summary>
    /// Reads the STEP files StepWriter writes: the header is skipped, every #n=NAME(...) instance
    /// is created first and its attributes are filled afterwards, so references may point forward.
    /// </summary>
    internal sealed class StepReader
    {
        private sealed class Reference
        {
            public int Label;
        }

        private sealed class EnumValue
        {
            public string Name;
        }

        private sealed class TypedValue
        {
            public string Name;
            public object Value;
        }

        private static readonly object Derived = new object();
        private readonly string m_text;
        private int m_pos;

        private StepReader(string text)
        {
            m_text = text;
        }

        /// <summary>Returns the values of the header's FILE_NAME.</summary>
        public static List<object> Read(string text, EntityCollection instances)
        {
            List<object> fileName = null;
            var reader = new StepReader(text);
            var records = new List<(PersistEntity Entity, List<object> Values)>();
            var byLabel = new Dictionary<int, PersistEntity>();
            while (true)
            {
                reader.SkipSpace();
                if (reader.Peek() == '#')
                {
                    reader.m_pos++;
                    int label = reader.Integer();
                    reader.Expect('=');
                    reader.SkipSpace();
                    var type = ExpressType.Named(reader.Keyword());
                    var entity = (PersistEntity)Activator.CreateInstance(type, true);
                    instances.Add(entity, label);
                    byLabel.Add(label, entity);
                    records.Add((entity, reader.List()));
                }
                else
                {
                    // Section keywords and header entities carry nothing the model needs; FILE_NAME is handed back.
                    var keyword = reader.Keyword();
                    if (keyword == "END-ISO-10303-21")
                    {
                        break;
                    }
                    reader.SkipSpace();
                    if (reader.Peek() == '(')
                    {
                        var values = reader.List();
                        fileName = keyword == "FILE_NAME" ? values : fileName;
                    }
                }
                reader.Expect(';');
            }

            foreach (var (entity, values) in records)
            {
                var type = ExpressType.Of(entity.GetType());
                for (int i = 0; i < type.Properties.Length; i++)
                {
                    var property = type.Properties[i];
                    if (property == null || values[i] == null)
                    {
                        continue;
                    }
                    if (values[i] is List<object> items)
                    {
                        var list = (IList)property.GetValue(entity);
                        var itemType = property.PropertyType.GetGenericArguments()[0];
                        foreach (var item in items)
                        {
                            list.Add(Convert(item, itemType, byLabel));
                        }
                    }
                    else
                    {
                        property.SetValue(entity, Convert(values[i], property.PropertyType, byLabel));
                    }
                }
            }
            return fileName;
        }

        private static object Convert(object value, Type target, Dictionary<int, PersistEntity> byLabel)
        {
            var type = Nullable.GetUnderlyingType(target) ?? target;
            switch (value)
            {
                case Reference reference:
                    return byLabel[reference.Label];
                case TypedValue typed:
                    return Convert(typed.Value, ExpressType.Named(typed.Name), byLabel);
                case EnumValue enumValue:
                    return type == typeof(bool) ? enumValue.Name == "T" : Enum.Parse(type, enumValue.Name);
            }
            // A bare string or number, kept in a measure or in a plain .NET attribute.
            return typeof(IExpressValue).IsAssignableFrom(type)
                ? Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { value }, null)
                : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private object Value()
        {
            SkipSpace();
            char c = Peek();
            switch (c)
            {
                case '$':
                    m_pos++;
                    return null;
                case '*':
                    m_pos++;
                    return Derived;
                case '#':
                    m_pos++;
                    return new Reference { Label = Integer() };
                case '\'':
                    return Text();
                case '.':
                    int end = m_text.IndexOf('.', m_pos + 1);
                    var name = m_text.Substring(m_pos + 1, end - m_pos - 1);
                    m_pos = end + 1;
                    return new EnumValue { Name = name };
                case '(':
                    return List();
            }
            if (char.IsLetter(c))
            {
                return new TypedValue { Name = Keyword(), Value = List()[0] };
            }
            return Number();
        }

        private List<object> List()
        {
            Expect('(');
            var items = new List<object>();
            SkipSpace();
            if (Peek() == ')')
            {
                m_pos++;
                return items;
            }
            while (true)
            {
                items.Add(Value());
                SkipSpace();
                if (Peek() == ',')
                {
                    m_pos++;
                    continue;
                }
                Expect(')');
                return items;
            }
        }

        /// <summary>Decodes a quoted string: '' and \\ and the \X2\ / \X4\ hex runs.</summary>
        private string Text()
        {
            Expect('\'');
            var result = new StringBuilder();
            while (true)
            {
                char c = m_text[m_pos++];
                if (c == '\'')
                {
                    if (Peek() != '\'')
                    {
                        return result.ToString();
                    }
                    m_pos++;
                    result.Append('\'');
                }
                else if (c == '\\' && Peek() == '\\')
                {
                    m_pos++;
                    result.Append('\\');
                }
                else if (c == '\\' && (string.CompareOrdinal(m_text, m_pos, "X2\\", 0, 3) == 0 || string.CompareOrdinal(m_text, m_pos, "X4\\", 0, 3) == 0))
                {
                    int digits = m_text[m_pos + 1] == '2' ? 4 : 8;
                    int end = m_text.IndexOf("\\X0\\", m_pos, StringComparison.Ordinal);
                    for (int i = m_pos + 3; i < end; i += digits)
                    {
                        int codePoint = int.Parse(m_text.Substring(i, digits), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        result.Append(digits == 4 ? ((char)codePoint).ToString() : char.ConvertFromUtf32(codePoint));
                    }
                    m_pos = end + 4;
                }
                else if (c == '\\')
                {
                    throw new FormatException($"Unsupported STEP string escape at offset {m_pos - 1}");
                }
                else
                {
                    result.Append(c);
                }
            }
        }

        private object Number()
        {
            int start = m_pos;
            while (m_pos < m_text.Length && "+-0123456789.Ee".IndexOf(m_text[m_pos]) >= 0)
            {
                m_pos++;
            }
            var text = m_text.Substring(start, m_pos - start);
            if (text.Length == 0)
            {
                throw new FormatException($"Unexpected '{Peek()}' at offset {m_pos}");
            }
            return text.IndexOfAny(new[] { '.', 'E', 'e' }) >= 0
                ? (object)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture)
                : long.Parse(text, CultureInfo.InvariantCulture);
        }

        private int Integer()
        {
            int start = m_pos;
            while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
            {
                m_pos++;
            }
            return int.Parse(m_text.Substring(start, m_pos - start), CultureInfo.InvariantCulture);
        }

        private string Keyword()
        {
            int start = m_pos;
            while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_' || m_text[m_pos] == '-'))
            {
                m_pos++;
            }
            if (m_pos == start)
            {
                throw new FormatException($"Expected a keyword at offset {m_pos}");
            }
            return m_text.Substring(start, m_pos - start);
        }

        private void Expect(char c)
        {
            SkipSpace();
            if (Peek() != c)
            {
                throw new FormatException($"Expected '{c}' at offset {m_pos}");
            }
            m_pos++;
        }

        private char Peek()
        {
            if (m_pos >= m_text.Length)
            {
                throw new FormatException("Unexpected end of the STEP file");
            }
            return m_text[m_pos];
        }

        private void SkipSpace()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
            {
                m_pos++;
            }
        }
    }
}
