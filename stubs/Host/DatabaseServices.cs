// Stands in for the CAD host's managed API: the in-memory drawing database (Teigha.DatabaseServices).
using System.Collections;
using System.Runtime.InteropServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Teigha.Runtime;

namespace Teigha.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite,
    }

    /// <summary>
    /// Identifies a database object by its handle, which the databases resolve.
    /// </summary>
    public struct ObjectId
    {
        private readonly IntPtr handle;

        public ObjectId(IntPtr handle)
        {
            this.handle = handle;
        }

        public static ObjectId Null => default;

        internal long Handle => handle.ToInt64();

        public RXClass ObjectClass => new RXClass(Resolve().GetType().Name);

        public DBObject GetObject(OpenMode mode)
        {
            return Database.Open(this);
        }

        public static bool operator ==(ObjectId a, ObjectId b) => a.handle == b.handle;

        public static bool operator !=(ObjectId a, ObjectId b) => a.handle != b.handle;

        public override bool Equals(object obj) => obj is ObjectId other && other.handle == handle;

        public override int GetHashCode() => handle.GetHashCode();

        private DBObject Resolve()
        {
            return Database.Lookup(this) ?? throw new InvalidOperationException("eUnknownHandle");
        }
    }

    public abstract class DBObject : Drawable
    {
        public ObjectId ObjectId { get; internal set; }

        internal Database Database { get; set; }

        internal bool IsErased { get; set; }

        /// <summary>
        /// A copy of the object that belongs to no database.
        /// </summary>
        public virtual object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.ObjectId = ObjectId.Null;
            copy.Database = null;
            copy.IsErased = false;
            copy.TakeNewUnmanagedObject();
            return copy;
        }

        /// <summary>
        /// The erase is undone if the transaction it was made in ends without Commit. An erased
        /// block reference leaves the native core's list at once.
        /// </summary>
        public void Erase()
        {
            IsErased = true;
            if (this is BlockReference)
                Database.gcIfcEraseMaf(new IntPtr(ObjectId.Handle));
            Database?.TransactionManager.TopTransaction?.Erased.Add(this);
        }
    }

    public abstract class Entity : DBObject
    {
        public int ColorIndex { get; set; } = 256;

        public void SetDatabaseDefaults(Database database)
        {
            ColorIndex = database.CurrentColorIndex;
        }
    }

    /// <summary>
    /// Its vertices are given by the host program; the extents are theirs.
    /// </summary>
    public class Polyline : Entity
    {
        internal readonly List<Point2d> Vertices = new List<Point2d>();

        public override Extents3d? Bounds => Vertices.Count == 0 ? (Extents3d?)null
            : new Extents3d(new Point3d(Vertices.Min(v => v.X), Vertices.Min(v => v.Y), 0), new Point3d(Vertices.Max(v => v.X), Vertices.Max(v => v.Y), 0));
    }

    /// <summary>
    /// An insert of a block definition at a point.
    /// </summary>
    public class BlockReference : Entity
    {
        public Point3d Position { get; internal set; }

        public ObjectId BlockTableRecord { get; internal set; }
    }

    public class Line : Entity
    {
        public Point3d StartPoint { get; internal set; }

        public Point3d EndPoint { get; internal set; }
    }

    public class Circle : Entity
    {
        public Point3d Center { get; internal set; }

        public double Radius { get; internal set; }
    }

    /// <summary>
    /// A 3D face with four corners; a triangle repeats its last one.
    /// </summary>
    public class Face : Entity
    {
        internal Point3d[] Vertices = new Point3d[4];

        public Point3d GetVertexAt(short index) => Vertices[index];
    }

    public enum HatchLoopTypes
    {
        Polyline,
    }

    public enum HatchPatternType
    {
        UserDefined,
        PreDefined,
        CustomDefined,
    }

    public enum HatchStyle
    {
        Normal,
    }

    public class Hatch : Entity
    {
        private List<(HatchLoopTypes Type, List<Point2d> Vertices, List<double> Bulges)> loops = new List<(HatchLoopTypes, List<Point2d>, List<double>)>();

        public bool Associative { get; set; }

        public HatchStyle HatchStyle { get; set; }

        public double PatternScale { get; set; } = 1.0;

        internal HatchPatternType PatternType { get; private set; } = HatchPatternType.PreDefined;

        internal string PatternName { get; private set; } = "";

        public void AppendLoop(HatchLoopTypes loopType, Point2dCollection vertices, DoubleCollection bulges)
        {
            loops.Add((loopType, vertices.Items.ToList(), bulges.ToList()));
        }

        /// <summary>
        /// The only predefined pattern is SOLID, as no pattern library comes with the stand-in. A
        /// custom pattern is looked up as NAME.pat, in any case, in the current directory, where
        /// the plug-in writes its pattern files.
        /// </summary>
        public void SetHatchPattern(HatchPatternType patternType, string patternName)
        {
            if (patternType == HatchPatternType.PreDefined && !string.Equals(patternName, "SOLID", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("eInvalidInput");
            if (patternType == HatchPatternType.CustomDefined
                && !Directory.EnumerateFiles(Environment.CurrentDirectory, "*.pat")
                    .Any(f => string.Equals(Path.GetFileName(f), patternName + ".pat", StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("eInvalidInput");
            PatternType = patternType;
            PatternName = patternName;
        }

        /// <summary>
        /// Nothing is drawn, so there are no pattern lines to compute.
        /// </summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
        }

        /// <summary>
        /// The extents of the loop vertices.
        /// </summary>
        public override Extents3d? Bounds
        {
            get
            {
                var extents = new Extents3d();
                foreach (var vertex in loops.SelectMany(loop => loop.Vertices))
                {
                    var point = new Point3d(vertex.X, vertex.Y, 0);
                    extents.AddExtents(new Extents3d(point, point));
                }
                return extents.HasPoints ? extents : (Extents3d?)null;
            }
        }

        public override object Clone()
        {
            var copy = (Hatch)base.Clone();
            copy.loops = loops.ToList();
            return copy;
        }
    }

    public sealed class BlockTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<ObjectId> Ids = new List<ObjectId>();

        public IEnumerator<ObjectId> GetEnumerator() => Ids.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Enumerates the ids of its entities that are not erased.
    /// </summary>
    public sealed class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<ObjectId> Ids = new List<ObjectId>();

        internal BlockTableRecord(string name, bool isLayout)
        {
            Name = name;
            IsLayout = isLayout;
        }

        public string Name { get; }

        public bool IsLayout { get; }

        /// <summary>
        /// Anonymous block names start with '*', as *Model_Space or *U2 do.
        /// </summary>
        public bool IsAnonymous => Name.StartsWith("*");

        public IEnumerator<ObjectId> GetEnumerator() => Ids.Where(id => !Database.Lookup(id).IsErased).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class LinetypeTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<ObjectId> Ids = new List<ObjectId>();

        public IEnumerator<ObjectId> GetEnumerator() => Ids.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class LinetypeTableRecord : DBObject
    {
        internal LinetypeTableRecord(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// The view of a new drawing: looking down the Z axis at the origin, 10 by 10 units.
    /// </summary>
    public sealed class ViewportTableRecord : DBObject
    {
        public double Height { get; } = 10;

        public double Width { get; } = 10;

        public Point2d CenterPoint { get; } = new Point2d(0, 0);

        public Point3d Target { get; } = new Point3d(0, 0, 0);

        public Vector3d ViewDirection { get; } = Vector3d.ZAxis;

        public double ViewTwist { get; } = 0;
    }

    public sealed class DBDictionary : DBObject
    {
        internal readonly Dictionary<string, ObjectId> Entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public ObjectId GetAt(string entryName)
        {
            return Entries.TryGetValue(entryName, out var id) ? id : throw new KeyNotFoundException("eKeyNotFound");
        }
    }

    /// <summary>
    /// A visual style, stored in the drawing's visual style dictionary.
    /// </summary>
    internal sealed class VisualStyle : DBObject
    {
    }

    /// <summary>
    /// Objects opened through a transaction are the database's objects themselves. Ending the
    /// transaction without Commit undoes the erases made in it.
    /// </summary>
    public class Transaction : IDisposable
    {
        internal readonly List<DBObject> Erased = new List<DBObject>();
        private readonly TransactionManager manager;
        private bool ended;

        internal Transaction(TransactionManager manager)
        {
            this.manager = manager;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return Database.Open(id);
        }

        /// <summary>
        /// The erases are handed to the enclosing transaction, which may still undo them.
        /// </summary>
        public void Commit()
        {
            End();
            manager.TopTransaction?.Erased.AddRange(Erased);
        }

        public void Dispose()
        {
            if (ended)
                return;
            End();
            foreach (var obj in Erased)
                obj.IsErased = false;
        }

        private void End()
        {
            ended = true;
            manager.Open.Remove(this);
        }
    }

    public sealed class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager)
            : base(manager)
        {
        }
    }

    public sealed class TransactionManager
    {
        internal readonly List<Transaction> Open = new List<Transaction>();

        internal TransactionManager()
        {
        }

        internal Transaction TopTransaction => Open.LastOrDefault();

        public Transaction StartTransaction()
        {
            return Start(new Transaction(this));
        }

        public OpenCloseTransaction StartOpenCloseTransaction()
        {
            return Start(new OpenCloseTransaction(this));
        }

        private T Start<T>(T transaction) where T : Transaction
        {
            Open.Add(transaction);
            return transaction;
        }
    }

    /// <summary>
    /// An in-memory drawing: a block table with model space, the linetype table with its standard
    /// records, the current viewport and the visual style dictionary.
    /// </summary>
    public sealed class Database
    {
        private static readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private static long lastHandle;
        private readonly BlockTableRecord modelSpace = new BlockTableRecord("*Model_Space", true);

        /// <summary>
        /// Every drawing starts with the default tables, whatever the arguments say.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument) : this()
        {
        }

        internal Database()
        {
            var blocks = new BlockTable();
            BlockTableId = Add(blocks);
            blocks.Ids.Add(Add(modelSpace));

            var linetypes = new LinetypeTable();
            LinetypeTableId = Add(linetypes);
            foreach (var name in new[] { "ByBlock", "ByLayer", "Continuous" })
                linetypes.Ids.Add(Add(new LinetypeTableRecord(name)));

            CurrentViewportTableRecordId = Add(new ViewportTableRecord());

            var visualStyles = new DBDictionary();
            VisualStyleDictionaryId = Add(visualStyles);
            visualStyles.Entries.Add("Flat", Add(new VisualStyle()));
        }

        public TransactionManager TransactionManager { get; } = new TransactionManager();

        public ObjectId BlockTableId { get; }

        public ObjectId LinetypeTableId { get; }

        public ObjectId CurrentViewportTableRecordId { get; }

        public ObjectId VisualStyleDictionaryId { get; }

        /// <summary>
        /// The colour new entities get: ByLayer.
        /// </summary>
        internal int CurrentColorIndex { get; } = 256;

        /// <summary>
        /// The file must exist; its contents are not read, so the drawing keeps the default tables.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare shareMode, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("eFileNotFound", fileName);
        }

        internal ObjectId AppendToModelSpace(Entity entity)
        {
            var id = Add(entity);
            modelSpace.Ids.Add(id);
            return id;
        }

        /// <summary>
        /// A block definition of the block table, holding the entities.
        /// </summary>
        internal BlockTableRecord AddBlock(string name, params Entity[] entities)
        {
            var block = new BlockTableRecord(name, false);
            ((BlockTable)Lookup(BlockTableId)).Ids.Add(Add(block));
            foreach (var entity in entities)
                block.Ids.Add(Add(entity));
            return block;
        }

        /// <summary>
        /// A reference of the block in model space. The native core is told of it, since it lists
        /// the drawing's block references as street furniture for the IFC export.
        /// </summary>
        internal ObjectId InsertBlock(BlockTableRecord block, Point3d position)
        {
            var id = AppendToModelSpace(new BlockReference { Position = position, BlockTableRecord = block.ObjectId });
            IntPtr name = Marshal.StringToBSTR(block.Name);
            gcIfcAddMaf(new IntPtr(id.Handle), name);
            Marshal.FreeBSTR(name);
            return id;
        }

        [DllImport("GcCommon")]
        private static extern void gcIfcAddMaf(IntPtr objId, IntPtr bstrBlockName);

        [DllImport("GcCommon")]
        internal static extern void gcIfcEraseMaf(IntPtr objId);

        internal static DBObject Lookup(ObjectId id)
        {
            return objects.TryGetValue(id.Handle, out var obj) ? obj : null;
        }

        internal static DBObject Open(ObjectId id)
        {
            var obj = Lookup(id) ?? throw new InvalidOperationException(id == ObjectId.Null ? "eNullObjectId" : "eUnknownHandle");
            return obj.IsErased ? throw new InvalidOperationException("eWasErased") : obj;
        }

        internal ObjectId Add(DBObject obj)
        {
            var id = new ObjectId(new IntPtr(++lastHandle));
            obj.ObjectId = id;
            obj.Database = this;
            objects.Add(id.Handle, obj);
            return id;
        }
    }

    /// <summary>
    /// A box given by its corners. The default value holds no points yet, so the first AddExtents
    /// takes the added box as it is.
    /// </summary>
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
            HasPoints = true;
        }

        internal bool HasPoints { get; private set; }

        public Point3d MinPoint { get; private set; }

        public Point3d MaxPoint { get; private set; }

        public void AddExtents(Extents3d extents)
        {
            if (!extents.HasPoints)
                return;
            if (!HasPoints)
            {
                this = extents;
                return;
            }
            MinPoint = new Point3d(Math.Min(MinPoint.X, extents.MinPoint.X), Math.Min(MinPoint.Y, extents.MinPoint.Y), Math.Min(MinPoint.Z, extents.MinPoint.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, extents.MaxPoint.X), Math.Max(MaxPoint.Y, extents.MaxPoint.Y), Math.Max(MaxPoint.Z, extents.MaxPoint.Z));
        }
    }
}
