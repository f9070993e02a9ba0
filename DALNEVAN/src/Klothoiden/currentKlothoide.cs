using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using DALNEVAN.GleisachseObject;
using System.Reflection;

namespace DALNEVAN.Klothoiden
{
    /// <summary>
    /// Holds three related arc lengths; Sinuide.calc_Ls fills LängeInnen with L - sin(tau)/2 and
    /// LängeAußen with L + sin(tau)/2 around the central length.
    /// </summary>
    public struct Längen
    {
        public double LängeInnen;
        public double Länge;
        public double LängeAußen;
        public Längen( double _li, double _l, double _la )
        {
            this.LängeInnen = _li;
            this.Länge = _l;
            this.LängeAußen = _la;
        }
    }

    /// <summary>
    /// Basisklasse für eine beliebige Klothoide = Übergangsbogen
    /// enthält alle relevanten Punkte einer Klothoide
    /// hat einen Klothoidentyp
    /// die Funktionen sind dabei statisch, wenn nullparameter gegen einen Ersatzwert ersetzt werden soll, dann lässt sich die jeweilige Funktion wieder aufrufen
    /// </summary>
    public class currentKlothoide
    {

        // ================================================================
        // Eigenschaften 
        #region Eigenschaften

        protected double _Radius;
        protected double _A;
        protected double _dR;
        protected double _tau;

        protected double _TSüX;
        protected double _TSüY;
        protected Point3d _TSü;

        protected double _T1;
        protected double _Tk;
        protected double _Lü;

        protected double _Xm;
        protected double _Ym;
        protected Point3d _M;

        protected double _X;
        protected double _Y;
        protected Point3d _Pxy;

        protected double _Sü;
        protected double _phi;

        protected double _UaX;
        protected double _UaY;
        protected Point3d _Ua;

        protected double _UeX;
        protected double _UeY;
        protected Point3d _Ue;

        protected List<Point3d> _KlothoidenPunkte;

        private ObjectId _ObjectId = ObjectId.Null;



        private InternalKlothoideType _KTyp;
        private bool _IsVorbogen;
        private Point3d _Scheitelpunkt;
        private Vector3d _VectorTanS1;
        private Vector3d _VectorTanS3;

        // Definition einer Variablen, die zum Vorhandensein einer Klothoide definiert ist
        Object _Klothoide;
        // Der Referenztyp => die Klothoide erlaubt jetzt die Flexibilität für UserDefinition
        Type _kTyp;

        /// <summary>
        /// Plain storage for the curve values; nothing here recomputes dependent values, so callers
        /// must keep Radius, A, DR and Tau consistent themselves.
        /// </summary>
        public double Radius
        {
            set { _Radius = value; }
            get { return _Radius; }
        }
        public double A
        {
            set { _A = value; }
            get { return _A; }
        }
        public double DR
        {
            set { _dR = value; }
            get { return _dR; }
        }
        public double Tau
        { get { return _tau; } set { _tau = value; } }

        public double TSüX
        { get { return _TSüX; } set { _TSüX = value; } }
        public double TSüY
        { get { return _TSüY; } set { _TSüY = value; } }
        public Point3d TSü
        { get { return _TSü; } set { _TSü = value; } }

        public double T1
        { get { return _T1; } set { _T1 = value; } }
        public double Tk
        { get { return _Tk; } set { _Tk = value; } }
        public double Lü
        { get { return _Lü; } set { _Lü = value; } }

        public double Xm
        { get { return _Xm; } set { _Xm = value; } }
        public double Ym
        { get { return _Ym; } set { _Ym = value; } }
        public Point3d M
        { get { return _M; } set { _M = value; } }

        public double X
        { get { return _X; } set { _X = value; } }
        public double Y
        { get { return _Y; } set { _Y = value; } }
        public Point3d Pxy
        { get { return _Pxy; } set { _Pxy = value; } }

        public double Sü
        { get { return _Sü; } set { _Sü = value; } }
        public double Phi
        { get { return _phi; } set { _phi = value; } }

