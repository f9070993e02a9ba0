/*
 * Builds a reverse curve over two consecutive corners p2 and p3 from two compound curves sharing
 * the leg p2–p3. Both are first set up in calculation-only mode, each prompting for its own
 * parameters. A parallelogram construction then gives offsets by which the shared leg is shifted
 * along the outer legs. Each curve is then recalculated from its moved points and drawn. Database,
 * transaction and editor are static and shared by all instances.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace DALNEVAN.GleisachseObject
{
    class Wendeklothoide
    {

        #region winkelconstanten
        private const double PI = System.Math.PI;
        private const double PI2 = PI * 2;
        private const double PI12 = PI / 2;
        private const double PI32 = PI * 3 / 2;
        #endregion

        static Autodesk.AutoCAD.DatabaseServices.Database _db;
        static Autodesk.AutoCAD.DatabaseServices.Transaction _tr;
        static Autodesk.AutoCAD.EditorInput.Editor _ed;

        public Wendeklothoide(Autodesk.AutoCAD.EditorInput.Editor _e,
            Autodesk.AutoCAD.DatabaseServices.Database _d,
            Point3d _p1,
            Point3d _p2,
            Point3d _p3,
            Point3d _p4)
        {
            _db = _d;
            _tr = _db.TransactionManager.TopTransaction;
            _ed = _e;

            Create(_p1, _p2, _p3, _p4);
        }

        private void Create(Point3d _p1, Point3d _p2, Point3d _p3, Point3d _p4)
        {
            Verbundkurve _vbk1, _vbk2;

            // _vbk1 bends at p2 and _vbk2 at p3; the leg p2–p3 belongs to both.
            _vbk1 = new Verbundkurve(_ed, _db, _p1, _p2, _p3, true);
            // A cancelled prompt leaves the curve without transitions: nothing is built.
            if (_vbk1.NachbogenKlothoide == null) return;
            _vbk2 = new Verbundkurve(_ed, _db, _p2, _p3, _p4, true);
            if (_vbk2.NachbogenKlothoide == null) return;

            Double _dTanW1, _dTanW2, _dTangLength00;

            // Parallelelogram wird aufgebaut Abstand a wird errechnet


            _dTanW1 = (PI - _vbk1.TanW);
            // _dTanW1 is PI minus the first curve's leg angle, and _dTanW2 the difference of both
            // curves' leg angles.
            _dTanW2 = (_vbk2.TanW - _vbk1.TanW);
            _dTangLength00 = _p2.DistanceTo(_p3);//Länge zwischen den Tangenscchnittpunkten

            Double _dTG1_TG2_Len = _vbk1.TG2 + _vbk2.TG1;//Länger der Tangenten 1 und 2 Zusammen.

            // Heights of the corner distance and of the combined tangent lengths at angle _dTanW1;
            // their difference sets both shifts.
            Double _fa = Math.Sin(_dTanW1) * _dTangLength00;
            Double _fb = Math.Sin(_dTanW1) * _dTG1_TG2_Len;

            Double _dDiffTangenteLaenge = _fa - _fb;


            Double _BC = _dDiffTangenteLaenge / Math.Tan(_dTanW1);
            Double _AD = _dDiffTangenteLaenge / Math.Sin(_dTanW2);
            Double _BA = (_AD * Math.Cos(_dTanW2)) - (_BC);

            // _v2 runs from p2 toward p1 with length _BA; _v21 runs from p4 toward p3 with length
            // _AD.
            Vector3d _v1 = _p2.GetVectorTo(_p1);
            _v1 = _v1.GetNormal();
            Vector3d _v2 = _v1.MultiplyBy(_BA);


            Vector3d _V12 = _p4.GetVectorTo(_p3);
            _V12 = _V12.GetNormal();
            Vector3d _v21 = _V12.MultiplyBy(_AD);

            // Matching points of both curves move by the same vectors, so they still share one
            // leg; CalculateVerbundKurve then recomputes tangent lengths from the moved points.
            _vbk1.TangentenPunkt_2 += _v2;
            _vbk1.TangentenPunkt_3 += _v21;
            _vbk2.TangentenPunkt_1 += _v2;
            _vbk2.TangentenPunkt_2 += _v21;
            _vbk1.CalculateVerbundKurve();
            _vbk1.DrawVerbundkurve();
            _vbk2.CalculateVerbundKurve();
            _vbk2.DrawVerbundkurve();


        }
    }
}
