/*
 * AutoCAD commands for building a track axis and for testing the angle between lines. Each command
 * first calls _myInit, which stores the working database, a new transaction, the active document
 * and its editor in static fields shared by every command, and then works inside that transaction.
 * The two construction commands pass the editor and database to clGleisachse, either directly or
 * with the vertices of a picked 2D polyline, and then commit. The test command only reads lines
 * and prints angles.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using DwgHelper;
using DALNEVAN.GleisachseObject;
using DALNEVAN.Klothoiden;
using DALNEVAN.Helper;

namespace DALNEVAN
{
    public class DALNEVAN
    {
        private string _AcadVersion = "2011";
        /// <summary>
        /// Static, so all instances and commands share one set, and each command call overwrites it
        /// through _myInit.
        /// </summary>
        protected static Database _db = null;
        protected static Document _doc = null;
        protected static Editor _ed = null;
        protected static Transaction _tr;
        /// <summary>
        /// Initiale Prüfungen
        /// </summary>
        protected void _myInit()
        {
            _db = HostApplicationServices.WorkingDatabase;
            // The transaction is started here and disposed by each command's using block, so
            // _myInit must run once per command before _tr is used.
            _tr = _db.TransactionManager.StartTransaction();
            _doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            _ed = _doc.Editor;
        }


        [CommandMethod("XXX")]
        public void TKGKTEST()
        {
            _myInit();
            Point3d P1;
            Point3d P2;
            Point3d U1;
            Point3d U2;
            Point3d _Start1 = new Point3d(0, 0, 0);
            Point3d _Ende1 = new Point3d(0, 0, 0);
            ObjectId _ObjID1 = ObjectId.Null;
            ObjectId _ObjID2 = ObjectId.Null;
            Point3d _S; // Schnittpunkt
            using (_tr)
            {
                PromptEntityOptions _ent = new PromptEntityOptions("Linie wählen: ");
                _ent.SetRejectMessage("Keine Linie gewähle: ");
                _ent.AddAllowedClass(typeof(Line), true);

                PromptEntityResult _promptEntityResult = _ed.GetEntity(_ent);
                if (_promptEntityResult.Status == PromptStatus.OK)
                {
                    _ObjID1 = _promptEntityResult.ObjectId;
                    Line _LineObject = (Line)_tr.GetObject(_ObjID1, OpenMode.ForRead);
                    _Start1 = _LineObject.StartPoint;
                    _Ende1 = _LineObject.EndPoint;
                }
                // Repeats until a pick is cancelled or fails; if the first pick was not OK, the
                // loop never runs.
                while (_promptEntityResult.Status == (PromptStatus.OK))
                {
                    _promptEntityResult = _ed.GetEntity(_ent);
                    if (_promptEntityResult.Status == (PromptStatus.OK))
                    {
                        _ObjID2 = _promptEntityResult.ObjectId;
                        Point3d _A;
                        Point3d _B;
                        _S = new Point3d(0, 0, 0);

                        Line _LineObject = (Line)_tr.GetObject(_ObjID2, OpenMode.ForRead);
                        _A = _LineObject.StartPoint;
                        _B = _LineObject.EndPoint;

                        // Both lines become unit direction vectors at the common origin _S, so
                        // only orientation counts, not position or length; e.g. a line from (2,3)
                        // to (12,3) gives U2 = (1,0,0).
                        U1 = _S;
                        U2 = _S.Add(_Start1.GetVectorTo(_Ende1).GetNormal());

                        P1 = _S;
                        P2 = _S.Add(_A.GetVectorTo(_B).GetNormal());

                        // The angle is computed with the arguments in both orders and converted
                        // with Mathe.Rad2Deg before it is printed.
                        double _w1 = Mathe.Winkel2Geraden(U1, U2, P1, P2) * Mathe.Rad2Deg;
                        double _w2 = Mathe.Winkel2Geraden(P1, P2, U1, U2) * Mathe.Rad2Deg;

                        _ed.WriteMessage("\nw1: " + _w1.ToString());
                        _ed.WriteMessage("\nw2: " + _w2.ToString());
                    }
                }
            }

            _tr.Dispose();

        }
        /// <summary>
        /// TK-Geometrie erzeugen
        /// </summary>
        [CommandMethod("TK-GleiskonstruktionDirekt")]
        public void TK_GleiskonstruktionDirekt()
        {
            _myInit();
            using (_tr)
            {
                // clGleisachse's constructor does all the work with the editor and database; the
                // instance itself is not kept.
                new clGleisachse(_ed, _db);
                _tr.Commit();
            }
        }
        /// <summary>
        /// Gleisachse aus einem Tangentenpolygon erzeugen
        /// </summary>
        [CommandMethod("TK-Gleiskonstruktion")]
        public void TK_Gleiskonstruktion()
        {
            _myInit();
            using (_tr)
            {
                ObjectId _PolyId = BenutzerAbfragen.SelectPolyline(_ed, "Tangentenpolygon wählen: ");
                // Returning here leaves the using block without Commit, so the transaction is
                // disposed uncommitted.
                if (_PolyId == ObjectId.Null) return;
                Polyline2d _pl = (Polyline2d)_tr.GetObject(_PolyId, OpenMode.ForRead);
                new clGleisachse(subPolyLine.GetVerticies(_pl), true, _ed, _db);
                _tr.Commit();
            }
        }

    }
}
