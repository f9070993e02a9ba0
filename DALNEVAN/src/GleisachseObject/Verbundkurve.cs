/*
 * Builds a compound curve at one tangent corner: an entry transition, a circular arc and an exit
 * transition. Point 2 is the corner, and points 1 and 3 set the incoming and outgoing legs.
 * Construction stores the points, prompts for radius, transition types and lengths, and computes
 * how far from the corner each transition meets its leg. Unless the calculation-only mode is
 * chosen, it then places both transitions on the legs, derives the arc and draws all three. In
 * that mode a caller may move the tangent points and must call CalculateVerbundKurve before
 * DrawVerbundkurve. Database, transaction and editor are static and so shared by all instances.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using DALNEVAN.Helper;
using DALNEVAN.Klothoiden;

namespace DALNEVAN.GleisachseObject
{
    class Verbundkurve
    {

        #region winkelconstanten
        private const double PI = System.Math.PI;
        private const double PI2 = PI * 2;
        private const double PI12 = PI / 2;
        private const double PI32 = PI * 3 / 2;
        #endregion

        /// <summary>
        /// Distances from the corner along legs 1 and 3 to where the entry and exit transitions
        /// meet them.
        /// </summary>
        private double _TG1_ = 0.0;
        private double _TG2_ = 0.0;
        private double _TanW = 0.0;



        private Klothoiden.currentKlothoide _VorbogenKlothoide;

        public double TG1
        {
            get { return _TG1_; }
            set { _TG1_ = value; }
        }

        public double TG2
        {
            get { return _TG2_; }
            set { _TG2_ = value; }
        }

        public double TanW
        {
            // Recomputed from the current tangent points on every read, so it follows moved
            // points.
            get { return DwgHelper.Mathe.Winkel2Geraden(TanVecS1, TanVecS3); }
            set { _TanW = value; }
        }

        public Klothoiden.currentKlothoide VorbogenKlothoide
        {
            get { return _VorbogenKlothoide; }
            set { _VorbogenKlothoide = value; }
        }
        private Klothoiden.currentKlothoide _NachbogenKlothoide;

        public Klothoiden.currentKlothoide NachbogenKlothoide
        {
            get { return _NachbogenKlothoide; }
            set { _NachbogenKlothoide = value; }
        }

        private Klothoiden.KlothoidenBogen _KlothoidenBogen;

        public Klothoiden.KlothoidenBogen KlothoidenBogen
        {
            get { return _KlothoidenBogen; }
            set { _KlothoidenBogen = value; }
        }

        /// <summary>
        /// Point 2 is the corner; points 1 and 3 lie on the incoming and outgoing legs.
        /// </summary>
        private Point3d _p1;

        public Point3d TangentenPunkt_1
        {
            get { return _p1; }
            set { _p1 = value; }
        }
        private Point3d _p2;

        public Point3d TangentenPunkt_2
        {
            get { return _p2; }
            set { _p2 = value; }
        }
        private Point3d _p3;

        public Point3d TangentenPunkt_3
        {
            get { return _p3; }
            set { _p3 = value; }
        }

        /// <summary>
        /// Unit leg vectors: S1 and S3 point away from the corner, 1S and 3S toward it.
        /// </summary>
        public Vector3d TanVecS1
        {
            get { return TangentenPunkt_2.GetVectorTo(TangentenPunkt_1).GetNormal(); }
        }
        public Vector3d TanVecS3
        {
            get { return TangentenPunkt_2.GetVectorTo(TangentenPunkt_3).GetNormal(); }
        }
        public Vector3d TanVec1S
        {
            get { return TangentenPunkt_1.GetVectorTo(TangentenPunkt_2).GetNormal(); }
        }
        public Vector3d TanVec3S
        {
            get { return TangentenPunkt_3.GetVectorTo(TangentenPunkt_2).GetNormal(); }
        }


        /// <summary>
        /// Static: each new instance, including the two built by Wendeklothoide, overwrites these
        /// for all instances.
        /// </summary>
        static Autodesk.AutoCAD.DatabaseServices.Database _db;
        static Autodesk.AutoCAD.DatabaseServices.Transaction _tr;
        static Autodesk.AutoCAD.EditorInput.Editor _ed;

        public Verbundkurve(
            Autodesk.AutoCAD.EditorInput.Editor _e,
            Autodesk.AutoCAD.DatabaseServices.Database _d,
            Point3d p1,
            Point3d p2,
            Point3d p3)
        {
            mInit(_e, _d, p1, p2, p3, false, false, false);
        }
        /// <summary>
        /// With _CalcOnly true the constructor stops after the tangent lengths; placing and drawing
        /// are left to the caller.
        /// </summary>
        public Verbundkurve(
            Autodesk.AutoCAD.EditorInput.Editor _e,
            Autodesk.AutoCAD.DatabaseServices.Database _d,
            Point3d p1,
            Point3d p2,
            Point3d p3,
            bool _CalcOnly)
        {
            mInit(_e, _d, p1, p2, p3, _CalcOnly, false, false);
        }
        /// <param name="_vbLIsNull">Var.Bog.Klothoide LängeIstNull</param>
        /// <param name="_nbLIsNull">Nachbog. Klothoide  LängeIstNull</param>
        public Verbundkurve(
            Autodesk.AutoCAD.EditorInput.Editor _e,
            Autodesk.AutoCAD.DatabaseServices.Database _d,
            Point3d p1,
            Point3d p2,
            Point3d p3,
            bool _CalcOnly,
            bool _vbLIsNull,
            bool _nbLIsNull)
        {
            mInit(_e, _d, p1, p2, p3, _CalcOnly, _vbLIsNull, _nbLIsNull);
        }

        private void mInit(
            Autodesk.AutoCAD.EditorInput.Editor _e,
            Autodesk.AutoCAD.DatabaseServices.Database _d,
            Point3d p1,
            Point3d p2,
            Point3d p3,
            bool _CalcOnly,
            bool _vbLIsNull,
            bool _nbLIsNull)
        {
            _db = _d;
            _tr = _db.TransactionManager.TopTransaction;
            _ed = _e;
            _p1 = p1;
            _p2 = p2;
            _p3 = p3;
            // Each return inside this method (a cancelled prompt) leaves one or both transitions
            // unassigned; the curve is then neither calculated nor drawn.
            AbfrageVerbundKurveParamter(_vbLIsNull, _nbLIsNull);
            if (_NachbogenKlothoide == null) return;
            VerbundKurve_GetStartpunktAufTangenten();
            if (!_CalcOnly)
            {
                CalculateVerbundKurve();
                DrawVerbundkurve();
            }
        }


        private void AbfrageVerbundKurveParamter(bool _vbLIsNull, bool _nbLIsNull)
        {

            // None marks a cancelled type prompt; Ohne marks no transition and is later turned
            // into Klothoide with length 0.
            KlothoideTyp _KTyp = KlothoideTyp.None;
            double _radius;
            double _length;

            _radius = DwgHelper.BenutzerAbfragen.GetReal(
               _ed, "\nRadius:", false, true, DALNEVANConstanten.VorgabeRadius);
            // NaN marks a cancelled prompt; the accepted radius becomes the default for the next
            // prompt.
            if (Double.IsNaN(_radius)) return;
            DALNEVANConstanten.VorgabeRadius = _radius;

            if (!_vbLIsNull)
            {
                _KTyp = DALNEVANBenutzerAbfragen.GetKlothoidenTyp(_ed,
                    "Vorbogentyp? ", DALNEVANConstanten.KlothoideTyp);
                if (_KTyp == KlothoideTyp.None) return;
                DALNEVANConstanten.KlothoideTyp = _KTyp;
            }
            else
            {
                // A forced-zero entry skips the type prompt.
                _KTyp = KlothoideTyp.Ohne;
            }

            _length = 0.0;
            if (_KTyp != KlothoideTyp.Ohne)
                _length = DwgHelper.BenutzerAbfragen.GetReal(
                   _ed, "\nStart-VorbogenLänge:", false, true, DALNEVANConstanten.VorgabeVorbogenLänge);
            
            // _length stays 0.0 when no length was asked, so this test only catches a cancelled
            // length prompt.
            if (Double.IsNaN(_length)) return;
            DALNEVANConstanten.VorgabeVorbogenLänge = _length;


            // Ohne is mapped only after the length is fixed at 0, so a zero-length transition
            // object is still built.
            if (_KTyp == KlothoideTyp.Ohne)
                _KTyp = KlothoideTyp.Klothoide;
            
            // The entry transition gets true as first argument and the exit one false; both use
            // the same radius.
            _VorbogenKlothoide = new currentKlothoide(true, (short)_KTyp, _length, _radius, true);

            double _l_n;
            if (!_nbLIsNull)
            {
                // The exit type is asked only when the entry has no transition (stored as length
                // 0); otherwise the entry type is used for both.
                if (_VorbogenKlothoide.A == 0)
                {
                    _KTyp = DALNEVANBenutzerAbfragen.GetKlothoidenTyp(_ed,
                        "Vorbogentyp? ", DALNEVANConstanten.KlothoideTyp);
                    if (_KTyp == KlothoideTyp.None) return;
                    DALNEVANConstanten.KlothoideTyp = _KTyp;
                }
            }
            else
            {
                _KTyp = KlothoideTyp.Ohne;
            }


            _l_n = 0.0;
            if (_KTyp != KlothoideTyp.Ohne)
                _l_n = DwgHelper.BenutzerAbfragen.GetReal(
                   _ed, "\nEnde-VorbogenLänge:", false, true, DALNEVANConstanten.VorgabeVorbogenLänge);

            if (_KTyp == KlothoideTyp.Ohne)
                _KTyp = KlothoideTyp.Klothoide;

            if (Double.IsNaN(_l_n)) return;

            DALNEVANConstanten.VorgabeVorbogenLänge = _l_n;

            _NachbogenKlothoide = new currentKlothoide(false, (short)_KTyp, _l_n, _radius, true);
        }


        public void CalculateVerbundKurve()
        {

            // Tangentenwinkel

            _TanW = DwgHelper.Mathe.Winkel2Geraden(TanVecS1, TanVecS3);

            //Tangenten Teillängen
            VerbundKurve_GetStartpunktAufTangenten();

            // Tangent lengths are recomputed first because the tangent points may have been moved
            // since construction.
            Point3d _t1, _t2;



            // Example: corner (0,0), point 1 at (-10,0) and TG1 = 4 give _t1 = (-4,0).
            _t1 = TangentenPunkt_2 + (TanVecS1 * _TG1_);
            _t2 = TangentenPunkt_2 + (TanVecS3 * _TG2_);

            // Each transition is placed from its leg point heading toward the corner, with the
            // other leg's outward direction and the corner passed along.
            _VorbogenKlothoide.TransferPointsOnTangenten(
                _t1, TanVec1S, TanVecS3, /*newP*/_p2);

            _NachbogenKlothoide.TransferPointsOnTangenten(
                _t2, TanVec3S, TanVecS1, /*newP*/_p2);

            // The arc takes the entry radius, the exit transition's M as centre and the two Ue
            // points as ends, so both transitions must be placed first.
            _KlothoidenBogen = new Klothoiden.KlothoidenBogen(
                _VorbogenKlothoide.Radius,
                _NachbogenKlothoide.M,
                _VorbogenKlothoide.Ue,
                _NachbogenKlothoide.Ue
                );

        }
        /// <summary>
        /// _KlothoidenBogen is assigned only in CalculateVerbundKurve, which must run before this.
        /// </summary>
        public void DrawVerbundkurve()
        {
            _NachbogenKlothoide.Draw(
                    _db);
            _VorbogenKlothoide.Draw(
                    _db);
            _KlothoidenBogen.Draw(
                _db);
        }
        /// <summary>
        /// Berechnung der Tangenten zwischen TangentenPunkt und Kurvenstart
        /// </summary>
        private void VerbundKurve_GetStartpunktAufTangenten()
        {

            double _einKGW;
            double _zweiKGW;
            // This is the deflection angle, PI minus the angle between the two outward legs.
            // Straight legs give 0, which makes both tangent lengths 0 and the Sin below
            // zero.
            double _ZweiGeradenWinkel = PI - TanVecS1.GetAngleTo(TanVecS3);
            double _halberWinkel = _ZweiGeradenWinkel / 2;

            //Add second TanPoints from TanPoint1

            _einKGW = (_VorbogenKlothoide.Radius + _VorbogenKlothoide.DR) * Math.Tan(_halberWinkel);
            _zweiKGW = (_VorbogenKlothoide.Radius + _NachbogenKlothoide.DR) * Math.Tan(_halberWinkel);

            double _drWinkel = 0;


            double _KGT3_1;

            // _drWinkel holds the absolute difference of the two DR values.
            if (_VorbogenKlothoide.DR > _NachbogenKlothoide.DR)
                _drWinkel = _VorbogenKlothoide.DR - _NachbogenKlothoide.DR;
            else
                _drWinkel = _NachbogenKlothoide.DR - _VorbogenKlothoide.DR;

            _KGT3_1 = _drWinkel / Math.Sin(_ZweiGeradenWinkel);


            // Example: deflection 90°, R 500, entry DR 2, exit DR 1: both KGW values are (R +
            // DR)·1, giving 502 and 501, and the correction is 1/1 = 1; the branch below then
            // gives TG1 = Xm + 501 and TG2 = Xm + 502. Equal DR values give no correction.
            _TG1_ = _VorbogenKlothoide.Xm + _einKGW + _KGT3_1;
            _TG2_ = _NachbogenKlothoide.Xm + _zweiKGW - _KGT3_1;

            // If the entry transition has the larger shift, the correction changes sign.
            if (_VorbogenKlothoide.DR > _NachbogenKlothoide.DR)
            {
                _TG1_ = _VorbogenKlothoide.Xm + _einKGW - _KGT3_1;
                _TG2_ = _NachbogenKlothoide.Xm + _zweiKGW + _KGT3_1;
            }

        }

    }
}