        public double UaX
        { get { return _UaX; } set { _UaX = value; } }
        public double UaY
        { get { return _UaY; } set { _UaY = value; } }
        public Point3d Ua
        { get { return _Ua; } set { _Ua = value; } }

        public double UeX
        { get { return _UeX; } set { _UeX = value; } }
        public double UeY
        { get { return _UeY; } set { _UeY = value; } }
        public Point3d Ue
        { get { return _Ue; } set { _Ue = value; } }

        /// <summary>
        /// TransferPointsOnTangenten replaces this list with a new one, so references taken before
        /// that call keep the untransformed points.
        /// </summary>
        public List<Point3d> KlothoidenPunkte
        { get { return _KlothoidenPunkte; } set { _KlothoidenPunkte = value; } }

        public InternalKlothoideType KlothoidenTyp
        { get { return _KTyp; } set { _KTyp = value; } }

        public ObjectId ObjectId
        { get { return _ObjectId; } set { _ObjectId = value; } }

        public bool IsVorbogen
        { get { return _IsVorbogen; } set { _IsVorbogen = value; } }

        public Point3d Scheitelpunkt
        { get { return _Scheitelpunkt; } set { _Scheitelpunkt = value; } } 

        public Vector3d VectorTanS1
        { get { return _VectorTanS1; } set { _VectorTanS1 = value; } }

        public Vector3d VectorTanS3
        { get { return _VectorTanS3; } set { _VectorTanS3 = value; } }

        #endregion

        // ================================================================
        // Konstruktoren 
        // 
        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public currentKlothoide( )
        {
        }

        /// <summary>
        /// Konstruktor mit umfangreicher Initialisierung
        /// </summary>
        /// <param name="_IsVorkurve"></param>
        /// <param name="_typ"></param>
        /// <param name="_X"></param>
        /// <param name="_rad"></param>
        /// <param name="_XisA"></param>
        public currentKlothoide( bool _IsVorkurve, short _typ, double _X, double _rad, bool _XisA )
        {
            // The short type code is cast straight to InternalKlothoideType; a value that matches
            // no case leaves _Klothoide null and the later CopyProperties call throws.
            this._IsVorbogen = _IsVorkurve;
            this._KTyp = ((InternalKlothoideType)_typ);
            switch( this._KTyp )
            {
                case InternalKlothoideType.Klothoide:
                    this._Klothoide = new Klothoide( _X, _rad, _XisA );
                    break;

                case InternalKlothoideType.Sinuide:
                    this._Klothoide = new Sinuide( _X, _rad, _XisA );
                    break;

                // Eiklothoide also creates a Sinuide, so its calc_ methods run the Sinuide
                // formulas.
                case InternalKlothoideType.Eiklothoide:
                    this._Klothoide = new Sinuide( _X, _rad, _XisA );
                    break;
            }

            // Copies every public property whose name matches onto this instance; this must run
            // before _kTyp is set only in the sense that both depend on _Klothoide being non-null.
            this.CopyProperties( this._Klothoide );
            // The runtime type chosen here decides which static formulas every reflected calc_
            // method below invokes.
            this._kTyp = this._Klothoide.GetType();
        }

        /// <summary>
        /// Konstruktor mit umfangreicher Initialisierung
        /// </summary>
        /// <param name="_IsVorkurve"></param>
        /// <param name="_typ"></param>
        /// <param name="_X"></param>
        /// <param name="_rad"></param>
        /// <param name="_rad2"></param>
        /// <param name="_XisA"></param>
        public currentKlothoide( bool _IsVorkurve, short _typ, double _X, double _rad, double _rad2, bool _XisA )
        {
            // Same as the other constructor, but passes a second radius to Klothoide for the
            // two-radius case.
            this._IsVorbogen = _IsVorkurve;
            this._KTyp = ((InternalKlothoideType)_typ);
            switch( this._KTyp )
            {
                case InternalKlothoideType.Klothoide:
                    this._Klothoide = new Klothoide( _X, _rad, _rad2, _XisA );
                    break;

                case InternalKlothoideType.Sinuide:
                    this._Klothoide = new Sinuide();
                    break;

                case InternalKlothoideType.Eiklothoide:
                    this._Klothoide = new Sinuide();
                    break;
            }

            this.CopyProperties( this._Klothoide );
            this._kTyp = this._Klothoide.GetType();
        }


