/*
 * Builds a curve from five picked points in an AutoCAD drawing: two circular arcs joined by a
 * clothoid (the Ei spiral). p2 and p4 are tangent intersection points, and p3 is shared by both
 * tangent pairs. The constructor reads radii and spiral lengths from the command line. It then
 * works out each arc's tangent lengths and places a Vorbogen spiral, an arc and a zero-length
 * Nachbogen spiral at each vertex. Next it fits the Ei spiral after the first arc, and fits the
 * second arc around a computed centre so that it touches the line towards p5. Results are echoed
 * to the editor and, unless calc-only mode is requested, drawn into the database.
 */
using System;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DwgHelper;
using DALNEVAN.Klothoiden;
using DALNEVAN.Helper;

#pragma warning disable IDE0130

namespace DALNEVAN.GleisachseObject
{
    /// <summary>
    /// Holds the five tangent points, the spiral and arc pieces, and the tangent lengths of both
    /// arcs. Its public setters let callers replace points or pieces before calling
    /// CalculateEiKurve and DrawEikurve again.
    /// </summary>
    class Eikurve
    {
        private const double PI = Math.PI;
        private const double PI2 = PI * 2;
        private const double PI12 = PI / 2;
        private const double PI32 = PI * 3 / 2;

        private currentKlothoide _EiKlothoide;
        private currentKlothoide _VorbogenKlothoide;
        private currentKlothoide _NachbogenKlothoide;
        private KlothoidenBogen _KlothoidenBogen;
        private KlothoidenBogen _KlothoidenBogen2;
        private Point3d _p1;
        private Point3d _p2;
        private Point3d _p3;
        private Point3d _p4;
        private Point3d _p5;
        private currentKlothoide _NachBogenKlothoide_Kurve1;
        private currentKlothoide _NachBogenKlothoide_Kurve2;
        /// <summary>
        /// These are static, so each constructor call overwrites them and all instances use the
        /// database, transaction and editor of the most recently constructed one.
        /// </summary>
        private static Database _db;
        private static Transaction _tr;
        private static Editor _ed;

        /// <summary>
        /// These are tangent lengths measured from the vertex (p2 for Kurve1, p4 for Kurve2) to
        /// where the pieces meet the tangent lines. TG1 runs towards p1 or p5 and TG2 towards p3.
        /// The EiKurve_GetStartpunktAufTangenten methods fill them.
        /// </summary>
        private double _TG1_Kurve1 = 0d;
        private double _TG2_Kurve1 = 0d;
        private double _TG1_Kurve2 = 0d;
        private double _TG2_Kurve2 = 0d;
        private double _TanW_Kurve1 = 0d;
        private double _TanW_Kurve2 = 0d;

        public double TG1_Kurve1
        {
            get { return _TG1_Kurve1; }
            set { _TG1_Kurve1 = value; }
        }
        public double TG2_Kurve1
        {
            get { return _TG2_Kurve1; }
            set { _TG2_Kurve1 = value; }
        }
        public double TG1_Kurve2
        {
            get { return _TG1_Kurve2; }
            set { _TG1_Kurve2 = value; }
        }
        public double TG2_Kurve2
        {
            get { return _TG2_Kurve2; }
            set { _TG2_Kurve2 = value; }
        }

        public double TanW_Kurve1
        {
            get
            {
                // Recomputed from the current tangent points on every read.
                return Mathe.Winkel2Geraden(TanVecS1_Kurve1, TanVecS3_Kurve1);
            }
            set
            {
                _TanW_Kurve1 = value;
            }
        }
        public currentKlothoide EiKlothoide
        {
            get
            {
                return _EiKlothoide;
            }
            set
            {
                _EiKlothoide = value;
            }
        }
        public currentKlothoide VorbogenKlothoide
        {
            get
            {
                return _VorbogenKlothoide;
            }
            set
            {
                _VorbogenKlothoide = value;
            }
        }
        public currentKlothoide NachbogenKlothoide
        {
            get
            {
                return _NachbogenKlothoide;
            }
            set
            {
                _NachbogenKlothoide = value;
            }
        }
        public KlothoidenBogen KlothoidenBogen
        {
            get
            {
                return _KlothoidenBogen;
            }
            set
            {
                _KlothoidenBogen = value;
            }
        }
        public KlothoidenBogen KlothoidenBogen2
        {
            get
            {
                return _KlothoidenBogen2;
            }
            set
            {
                _KlothoidenBogen2 = value;
            }
        }

