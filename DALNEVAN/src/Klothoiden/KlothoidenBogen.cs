/*
 * Holds the circular arc between two transitions and adds it to model space. The constructor
 * stores radius, centre and end points and takes the start and end angles from
 * KonstruktionHelper.CalcBogenWinkel. Draw builds an AutoCAD Arc from centre, radius and those
 * stored angles inside its own transaction. Setting the centre or end points later leaves the
 * angles unchanged.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using DALNEVAN.GleisachseObject;

namespace DALNEVAN.Klothoiden
{
    public class KlothoidenBogen
    {

        private Double _Radius;

        private Point3d _CenterPunkt;

        private Point3d _StartPunkt;

        private Point3d _Endpunkt;

        private Double _StartWinkel;

        private Double _EndWinkel;

        public double Radius
        {
            get { return _Radius; }
            set { _Radius = value; }
        }

        public Point3d CenterPunkt
        {
            get { return _CenterPunkt; }
            set { _CenterPunkt = value; }
        }

        public Point3d StartPunkt
        {
            get { return _StartPunkt; }
            set { _StartPunkt = value; }
        }

        public Point3d Endpunkt
        {
            get { return _Endpunkt; }
            set { _Endpunkt = value; }
        }

        public double StartWinkel
        {
            get { return _StartWinkel; }
            set { _StartWinkel = value; }
        }

        public double EndWinkel
        {
            get { return _EndWinkel; }
            set { _EndWinkel = value; }
        }

        public KlothoidenBogen(Double _R,//Radius
            Point3d _Center,//Center
            Point3d _StartP,//Anfangspunkt
            Point3d _EndP)//Endpunkt
        {
            _Radius = _R;
            _CenterPunkt = _Center;
            _StartPunkt = _StartP;
            _Endpunkt = _EndP;

            // The first list item is used as start angle and the second as end angle.
            System.Collections.Generic.List<Double> _wl =
                KonstruktionHelper.CalcBogenWinkel(
                 _Radius, _CenterPunkt, _StartPunkt, _Endpunkt);
            _StartWinkel = _wl[0];
            _EndWinkel = _wl[1];
        }


        public ObjectId Draw(Autodesk.AutoCAD.DatabaseServices.Database _db)
        {
            // An AutoCAD Arc runs counterclockwise from start to end angle in radians, so the
            // order of the two angles sets which side is drawn.
            Arc _l = new Arc(_CenterPunkt, _Radius, _StartWinkel, _EndWinkel);

            // A transaction of its own, nested in any outer one; the arc is committed to model
            // space here.
            using (Transaction _t = _db.TransactionManager.StartTransaction())
            {
                BlockTable _bt = (BlockTable)_t.GetObject(_db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord _btr = (BlockTableRecord)_t.GetObject(_bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                _btr.AppendEntity(_l);
                _t.AddNewlyCreatedDBObject(_l, true);
                _t.Commit();
            }
            // The ObjectId is assigned by AppendEntity and can still be read after the transaction
            // ends.
            return _l.ObjectId;
        }
    }
}