        /// <param name="_typ"></param>
        public currentKlothoide( KlothoideTyp _typ )
        {
            // Casts KlothoideTyp to InternalKlothoideType by value, so both enums must keep
            // matching numeric values; no Eiklothoide case here, and an unmatched value makes
            // GetType below throw.
            this._KTyp = ((InternalKlothoideType)_typ);
            switch( this._KTyp )
            {
                case InternalKlothoideType.Klothoide:
                    this._Klothoide = new Klothoide();
                    break;

                case InternalKlothoideType.Sinuide:
                    this._Klothoide = new Sinuide();
                    break;
            }

            this._kTyp = this._Klothoide.GetType();
        }



        /// <summary>
        /// Zeichne die Klothoide / Sinuide / Eiklothoide im aktuellen Kontext der Database oder auch einer angegebenen DB
        /// </summary>
        /// <param name="_db"></param>
        /// <returns></returns>
        public ObjectId Draw( Database _db )
        {
            // Last PLine in the dwg
            ObjectId _ObjId = ObjectId.Null;


            // At least two points are needed for a polyline; otherwise nothing is drawn and
            // ObjectId is reset to ObjectId.Null. A null list throws here.
            if( KlothoidenPunkte.Count > 1 )
            {
                DoubleCollection _dc = new DoubleCollection();
                Point3dCollection _pc = new Point3dCollection();

                foreach (Point3d _p in this.KlothoidenPunkte)
                {
                    _pc.Add( _p );
                    // One zero bulge per vertex keeps every segment straight; the bulge collection
                    // must have the same count as the points.
                    _dc.Add( 0 );
                }

                // Open, unwidened simple 2D polyline; the curve shape comes only from the density
                // of KlothoidenPunkte.
                Polyline2d _npl = new Polyline2d( Poly2dType.SimplePoly, _pc, 0, false, 0, 0, _dc );



                // Use a transaction to add our new polyline to the model
                using ( Transaction _t = _db.TransactionManager.StartTransaction() )
                {
                    // Get the block table from the drawing
                    BlockTable _bt = (BlockTable)_t.GetObject( _db.BlockTableId, OpenMode.ForRead );
                    // The model space record is opened for write because the new entity is
                    // appended to it.
                    BlockTableRecord _btr = (BlockTableRecord)_t.GetObject( _bt[ BlockTableRecord.ModelSpace ], OpenMode.ForWrite );
                    _btr.AppendEntity( _npl );
                    // Registering the new object with the transaction is required so it is
                    // committed to the database with the transaction.
                    _t.AddNewlyCreatedDBObject( _npl, true );

                    _t.Commit();
                    // The ObjectId is read after commit; it was assigned when the entity was
                    // appended.
                    _ObjId = _npl.ObjectId;
                }
            }

            this.ObjectId = _ObjId;

            return _ObjId;
        }


