/*
 * Console demo: opens the drawing file named by the first argument through AcadStandIn.Host,
 * writing prompts to standard output and reading answers from standard input. It then calls
 * DwgHelper functions in a fixed order and prints each result. The order matters because the
 * polyline picked at the second prompt is reused in the Xrecord and handle steps, and the answers
 * on standard input must come in the order of the prompts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DwgHelper;

namespace DwgHelperBeispiel
{
    /// <summary>
    /// Öffnet die Zeichnung der Befehlszeile im AutoCAD-Ersatz und ruft aus jeder Gruppe von
    /// DwgHelper ein, zwei Funktionen auf; die Antworten auf die Abfragen kommen von der Standardeingabe.
    /// </summary>
    static class Programm
    {
        static void Main(string[] _args)
        {
            Editor _ed;
            // Without an argument, _args[0] throws IndexOutOfRangeException. The reader is
            // disposed as soon as Open returns.
            using (TextReader _dwg = File.OpenText(_args[0]))
                _ed = AcadStandIn.Host.Open(_dwg, Console.In, Console.Out).Editor;
            Database _db = HostApplicationServices.WorkingDatabase;

            // Abfragen
            double _Zahl = BenutzerAbfragen.GetReal(_ed, "\nZahl: ", false, false, 2.5);
            Console.WriteLine("GetReal: " + _Zahl);
            ObjectId _PolyId = BenutzerAbfragen.SelectPolyline(_ed, "\nPolylinie wählen: ");
            Console.WriteLine("SelectPolyline: " + _PolyId);
            Matrix3d _Matrix;
            List<ObjectId> _Container;
            ObjectId _BlockRefId;
            BenutzerAbfragen.SelectNestedBlockReference("\nBlockreferenz wählen: ", "", true, out _Matrix, out _Container, out _BlockRefId, _ed);
            // Transforming the origin by the matrix yields its displacement part: a matrix that
            // moves by (10,5,0) prints (10,5,0).
            Console.WriteLine("SelectNestedBlockReference: " + _BlockRefId + ", Verschiebung " + new Point3d().TransformBy(_Matrix));

            // Benutzerdefinierte Eigenschaften
            DrawingProperties.SetCostumProperties(_db, "Projekt/Nr", "4711", false);
            DrawingProperties.SetCostumProperties(_db, "Bearbeiter", "Muster", false);
            // The loop prints every custom property of the drawing, not only the two just set.
            foreach (DictionaryEntry _Eintrag in DrawingProperties.GetCostumProperties(_db))
                Console.WriteLine("Eigenschaft " + _Eintrag.Key + " = " + _Eintrag.Value);

            // Xrecords und Handles
            XDictionary.AppendXDictAt(_PolyId, "BEISPIEL", new object[] { "Text", 1.5, 42, (short)7, new Point3d(1, 2, 3) });
            foreach (TypedValue _Wert in XDictionary.GetXdata(_PolyId, "BEISPIEL"))
                Console.WriteLine("Xrecord " + _Wert.TypeCode + ": " + _Wert.Value);
            // The handle is turned into an ObjectId and back again, so the printed line shows
            // whether both conversions agree.
            string _Handle = XDictionary.ObjectID2Handle(_PolyId);
            ObjectId _Id = XDictionary.Handle2ObjectID(_Handle);
            Console.WriteLine("Handle " + _Handle + " -> ObjectId " + _Id + " -> Handle " + XDictionary.ObjectID2Handle(_Id));

            // Zeichnung abfragen
            List<ObjectId> _Xrefs;
            // Operands are evaluated left to right, so HasXrefs has filled _Xrefs before its Count
            // is read.
            Console.WriteLine("HasXrefs: " + AcHelper.HasXrefs(_db, out _Xrefs) + " (" + _Xrefs.Count + ")");
            List<ObjectId> _Linien = AcHelper.GetAllNestedBySameType(_db, typeof(Line));
            Console.WriteLine("Linien: " + string.Join(" ", _Linien));

            // Winkel und Schnittpunkt der ersten beiden Linien, Eigenschaften der ersten
            if (_Linien.Count >= 2)
            {
                // The transaction only reads and is never committed; it ends when it is disposed.
                using (Transaction _tr = _db.TransactionManager.StartTransaction())
                {
                    Line _l1 = (Line)_tr.GetObject(_Linien[0], OpenMode.ForRead);
                    Line _l2 = (Line)_tr.GetObject(_Linien[1], OpenMode.ForRead);
                    Console.WriteLine("Winkel: " + Mathe.RadInGrad(Mathe.Winkel2Geraden(_l1.StartPoint, _l1.EndPoint, _l2.StartPoint, _l2.EndPoint)));
                    Console.WriteLine("Schnittpunkt: " + Mathe.Inters(_l1.StartPoint, _l1.EndPoint, _l2.StartPoint, _l2.EndPoint));
                    ObjectEigenschaften _Eigenschaften = new ObjectEigenschaften(typeof(Line));
                    Console.WriteLine("Layer der ersten Linie: " + _Eigenschaften.GetValue("layer", _l1));
                    Console.WriteLine("Lesbare Eigenschaften einer Linie: " + ObjectHelper.GetObjectProperties(typeof(Line), true, true).Count);
                }
            }
        }
    }
}
