// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput: the command line. Prompts are written to the
// output and answered by lines of the input, as the README tells. Not AutoCAD itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK = 5100, None = 5000, Keyword = -5005, Cancel = -5002, Error = -5001, Other = 5028 }

    public class Keyword
    {
        internal Keyword(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; private set; }
    }

    public class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> _items = new List<Keyword>();
        public void Add(string globalName) { _items.Add(new Keyword(globalName)); }
        public string Default { get; set; }
        public int Count { get { return _items.Count; } }
        public Keyword this[int index] { get { return _items[index]; } }
        public IEnumerator<Keyword> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>A whole name in any case, else the one name the answer begins.</summary>
        internal string Match(string answer)
        {
            Keyword k = _items.FirstOrDefault(i => string.Equals(i.GlobalName, answer, StringComparison.OrdinalIgnoreCase));
            if (k != null) return k.GlobalName;
            List<Keyword> starts = _items.Where(i => i.GlobalName.StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToList();
            return starts.Count == 1 ? starts[0].GlobalName : null;
        }
    }

    public abstract class PromptOptions
    {
        private readonly KeywordCollection _keywords = new KeywordCollection();
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get { return _keywords; } }
        public bool AppendKeywordsToMessage { get; set; }
        public bool AllowNone { get; set; }

        internal virtual string Text()
        {
            string text = Message ?? "";
            if (AppendKeywordsToMessage && Keywords.Count > 0)
            {
                text = text.TrimEnd(' ', ':') + " [" + string.Join("/", Keywords.Select(k => k.GlobalName)) + "]";
                if (!string.IsNullOrEmpty(Keywords.Default)) text += " <" + Keywords.Default + ">";
                text += ": ";
            }
            return text;
        }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public string DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        internal override string Text() { return UseDefaultValue ? Message.TrimEnd(' ', ':') + " <" + DefaultValue + ">: " : Message; }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { AllowNegative = true; AllowZero = true; }
        public bool AllowNegative { get; set; }
        public bool AllowZero { get; set; }
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        internal override string Text()
        {
            string text = base.Text();
            return UseDefaultValue ? text.TrimEnd(' ', ':') + " <" + DefaultValue.ToString(CultureInfo.InvariantCulture) + ">: " : text;
        }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<KeyValuePair<Type, bool>> AllowedClasses = new List<KeyValuePair<Type, bool>>();
        internal string RejectMessage;
        public PromptEntityOptions(string message) : base(message) { }
        public void SetRejectMessage(string message) { RejectMessage = message; }
        /// <summary>
        /// No reject message is required here, unlike AutoCAD, where calling AddAllowedClass before
        /// SetRejectMessage throws.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) { AllowedClasses.Add(new KeyValuePair<Type, bool>(type, exactMatch)); }
    }

    public class PromptNestedEntityOptions : PromptOptions
    {
        public PromptNestedEntityOptions(string message) : base(message) { }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string stringResult, double value) : base(status, stringResult) { Value = value; }
        public double Value { get; private set; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string stringResult, ObjectId id, Point3d picked) : base(status, stringResult)
        {
            ObjectId = id; PickedPoint = picked;
        }
        public ObjectId ObjectId { get; private set; }
        public Point3d PickedPoint { get; private set; }
    }

    public class PromptNestedEntityResult : PromptEntityResult
    {
        private readonly ObjectId[] _containers;
        internal PromptNestedEntityResult(PromptStatus status, string stringResult, ObjectId id, ObjectId[] containers, Matrix3d transform)
            : base(status, stringResult, id, new Point3d())
        {
            _containers = containers; Transform = transform;
        }
        /// <summary>The block references that hold the picked object, innermost first.</summary>
        public ObjectId[] GetContainers() { return (ObjectId[])_containers.Clone(); }
        /// <summary>From the picked object's block into world coordinates.</summary>
        public Matrix3d Transform { get; private set; }
    }

    public class Editor
    {
        private readonly TextReader _in;
        private readonly TextWriter _out;
        private readonly Database _db;

        internal Editor(TextReader input, TextWriter output, Database db) { _in = input; _out = output; _db = db; }

        private bool _atLineStart = true;

        internal string ReadCommand() { return _in.ReadLine(); }

        public void WriteMessage(string message) { Write(message); }

        public void DrawVector(Point3d from, Point3d to, int color, bool drawHighlighted)
        {
            Write("\nDrawVector " + from + " " + to + " color " + color + "\n");
        }

        /// <summary>As AutoCAD's command line: a leading line break where a line has just begun is dropped.</summary>
        private void Write(string text)
        {
            if (_atLineStart && text.StartsWith("\n")) text = text.Substring(1);
            if (text.Length == 0) return;
            _out.Write(text);
            _atLineStart = text.EndsWith("\n");
        }

        /// <summary>Writes the prompt on a line of its own, reads one answer and echoes it; null for Esc or the end of input.</summary>
        private string Ask(string prompt)
        {
            if (!_atLineStart) Write("\n");
            Write(prompt);
            string line = _in.ReadLine();
            string answer = line == null || line.Trim() == "*Cancel*" ? null : line.Trim();
            Write((answer ?? "*Cancel*") + "\n");
            return answer;
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text());
                if (answer == null) return new PromptResult(PromptStatus.Cancel, "");
                if (answer == "")
                {
                    if (!string.IsNullOrEmpty(options.Keywords.Default)) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone) return new PromptResult(PromptStatus.None, "");
                    continue;
                }
                string keyword = options.Keywords.Match(answer);
                if (keyword != null) return new PromptResult(PromptStatus.OK, keyword);
                Write("Invalid option keyword.\n");
            }
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            // The whole input line is the answer, spaces included, unlike AutoCAD, where a space
            // ends the string unless AllowSpaces is set.
            string answer = Ask(options.Text());
            if (answer == null) return new PromptResult(PromptStatus.Cancel, "");
            if (answer == "" && options.UseDefaultValue) answer = options.DefaultValue;
            return new PromptResult(PromptStatus.OK, answer);
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text());
                if (answer == null) return new PromptDoubleResult(PromptStatus.Cancel, "", 0);
                if (answer == "")
                {
                    if (options.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, "", options.DefaultValue);
                    if (options.AllowNone) return new PromptDoubleResult(PromptStatus.None, "", 0);
                    continue;
                }
                double value;
                if (double.TryParse(answer, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    if (value < 0 && !options.AllowNegative) Write("Value must be positive.\n");
                    else if (value == 0 && !options.AllowZero) Write("Value must be nonzero.\n");
                    else return new PromptDoubleResult(PromptStatus.OK, "", value);
                    continue;
                }
                string keyword = options.Keywords.Match(answer);
                if (keyword != null) return new PromptDoubleResult(PromptStatus.Keyword, keyword, 0);
                Write("Requires numeric distance or option keyword.\n");
            }
        }

        /// <summary>Answered by a handle and, optionally, the picked point as x,y,z.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text());
                if (answer == null) return new PromptEntityResult(PromptStatus.Cancel, "", ObjectId.Null, new Point3d());
                if (answer == "") return new PromptEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, "", ObjectId.Null, new Point3d());
                string[] parts = answer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Entity picked = Find(parts[0]);
                if (picked == null)
                {
                    string keyword = options.Keywords.Match(answer);
                    if (keyword != null) return new PromptEntityResult(PromptStatus.Keyword, keyword, ObjectId.Null, new Point3d());
                    Write("*Invalid selection*\n");
                    continue;
                }
                if (options.AllowedClasses.Count > 0 && !options.AllowedClasses.Any(c => c.Value ? picked.GetType() == c.Key : c.Key.IsInstanceOfType(picked)))
                {
                    Write((options.RejectMessage ?? "") + "\n");
                    continue;
                }
                // A picked point is given only when the answer carries one. Without it the origin
                // is returned, unlike AutoCAD, where PickedPoint is always the point that was
                // picked.
                Point3d point = parts.Length > 1 ? ParsePoint(parts[1]) : new Point3d();
                return new PromptEntityResult(PromptStatus.OK, "", picked.ObjectId, point);
            }
        }

        /// <summary>
        /// Answered by the picked object's handle and then the handles of the block references that
        /// hold it, innermost first; an attribute reference's own reference is not one of them.
        /// </summary>
        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Text());
                if (answer == null) return new PromptNestedEntityResult(PromptStatus.Cancel, "", ObjectId.Null, new ObjectId[0], Matrix3d.Identity);
                if (answer == "") return new PromptNestedEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, "", ObjectId.Null, new ObjectId[0], Matrix3d.Identity);
                Keyword exact = options.Keywords.FirstOrDefault(k => string.Equals(k.GlobalName, answer, StringComparison.OrdinalIgnoreCase));
                List<Entity> picked = answer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Find).ToList();
                if (exact == null && picked.All(e => e != null) && picked.Skip(1).All(e => e is BlockReference))
                {
                    List<BlockReference> containers = picked.Skip(1).Cast<BlockReference>().ToList();
                    // An attribute belongs to its reference, not to the reference's block: as in
                    // AutoCAD, that reference is no container and gives no transformation.
                    if (picked[0] is AttributeReference && containers.Count > 0 && containers[0] == picked[0].Owner)
                        containers.RemoveAt(0);
                    Matrix3d transform = Matrix3d.Identity;
                    foreach (BlockReference reference in containers) transform = reference.BlockTransform.PostMultiplyBy(transform);
                    return new PromptNestedEntityResult(PromptStatus.OK, "", picked[0].ObjectId, containers.Select(c => c.ObjectId).ToArray(), transform);
                }
                string keyword = options.Keywords.Match(answer);
                if (keyword != null) return new PromptNestedEntityResult(PromptStatus.Keyword, keyword, ObjectId.Null, new ObjectId[0], Matrix3d.Identity);
                Write("*Invalid selection*\n");
            }
        }

        private Entity Find(string handle)
        {
            long value;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return null;
            Entity e = _db.Objects.OfType<Entity>().FirstOrDefault(o => o.HandleValue == value);
            return e == null || e.IsErased ? null : e;
        }

        internal static Point3d ParsePoint(string text)
        {
            double[] c = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(c[0], c[1], c.Length > 2 ? c[2] : 0);
        }
    }
}
