using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using DwgHelper;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using DALNEVAN.GleisachseObject;
using DALNEVAN.Helper;

namespace DALNEVAN.Klothoiden
{
    /// <summary>
    /// Computes a clothoid from its origin (zero curvature at Ua) to the end point Ue in a local
    /// system whose tangent is the positive X axis; fields are inherited from currentKlothoide.
    /// </summary>
    class Klothoide:currentKlothoide
    {

        private Klothoide _NormKlothoideR1;
        public Klothoide NormKlothoideR1
        {
            get { return this._NormKlothoideR1; }
            set { this._NormKlothoideR1 = value; }
        }

        private Klothoide _NormKlothoideR2;
        public Klothoide NormKlothoideR2
        {
            get { return this._NormKlothoideR2; }
            set { this._NormKlothoideR2 = value; }
        }

        public Klothoide()
	    {
	    }
        /// <summary>
        /// Klothoide von der Tangente am Gleiskreuz (0-Punkt) bis zum Endpunkt berechnen
        /// </summary>
        /// <param name="_X">Länge A oder L beachte _XisA</param>
        /// <param name="_rad">Radius der Klothoide</param>
        /// <param name="_XisA">True: _X ist der Parameter A, ansonsten L</param>
        public Klothoide(double _X, double _rad, bool _XisA)
            : this()
        {
            // A oder L benutzen
            Radius = _rad;
            // A and L are tied by A² = R·L, so either one fixes the other; with R = 100 and A = 50
            // the length is 2500 / 100 = 25.
            if (_XisA)
            {			    // _X ist A
	            A = _X;	    // A ist der Parameter
	            Lü = Math.Pow(A, 2) / Radius;
            }
            else
            {				// _X ist L
	            Lü = _X;	// L ist der Parameter
	            A = Math.Sqrt(Radius * Lü);
            }
            // Tangent angle at the end in radians; for L = 25 and R = 100 this gives 25 / 200 =
            // 0.125.
            Tau = Lü / (2 * Radius);

            // dR
            DR = Klothoide.calc_dR(A, Radius);
            // A NaN from the series (for example when the radius is zero) is replaced by 0 so the
            // later coordinates stay finite.
            if (double.IsNaN(DR)) DR = 0;
            Ym = DR + Radius;

            // Koordinaten der Klothoiden im Ursprungssystem
            X = Klothoide.calc_Xi(A, Radius, Lü);
            if (double.IsNaN(X)) X = 0;
            // Xm and Ym place the centre of the osculating circle at the end point, shifted by dR
            // away from the tangent.
            Xm = X - (Radius * Math.Sin(Tau));
            M = new Point3d(Xm, Ym, 0);

            Y = Klothoide.calc_Yi(A, Radius, Lü);
            if (double.IsNaN(Y)) Y = 0;

            Ua = new Point3d(0, 0, 0);
            UaX = Ua.X;
            UaY = Ua.Y;

            Ue = new Point3d(X, Y, 0);
            UeX = Ue.X;
            UeY = Ue.Y;

            // Tangenten
            if (Tau == 0) Tk = 0;
            else Tk = Y / Math.Sin(Tau);
            // Intersection of the end tangent with the X axis lies Tk·cos(Tau) back from the end
            // point's X.
            TSüX = X - Tk * Math.Cos(Tau);
            T1 = TSüX;
            TSüY = 0;
            TSü = new Point3d(TSüX, TSüY, 0);

            // Guards against dividing by zero for a zero-length clothoid, where X and Y are both
            // 0.
            if (X == 0) Phi = 0;
            else Phi = Math.Atan(Y / X);
            if (Phi == 0) Sü = 0;
            else Sü = Y / Math.Sin(Phi);

            // A zero A or L, or a zero radius (endless length), gives no curve, so the point list
            // holds only the origin.
            if (_X != 0 && Radius != 0) 
            {
                KlothoidenPunkte = GetCurvePoints(DALNEVANConstanten.MaxSegmentLength);
            }
            else
            {
                KlothoidenPunkte = new List<Point3d>();
                KlothoidenPunkte.Add(Ua);

            }   // 0 Klotho einfach Ursprung als Punkt zuweisen

        }
        /// <summary>
        /// Klothoidenbogen zwischen R1 und R2 berechnen
        /// </summary>
        /// <param name="_X"></param>
        /// <param name="_rad"></param>
        /// <param name="_rad2"></param>
        /// <param name="_XisA"></param>
        public Klothoide(double _X, double _rad, double _rad2, bool _XisA)
            : this()
        {
            // Both partial clothoids share the same A, so the arc from R1 to R2 is the piece of
            // one clothoid between those radii. A length L of that piece gives A² = L·R1·R2/(R1 − R2).
            double _A = _XisA ? _X : Math.Sqrt(_X * _rad * _rad2 / (_rad - _rad2));
            this._NormKlothoideR1 = new Klothoide(_A, _rad, true);
            this._NormKlothoideR2 = new Klothoide(_A, _rad2, true);

            //Lü berechnen auf KLothoidenbogen bezogen
            Lü = NormKlothoideR2.Lü - NormKlothoideR1.Lü;
            Tau = NormKlothoideR2.Tau - NormKlothoideR1.Tau;
            // Equivalent radius from 1/R = 1/R2 − 1/R1; this divides by zero when both radii are
            // equal.
            Radius = NormKlothoideR1.Radius * NormKlothoideR2.Radius / (NormKlothoideR1.Radius - NormKlothoideR2.Radius);

            //Punktelista erstellen
            List<Point3d> _Punkte = new List<Point3d>();
            _Punkte.Add(NormKlothoideR1.Ue);
            foreach (Point3d  pt in NormKlothoideR2.KlothoidenPunkte)
            {
                // Only points beyond the R1 end are kept, so the R1 end point is not listed twice;
                // the last one is the R2 end point.
                if (pt.X > NormKlothoideR1.Ue.X)
                    _Punkte.Add(pt);
            }
            KlothoidenPunkte = _Punkte;


        }