        public Point3d TangentenPunkt_1
        {
            get { return _p1; }
            set { _p1 = value; }
        }
        public Point3d TangentenPunkt_2
        {
            get { return _p2; }
            set { _p2 = value; }
        }
        public Point3d TangentenPunkt_3
        {
            get { return _p3; }
            set { _p3 = value; }
        }
        public Point3d TangentenPunkt_4
        {
            get { return _p4; }
            set { _p4 = value; }
        }
        public Point3d TangentenPunkt_5
        {
            get { return _p5; }
            set { _p5 = value; }
        }

        /// <summary>
        /// These are unit vectors. The S1 and S3 vectors point away from the vertex (p2 or p4)
        /// towards p1/p5 and p3, and the 1S and 3S vectors point from those points back to the
        /// vertex. For Kurve2 the S1 side is p5.
        /// </summary>
        public Vector3d TanVecS1_Kurve1 { get { return TangentenPunkt_2.GetVectorTo(TangentenPunkt_1).GetNormal(); } }
        public Vector3d TanVecS3_Kurve1 { get { return TangentenPunkt_2.GetVectorTo(TangentenPunkt_3).GetNormal(); } }
        public Vector3d TanVec1S_Kurve1 { get { return TangentenPunkt_1.GetVectorTo(TangentenPunkt_2).GetNormal(); } }
        public Vector3d TanVec3S_Kurve1 { get { return TangentenPunkt_3.GetVectorTo(TangentenPunkt_2).GetNormal(); } }
        public Vector3d TanVecS1_Kurve2 { get { return TangentenPunkt_4.GetVectorTo(TangentenPunkt_5).GetNormal(); } }
        public Vector3d TanVecS3_Kurve2 { get { return TangentenPunkt_4.GetVectorTo(TangentenPunkt_3).GetNormal(); } }
        public Vector3d TanVec1S_Kurve2 { get { return TangentenPunkt_5.GetVectorTo(TangentenPunkt_4).GetNormal(); } }
        public Vector3d TanVec3S_Kurve2 { get { return TangentenPunkt_3.GetVectorTo(TangentenPunkt_4).GetNormal(); } }

        /// <summary>
        /// Konstructor for Ei-Kurve-Object.
        /// </summary>
        /// <param name="_e">Actual Editor.</param>
        /// <param name="_d">Actual Database.</param>
        /// <param name="p1">Tangentenpunkt 1</param>
        /// <param name="p2">Tangentenpunkt 2</param>
        /// <param name="p3">Tangentenpunkt 3</param>
        /// <param name="p4">Tangentenpunkt 4</param>
        /// <param name="p5">Tangentenpunkt 5</param>
        public Eikurve(Editor _e, Database _d, Point3d p1, Point3d p2, Point3d p3, Point3d p4, Point3d p5)
        {
            // Both constructors pass true for both flags, so the spiral type prompts and the
            // Vorbogen length prompts are skipped and those spirals get length 0.
            mInit(_e, _d, p1, p2, p3, p4, p5, false, true, true);
        }

