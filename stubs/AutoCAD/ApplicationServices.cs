// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices: the one open document. Not AutoCAD itself.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        internal Document(Database database, Editor editor) { Database = database; Editor = editor; }
        public Database Database { get; private set; }
        public Editor Editor { get; private set; }
    }

    /// <summary>
    /// Holds only the active document, whereas AutoCAD's DocumentCollection also enumerates every
    /// open document.
    /// </summary>
    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }
    }

    public static class Application
    {
        private static readonly DocumentCollection _documents = new DocumentCollection();
        public static DocumentCollection DocumentManager { get { return _documents; } }
    }
}
