// Small stand-in for the Xbim toolkit: the entity base, the instance collection, transactions and the store enums.
using System.Reflection;
using Xbim.Ifc;
using Xbim.Ifc4.Kernel;

namespace Xbim.Common
{
    /// <summary>
    /// Base of every entity: its STEP instance number (#n) and the model holding it.
    /// </summary>
    public abstract class PersistEntity
    {
        internal int EntityLabel { get; set; }
        internal IfcStore Model { get; set; }
    }

    /// <summary>
    /// A measure or text value: a string or a double that is written bare in a typed position and
    /// as NAME(value) in a select position.
    /// </summary>
    internal interface IExpressValue
    {
        object Value { get; }
    }

    /// <summary>
    /// Gives an entity's STEP keyword and its explicit attributes in STEP order, comma separated.
    /// "*" marks a derived attribute; a name with no property of that name is an attribute this
    /// stand-in does not model and is written unset.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class ExpressEntityAttribute : Attribute
    {
        public ExpressEntityAttribute(string stepName, string attributes)
        {
            StepName = stepName;
            Attributes = attributes.Split(',');
        }

        public string StepName { get; }
        public string[] Attributes { get; }
    }

    /// <summary>
    /// The STEP layout of one entity type, looked up once from its ExpressEntity attribute.
    /// </summary>
    internal sealed class ExpressType
    {
        private const BindingFlags AnyInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly Dictionary<Type, ExpressType> s_byType = new Dictionary<Type, ExpressType>();
        private static readonly Dictionary<string, Type> s_byName = typeof(ExpressType).Assembly.GetTypes()
            .Where(t => t.GetCustomAttribute<ExpressEntityAttribute>() != null || (t.IsValueType && typeof(IExpressValue).IsAssignableFrom(t)))
            .ToDictionary(t => t.GetCustomAttribute<ExpressEntityAttribute>()?.StepName ?? t.Name.ToUpperInvariant());

        private ExpressType(Type type)
        {
            var attribute = type.GetCustomAttribute<ExpressEntityAttribute>();
            StepName = attribute.StepName;
            Names = attribute.Attributes;
            Properties = Names.Select(n => n == "*" ? null : type.GetProperty(n, AnyInstance)).ToArray();
        }

        public string StepName { get; }
        /// <summary>Attribute names in STEP order, "*" for derived ones.</summary>
        public string[] Names { get; }
        /// <summary>The property behind each attribute, null where it is derived or not modelled.</summary>
        public PropertyInfo[] Properties { get; }

        public static ExpressType Of(Type type)
        {
            if (!s_byType.TryGetValue(type, out var info))
            {
                info = new ExpressType(type);
                s_byType.Add(type, info);
            }
            return info;
        }

        /// <summary>The entity or measure type with this STEP keyword, e.g. IFCSITE or IFCTEXT.</summary>
        public static Type Named(string stepName)
        {
            if (s_byName.TryGetValue(stepName, out var type))
            {
                return type;
            }
            throw new NotSupportedException($"{stepName} is not part of this IFC4 stand-in");
        }
    }

    /// <summary>
    /// All entities of a model in STEP label order.
    /// </summary>
    public sealed class EntityCollection
    {
        private readonly IfcStore m_model;
        private readonly SortedDictionary<int, PersistEntity> m_entities = new SortedDictionary<int, PersistEntity>();
        private int m_nextLabel = 1;

        internal EntityCollection(IfcStore model)
        {
            m_model = model;
        }

        public T New<T>() where T : PersistEntity, new()
        {
            return New<T>(null);
        }

        /// <summary>
        /// Creates an entity with the next free label. A rooted entity gets a new GlobalId and the
        /// model's owner history before <paramref name="init"/> runs.
        /// </summary>
        public T New<T>(Action<T> init) where T : PersistEntity, new()
        {
            var entity = new T();
            Add(entity, m_nextLabel);
            if (entity is IfcRoot root)
            {
                root.GlobalId = IfcGuid.New();
                root.OwnerHistory = m_model.OwnerHistory;
            }
            init?.Invoke(entity);
            return entity;
        }

        public IEnumerable<T> OfType<T>()
        {
            return m_entities.Values.OfType<T>();
        }

        public T FirstOrDefault<T>(Func<T, bool> predicate)
        {
            return OfType<T>().FirstOrDefault(predicate);
        }

        internal IEnumerable<PersistEntity> All => m_entities.Values;

        internal void Add(PersistEntity entity, int label)
        {
            entity.EntityLabel = label;
            entity.Model = m_model;
            m_entities.Add(label, entity);
            m_nextLabel = Math.Max(m_nextLabel, label + 1);
        }
    }

    /// <summary>
    /// The model is in memory and every change applies at once, so a transaction only brackets
    /// the caller's edits; an uncommitted one does not undo them.
    /// </summary>
    public sealed class XbimTransaction : IDisposable
    {
        internal XbimTransaction()
        {
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// IFC's compressed GlobalId: the 128 bits of a new GUID in 22 characters of IFC's base-64
    /// alphabet, the first carrying the top 2 bits.
    /// </summary>
    internal static class IfcGuid
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        public static string New()
        {
            var hex = Guid.NewGuid().ToString("N");
            ulong high = Convert.ToUInt64(hex.Substring(0, 16), 16);
            ulong low = Convert.ToUInt64(hex.Substring(16), 16);
            var chars = new char[22];
            for (int i = 21; i >= 0; i--)
            {
                chars[i] = Digits[(int)(low & 63)];
                low = (low >> 6) | (high << 58);
                high >>= 6;
            }
            return new string(chars);
        }
    }

    public enum ProjectUnits
    {
        SIUnitsUK,
    }
}

namespace Xbim.Common.Step21
{
    public enum XbimSchemaVersion
    {
        Ifc4,
    }
}

namespace Xbim.IO
{
    public enum XbimStoreType
    {
        InMemoryModel,
    }

    public enum StorageType
    {
        Ifc,
    }
}
