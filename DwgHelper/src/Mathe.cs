/*
 * Provides plane geometry helpers on AutoCAD points and vectors, working in XY only. The angle
 * between two lines comes from normalizing their directions and turning each into an angle from
 * the X axis. The difference of the two angles is then corrected by the quadrants the vectors lie
 * in.
 */
using System;
using Autodesk.AutoCAD.Geometry;

namespace DwgHelper
{
    public static class Mathe
    {
        private const double PI = Math.PI;
        private const double PI2 = 2.0 * Math.PI;
        private const double PI12 = PI / 2.0;
        private const double PI32 = 3.0 / 2.0 * PI;
        public const double Rad2Deg = 180.0 / Math.PI;

        /// <summary>
        /// Converts radians to degrees, so π/2 gives 90.
        /// </summary>
        public static double RadInGrad(double _radiant)
        {
            return Rad2Deg * _radiant ;
        }

        /// <summary>
        /// Intersects the infinite lines through p1-p2 and p3-p4 using their slopes and Y
        /// intercepts, ignoring Z. For (0,0)-(1,1) and (0,2)-(2,0), the slopes 1 and -1 with
        /// intercepts 0 and 2 give the point (1,1,0).
        /// </summary>
        public static Point3d Inters(Point3d _p1, Point3d _p2, Point3d _p3, Point3d _p4)
        {
            double Steigung1 = (_p2.Y - _p1.Y) / (_p2.X - _p1.X);
            double Steigung2 = (_p4.Y - _p3.Y) / (_p4.X - _p3.X);
            double YAchsenabschnitt1 = _p1.Y - Steigung1 * _p1.X;
            double YAchsenabschnitt2 = _p3.Y - Steigung2 * _p3.X;
            double SchnittX = (YAchsenabschnitt2 - YAchsenabschnitt1) / (Steigung1 - Steigung2);
            double SchnittY = (Steigung1 * YAchsenabschnitt2 - Steigung2 * YAchsenabschnitt1) / (Steigung1 - Steigung2);

            return new Point3d(SchnittX, SchnittY, 0);
        }

        public static double Winkel2Geraden(Point3d _p1, Point3d _p2, Point3d _p3, Point3d _p4)
        {
            Vector3d Vec1 = _p1.GetVectorTo(_p2).GetNormal();
            Vector3d Vec2 = _p3.GetVectorTo(_p4).GetNormal();
            return Winkel2Geraden(Vec1, Vec2);
        }

        /// <summary>
        /// Both vectors must be unit length. For (1,0) and (-0.6,-0.8), the direction angles are 0
        /// and about 4.069, and their difference is folded to 0.927. Because quadrants 1 and 3
        /// differ by two, the result becomes π - 0.927 ≈ 2.214.
        /// </summary>
        public static double Winkel2Geraden(Vector3d _nVec1, Vector3d _nVec2)
        {
            double Winkel1 = WinkelZuXAchse(_nVec1);
            double Winkel2 = WinkelZuXAchse(_nVec2);
            double Winkel = Math.Abs(Winkel2 - Winkel1);

            if (Winkel > PI) Winkel -= PI;

            int Quadr1 = GetQuadrant(_nVec1);
            int Quadr2 = GetQuadrant(_nVec2);
            if (Math.Abs(Quadr1 - Quadr2) == 2 && Winkel < PI12) Winkel = PI - Winkel;
            if (Math.Abs(Quadr1 - Quadr2) == 3 && Winkel < PI) Winkel = PI - Winkel;

            return Winkel;
        }

        /// <summary>
        /// Expects a unit vector, since Asin of |Y| is the angle only at length 1. The quadrant
        /// then places the angle in 0 to 2π; for example, (-0.5, 0.866) gives π - π/3 = 2π/3.
        /// </summary>
        public static double WinkelZuXAchse(Vector3d _cVec)
        {
            bool bQX = _cVec.X < 0;
            bool bQY = _cVec.Y < 0;
            double Winkel = Math.Asin(Math.Abs(_cVec.Y));

            if (!bQX && !bQY)
            {
                // Winkel von sinus schon gesetzt
            }
            else if (bQX && !bQY)
            {
                Winkel = Math.PI - Winkel;
            }
            else if (bQX && bQY)
            {
                Winkel = Winkel + Math.PI;

            }
            else if (!bQX && bQY)
            {
                Winkel = PI2 - Winkel;
            }

            return Winkel;
        }

        /// <summary>
        /// Zero components count as non-negative, so a vector on the positive Y axis is in quadrant
        /// 1 and one on the negative X axis is in quadrant 2.
        /// </summary>
        public static int GetQuadrant(Vector3d _cVec)
        {
            bool bQX = _cVec.X < 0;
            bool bQY = _cVec.Y < 0;

            if (!bQX && !bQY)
            {
                return 1;
            }
            else if (bQX && !bQY)
            {
                return 2;
            }
            else if (bQX && bQY)
            {
                return 3;
            }
            else if (!bQX && bQY)
            {
                return 4;
            }
            else return 0;
        }
    }
}
