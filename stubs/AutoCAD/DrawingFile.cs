// Stand-in for AutoCAD's drawing files: a plain text drawing, one object a line, read into and
// written from the stand-in's Database by the objects' own property names. Not AutoCAD itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace AcadStandIn
{
    /// <summary>
    /// A line is "Type; Name=Value; ...". Layer and Block lines make those records; the entities
    /// after a Block line belong to that block (model space before any), and the attribute
    /// references after a block reference belong to it. A Handle is kept where it is free.
    /// </summary>
    public static class DrawingFile
    {
        private static readonly Dictionary<Type, string[]> _written = new Dictionary<Type, string[]>
        {
            { typeof(LayerTableRecord), new[] { "Name", "IsLocked" } },
            { typeof(BlockTableRecord), new[] { "Name", "IsFromExternalReference", "IsFromOverlayReference" } },
            { typeof(Line), new[] { "Layer", "StartPoint", "EndPoint" } },
            { typeof(Arc), new[] { "Layer", "Center", "Radius", "StartAngle", "EndAngle" } },
            { typeof(Polyline2d), new[] { "Layer", "Vertices" } },
            { typeof(DBText), new[] { "Layer", "TextString", "Position", "Height" } },
            { typeof(AttributeDefinition), new[] { "Layer", "Tag", "Prompt", "TextString", "Position", "Height" } },
            { typeof(BlockReference), new[] { "Layer", "Name", "Position" } },
            { typeof(AttributeReference), new[] { "Layer", "Tag", "TextString", "Position", "Height" } },
        };
        private static readonly Dictionary<string, Type> _types = _written.Keys.ToDictionary(
            t => t == typeof(LayerTableRecord) ? "Layer" : t == typeof(BlockTableRecord) ? "Block" : t.Name, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The drawing is read from text lines, unlike AutoCAD, where a Database loads a DWG file
        /// through ReadDwgFile. Handles given in the text are reserved first and then kept for the
        /// objects made, rather than being handed out by the database.
        /// </summary>
        public static Database Read(TextReader reader)
        {
            Database db = new Database(true, false);
            var records = new List<KeyValuePair<Type, Dictionary<string, string>>>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split(';');
                if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
                Type type;
                if (!_types.TryGetValue(parts[0].Trim(), out type)) throw new FormatException("Unknown object: " + line);
                var values = parts.Skip(1).Where(p => p.Contains("=")).ToDictionary(
                    p => p.Substring(0, p.IndexOf('=')).Trim(), p => p.Substring(p.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
                records.Add(new KeyValuePair<Type, Dictionary<string, string>>(type, values));
            }
            foreach (var r in records.Where(r => r.Value.ContainsKey("Handle")))
                db.Reserved.Add(Handle(r.Value));

            BlockTable blocks = (BlockTable)db.BlockTableId.Target;
            LayerTable layers = (LayerTable)db.LayerTableId.Target;
            foreach (var r in records.Where(r => r.Key == typeof(LayerTableRecord) || r.Key == typeof(BlockTableRecord)))
            {
                SymbolTable table = r.Key == typeof(LayerTableRecord) ? (SymbolTable)layers : blocks;
                SymbolTableRecord record = table.Find(r.Value["Name"]);
                if (record == null)
                {
                    record = (SymbolTableRecord)Activator.CreateInstance(r.Key);
                    record.Name = r.Value["Name"];
                    table.Records.Add(record);
                    db.Add(record, table, Handle(r.Value));
                }
                Assign(record, r.Value);
            }

            BlockTableRecord owner = (BlockTableRecord)blocks.Find(BlockTableRecord.ModelSpace);
            BlockReference lastReference = null;
            foreach (var r in records)
            {
                Entity entity;
                if (r.Key == typeof(BlockTableRecord)) { owner = (BlockTableRecord)blocks.Find(r.Value["Name"]); continue; }
                if (r.Key == typeof(LayerTableRecord)) continue;
                if (r.Key == typeof(Polyline2d))
                {
                    Point3dCollection points = new Point3dCollection();
                    points.AddRange(r.Value["Vertices"].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Editor.ParsePoint));
                    entity = new Polyline2d(Poly2dType.SimplePoly, points, 0, false, 0, 0, null);
                }
                else if (r.Key == typeof(BlockReference))
                    entity = lastReference = new BlockReference(new Point3d(), blocks[r.Value["Name"]]);
                else
                    entity = (Entity)Activator.CreateInstance(r.Key);
                Assign(entity, r.Value);
                if (r.Key == typeof(AttributeReference))
                {
                    lastReference.AttributeCollection.Items.Add((AttributeReference)entity);
                    db.Add(entity, lastReference, Handle(r.Value));
                }
                else
                {
                    owner.Entities.Add(entity);
                    db.Add(entity, owner, Handle(r.Value));
                }
            }
            db.Reserved.Clear();
            return db;
        }

        /// <summary>
        /// Only the types listed in _written, and only their listed properties, are written. Every
        /// other object and property is dropped, unlike a DWG save in AutoCAD, which keeps every
        /// object in the database.
        /// </summary>
        public static void Write(Database db, TextWriter writer)
        {
            foreach (ObjectId id in (LayerTable)db.LayerTableId.Target) WriteLine(id.Target, writer);
            foreach (ObjectId id in (BlockTable)db.BlockTableId.Target)
            {
                BlockTableRecord block = (BlockTableRecord)id.Target;
                WriteLine(block, writer);
                foreach (ObjectId entity in block)
                {
                    if (!_written.ContainsKey(entity.Target.GetType())) continue;
                    WriteLine(entity.Target, writer);
                    BlockReference reference = entity.Target as BlockReference;
                    if (reference != null)
                        foreach (AttributeReference attribute in reference.AttributeCollection.Items.Where(a => !a.IsErased))
                            WriteLine(attribute, writer);
                }
            }
        }

        private static long Handle(Dictionary<string, string> values)
        {
            string handle;
            return values.TryGetValue("Handle", out handle) ? long.Parse(handle, NumberStyles.HexNumber) : 0;
        }

        private static void Assign(DBObject obj, Dictionary<string, string> values)
        {
            foreach (var v in values)
            {
                var property = obj.GetType().GetProperty(v.Key);
                if (property == null || property.GetSetMethod(true) == null) continue;
                Type t = property.PropertyType;
                object value = t == typeof(Point3d) ? Editor.ParsePoint(v.Value)
                    : t == typeof(string) ? v.Value
                    : Convert.ChangeType(v.Value, t, CultureInfo.InvariantCulture);
                property.SetValue(obj, value, null);
            }
        }

        private static void WriteLine(DBObject obj, TextWriter writer)
        {
            string type = _types.First(t => t.Value == obj.GetType()).Key;
            List<string> fields = new List<string> { type, "Handle=" + obj.Handle };
            foreach (string name in _written[obj.GetType()])
            {
                object value = name == "Vertices"
                    ? string.Join(" ", ((Polyline2d)obj).Cast<ObjectId>().Select(v => Format(((Vertex2d)v.Target).Position)))
                    : obj.GetType().GetProperty(name).GetValue(obj, null);
                fields.Add(name + "=" + (value is Point3d ? Format((Point3d)value) : Convert.ToString(value, CultureInfo.InvariantCulture)));
            }
            writer.WriteLine(string.Join("; ", fields));
        }

        private static string Format(Point3d p)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", p.X, p.Y, p.Z);
        }
    }
}
