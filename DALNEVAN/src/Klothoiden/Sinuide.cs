using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace DALNEVAN.Klothoiden
{
    /// <summary>
    /// enthält die die Berechnungsformeln einer Sinuide
    /// </summary>
    class Sinuide : Klothoide
 {

        // ================================================================
        // Konstruktoren 
        // 
        /// <summary>
        /// Konstruktor der Sinuide
        /// </summary>
        public Sinuide()
        {}

        /// <summary>
        /// Punkte und Werte aus denselben Reihen wie die Klothoide
        /// </summary>
        public Sinuide( double _X, double _rad, bool _XisA ) : base( _X, _rad, _XisA )
        {}


        // ================================================================
        // Methoden 
        #region Methoden

        #region KLOTHOIDENPARAMETER

        /// <summary>
        /// Klothoidenparameter berechnen; bei Sinuide ergibt sich aus dem Radius * Länge des Bogenzwischenstücks
        /// </summary>
        /// <param name="_Rad"></param>
        /// <param name="_Length"></param>
        /// <returns></returns>
        public static double calc_A( double _Rad, double _Length )
        {
            // A = sqrt(R * L); example: R = 500, L = 80 gives A = 200.
            return Math.Sqrt( _Rad * _Length );
        }


        /// <summary>
        /// Umgekehrte Berechnung des A-Wertes; bei Sinuide ergibt sich Bogenlänge durch A-Wert ^2 / Radius
        /// </summary>
        /// <param name="_A"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public static double calc_L( double _A, double _Rad )
        {
            // Inverse of calc_A: L = A^2 / R; example: A = 200, R = 500 gives L = 80.
            return Math.Pow( _A, 2 ) / _Rad;
        }







        #endregion
        #region KLOTHOIDENWERTE

        /// <summary>
        /// Parameter für die Klothoide nach Klothoidentyp
        /// </summary>
        /// <param name="_C"> Krümmungsbheiwert C = Klothoidenwert als Grundindex des Klothoiidentyps </param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public static double AausC( double _C, double _Rad )
        {
            // Passes C / R as the length; example: C = 40000, R = 500 gives L = 80.
            return AausL( _C / _Rad, _Rad );
        }


        /// <summary>
        /// Ermittelt A aus der Länge L
        /// </summary>
        /// <param name="_L"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public static double AausL( double _L, double _Rad )
        {
            // Zero length short-circuits to A = 0 and avoids the series with a zero length.
            if( _L == 0.0 )
                return 0.0;

            // Calls calc_Xi with the radius in the A position and the length twice, so the series
            // runs on L / R and the result replaces L before A = sqrt(R * L).
            _L = calc_Xi( _Rad, _L, _L );

            return Math.Sqrt( _Rad * _L );
        }


        /// <summary>
        /// Ermittelt L aus dem übergebenen A-Wert
        /// </summary>
        /// <param name="_A"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public static double LausA( double _A, double _Rad )
        {
            // L = A^2 / R; example: A = 200, R = 500 gives L = 80.
            double _L = Math.Pow( _A, 2 ) / _Rad;

            return _L;
        }





        /// <summary>
        /// Berechnung der Tangentenwinkelzunahme tau
        /// </summary>
        /// <param name="_Rad"></param>
        /// <param name="_Lu"></param>
        /// <returns></returns>
        public static double calc_tau( double _Rad, double _Lu )
        {
            // tau = L / (2R); example: L = 80, R = 500 gives tau = 0.08 rad.
            return _Lu / ( 2.0 * _Rad );
        }


        /// <summary>
        /// Abszisse des Mittelpunktes berechnen
        /// </summary>
        /// <param name="_phi"></param>
        /// <param name="_Xc"></param>
        /// <returns></returns>
        public static double calc_m( double _phi, double _Xc )
        {
            // Example: phi = 0.5, Xc = 2 gives tan(0.5) / 12 ≈ 0.0455.
            return ( Math.Tan( _phi ) / ( 3.0 * Math.Pow( _Xc, 2 ) ) );
        }

        #endregion
        #region H I L F S F U N K T I O N E N

        /// <summary>
        /// Berechnung eines beliebigen Summensegmentes
        /// 
        /// </summary>
        /// <param name="_A"></param>
        /// <param name="_L"></param>
        /// <param name="_VZs"></param>
        /// <param name="_Potenzs"></param>
        /// <param name="_Teilers"></param>
        /// <returns></returns>
        static double SUBcalcPotenzen( double _A, double _L, List<double> _VZs, List<double> _Potenzs, List<double> _Teilers )
        {
            // The series is evaluated in the normalised variable x = L / A and scaled back by A at
            // the end; A = 0 divides by zero.
            double _x = _L / _A;

            double _summe = 0;
            // The three lists are read by the same index, so they must have equal length; a longer
            // sign list throws on the others.
            for( int _i = 0; _i < _VZs.Count; _i++ )
            {
                double _VZ = _VZs[_i];
                double _Potenz = _Potenzs[_i];
                double _Teiler = _Teilers[_i];

                // Teildivision
                double _Summand = _VZ * ( Math.Pow( _x,  _Potenz ) / (_Teiler) );

                // Aufsummieren
                _summe = _summe + _Summand;
            }

            // Multiplikation mit Parameter als Bestandteil der druch x genormten Formel
            _summe = _summe * _A;

            return _summe;
        }


        /// <summary>
        /// Berechnung des Wertes dRu
        /// - alle Versatzpunkte sind auf eine Potenz reduziert
        /// </summary>
        /// <returns></returns>
        public static double calc_dR( double _A, double _Rad )
        {
            // Vorzeichen
            List<double> _VZs = new List<double>();
            _VZs.Add( +1.0 );
            _VZs.Add( -1.0 );
            _VZs.Add( +1.0 );
            _VZs.Add( -1.0 );

            // Potenzen
            List<double> _Potenz = new List<double>();
            _Potenz.Add( 3.0 );
            _Potenz.Add( 7.0 );
            _Potenz.Add( 11.0 );
            _Potenz.Add( 15.0 );

            // Teiler
            List<double> _Teiler = new List<double>();
            _Teiler.Add( 24.0 );
            _Teiler.Add( 2688.0 );
            _Teiler.Add( 506880.0 );
            _Teiler.Add( 154828800.0 );

            // Evaluated at the full length L = A^2 / R, with alternating signs over powers 3 to
            // 15.
            return SUBcalcPotenzen( _A, calc_L( _A, _Rad ), _VZs, _Potenz, _Teiler );
        }


        /// <summary>
        /// Berechnung des Verschiebungswertes des Mittelpunktes vom Bogenmittelpunkt
        /// </summary>
        /// <returns></returns>
        public static double calc_Xm( double _Rad, double _A )
        {
            // Vorzeichen
            List<double> _VZs = new List<double>();
            _VZs.Add( +1.0 );
            _VZs.Add( -1.0 );
            _VZs.Add( +1.0 );
            _VZs.Add( -1.0 );

            // Potenzen
            List<double> _Potenz = new List<double>();
            _Potenz.Add( 1.0 );
            _Potenz.Add( 5.0 );
            _Potenz.Add( 9.0 );
            _Potenz.Add( 13.0 );

            // Teiler
            List<double> _Teiler = new List<double>();
            _Teiler.Add( 2.0 );
            _Teiler.Add( 240.0 );
            _Teiler.Add( 34560.0 );
            _Teiler.Add( 8386560.0 );

            // Same length as calc_dR; powers 1 to 13 give the centre abscissa offset.
            return SUBcalcPotenzen( _A, calc_L( _A, _Rad ), _VZs, _Potenz, _Teiler );
        }


        /// <summary>
        /// Berechnung des lokalen Y-Wertes
        /// </summary>
        /// <returns></returns>
        public static double calc_Yi( double _A, double _Rad, double _Li  )
        {
            // Vorzeichen
            List<double> _VZs = new List<double>();
            _VZs.Add( +1.0 );
            _VZs.Add( -1.0 );
            _VZs.Add( +1.0 );
            _VZs.Add( -1.0 );

            // Potenzen
            List<double> _Potenz = new List<double>();
            _Potenz.Add( 3.0 );
            _Potenz.Add( 7.0 );
            _Potenz.Add( 11.0 );
            _Potenz.Add( 15.0 );

            // Teiler
            List<double> _Teiler = new List<double>();
            _Teiler.Add( 6.0 );
            _Teiler.Add( 336.0 );
            _Teiler.Add( 42240.0 );
            _Teiler.Add( 9676800.0 );

            // Unlike calc_dR and calc_Xm, this uses the caller's length _Li, so it gives the
            // ordinate at any point along the curve.
            return SUBcalcPotenzen( _A, _Li, _VZs, _Potenz, _Teiler );
        }


        /// <summary>
        /// Berechnung des lokalen X-Wertes
        /// </summary>
        /// <returns></returns>
        public static double calc_Xi( double _A, double _Rad, double _Li )
        {
            // Vorzeichen
            List<double> _VZs = new List<double>();
            _VZs.Add( +1.0 );
            _VZs.Add( -1.0 );
            _VZs.Add( +1.0 );
            _VZs.Add( -1.0 );
            _VZs.Add( +1.0 );

            // Potenzen
            List<double> _Potenz = new List<double>();
            _Potenz.Add( 1.0 );
            _Potenz.Add( 5.0 );
            _Potenz.Add( 9.0 );
            _Potenz.Add( 13.0 );
            _Potenz.Add( 17.0 );

            // Teiler
            List<double> _Teiler = new List<double>();
            _Teiler.Add( 1.0 );
            _Teiler.Add( 40.0 );
            _Teiler.Add( 3456.0 );
            _Teiler.Add( 599040.0 );
            _Teiler.Add( 175472640.0 );

            // Five terms, starting with x itself; example: A = 200, Li = 80 gives x = 0.4 and a
            // first term of 0.4 * 200 = 80.
            return SUBcalcPotenzen( _A, _Li, _VZs, _Potenz, _Teiler );
        }


        /// <summary>
        /// Maximale Entfernung der Klothoide im Tangentenschnittpunktes
        /// </summary>
        /// <returns></returns>
        public static double calc_Ldrittel( double _Rad, double _Xc )
        {
            // Passes radius as A and Xc as both length arguments, so the series is in Xc / R.
            double _Yi = calc_Yi( _Rad, _Xc, _Xc );
            double _AL = calc_ALPHA( _Rad, _Xc );
            // Division by tan(ALPHA) fails when ALPHA is zero.
            return _Yi / Math.Tan( _AL );
        }


        /// <summary>
        /// Winkel ALPHA zwischen Bernoulli-Lemniskate und Tangente im Radius
        /// </summary>
        /// <returns></returns>
        public static double calc_ALPHA( double _Rad, double _Xc )
        {
            double _phi = calc_PHI( _Rad, _Xc );

            // ALPHA = PI/2 - (PI/2 - phi), which reduces to phi.
            double _u = Math.PI / 2.0 - _phi;

            return ( Math.PI / 2.0 - _u );
        }


        /// <summary>
        /// Höhe des Krümmungsverlustes der Klothoide
        /// </summary>
        /// <returns></returns>
        public static double calc_H( double _Rad, double _Xc )
        {
            double _H = calc_Yi( _Rad, _Xc, _Xc );
            // Adds R * (cos phi - 1), which is zero or negative, to the ordinate.
            _H = _H + _Rad * ( Math.Cos( calc_PHI( _Rad, _Xc ) ) - 1 );
            return _H;
        }

        /// <summary>
        /// Bogenlängen
        /// </summary>
        /// <returns></returns>
        public static Längen calc_Ls( double _Rad, double _L )
        {
            double _Tau = calc_tau( _Rad, _L );

            // Half of sin(tau) is subtracted from and added to L; example: tau = 0.08 gives about
            // 0.04 on each side.
            double _Lb = _L - Math.Sin( _Tau ) / 2.0;
            double _le = _L + Math.Sin( _Tau ) / 2.0;

            return new Längen( _Lb, _L, _le );
        }


        /// <summary>
        /// Berechnung des PHI Wertes
        /// </summary>
        /// <returns></returns>
        public static double calc_PHI( double _Rad, double _Xc )
        {
            // Acos returns NaN when its argument is outside [-1, 1], so Xc beyond 4R / (3√3) gives
            // NaN here.
            double _Acos = Math.Acos( ( -3.0 * _Xc * Math.Sqrt( 3.0 ) ) / ( 4.0 * _Rad ) );
            // Trigonometric root of a cubic, taken with a third of the angle plus PI and converted
            // to the angle via Asin.
            double _Arcsin = Math.Asin( Math.Sqrt( 3.0 ) / 2.0 * Math.Cos( _Acos / 3.0 + Math.PI ) );

            return _Arcsin;
        }

        #endregion

        #endregion

    }
}