        /// <summary>
        /// Konstructor for Ei-Kurve-Object.
        /// </summary>
        /// <param name="_e">Actual Editor.</param>
        /// <param name="_d">Actual Database.</param>
        /// <param name="p1">Tangentenpunkt 1</param>
        /// <param name="p2">Tangentenpunkt 2</param>
        /// <param name="p3">Tangentenpunkt 3</param>
        /// <param name="p4">Tangentenpunkt 4</param>
        /// <param name="p5">Tangentenpunkt 5</param>
        /// <param name="_CalcOnly">true: Ei-Kurve wird nicht berechnet und nicht gezeichnet.</param>
        public Eikurve(Editor _e, Database _d, Point3d p1, Point3d p2, Point3d p3, Point3d p4, Point3d p5, bool _CalcOnly)
        {
            // With _CalcOnly true, work stops after the tangent lengths are computed, so the arcs
            // and the Ei spiral are not placed and nothing is drawn.
            mInit(_e, _d, p1, p2, p3, p4, p5, _CalcOnly, true, true);
        }

        private void mInit(Editor _e, Database _d, Point3d p1, Point3d p2, Point3d p3, Point3d p4, Point3d p5, bool _CalcOnly, bool _vbLIsNull, bool _nbLIsNull)
        {
            _db = _d;
            _tr = _db.TransactionManager.TopTransaction;
            _ed = _e;
            _p1 = p1; _p2 = p2; _p3 = p3; _p4 = p4; _p5 = p5;

            // If the user cancels a prompt, the method returns early and later Klothoide fields
            // stay unset; the curve is then neither calculated nor drawn.
            AbfrageEiKurveParamter(_vbLIsNull, _nbLIsNull);
            // This field is assigned last in the prompt method, so a non-null value means every
            // other spiral field was set as well.
            if (_NachBogenKlothoide_Kurve2 == null) return;
            // This also runs in calc-only mode, so TG1 and TG2 of both arcs are available to
            // callers without drawing.
            EiKurve_GetStartpunktAufTangenten_Kurve1();
            EiKurve_GetStartpunktAufTangenten_Kurve2();
            if (!_CalcOnly)
            {
                // CalculateEiKurve must come first, because DrawEikurve draws the arc and spiral
                // fields that it sets.
                CalculateEiKurve();
                DrawEikurve();
            }
        }

