/*
 * Builds a compound curve over four tangent-polygon points from two Verbundkurve objects, one for
 * the corner at p2 and one for the corner at p3. It moves their tangent points along the tangents
 * by offsets derived from the corner angles and tangent lengths. It then adds two tangent lines to
 * model space and calculates and draws both curves. It uses the caller's top transaction, so it
 * must be constructed while a transaction is open.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using DwgHelper;
using Autodesk.AutoCAD.Runtime;

namespace DALNEVAN.GleisachseObject
{
    class Korbbogen
    {
        private const double PI = Math.PI;
        private const double PI2 = PI * 2;
        private const double PI12 = PI / 2;
        private const double PI32 = PI * 3 / 2;

        /// <summary>
        /// Static fields, set again by every constructor call and shared by all instances.
        /// </summary>
        private static Database _db;
        private static Transaction _tr;
        private static Editor _ed;

        public Korbbogen(Editor _e, Database _d, Point3d _p1, Point3d _p2, Point3d _p3, Point3d _p4)
        {
            _db = _d;
            _tr = _db.TransactionManager.TopTransaction;
            _ed = _e;
            Create(_p1, _p2, _p3, _p4);
        }

        private void Create(Point3d _p1, Point3d _p2, Point3d _p3, Point3d _p4)
        {
            Verbundkurve vk1 = new Verbundkurve(_ed,_db, _p1, _p2, _p3, true);
            // A cancelled prompt leaves the curve without transitions: nothing is built.
            if (vk1.NachbogenKlothoide == null) return;
            Verbundkurve vk2 = new Verbundkurve(_ed,_db, _p2, _p3, _p4, true);
            if (vk2.NachbogenKlothoide == null) return;

            // Worked offsets: with _w21 = 30°, _distkk = 100 and _TanLängen = 40, _b = 50, _bv =
            // 20 and _bo = 30, so _a ≈ 51.96; with _w32 = 20°, _s1 ≈ 87.7 and _s2 ≈ 134.4.
            double _w21 = PI - vk1.TanW;
            
            double _w32 = vk2.TanW - _w21;

            double _TanLängen = vk1.TG2+vk2.TG1;
            double _distkk = _p3.DistanceTo(_p2);
            double _b = Math.Sin(_w21) * _distkk;
            double _bv = Math.Sin(_w21) * _TanLängen;
            double _bo = _b - _bv;

            double _a = _bo / Math.Tan(_w21);
            double _s1 = _bo / Math.Sin(_w32);
            double _s2 = _s1 * Math.Cos(_w32) + _a;

            // _stop12 points from p1 toward p2 with length _s2, and _stop23 points from p4 toward
            // p3 with length _s1.
            Vector3d _start12 = _p2.GetVectorTo(_p1);
            _start12 = _start12.GetNormal();
            _start12 = _start12.MultiplyBy(_s2);
            Vector3d _stop12 = _start12.Negate();

            Vector3d _start23 = _p4.GetVectorTo(_p3);
            _start23 = _start23.GetNormal();
            Vector3d _stop23 = _start23.MultiplyBy(_s1);

            // Both curves' points on the shared tangent p2–p3 get the same shifts, so the two
            // curves stay joined on that tangent.
            vk1.TangentenPunkt_2 = vk1.TangentenPunkt_2.Add(_stop12);
            vk1.TangentenPunkt_3 = vk1.TangentenPunkt_3.Add(_stop23);
            vk2.TangentenPunkt_1 = vk2.TangentenPunkt_1.Add(_stop12);
            vk2.TangentenPunkt_2 = vk2.TangentenPunkt_2.Add(_stop23);

            BlockTable _bt = (BlockTable)_tr.GetObject(_db.BlockTableId, OpenMode.ForRead);
            BlockTableRecord _modelSpace = (BlockTableRecord)_tr.GetObject(_bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            Line _Tg2 = new Line(vk1.TangentenPunkt_2, vk1.TangentenPunkt_3);
            Line _Tg1 = new Line(vk1.TangentenPunkt_1, vk1.TangentenPunkt_2);

            _modelSpace.AppendEntity(_Tg2);
            // Registering each new line with the transaction lets the caller's commit keep it.
            _tr.AddNewlyCreatedDBObject(_Tg2, true);
            _modelSpace.AppendEntity(_Tg1);
            _tr.AddNewlyCreatedDBObject(_Tg1, true);

            // Calculation runs only after the tangent points have been moved, so both curves use
            // the shifted points.
            vk1.CalculateVerbundKurve();
            vk1.DrawVerbundkurve();
            vk2.CalculateVerbundKurve();
            vk2.DrawVerbundkurve();

        }



    }
}
