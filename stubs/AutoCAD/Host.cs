// Stand-in for AutoCAD's application window and command line (acad.exe): opens a drawing file,
// loads plug-ins as NETLOAD does, runs the commands typed on standard input and prints the drawing
// at the end. Not AutoCAD itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace AcadStandIn
{
    public static class Host
    {
        private static readonly Dictionary<string, MethodInfo> _commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, object> _commandObjects = new Dictionary<Type, object>();

        /// <summary>mono acad.exe [drawing] Plugin.dll...</summary>
        public static int Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new AssemblyName(e.Name).Name == typeof(Host).Assembly.GetName().Name ? typeof(Host).Assembly : null;
            string drawing = args.FirstOrDefault(a => !a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase));
            using (TextReader file = drawing == null ? (TextReader)new StringReader("") : File.OpenText(drawing))
                Open(file, Console.In, Console.Out);
            foreach (string plugin in args.Where(a => a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)))
                NetLoad(Assembly.LoadFrom(plugin));
            Run();
            while (PaletteSet.All.Any(p => p.Visible))
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
            Console.Out.WriteLine();
            DrawingFile.Write(HostApplicationServices.WorkingDatabase, Console.Out);
            return 0;
        }

        /// <summary>Reads the drawing and makes it the active document, with its command line on the given streams.</summary>
        public static Document Open(TextReader drawing, TextReader input, TextWriter output)
        {
            Database db = DrawingFile.Read(drawing);
            Document doc = new Document(db, new Editor(input, output, db));
            HostApplicationServices.WorkingDatabase = db;
            Application.DocumentManager.MdiActiveDocument = doc;
            _commandObjects.Clear();
            return doc;
        }

        /// <summary>Registers the assembly's commands and starts its extension application.</summary>
        public static void NetLoad(Assembly plugin)
        {
            List<Type> types = plugin.GetCustomAttributes(typeof(CommandClassAttribute), false)
                .Cast<CommandClassAttribute>().Select(c => c.Type).ToList();
            if (types.Count == 0) types = plugin.GetExportedTypes().ToList();
            foreach (MethodInfo method in types.SelectMany(t => t.GetMethods()))
                foreach (CommandMethodAttribute command in method.GetCustomAttributes(typeof(CommandMethodAttribute), true))
                    _commands[command.GlobalName] = method;
            Type start = plugin.GetExportedTypes().FirstOrDefault(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            if (start != null) ((IExtensionApplication)Activator.CreateInstance(start)).Initialize();
        }

        /// <summary>Runs the commands typed on the active document's command line until its input ends.</summary>
        public static void Run()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            string line;
            while ((line = ed.ReadCommand()) != null)
            {
                if (line.Trim() == "") continue;
                Command(line.Trim());
                if (PaletteSet.All.Count > 0) System.Windows.Forms.Application.DoEvents();
            }
        }

        public static void Command(string name)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ed.WriteMessage("\nCommand: " + name + "\n");
            MethodInfo method;
            if (!_commands.TryGetValue(name, out method))
            {
                ed.WriteMessage("Unknown command \"" + name.ToUpperInvariant() + "\".\n");
                return;
            }
            try
            {
                object target = null;
                if (!method.IsStatic && !_commandObjects.TryGetValue(method.DeclaringType, out target))
                    _commandObjects[method.DeclaringType] = target = Activator.CreateInstance(method.DeclaringType);
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // A command that throws is reported as one line on the command line and the loop
                // reads the next command. AutoCAD shows such an unhandled exception in an error
                // dialog instead.
                ed.WriteMessage("\nException in command " + name + ": " + e.InnerException + "\n");
            }
        }
    }
}