        private void AbfrageEiKurveParamter(bool _vbLIsNull, bool _nbLIsNull)
        {
            // A NaN from GetReal means the prompt was cancelled. Each entered value becomes the
            // next default, so the radius 2 prompt offers the radius just typed for arc 1.
            double radius1 = BenutzerAbfragen.GetReal(_ed, "\nRadius(Kreisbogen-1):", false, true, DALNEVANConstanten.VorgabeRadius);
            if (double.IsNaN(radius1)) return;
            DALNEVANConstanten.VorgabeRadius = radius1;

            KlothoideTyp vorbogenTyp;
            // When the flag is true, the type prompt is skipped and Ohne is used, which also skips
            // the length prompt.
            if (!_vbLIsNull)
            {
                vorbogenTyp = DALNEVANBenutzerAbfragen.GetKlothoidenTyp(_ed, "Vorbogentyp(Kreisbogen-1)?: ", DALNEVANConstanten.KlothoideTyp);
                if (vorbogenTyp == KlothoideTyp.None) return;
                DALNEVANConstanten.KlothoideTyp = vorbogenTyp;
            }
            else
            {
                vorbogenTyp = KlothoideTyp.Ohne;
            }
            double vorbogenLaenge = 0d;
            if (vorbogenTyp != KlothoideTyp.Ohne)
                vorbogenLaenge = BenutzerAbfragen.GetReal(_ed, "\nStart-VorbogenLänge(Kreisbogen-1):", false, true, DALNEVANConstanten.VorgabeVorbogenLänge);
            // If the length prompt was skipped, the length is still 0, so this check passes and 0
            // is stored as the next default length.
            if (double.IsNaN(vorbogenLaenge)) return;
            DALNEVANConstanten.VorgabeVorbogenLänge = vorbogenLaenge;
            // Ohne is replaced by the plain Klothoide type, so a spiral object is built even when
            // none was asked for, with length 0.
            if (vorbogenTyp == KlothoideTyp.Ohne) vorbogenTyp = KlothoideTyp.Klothoide;
            _VorbogenKlothoide = new currentKlothoide(true, (short)vorbogenTyp, vorbogenLaenge, radius1, true);
            // The arc-1 exit spiral always gets length 0, with the same type and radius as its
            // entry spiral.
            _NachBogenKlothoide_Kurve1 = new currentKlothoide(false, (short)vorbogenTyp, 0d, radius1, true);

            double radius2 = BenutzerAbfragen.GetReal(_ed, "\nRadius(Kreisbogen-2):", false, true, DALNEVANConstanten.VorgabeRadius);
            if (double.IsNaN(radius2)) return;
            DALNEVANConstanten.VorgabeRadius = radius2;

            // The default of 10 is fixed; it is neither read from nor saved to the stored
            // defaults.
            double eiLaenge = BenutzerAbfragen.GetReal(_ed, "\nEi-VorbogenLänge:", false, false, 10d);
            if (double.IsNaN(eiLaenge)) return;
            // This is built as a Klothoide from radius1 to radius2 and kept in a currentKlothoide
            // field. CalculateEiKurve casts it back to reach NormKlothoideR1 and NormKlothoideR2.
            _EiKlothoide = new Klothoide(eiLaenge, radius1, radius2, true);

            KlothoideTyp nachbogenTyp;
            // This prompt is governed by the same flag as the arc-1 type prompt.
            if (!_vbLIsNull)
            {
                nachbogenTyp = DALNEVANBenutzerAbfragen.GetKlothoidenTyp(_ed, "Vorbogentyp(Kreisbogen-2)?: ", DALNEVANConstanten.KlothoideTyp);
                if (nachbogenTyp == KlothoideTyp.None) return;
                DALNEVANConstanten.KlothoideTyp = nachbogenTyp;
            }
            else
            {
                nachbogenTyp = KlothoideTyp.Ohne;
            }
            double nachbogenLaenge = 0d;
            if (nachbogenTyp != KlothoideTyp.Ohne)
                nachbogenLaenge = BenutzerAbfragen.GetReal(_ed, "\nStart-VorbogenLänge(Kreisbogen-2):", false, true, DALNEVANConstanten.VorgabeVorbogenLänge);
            if (double.IsNaN(nachbogenLaenge)) return;
            DALNEVANConstanten.VorgabeVorbogenLänge = nachbogenLaenge;
            if (nachbogenTyp == KlothoideTyp.Ohne) nachbogenTyp = KlothoideTyp.Klothoide;
            _NachbogenKlothoide = new currentKlothoide(true, (short)nachbogenTyp, nachbogenLaenge, radius2, true);
            _NachBogenKlothoide_Kurve2 = new currentKlothoide(false, (short)nachbogenTyp, 0d, radius2, true);
        }

