// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices: an in-memory drawing with the objects,
// transactions and tables the plug-ins call. Not AutoCAD itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public struct Handle
    {
        private readonly long _value;
        public Handle(long value) { _value = value; }
        public long Value { get { return _value; } }
        public override string ToString() { return _value.ToString("X"); }
    }

    public struct ObjectId
    {
        internal readonly DBObject Target;
        internal ObjectId(DBObject target) { Target = target; }
        public static ObjectId Null { get { return new ObjectId(); } }
        public bool IsNull { get { return Target == null; } }
        public Database Database { get { return Target == null ? null : Target.Database; } }
        public bool IsErased { get { return Target != null && Target.IsErased; } }
        public Handle Handle { get { return Target == null ? new Handle() : Target.Handle; } }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Target == b.Target; }
        public static bool operator !=(ObjectId a, ObjectId b) { return a.Target != b.Target; }
        public override bool Equals(object o) { return o is ObjectId && ((ObjectId)o).Target == Target; }
        public override int GetHashCode() { return Target == null ? 0 : Target.GetHashCode(); }
        /// <summary>
        /// Shows the handle in hexadecimal, e.g. (1A), where AutoCAD puts an internal number inside
        /// the parentheses.
        /// </summary>
        public override string ToString() { return "(" + Handle + ")"; }
    }

    public class ObjectIdCollection : List<ObjectId> { }

    public abstract class DBObject : IDisposable
    {
        internal Database Db;
        internal DBObject Owner;
        internal long HandleValue;
        internal DBObject ExtensionDict;
        private bool _erased;

        public ObjectId ObjectId { get { return Db == null ? ObjectId.Null : new ObjectId(this); } }
        public ObjectId OwnerId { get { return Owner == null ? ObjectId.Null : Owner.ObjectId; } }
        public Handle Handle { get { return new Handle(HandleValue); } }
        public Database Database { get { return Db; } }
        public bool IsErased { get { return _erased; } }
        public ObjectId ExtensionDictionary { get { return ExtensionDict == null ? ObjectId.Null : ExtensionDict.ObjectId; } }

        public void CreateExtensionDictionary()
        {
            if (ExtensionDict != null) return;
            if (Db == null) throw new InvalidOperationException("eNoDatabase");
            ExtensionDict = Db.Add(new DBDictionary(), this);
        }

        /// <summary>Extended data is neither held nor written by this stand-in: no application has any.</summary>
        public ResultBuffer GetXDataForApplication(string _applicationName) { return null; }

        /// <summary>
        /// Only sets the flag and does not require the object to be open for write, unlike AutoCAD,
        /// which throws eNotOpenForWrite in that case.
        /// </summary>
        public void Erase() { _erased = true; }
        /// <summary>As AutoCAD: an entity on a locked layer is opened for write only when the open asked to force it.</summary>
        public void UpgradeOpen() { if (!ForcedOpen && IsOnLockedLayer) throw new InvalidOperationException("eOnLockedLayer"); }
        internal bool ForcedOpen;
        internal virtual bool IsOnLockedLayer { get { return false; } }
        public void Close() { }
        /// <summary>
        /// Close and Dispose do nothing here. In AutoCAD, disposing an object closes it, or deletes
        /// it if it was never added to a drawing.
        /// </summary>
        public void Dispose() { }

        /// <summary>Objects that belong to this one and enter the drawing with it.</summary>
        internal virtual IEnumerable<DBObject> SubObjects { get { return Enumerable.Empty<DBObject>(); } }
    }

    public class Database
    {
        private readonly Dictionary<long, DBObject> _objects = new Dictionary<long, DBObject>();
        private long _nextHandle = 1;
        private readonly BlockTable _blockTable;
        private readonly LayerTable _layerTable;
        private readonly TransactionManager _transactionManager;

        /// <summary>
        /// Both arguments are ignored: layer 0, model space and paper space are always made, while
        /// AutoCAD builds an empty database when buildDefaultDrawing is false.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            _transactionManager = new TransactionManager(this);
            _blockTable = Add(new BlockTable(), null);
            _layerTable = Add(new LayerTable(), null);
            _layerTable.Add(new LayerTableRecord { Name = "0" });
            _blockTable.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            _blockTable.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            SummaryInfo = new DatabaseSummaryInfo(new Hashtable());
        }

        public ObjectId BlockTableId { get { return _blockTable.ObjectId; } }
        public ObjectId LayerTableId { get { return _layerTable.ObjectId; } }
        public TransactionManager TransactionManager { get { return _transactionManager; } }
        public DatabaseSummaryInfo SummaryInfo { get; set; }

        /// <summary>
        /// createIfNotFound and identifier are ignored, so an unknown handle always throws; AutoCAD
        /// makes a new id for such a handle when createIfNotFound is true.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            DBObject obj;
            if (!_objects.TryGetValue(objHandle.Value, out obj)) throw new ArgumentException("eUnknownHandle");
            return obj.ObjectId;
        }

        /// <summary>Gives the object this drawing, an owner and a handle (the wanted one, when free).</summary>
        internal T Add<T>(T obj, DBObject owner, long handle = 0) where T : DBObject
        {
            if (obj.Db != null) throw new InvalidOperationException("eAlreadyInDb");
            if (handle == 0 || _objects.ContainsKey(handle))
            {
                while (_objects.ContainsKey(_nextHandle) || Reserved.Contains(_nextHandle)) _nextHandle++;
                handle = _nextHandle;
            }
            obj.Db = this;
            obj.Owner = owner;
            obj.HandleValue = handle;
            _objects.Add(handle, obj);
            foreach (DBObject sub in obj.SubObjects) if (sub.Db == null) Add(sub, obj);
            return obj;
        }

        internal IEnumerable<DBObject> Objects { get { return _objects.Values; } }
        /// <summary>Handles that a drawing file being read gives to objects it has not yet made.</summary>
        internal readonly HashSet<long> Reserved = new HashSet<long>();
    }

    public class TransactionManager
    {
        private readonly Database _db;
        internal readonly List<Transaction> Open = new List<Transaction>();
        internal TransactionManager(Database db) { _db = db; }

        public Transaction StartTransaction()
        {
            Transaction t = new Transaction(this, TopTransaction);
            Open.Add(t);
            return t;
        }

        public Transaction TopTransaction { get { return Open.Count == 0 ? null : Open[Open.Count - 1]; } }
    }

    /// <summary>Objects are changed in place; ending without Commit takes the objects it created out again.</summary>
    public class Transaction : IDisposable
    {
        private readonly TransactionManager _manager;
        private readonly Transaction _outer;
        private readonly List<DBObject> _created = new List<DBObject>();
        private bool _ended;

        internal Transaction(TransactionManager manager, Transaction outer) { _manager = manager; _outer = outer; }

        public DBObject GetObject(ObjectId id, OpenMode mode) { return GetObject(id, mode, false); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return GetObject(id, mode, openErased, false); }
        /// <summary>
        /// Every mode returns the same object, and only ForWrite checks the layer lock. Properties
        /// can also be set on an object opened ForRead, where AutoCAD throws eNotOpenForWrite.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (id.IsNull) throw new ArgumentException("eNullObjectId");
            if (id.IsErased && !openErased) throw new InvalidOperationException("eWasErased");
            id.Target.ForcedOpen = forceOpenOnLockedLayer;
            if (mode == OpenMode.ForWrite) id.Target.UpgradeOpen();
            return id.Target;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) _created.Add(obj);
            else _created.Remove(obj);
        }

        public void Commit()
        {
            if (_outer != null) _outer._created.AddRange(_created);
            _created.Clear();
            End();
        }

        public void Abort()
        {
            foreach (DBObject obj in _created) obj.Erase();
            _created.Clear();
            End();
        }

        private void End()
        {
            _ended = true;
            _manager.Open.Remove(this);
        }

        public void Dispose() { if (!_ended) Abort(); }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public abstract class SymbolTable : DBObject, IEnumerable
    {
        internal readonly List<SymbolTableRecord> Records = new List<SymbolTableRecord>();

        /// <summary>
        /// There is no check for a name already in the table, unlike AutoCAD, which throws
        /// eDuplicateRecordName.
        /// </summary>
        internal ObjectId Add(SymbolTableRecord record)
        {
            Records.Add(record);
            return Db.Add(record, this).ObjectId;
        }

        public ObjectId this[string name]
        {
            get
            {
                SymbolTableRecord r = Find(name);
                if (r == null) throw new ArgumentException("eKeyNotFound: " + name);
                return r.ObjectId;
            }
        }

        internal SymbolTableRecord Find(string name)
        {
            return Records.FirstOrDefault(r => !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator()
        {
            return Records.Where(r => !r.IsErased).Select(r => r.ObjectId).ToList().GetEnumerator();
        }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord
    {
        public bool IsLocked { get; set; }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal readonly List<Entity> Entities = new List<Entity>();

        public bool IsFromExternalReference { get; internal set; }
        public bool IsFromOverlayReference { get; internal set; }
        public bool IsLayout
        {
            get { return Name != null && (Name.Equals(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase)); }
        }
        public bool HasAttributeDefinitions
        {
            get { return Entities.Any(e => !e.IsErased && e is AttributeDefinition); }
        }

        public ObjectId AppendEntity(Entity entity)
        {
            Entities.Add(entity);
            return Db.Add(entity, this).ObjectId;
        }

        /// <summary>
        /// References to this block; unless directOnly, also those of the blocks that hold one of
        /// them, outwards.
        /// </summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            List<BlockReference> found = Db.Objects.OfType<BlockReference>()
                .Where(r => !r.IsErased && r.Block == this && r.Owner is BlockTableRecord).ToList();
            ids.AddRange(found.Select(r => r.ObjectId));
            if (!directOnly)
                foreach (BlockTableRecord holder in found.Select(r => (BlockTableRecord)r.Owner).Where(b => !b.IsLayout).Distinct())
                    foreach (ObjectId outer in holder.GetBlockReferenceIds(false, forceValidity))
                        if (!ids.Contains(outer)) ids.Add(outer);
            return ids;
        }

        public IEnumerator GetEnumerator()
        {
            return Entities.Where(e => !e.IsErased).Select(e => e.ObjectId).ToList().GetEnumerator();
        }
    }

    public abstract class Entity : DBObject
    {
        private string _layer = "0";
        /// <summary>
        /// Any name is accepted, even one that matches no layer in the drawing, unlike AutoCAD,
        /// which throws eKeyNotFound for such a name.
        /// </summary>
        public string Layer { get { return _layer; } set { _layer = value; } }
        internal override bool IsOnLockedLayer
        {
            get
            {
                LayerTableRecord layer = Db == null ? null : ((LayerTable)Db.LayerTableId.Target).Find(_layer) as LayerTableRecord;
                return layer != null && layer.IsLocked;
            }
        }
    }

    public abstract class Curve : Entity { }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
    }

    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; set; }
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public Point3d StartPoint { get { return PointAt(StartAngle); } }
        public Point3d EndPoint { get { return PointAt(EndAngle); } }
        private Point3d PointAt(double angle)
        {
            return Center.Add(new Vector3d(Math.Cos(angle), Math.Sin(angle), 0).MultiplyBy(Radius));
        }
    }

    /// <summary>The lightweight polyline; the drawing file holds only 2D polylines.</summary>
    public class Polyline : Curve { }

    public enum Poly2dType { SimplePoly, FitCurvePoly, QuadSplinePoly, CubicSplinePoly }

    public class Vertex2d : Entity
    {
        public Point3d Position { get; set; }
        public double Bulge { get; set; }
    }

    public class Polyline2d : Curve, IEnumerable
    {
        private readonly List<Vertex2d> _vertices = new List<Vertex2d>();

        /// <summary>
        /// Only the vertices and bulges are kept; the type, elevation, closed flag and widths are
        /// ignored.
        /// </summary>
        public Polyline2d(Poly2dType type, Point3dCollection vertices, double elevation, bool closed,
            double startWidth, double endWidth, DoubleCollection bulges)
        {
            for (int i = 0; i < vertices.Count; i++)
                _vertices.Add(new Vertex2d { Position = vertices[i], Bulge = bulges == null ? 0 : bulges[i] });
        }

        /// <summary>
        /// Sums only the straight distances between neighbouring vertices, so bulges and a closing
        /// segment add nothing; AutoCAD's Length follows the arcs and, for a closed polyline, the
        /// segment from last to first. For vertices (0,0), (3,4) and (3,8) it gives 5 + 4 = 9.
        /// </summary>
        public double Length
        {
            get
            {
                double l = 0;
                for (int i = 1; i < _vertices.Count; i++) l += _vertices[i - 1].Position.DistanceTo(_vertices[i].Position);
                return l;
            }
        }
        internal override IEnumerable<DBObject> SubObjects { get { return _vertices; } }
        public IEnumerator GetEnumerator() { return _vertices.Select(v => v.ObjectId).ToList().GetEnumerator(); }
    }

    public class DBText : Entity
    {
        public string TextString { get; set; }
        public Point3d Position { get; set; }
        public double Height { get; set; }
        public Point3d AlignmentPoint { get; set; }
    }

    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; }
        public string Prompt { get; set; }
    }

    public class AttributeReference : DBText
    {
        public string Tag { get; set; }
    }

    public class AttributeCollection : IEnumerable
    {
        internal readonly List<AttributeReference> Items = new List<AttributeReference>();

        public IEnumerator GetEnumerator() { return Items.Select(a => a.ObjectId).ToList().GetEnumerator(); }
    }

    public class BlockReference : Entity
    {
        internal BlockTableRecord Block;
        private readonly AttributeCollection _attributes;

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            Block = (BlockTableRecord)blockTableRecord.Target;
            _attributes = new AttributeCollection();
        }

        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get { return Block.ObjectId; } }
        public string Name { get { return Block.Name; } }
        public AttributeCollection AttributeCollection { get { return _attributes; } }
        /// <summary>From the block's own coordinates into those of the space that holds the reference.</summary>
        public Matrix3d BlockTransform { get { return Matrix3d.Displacement(Position.GetAsVector()); } }
        /// <summary>
        /// Both transforms are a pure move to Position, whereas AutoCAD also applies the
        /// reference's scale, rotation and normal.
        /// </summary>
        public Matrix3d CompoundObjectTransform { get { return BlockTransform; } }
        internal override IEnumerable<DBObject> SubObjects { get { return _attributes.Items; } }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, DBObject> _entries = new Dictionary<string, DBObject>(StringComparer.OrdinalIgnoreCase);

        public bool Contains(string entryName) { return _entries.ContainsKey(entryName); }
        public ObjectId GetAt(string entryName) { return _entries[entryName].ObjectId; }
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            DBObject old;
            if (_entries.TryGetValue(searchKey, out old)) old.Erase();
            _entries[searchKey] = newValue;
            return Db.Add(newValue, this).ObjectId;
        }
    }

    public enum DxfCode
    {
        Text = 1, XCoordinate = 10, Real = 40, Int16 = 70, Int32 = 90, Int64 = 160, SoftPointerId = 330
    }

    public struct TypedValue
    {
        private readonly short _typeCode;
        private readonly object _value;
        public TypedValue(int typeCode, object value) { _typeCode = (short)typeCode; _value = value; }
        public short TypeCode { get { return _typeCode; } }
        public object Value { get { return _value; } }
    }

    public class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }
        public void Add(TypedValue value) { _values.Add(value); }
        public TypedValue[] AsArray() { return _values.ToArray(); }
        public IEnumerator GetEnumerator() { return _values.GetEnumerator(); }
        public void Dispose() { }
    }

    public class DatabaseSummaryInfo
    {
        internal readonly Hashtable Table;
        internal DatabaseSummaryInfo(Hashtable table) { Table = table; }
        public IDictionaryEnumerator CustomProperties { get { return Table.GetEnumerator(); } }
    }

    public class DatabaseSummaryInfoBuilder
    {
        private readonly Hashtable _table;
        public DatabaseSummaryInfoBuilder(DatabaseSummaryInfo info) { _table = (Hashtable)info.Table.Clone(); }
        public IDictionary CustomPropertyTable { get { return _table; } }
        public DatabaseSummaryInfo ToDatabaseSummaryInfo() { return new DatabaseSummaryInfo((Hashtable)_table.Clone()); }
    }

    public class HostApplicationServices
    {
        private static readonly HostApplicationServices _current = new HostApplicationServices();
        public static HostApplicationServices Current { get { return _current; } }
        public static Database WorkingDatabase { get; set; }

        /// <summary>The key of a plain AutoCAD 2011 (R18.1) under HKCU or HKLM.</summary>
        public string UserRegistryProductRootKey { get { return @"Software\Autodesk\AutoCAD\R18.1\ACAD-9001:409"; } }
    }
}
