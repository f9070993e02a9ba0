using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using DwgHelper;

namespace DALNEVAN.GleisachseObject
{
    /// <summary>
    /// Statische Hilfsfunktionen für z.B. Vektorrechnung
    /// </summary>
    static class KonstruktionHelper
    {
        /// <summary>
        /// Angle constants in radians used by the helper.
        /// </summary>
        const double PI = Math.PI;
        const double PI2 = 2.0 * Math.PI;
        const double PI12 = 1.0/2.0 * Math.PI;
        const double PI32 = 3.0/2.0 * Math.PI;
        
        /// <summary>
        /// Berechnet den Winkel des Bogensegmentes mit gegebener Anfangs / Endpunkt zum vorgegebenen Mittelpunkt
        /// </summary>
        /// <param name="_R"></param>
        /// <param name="_Center"></param>
        /// <param name="_StartP"></param>
        /// <param name="_EndP"></param>
        /// <returns></returns>
        public static List< double > CalcBogenWinkel( double _R, Point3d _Center, Point3d _StartP, Point3d _EndP )
        {
            List< double > _Werte = new List< double >();
            // Both radii are normalised so only their directions feed the angle calculation; a
            // point equal to the centre gives a zero vector.
            Vector3d _StartVector = _Center.GetVectorTo( _StartP ).GetNormal();
            Vector3d _EndVector = _Center.GetVectorTo( _EndP ).GetNormal();
            double _StartWinkel = Mathe.WinkelZuXAchse( _StartVector );
            double _EndWinkel = Mathe.WinkelZuXAchse( _EndVector );

            // Im Uhrzeigersinn?
            double _tmpW1 = _StartWinkel;
            double _tmpW2 = _EndWinkel;

            double _tw;
            // Sorts the two angles ascending, so the result does not depend on which end was
            // passed first.
            if( _StartWinkel > _EndWinkel )
            {
                _tmpW1 = _EndWinkel;
                _tmpW2 = _StartWinkel;
            }

            // Bogenwinkel größer als halber Kreis?
            if( (_tmpW2 - _tmpW1) > Math.PI )
            {
                _tw = _tmpW1;
                _tmpW1 = _tmpW2;
                _tmpW2 = _tw;
            }

            _Werte.Add( _tmpW1 );
            _Werte.Add( _tmpW2 );

            return _Werte;
        }


        /// <summary>
        /// Transferiert die Punkte des Polygon mit Mittelpunkt _MidPoint mathematisch auf die Tangenten
        /// </summary>
        /// <param name="_NormalPoints"></param>
        /// <param name="_cVec"></param>
        /// <param name="_cVecNext"></param>
        /// <param name="_MidPoint"></param>
        /// <param name="_CenterPoint"></param>
        /// <returns></returns>
        public static List<Point3d> TransferPointsOnTangenten( bool IsVorbogen, List<Point3d> _NormalPoints, Point3d _CurveStartPunkt, Vector3d _cVec, Vector3d _cVecNext, Point3d _MidPoint, out Point3d _CenterPoint )
        {
            Point3d _P2 = new Point3d();
            // The centre point is transformed with the same tangents and base point as the curve
            // points, so all outputs share one frame.
            _CenterPoint = KonstruktionHelper.TransformPointOnTangente( _cVec, _cVecNext, _CurveStartPunkt, _MidPoint, IsVorbogen );

            List<Point3d> _kpoint = new List<Point3d>();

            foreach( Point3d _pt in _NormalPoints )
            {
                _P2 = KonstruktionHelper.TransformPointOnTangente( _cVec, _cVecNext, _CurveStartPunkt, _pt, IsVorbogen );
                _kpoint.Add( _P2 );
            }
            
            return _kpoint;
        }



        /// <summary>
        /// Transferiert einen Punkt, welcher vom Startvektor und End-Vektor definiert ist, auf den vektor, der diese verbindet
        /// </summary>
        /// <param name="_cVec"></param>
        /// <param name="_cVecNext"></param>
        /// <param name="_BasePoint"></param>
        /// <param name="_TransPoint"></param>
        /// <returns></returns>
        public static Point3d TransformPointOnTangente( Vector3d _cVec, Vector3d _cVecNext, Point3d _BasePoint, Point3d _TransPoint, bool _IsVorbogen )
        {
            // Rotationswinkel ermitteln
            double _StartA = Mathe.WinkelZuXAchse( _cVec.Negate() );
            double _EndA = Mathe.WinkelZuXAchse( _cVecNext );
            Point3d _P = new Point3d();
            // Angle between the two tangent directions, both placed at the origin.
            double _Win = Mathe.Winkel2Geraden( _P, _P.Add( _cVec ), _P, _P.Add( _cVecNext ) );

            double _testEndA = _EndA - _StartA;
            // Difference between the polar angle difference and the angle between the lines; used
            // to detect a straight (180 degree) configuration.
            double _absWin = Math.Abs( _testEndA ) - Math.Abs( _Win );

            // gestreckter Winkel?
            bool _IsGestreckt = ( Math.PI == _absWin || Math.Abs( Math.PI - _absWin ) < 0.00005 );


            // aus Vorkurven bezieht sich an der -Y-Achse gespiegelt auf den zurückzudrehenden Bogen und umgekehrt
            if( _EndA > _StartA && _IsVorbogen == true )
                _TransPoint = new Point3d( _TransPoint.X, _TransPoint.Y * ( -1 ), _TransPoint.Z );
            else if( _EndA > _StartA && _IsVorbogen == false )
                _TransPoint = new Point3d( _TransPoint.X, _TransPoint.Y * ( -1 ), _TransPoint.Z );

            // gestreckter Winkel dann umgekehrt ebenfalls von der -Y-Achse spiegeln
            if( _IsGestreckt )
            {
                // In the straight case the sign of Y is flipped once more, undoing or adding a
                // mirror depending on the branch above.
                _TransPoint = new Point3d( _TransPoint.X, _TransPoint.Y * ( -1 ), _TransPoint.Z );
            }

            // Local curve coordinates are rotated about the origin by the reversed incoming
            // direction angle minus PI, then offset from the base point, which becomes the local
            // origin.
            _TransPoint = _BasePoint.Add( ( _TransPoint.RotateBy( _StartA - Math.PI, new Vector3d( 0, 0, 1 ), new Point3d( 0, 0, 0 ) ) ).GetAsVector() );

            return _TransPoint;
        }
    }
}