        public void CalculateEiKurve()
        {
            // First arc at vertex p2. The tangent lengths are refreshed, then the entry spiral is
            // placed at TG1 along p2→p1 and the exit spiral at TG2 along p2→p3. The arc is then
            // built from their values.
            _TanW_Kurve1 = Mathe.Winkel2Geraden(TanVecS1_Kurve1, TanVecS3_Kurve1);
            EiKurve_GetStartpunktAufTangenten_Kurve1();
            Point3d startAufTangente = TangentenPunkt_2.Add(TanVecS1_Kurve1.MultiplyBy(_TG1_Kurve1));
            Point3d endeAufTangente = TangentenPunkt_2.Add(TanVecS3_Kurve1.MultiplyBy(_TG2_Kurve1));
            _VorbogenKlothoide.TransferPointsOnTangenten(startAufTangente, TanVec1S_Kurve1, TanVecS3_Kurve1, _p2);
            _NachBogenKlothoide_Kurve1.TransferPointsOnTangenten(endeAufTangente, TanVec3S_Kurve1, TanVecS1_Kurve1, _p2);
            _KlothoidenBogen = new KlothoidenBogen(_VorbogenKlothoide.Radius, _NachBogenKlothoide_Kurve1.M, _VorbogenKlothoide.Ue, _NachBogenKlothoide_Kurve1.Ue);

            // The second arc at vertex p4 is built the same way, with TG1 measured towards p5 and
            // TG2 towards p3.
            _TanW_Kurve2 = Mathe.Winkel2Geraden(TanVecS1_Kurve2, TanVecS3_Kurve2);
            EiKurve_GetStartpunktAufTangenten_Kurve2();
            startAufTangente = TangentenPunkt_4.Add(TanVecS1_Kurve2.MultiplyBy(_TG1_Kurve2));
            endeAufTangente = TangentenPunkt_4.Add(TanVecS3_Kurve2.MultiplyBy(_TG2_Kurve2));
            _NachbogenKlothoide.TransferPointsOnTangenten(startAufTangente, TanVec1S_Kurve2, TanVecS3_Kurve2, _p4);
            _NachBogenKlothoide_Kurve2.TransferPointsOnTangenten(endeAufTangente, TanVec3S_Kurve2, TanVecS1_Kurve2, _p4);
            _KlothoidenBogen2 = new KlothoidenBogen(_NachbogenKlothoide.Radius, _NachbogenKlothoide.M, _NachbogenKlothoide.Ue, _NachBogenKlothoide_Kurve2.Ue);

            // The Ei spiral is placed after the end of arc 1. tangentenPunkt lies on p2→p3 at the
            // arc end's distance from p2 minus tk; for example, a distance of 50 and tk of 12 put
            // it 38 from p2.
            Point3d bogenEndpunkt = _KlothoidenBogen.Endpunkt;
            Klothoide eiKlothoide = (Klothoide)_EiKlothoide;
            double tau = eiKlothoide.NormKlothoideR1.Tau;
            double tk = eiKlothoide.NormKlothoideR1.Tk;
            double abstandEndpunkt = _p2.DistanceTo(bogenEndpunkt);
            double abstandTangente = abstandEndpunkt - tk;
            Point3d tangentenPunkt = _p2.Add(TanVecS3_Kurve1.MultiplyBy(abstandTangente));
            double tangentenWinkel = Mathe.Winkel2Geraden(TanVecS1_Kurve1, TanVecS3_Kurve1);
            double drehWinkel = tangentenWinkel + tau;
            // The S1 direction is rotated counterclockwise about Z by the tangent angle plus tau
            // and then reversed. tkPunkt steps back cos(tau)·tk against this direction, and the
            // start point then steps X along it.
            Vector3d richtung = TanVecS1_Kurve1.RotateBy(drehWinkel, new Vector3d(0d, 0d, 1d)).Negate();
            Point3d tkPunkt = tangentenPunkt.Add(richtung.Negate().MultiplyBy(Math.Cos(tau) * tk));
            Point3d eiStartpunkt = tkPunkt.Add(richtung.MultiplyBy(eiKlothoide.NormKlothoideR1.X));
            // The Ei spiral receives its start point, its incoming direction towards
            // tangentenPunkt and its outgoing direction towards the arc end, with tangentenPunkt
            // as its vertex.
            _EiKlothoide.TransferPointsOnTangenten(eiStartpunkt, eiStartpunkt.GetVectorTo(tangentenPunkt).GetNormal(), tangentenPunkt.GetVectorTo(bogenEndpunkt).GetNormal(), tangentenPunkt);

            // The second arc's centre is found from the Ei start: step Xm (xmPunkt) and X (xPunkt)
            // against richtung, then step Ym from xmPunkt in the direction from xPunkt to the Ei
            // spiral's end.
            Klothoide normKlothoide = eiKlothoide.NormKlothoideR2;
            Point3d xmPunkt = eiStartpunkt.Add(richtung.Negate().MultiplyBy(normKlothoide.Xm));
            Point3d xPunkt = eiStartpunkt.Add(richtung.Negate().MultiplyBy(normKlothoide.X));
            Vector3d ueRichtung = xPunkt.GetVectorTo(_EiKlothoide.Ue).GetNormal();
            Point3d mittelpunkt = xmPunkt.Add(ueRichtung.MultiplyBy(normKlothoide.Ym));
            // nachbogenPunkt is where a line from p5 touches the circle. The angle at the centre
            // between centre→p5 and centre→touch point is π/2 − asin(R/d). With R 300 and d 600,
            // asin gives 30°, so the direction turns 60° counterclockwise, and cos 60° equals R/d
            // as a tangent requires. If p5 lies inside the circle, R/d exceeds 1 and Math.Asin
            // returns NaN.
            double abstandP5 = mittelpunkt.DistanceTo(_p5);
            double winkelP5 = Math.Asin(normKlothoide.Radius / abstandP5);
            double drehungRadius = PI12 - winkelP5;
            Vector3d radiusRichtung = mittelpunkt.GetVectorTo(_p5).GetNormal().RotateBy(drehungRadius, new Vector3d(0d, 0d, 1d));
            Point3d nachbogenPunkt = mittelpunkt.Add(radiusRichtung.MultiplyBy(normKlothoide.Radius));
            // Used only in the output below.
            Point3d tkPunkt2 = xPunkt.Add(richtung.MultiplyBy(normKlothoide.X - Math.Cos(normKlothoide.Tau) * normKlothoide.Tk));
            // Replaces the second arc built above with one around the computed centre, running
            // from the Ei spiral's end to the tangent point towards p5.
            _KlothoidenBogen2 = new KlothoidenBogen(normKlothoide.Radius, mittelpunkt, _EiKlothoide.Ue, nachbogenPunkt);

            // Uses reflection to write every public property of the R2 norm spiral that is not
            // null to the command line.
            foreach (PropertyInfo property in normKlothoide.GetType().GetProperties())
            {
                object value = property.GetValue(normKlothoide, null);
                if (value != null) _ed.WriteMessage("\n" + property.Name + ": " + value.ToString());
            }
            _ed.WriteMessage("\n-------------------------------------------------");
            // Coordinates are written as '(x y 0.0) lists. Replacing ',' with '.' keeps a decimal
            // point when the current culture uses a decimal comma.
            _ed.WriteMessage("\n_EiKlothoide.M: '(" + _EiKlothoide.M.X.ToString().Replace(',', '.') + " " + _EiKlothoide.M.Y.ToString().Replace(',', '.') + " 0.0)");
            _ed.WriteMessage("\nTau[Grad]: " + Mathe.RadInGrad(normKlothoide.Tau).ToString());
            _ed.WriteMessage("\nNBPOINT': '(" + nachbogenPunkt.X.ToString().Replace(',', '.') + " " + nachbogenPunkt.Y.ToString().Replace(',', '.') + " 0.0)");
            _ed.WriteMessage("\npM': '(" + mittelpunkt.X.ToString().Replace(',', '.') + " " + mittelpunkt.Y.ToString().Replace(',', '.') + " 0.0)");
            _ed.WriteMessage("\npUe: '(" + _EiKlothoide.Ue.X.ToString().Replace(',', '.') + " " + _EiKlothoide.Ue.Y.ToString().Replace(',', '.') + " 0.0)");
            _ed.WriteMessage("\npUa: '(" + eiStartpunkt.X.ToString().Replace(',', '.') + " " + eiStartpunkt.Y.ToString().Replace(',', '.') + " 0.0)");
            _ed.WriteMessage("\np22'x: '(" + xPunkt.X.ToString().Replace(',', '.') + " " + xPunkt.Y.ToString().Replace(',', '.') + " 0.0)");
            _ed.WriteMessage("\np22': '(" + tkPunkt2.X.ToString().Replace(',', '.') + " " + tkPunkt2.Y.ToString().Replace(',', '.') + " 0.0)");
        }