        /// <summary>
        /// Samples the curve from Ua to Ue in equal steps no longer than the given maximum; for L =
        /// 2.3 and 0.5 this gives 5 steps of 0.46.
        /// </summary>
        private List<Point3d> GetCurvePoints(double _MaxSegLength)
        {
            List<Point3d> _lstPunkte = new List<Point3d>();
            _lstPunkte.Add(Ua);
            int _SegmentCount = (int)(Math.Floor(Lü / _MaxSegLength));
            // Floor plus one keeps each step at or below the maximum and yields at least one step
            // for lengths shorter than the maximum.
            _SegmentCount++;
            double _TmpSegLength = Lü / _SegmentCount;  // um diesen Wert anschließend X jeweils erhöhen
            double xTmp = _TmpSegLength;
            // The strict comparison leaves the last point to Ue, so the end is never sampled
            // twice.
            while (xTmp < Lü)
            {
                double xtmpX = Klothoide.calc_Xi(A, Radius, xTmp);
                double xtmpY = Klothoide.calc_Yi(A, Radius, xTmp);
                _lstPunkte.Add(new Point3d(xtmpX, xtmpY, 0));
                xTmp = xTmp + _TmpSegLength;
            }
            _lstPunkte.Add(Ue);

            return _lstPunkte;
        }
        private List<Point3d> GetCurvePoints(double _LüStart, double _MaxSegLength)
        {
            List<Point3d> _lstPunkte = new List<Point3d>();
            _lstPunkte.Add(Ua);
            int _SegmentCount = (int)(Math.Floor(Lü / _MaxSegLength));
            _SegmentCount++;
            double _TmpSegLength = Lü / _SegmentCount;  // um diesen Wert anschließend X jeweils erhöhen
            double xTmp = _LüStart + _TmpSegLength;
            while (xTmp < Lü)
            {
                double xtmpX = Klothoide.calc_Xi(A, Radius, xTmp);
                double xtmpY = Klothoide.calc_Yi(A, Radius, xTmp);
                _lstPunkte.Add(new Point3d(xtmpX, xtmpY, 0));
                xTmp = xTmp + _TmpSegLength;
            }
            _lstPunkte.Add(Ue);

            return _lstPunkte;
        }

