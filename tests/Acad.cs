using System.IO;
using System.Reflection;
using AcadStandIn;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs the stand-in host as acad.exe does, on a drawing and answers given as text.</summary>
    static class Acad
    {
        public static Database Db { get { return HostApplicationServices.WorkingDatabase; } }

        /// <summary>Opens the drawing with the answers on its command line and loads the plug-ins.</summary>
        public static Document Open(string drawing, string input, StringWriter output, params Assembly[] plugins)
        {
            Document doc = Host.Open(new StringReader(drawing), new StringReader(input), output);
            foreach (Assembly plugin in plugins) Host.NetLoad(plugin);
            return doc;
        }

        /// <summary>Runs the commands and answers of the input; gives what the command line printed.</summary>
        public static string Run(string drawing, string input, params Assembly[] plugins)
        {
            StringWriter output = new StringWriter();
            Open(drawing, input, output, plugins);
            Host.Run();
            return output.ToString();
        }

        /// <summary>The objects of a space (model space unless named), through a transaction as a plug-in reads them.</summary>
        public static System.Collections.Generic.List<Entity> ModelSpace(string _Space = BlockTableRecord.ModelSpace)
        {
            var list = new System.Collections.Generic.List<Entity>();
            using (Transaction t = Db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)t.GetObject(Db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId id in (BlockTableRecord)t.GetObject(bt[_Space], OpenMode.ForRead))
                    list.Add((Entity)t.GetObject(id, OpenMode.ForRead));
            }
            return list;
        }

        public static string Drawing()
        {
            StringWriter w = new StringWriter();
            DrawingFile.Write(Db, w);
            return w.ToString();
        }

        public static T Get<T>(string handle) where T : DBObject
        {
            ObjectId id = Db.GetObjectId(false, new Handle(System.Convert.ToInt64(handle, 16)), 0);
            using (Transaction t = Db.TransactionManager.StartTransaction())
                return (T)t.GetObject(id, OpenMode.ForRead);
        }
    }
}