        public void DrawEikurve()
        {
            // Draws in order the entry spiral, the first arc, the Ei spiral, the second arc and
            // the second Vorbogen spiral; CalculateEiKurve must have set each of them.
            _VorbogenKlothoide.Draw(_db);
            _KlothoidenBogen.Draw(_db);
            _EiKlothoide.Draw(_db);
            _KlothoidenBogen2.Draw(_db);
            _NachbogenKlothoide.Draw(_db);
        }

        private void EiKurve_GetStartpunktAufTangenten_Kurve1()
        {
            // winkel is π minus the angle between the two tangent directions at p2. For example,
            // tangents at a right angle give winkel π/2 and tan(π/4) = 1, so tangente1 = Radius +
            // DR; sin(winkel) = 1, so verschiebung equals the DR difference.
            double winkel = PI - TanVecS1_Kurve1.GetAngleTo(TanVecS3_Kurve1);
            double halberWinkel = winkel / 2d;
            double tangente1 = (_VorbogenKlothoide.Radius + _VorbogenKlothoide.DR) * Math.Tan(halberWinkel);
            // Both tangent parts use the entry spiral's radius, and both spirals were built with
            // radius1.
            double tangente2 = (_VorbogenKlothoide.Radius + _NachBogenKlothoide_Kurve1.DR) * Math.Tan(halberWinkel);
            double differenz;
            if (_VorbogenKlothoide.DR > _NachBogenKlothoide_Kurve1.DR)
                differenz = _VorbogenKlothoide.DR - _NachBogenKlothoide_Kurve1.DR;
            else
                differenz = _NachBogenKlothoide_Kurve1.DR - _VorbogenKlothoide.DR;
            // If p1, p2 and p3 are collinear with p2 between them, winkel and its sine are 0, so
            // verschiebung becomes infinite, or NaN when the DR values are equal.
            double verschiebung = differenz / Math.Sin(winkel);
            // The DR difference shifts the tangent points, added on the entry side and subtracted
            // on the exit side. The signs are reversed when only the entry spiral has a nonzero A.
            _TG1_Kurve1 = _VorbogenKlothoide.Xm + tangente1 + verschiebung;
            _TG2_Kurve1 = _NachBogenKlothoide_Kurve1.Xm + tangente2 - verschiebung;
            if (_VorbogenKlothoide.A > 0d && _NachBogenKlothoide_Kurve1.A == 0d)
            {
                _TG1_Kurve1 = _VorbogenKlothoide.Xm + tangente1 - verschiebung;
                _TG2_Kurve1 = _NachBogenKlothoide_Kurve1.Xm + tangente2 + verschiebung;
            }
        }