        /// <summary>
        /// Proportionalitätsfaktor zum Zeichnen einer Klothoide 
        /// </summary>
        /// <param name="_Rad">Radius</param>
        /// <param name="_Length">Länge</param>
        /// <returns></returns>
        public static double calc_A(double _Rad, double _Length)
        {
            return Math.Sqrt(_Rad * _Length);
        }
        /// <summary>
        /// Gesamtlänge L der Klothoide
        /// </summary>
        /// <param name="_A">Proportionalitätsfaktor</param>
        /// <param name="_Rad">Radius</param>
        /// <returns></returns>
        public static double calc_L(double _A, double _Rad)
        {
            return Math.Pow(_A, 2) / _Rad;
        }
        /// <summary>
        /// Proportionalitätsfaktor A aus Radialbeschleunigung ermitteln
        /// </summary>
        /// <param name="_C"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public static double AausC(double _C, double _Rad)
        {
            double A = AausL(_C / _Rad, _Rad);
            return A;
        }
        /// <summary>
        /// Proportionalitätsfaktor A aus der Hilfslänge l ermitteln
        /// </summary>
        /// <param name="_L"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public static double AausL(double _L, double _Rad)
        {
            if (_L == 0)
            {
                return 0;
            }
            else
            {
                // calc_Xi is called with _Rad in the A position, so the value taken as a length
                // here is an X coordinate of that series.
                _L = calc_Xi(_Rad, _L, _L);
                return Math.Sqrt(_Rad * _L);
            }
        }
        /// <summary>
        /// Gestreckte Länge aus A und Rad zurückrechnen: L = A² / R
        /// </summary>
        /// <param name="_A"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public static double LausA(double _A, double _Rad)
        {
            double _L = Math.Pow(_A, 2) / _Rad;
            return _L;
        }
        /// <summary>
        /// Winkel im Bogenmaß
        /// </summary>
        /// <param name="_Rad"></param>
        /// <param name="_Lu"></param>
        /// <returns></returns>
        public static double calc_tau(double _Rad, double _Lu)
        {
            return _Lu / (2 * _Rad);
        }
        /// <summary>
        /// Krümmungswechsel
        /// </summary>
        /// <param name="_phi"></param>
        /// <param name="_Xc"></param>
        /// <returns></returns>
        public static double calc_m(double _phi, double _Xc)
        {
            return Math.Tan(_phi) / (3 * Math.Pow(_Xc, 2));

        }

        /// <summary>
        /// Evaluates A · Σ sign·(L/A)^power / divisor; the power series converges quickly only
        /// while L/A stays small.
        /// </summary>
        private static double SUBcalcPotenzen(double _A, double _L, List<double> _VZs, List<double> _Potenzs, List<double> _Teilers)
        {
            double rL = _L / _A;
            double _gesZ = 0;
            for (int i = 0; i < _VZs.Count; i++)
            {
                double _dVZ = _VZs[i];
                double _dPotenz = _Potenzs[i];
                double _dTeiler = _Teilers[i];

                // With L/A = 0.5, power 3 and divisor 6 this term is 0.125 / 6 ≈ 0.0208.
                double _dZ = _dVZ * (Math.Pow(rL, _dPotenz) / _dTeiler);
                _gesZ = _gesZ + _dZ;
            }
            return _gesZ * _A;
        }
        /// <summary>
        /// Verschiebung der eingeschobenen Klothoide durch Einschieben in einen vorhandenen Kreis
        /// </summary>
        /// <param name="_A">Proportionalitätsfaktor</param>
        /// <param name="_Rad">Radius der KLothoide</param>
        /// <returns></returns>
        public static double calc_dR(double _A, double _Rad)
        {
            List<double> tmpVZ = new List<double>();
            tmpVZ.Add(1); tmpVZ.Add(-1); tmpVZ.Add(1); tmpVZ.Add(-1);
            List<double> tmpPotenzen = new List<double>();
            tmpPotenzen.Add(3); tmpPotenzen.Add(7); tmpPotenzen.Add(11); tmpPotenzen.Add(15);
            List<double> tmpTeiler = new List<double>();
            tmpTeiler.Add(24); tmpTeiler.Add(2688); tmpTeiler.Add(506880); tmpTeiler.Add(154828800);

            double _L = calc_L(_A, _Rad);
            double _calc = SUBcalcPotenzen(_A, _L, tmpVZ, tmpPotenzen, tmpTeiler);
            return _calc;
        }
        /// <summary>
        /// Verschiebung der Klothoide aus dem Ursprung heraus, hier muss der Winkel auf der positiven X-Achse anliegen
        /// </summary>
        /// <param name="_Rad"></param>
        /// <param name="_A"></param>
        /// <returns></returns>
        public static double calc_Xm(double _Rad, double _A)
        {
            List<double> tmpVZ = new List<double>();
            tmpVZ.Add(1); tmpVZ.Add(-1); tmpVZ.Add(1); tmpVZ.Add(-1);
            List<double> tmpPotenzen = new List<double>();
            tmpPotenzen.Add(1); tmpPotenzen.Add(5); tmpPotenzen.Add(9); tmpPotenzen.Add(13);
            List<double> tmpTeiler = new List<double>();
            tmpTeiler.Add(2); tmpTeiler.Add(240); tmpTeiler.Add(34560); tmpTeiler.Add(8386560);

            double _L = calc_L(_A, _Rad);
            double _calc = SUBcalcPotenzen(_A, _L, tmpVZ, tmpPotenzen, tmpTeiler);
            return _calc;
        }
        /// <summary>
        /// Zugehörige Koordinaten der geometrischen Klothoide (gespiegelt!)
        /// </summary>
        /// <param name="_A"></param>
        /// <param name="_Rad"></param>
        /// <param name="_Li"></param>
        /// <returns></returns>
        public static double calc_Yi(double _A, double _Rad, double _Li)
        {
            List<double> tmpVZ = new List<double>();
            tmpVZ.Add(1); tmpVZ.Add(-1); tmpVZ.Add(1); tmpVZ.Add(-1);
            List<double> tmpPotenzen = new List<double>();
            tmpPotenzen.Add(3); tmpPotenzen.Add(7); tmpPotenzen.Add(11); tmpPotenzen.Add(15);
            List<double> tmpTeiler = new List<double>();
            tmpTeiler.Add(6); tmpTeiler.Add(336); tmpTeiler.Add(42240); tmpTeiler.Add(9676800);
            return SUBcalcPotenzen(_A, _Li, tmpVZ, tmpPotenzen, tmpTeiler);

        }
        /// <summary>
        /// Series for the X coordinate at arc length _Li along a clothoid with parameter _A; the
        /// _Rad argument is unused.
        /// </summary>
        public static double calc_Xi(double _A, double _Rad, double _Li)
        {
            List<double> tmpVZ = new List<double>();
            tmpVZ.Add(1); tmpVZ.Add(-1); tmpVZ.Add(1); tmpVZ.Add(-1); tmpVZ.Add(1);
            List<double> tmpPotenzen = new List<double>();
            tmpPotenzen.Add(1); tmpPotenzen.Add(5); tmpPotenzen.Add(9); tmpPotenzen.Add(13); tmpPotenzen.Add(17);
            List<double> tmpTeiler = new List<double>();
            tmpTeiler.Add(1); tmpTeiler.Add(40); tmpTeiler.Add(3456); tmpTeiler.Add(599040); tmpTeiler.Add(175472640);
            return SUBcalcPotenzen(_A, _Li, tmpVZ, tmpPotenzen, tmpTeiler);

        }
        /// <summary>
        /// Berechnenet die Länge T1 der Klothoide 
        /// </summary>
        /// <param name="_Rad"></param>
        /// <param name="_Xc"></param>
        /// <returns></returns>
        public static double calc_Ldrittel(double _Rad, double _Xc)
        {
            double _Y = calc_Yi(_Rad, _Xc, _Xc);
            double _alpha = calc_ALPHA(_Rad, _Xc);
            return _Y / Math.Tan(_alpha);
        }