        /// <summary>
        /// Transferieren der Klothoidenpunkte auf die Tangenten
        /// </summary>
        /// <param name="_CurveStartPunkt"></param>
        /// <param name="_cVec"></param>
        /// <param name="_cVecNext"></param>
        /// <param name="_ScheitelP2"></param>
        public void TransferPointsOnTangenten( Point3d _CurveStartPunkt, Vector3d _cVec, Vector3d _cVecNext, Point3d _ScheitelP2 )
        {
            // The incoming direction is stored reversed, so VectorTanS1 points from the vertex
            // back along the first tangent.
            this._VectorTanS1 = _cVec.Negate();
            this._VectorTanS3 = _cVecNext;
            this._Scheitelpunkt = _ScheitelP2;

            Point3d _P2 = new Point3d(  );
            // The centre M is moved with the same transform as the curve points so it stays
            // consistent with them; it is computed from the old M before M is overwritten below.
            Point3d kp_org = KonstruktionHelper.TransformPointOnTangente( _cVec, _cVecNext, _CurveStartPunkt, this.M, _IsVorbogen );

            List<Point3d> kpoint = new List<Point3d>();

            // Iterates over a copy so the source list is not read while the property is being
            // replaced.
            Point3d[] _tKP = new Point3d[ this.KlothoidenPunkte.Count ];
            this.KlothoidenPunkte.CopyTo( _tKP );

            foreach( Point3d _pt in _tKP )
            {
                _P2 = KonstruktionHelper.TransformPointOnTangente( _cVec, _cVecNext, _CurveStartPunkt, _pt, IsVorbogen );
                kpoint.Add( _P2 );
            }
            // Neue PunkteListe wird gespeichert
            this.KlothoidenPunkte = kpoint;

            // Mittelpunkt wird gespeichert
            this.M = kp_org;

            // StartPunkt übertragen
            this.Ua = kpoint[ 0 ];
            // The scalar X/Y fields duplicate the point and are kept in step with it here; an
            // empty point list would throw on kpoint[0].
            this.UaX = this.Ua.X;
            this.UaY = this.Ua.Y;

            // EndPunkt übertragen
            this.Ue = kpoint[ kpoint.Count - 1 ];
            this.UeX = this.Ue.X;
            this.UeY = this.Ue.Y;
        }



        // ======================================================================
        // Konstruktionshelfer
        #region Methoden


        /// <summary>
        /// Parameter für die Klothoide nach Klothoidentyp
        /// </summary>
        /// <param name="_C"> Krümmungsbheiwert C = Klothoidenwert als Grundindex des Klothoiidentyps </param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public double AausC( double _C, double _Rad )
        {
            // All calc_ wrappers resolve a public static method by name on the chosen type and
            // invoke it with a null target; if that type lacks the method, GetMethod returns null
            // and Invoke throws.
            MethodInfo _methodInfo = _kTyp.GetMethod( "AausC" );
            // The boxed result is unboxed to double, so the target method must return exactly
            // double.
            return (double)_methodInfo.Invoke( null, new object[] { _C, _Rad } );
        }


        /// <summary>
        /// Ermittelt A aus der Länge L
        /// </summary>
        /// <param name="_L"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public double AausL( double _L, double _Rad )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "AausL" );
            return (double)_methodInfo.Invoke( null, new object[] { _L, _Rad } );
        }