        private void EiKurve_GetStartpunktAufTangenten_Kurve2()
        {
            // Same calculation for vertex p4, using the second Vorbogen spiral's radius (radius2)
            // for both tangent parts.
            double winkel = PI - TanVecS1_Kurve2.GetAngleTo(TanVecS3_Kurve2);
            double halberWinkel = winkel / 2d;
            double tangente1 = (_NachbogenKlothoide.Radius + _NachbogenKlothoide.DR) * Math.Tan(halberWinkel);
            double tangente2 = (_NachbogenKlothoide.Radius + _NachBogenKlothoide_Kurve2.DR) * Math.Tan(halberWinkel);
            double differenz;
            if (_NachbogenKlothoide.DR > _NachBogenKlothoide_Kurve2.DR)
                differenz = _NachbogenKlothoide.DR - _NachBogenKlothoide_Kurve2.DR;
            else
                differenz = _NachBogenKlothoide_Kurve2.DR - _NachbogenKlothoide.DR;
            double verschiebung = differenz / Math.Sin(winkel);
            _TG1_Kurve2 = _NachbogenKlothoide.Xm + tangente1 + verschiebung;
            _TG2_Kurve2 = _NachBogenKlothoide_Kurve2.Xm + tangente2 - verschiebung;
            if (_NachbogenKlothoide.A > 0d && _NachBogenKlothoide_Kurve2.A == 0d)
            {
                _TG1_Kurve2 = _NachbogenKlothoide.Xm + tangente1 - verschiebung;
                _TG2_Kurve2 = _NachBogenKlothoide_Kurve2.Xm + tangente2 + verschiebung;
            }
        }
    }
}