        public static double calc_ALPHA(double _Rad, double _Xc)
        {
            double _PHI = calc_PHI(_Rad, _Xc);

            double _Tmp = Math.PI / 2 - _PHI;
            // The two subtractions from π/2 cancel, so the result equals the PHI value.
            return Math.PI / 2 - _Tmp;
        }
        /// <summary>
        /// Verschiebung Y - Ya UTM-Wert im Gleiskoordinatensystem
        /// </summary>
        /// <param name="_Rad"></param>
        /// <param name="_Xc"></param>
        /// <returns></returns>
        public static double calc_H(double _Rad, double _Xc)
        {
            double _Y = calc_Yi(_Rad, _Xc, _Xc);
            _Y = _Y + _Rad * (Math.Cos(calc_PHI(_Rad, _Xc)) - 1);
            return _Y;
        }
        public static Längen calc_Ls(double _Rad, double _L)
        {
            double _tau = calc_tau(_Rad, _L);
            double _LuatsL = _L - Math.Sin(_tau) / 2;
            double _LsusL = _L + Math.Sin(_tau) / 2;
            return new Längen(_LuatsL, _L, _LsusL);
        }

        /// <summary>
        /// Closed-form cubic root via the trigonometric method; Acos returns NaN when 3·√3·Xc /
        /// (4·R) falls outside −1 to 1.
        /// </summary>
        public static double calc_PHI(double _Rad, double _Xc)
        {
            double _subacos = Math.Acos(-3 * _Xc * Math.Sqrt(3) / (4 * _Rad));
            double _PHI = Math.Asin(Math.Sqrt(3) / 2 * Math.Cos(_subacos / 3 + Math.PI));
            return _PHI;

        }
    }
}