        /// <summary>
        /// Ermittelt L aus dem übergebenen A-Wert
        /// </summary>
        /// <param name="_A"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        public double LausA( double _A, double _Rad )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "LausA" );
            return (double)_methodInfo.Invoke( null, new object[] { _A, _Rad } );
        }


        /// <summary>
        /// Berechnung der Tangentenwinkelzunahme tau
        /// </summary>
        /// <param name="_Rad"></param>
        /// <param name="_Lu"></param>
        /// <returns></returns>
        public double calc_tau( double _Rad, double _Lu )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_tau" );
            return (double)_methodInfo.Invoke( null, new object[] { _Rad, _Lu } );
        }


        /// <summary>
        /// Abszisse des Mittelpunktes berechnen
        /// </summary>
        /// <param name="_phi"></param>
        /// <param name="_Xc"></param>
        /// <returns></returns>
        public double calc_m( double _phi, double _Xc )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_m" );
            return (double)_methodInfo.Invoke( null, new object[] { _phi, _Xc } );
        }


        /// <summary>
        /// Berechnung des Wertes dR
        /// </summary>
        /// <returns></returns>
        public double calc_dR( double _A, double _Rad )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_dR" );
            return (double)_methodInfo.Invoke( null, new object[] { _A, _Rad } );
        }


        /// <summary>
        /// Berechnung des Verschiebungswertes des Mittelpunktes vom Bogenmittelpunkt
        /// </summary>
        /// <returns></returns>
        public double calc_Xm( double _Rad, double _A )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_Xm" );
            return (double)_methodInfo.Invoke( null, new object[] { _Rad, _A } );
        }


        /// <summary>
        /// Berechnung des lokalen Y-Wertes
        /// </summary>
        /// <returns></returns>
        public double calc_Yi( double _A, double _Rad, double _Li )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_Yi" );
            return (double)_methodInfo.Invoke( null, new object[] { _A, _Rad, _Li } );
        }


        /// <summary>
        /// Berechnung des lokalen X-Wertes
        /// </summary>
        /// <returns></returns>
        public double calc_Xi( double _A, double _Rad, double _Li )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_Xi" );
            return (double)_methodInfo.Invoke( null, new object[] { _A, _Rad, _Li } );
        }


        /// <summary>
        /// Maximale Entfernung der Klothoide im Tangentenschnittpunktes
        /// </summary>
        /// <returns></returns>
        public double calc_Ldrittel( double _Rad, double _Xc )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_Ldrittel" );
            return (double)_methodInfo.Invoke( null, new object[] { _Rad, _Xc } );
        }


        /// <summary>
        /// Winkel ALPHA zwischen Bernoulli-Lemniskate und Tangente im Radius
        /// </summary>
        /// <returns></returns>
        public double calc_ALPHA( double _Rad, double _Xc )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_ALPHA" );
            return (double)_methodInfo.Invoke( null, new object[] { _Rad, _Xc } );
        }


        /// <summary>
        /// Höhe des Krümmungsverlustes der Klothoide
        /// </summary>
        /// <returns></returns>
        public double calc_H( double _Rad, double _Xc )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_H" );
            return (double)_methodInfo.Invoke( null, new object[] { _Rad, _Xc } );
        }

        /// <summary>
        /// Bogenlänge für Rand des UB
        /// </summary>
        /// <returns></returns>
        public Längen calc_Ls( double _Rad, double _L )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_Ls" );
            // The target must return the Längen struct; any other return type fails at the
            // unboxing cast.
            return (Längen)_methodInfo.Invoke( null, new object[] { _Rad, _L } );
        }


        /// <summary>
        /// Berechnung des PHI Wertes
        /// </summary>
        /// <returns></returns>
        public double calc_PHI( double _Rad, double _Xc )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_PHI" );
            return (double)_methodInfo.Invoke( null, new object[] { _Rad, _Xc } );
        }


        /// <summary>
        /// Klothoidenparameter berechnen
        /// </summary>
        /// <param name="_Rad"></param>
        /// <param name="_Length"></param>
        /// <returns></returns>
        double calc_A( double _Rad, double _Length )
        {
            // Private wrapper; still dispatched by name like the public ones.
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_A" );
            return (double)_methodInfo.Invoke( null, new object[] { _Rad, _Length } );
        }


        /// <summary>
        /// Berechnung der Länge aus dem A-Wert
        /// </summary>
        /// <param name="_A"></param>
        /// <param name="_Rad"></param>
        /// <returns></returns>
        double calc_L( double _A, double _Rad )
        {
            MethodInfo _methodInfo = _kTyp.GetMethod( "calc_L" );
            return (double)_methodInfo.Invoke( null, new object[] { _A, _Rad } );
        }

        #endregion

        // ==================================================================
        // Helferlein
        /// <summary>
        /// Kopiert alle Eigenschaften einer Klasse in die aktuelle Instanz
        /// </summary>
        /// <param name="_von"></param>
        private void CopyProperties( object _von )
        {
            // eigene Properties
            PropertyInfo[] _ppi = GetType().GetProperties();

            // übergebene Instanz Properties
            PropertyInfo[] _poi = _von.GetType().GetProperties();

            // Matching is by name only; a same-named property with a different type makes SetValue
            // throw, and a read-only target property throws as well.
            foreach( PropertyInfo _poii in _poi )
            {
                foreach( PropertyInfo _ppii in _ppi )
                {
                    // Every match is copied, including ObjectId and KlothoidenPunkte, so values
                    // already set on this instance are overwritten by the source's.
                    if( _ppii.Name == _poii.Name )
                        _ppii.SetValue( this, _poii.GetValue( _von, null ), null );
                }
            }

            return;
        }
    }
}
