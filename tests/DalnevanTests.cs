/*
 * Tests the DALNEVAN track-design plug-in in two ways. Commands and answers are typed against
 * small drawings, and the entities they add are counted or measured. The clothoid, arc and
 * compound-curve classes are also called directly and checked against closed formulas and a
 * numeric Fresnel integral. Drawings are text with one handled entity per line, and Neu, Punkte
 * and Acad.Get read results back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using DALNEVAN.GleisachseObject;
using DALNEVAN.Klothoiden;
using Xunit;

namespace Tests
{
    public class DalnevanTests
    {
        static readonly System.Reflection.Assembly Plugin = typeof(DALNEVAN.DALNEVAN).Assembly;

        /// <summary>
        /// A2 ends at (10·cos 30°, 10·sin 30°), so A1 to A2 is 30° and A1 to A3 is 90°. B1 is a
        /// polyline and must be refused.
        /// </summary>
        const string DreiLinien =
            "Line; Handle=A1; StartPoint=0,0,0; EndPoint=10,0,0\n" +
            "Line; Handle=A2; StartPoint=0,0,0; EndPoint=8.660254037844387,5,0\n" +
            "Line; Handle=A3; StartPoint=0,0,0; EndPoint=0,10,0\n" +
            "Polyline2d; Handle=B1; Vertices=0,0,0 5,5,0\n";

        // Sechs Scheitel; an den Ecken 1 und 4 nach links, an 2 und 3 nach rechts.
        const string Polygon = "Polyline2d; Handle=F1; Vertices=0,0,0 100,0,0 200,50,0 300,70,0 400,0,0 500,0,0\n";
        // Sechs Scheitel, überall nach rechts.
        const string PolygonRechts = "Polyline2d; Handle=F1; Vertices=0,0,0 100,0,0 200,-30,0 300,-90,0 380,-180,0 430,-280,0\n";
        /// <summary>
        /// Answers for one corner: radius 100, type K, then 20 and 20. The Verbundkurve test
        /// matches these with Klothoide(20, 100).
        /// </summary>
        const string V = "100\nK\n20\n20\n";

        static List<T> Neu<T>() where T : Entity
        {
            // Skipping F1, the input polygon, leaves what the command added, in the order it was
            // added.
            return Acad.ModelSpace().OfType<T>().Where(e => e.Handle.ToString() != "F1").ToList();
        }

        static List<Point3d> Punkte(Polyline2d _pl)
        {
            // Enumerating a Polyline2d yields its vertex ids, and each vertex is read back by
            // handle.
            return _pl.Cast<ObjectId>().Select(v => Acad.Get<Vertex2d>(v.Handle.ToString()).Position).ToList();
        }

        /// <summary>Abstand des Punkts von der Geraden durch a und b.</summary>
        static double Abstand(Point3d _p, Point3d _a, Point3d _b)
        {
            Vector3d d = _a.GetVectorTo(_b).GetNormal();
            Vector3d v = _a.GetVectorTo(_p);
            // This is the Z of the cross product of v with the unit direction. For a=(0,0),
            // b=(10,0), p=(3,4) it gives |3·0 - 4·1| = 4.
            return Math.Abs(v.X * d.Y - v.Y * d.X);
        }

        [Fact]
        public void XXX_GibtDieWinkelZurErstenLinieInBeidenRichtungen()
        {
            // A run without commands records the untouched drawing, because XXX must only print
            // angles.
            Acad.Run(DreiLinien, "", Plugin);
            string before = Acad.Drawing();
            string output = Acad.Run(DreiLinien, "XXX\nA1\nA2\nB1\nA3\n\n", Plugin);

            Assert.Contains("w1: 30\nw2: 30\n", output);
            Assert.Contains("Linie wählen: B1\nKeine Linie gewähle:", output);
            Assert.Contains("w1: 90\nw2: 90\n", output);
            Assert.Equal(before, Acad.Drawing());
        }

        [Fact]
        public void Direkt_ZeichnetDenKlothoidenbogenZwischenR1UndR2()
        {
            Acad.Run("", "TK-GleiskonstruktionDirekt\n300\n150\n100\n", Plugin);
            Polyline2d pl = Neu<Polyline2d>().Single();
            // The transition length is A²/R2 - A²/R1 = 10000/150 - 10000/300 ≈ 33.333.
            Assert.Equal(100.0 * 100 / 150 - 100.0 * 100 / 300, pl.Length, 3);

            // Radius 0 ist erlaubt und gibt keine Klothoide endloser Länge.
            Assert.DoesNotContain("Exception", Acad.Run("", "TK-GleiskonstruktionDirekt\n0\n150\n100\n", Plugin));
        }

        [Fact]
        public void Direkt_EXitEndetOhneZeichnen()
        {
            string output = Acad.Run("", "TK-GleiskonstruktionDirekt\n300\ne\n", Plugin);
            Assert.DoesNotContain("Parameter-A", output);
            Assert.Empty(Neu<Entity>());
        }

        [Fact]
        public void Gleiskonstruktion_VerbundkurvenAnAllenEcken_BeginnenAufIhrenTangenten()
        {
            string output = Acad.Run(Polygon, "TK-Gleiskonstruktion\nF1\n" + string.Concat(Enumerable.Repeat("V\n" + V, 4)), Plugin);
            Assert.DoesNotContain("Exception", output);
            List<Polyline2d> uebergaenge = Neu<Polyline2d>();
            List<Arc> boegen = Neu<Arc>();
            Assert.Equal(8, uebergaenge.Count);
            Assert.Equal(4, boegen.Count);
            Point3d[] p = { new Point3d(0, 0, 0), new Point3d(100, 0, 0), new Point3d(200, 50, 0), new Point3d(300, 70, 0), new Point3d(400, 0, 0), new Point3d(500, 0, 0) };
            for (int ecke = 0; ecke < 4; ecke++)
            {
                // Gezeichnet werden Nachbogen, Vorbogen, Bogen.
                List<Point3d> nach = Punkte(uebergaenge[2 * ecke]), vor = Punkte(uebergaenge[2 * ecke + 1]);
                // Per corner the polylines come as Nachbogen, then Vorbogen. The Vorbogen must
                // start on the incoming leg and the Nachbogen on the outgoing leg.
                Assert.True(Abstand(vor[0], p[ecke], p[ecke + 1]) < 1e-6, "Vorbogen an Ecke " + (ecke + 1));
                Assert.True(Abstand(nach[0], p[ecke + 1], p[ecke + 2]) < 1e-6, "Nachbogen an Ecke " + (ecke + 1));
                Arc b = boegen[ecke];
                // The nearer arc end must meet the last point of each transition, because the arc
                // may run either way.
                Assert.Equal(0, new[] { b.StartPoint, b.EndPoint }.Min(q => q.DistanceTo(vor.Last())), 6);
                Assert.Equal(0, new[] { b.StartPoint, b.EndPoint }.Min(q => q.DistanceTo(nach.Last())), 6);
            }
        }

        /// <summary>
        /// Each row gives the polygon, the answers after F1, and the counts of new polylines and
        /// arcs. In the Sinuide row the second corner answers Ohne twice and adds only its arc, so
        /// there are 2 + 0 + 2 + 2 = 6 polylines and 4 arcs.
        /// </summary>
        [Theory]
        [InlineData(Polygon, "W\n" + V + V + "V\n" + V + "V\n" + V, 8, 4)]           // Wendeklothoide an den Ecken 1 und 2
        [InlineData(Polygon, "V\n" + V + "KorbBogen\n" + V + V + "V\n" + V, 8, 4)]   // Korbbogen an den Ecken 2 und 3
        [InlineData(PolygonRechts, "E\n200\n100\n50\nV\n" + V, 3, 3)]                // Eiklothoide an den Ecken 1 bis 3
        [InlineData(Polygon, "V\n100\nSinuide\n20\n20\nV\n100\nOhne\nOhne\nV\n" + V + "V\n" + V, 6, 4)]
        // Zu nah am Ende für Eiklothoide, Wendeklothoide und KorbBogen: die Ecke wird erneut gefragt.
        [InlineData(Polygon, "V\n" + V + "V\n" + V + "E\nV\n" + V + "W\nK\nV\n" + V, 8, 4)]
        // Esc bei einer Angabe lässt die Kurve aus, Esc bei der Kurvenwahl beendet.
        [InlineData(Polygon, "V\n*Cancel*\n", 0, 0)]
        [InlineData(Polygon, "W\n*Cancel*\n", 0, 0)]
        [InlineData(Polygon, "KorbBogen\n*Cancel*\n", 0, 0)]
        [InlineData(PolygonRechts, "E\n*Cancel*\n", 0, 0)]
        public void Gleiskonstruktion_JederKonstruktionstypZeichnetSeineTeile(string _Polygon, string _Antworten, int _Uebergaenge, int _Boegen)
        {
            string output = Acad.Run(_Polygon, "TK-Gleiskonstruktion\nF1\n" + _Antworten, Plugin);
            Assert.DoesNotContain("Exception", output);
            Assert.Equal(_Uebergaenge, Neu<Polyline2d>().Count);
            Assert.Equal(_Boegen, Neu<Arc>().Count);
            Assert.All(Neu<Polyline2d>().SelectMany(Punkte).Concat(Neu<Arc>().Select(a => a.Center)),
                q => Assert.False(double.IsNaN(q.X) || double.IsNaN(q.Y)));
        }

        [Fact]
        public void Korbbogen_ZeichnetDieVerschobenenTangenten()
        {
            Acad.Run(Polygon, "TK-Gleiskonstruktion\nF1\nV\n" + V + "KorbBogen\n" + V + V + "V\n" + V, Plugin);
            List<Line> tangenten = Neu<Line>();
            Assert.Equal(2, tangenten.Count);
            // Both shifted tangents must be longer than 1, not collapsed to a point.
            Assert.All(tangenten, l => Assert.True(l.StartPoint.DistanceTo(l.EndPoint) > 1));
        }

        /// <summary>
        /// Uses Simpson's rule with weights 1, 4, 2, …, 4, 1 over 2000 steps of f(s²/(2A²)) on [0,
        /// L]. With cos and sin this gives the clothoid X and Y at length L; for L = 25 the step is
        /// h = 0.0125.
        /// </summary>
        static double Fresnel(double _A, double _L, Func<double, double> _f)
        {
            int n = 2000;
            double h = _L / n, s = 0;
            for (int i = 0; i <= n; i++)
                s += (i == 0 || i == n ? 1 : i % 2 == 1 ? 4 : 2) * _f((i * h) * (i * h) / (2 * _A * _A));
            return s * h / 3;
        }

        [Fact]
        public void Klothoide_WerteFuerAundR()
        {
            // A 50 at radius 100 gives L = A²/R = 2500/100 = 25 and tau = 25/200 = 0.125.
            Klothoide k = new Klothoide(50, 100, true);
            Assert.Equal(50 * 50, k.Radius * k.Lü, 9);
            Assert.Equal(k.Lü / (2 * k.Radius), k.Tau, 12);
            Assert.Equal(Fresnel(50, 25, Math.Cos), k.X, 6);
            Assert.Equal(Fresnel(50, 25, Math.Sin), k.Y, 6);
            Assert.Equal(new Point3d(k.X, k.Y, 0), k.KlothoidenPunkte.Last());
            Assert.Equal(Fresnel(50, 12.5, Math.Sin), Klothoide.calc_Yi(50, 100, 12.5), 6);
            // Die Endtangente schneidet die X-Achse bei X - Y / tan(tau).
            Assert.Equal(k.X - k.Y / Math.Tan(k.Tau), k.TSüX, 9);

            // Between R1 = 300 and R2 = 150 with A = 100 the length is 33.333. Passing that length
            // back with false must keep it.
            Klothoide bogen = new Klothoide(100, 300, 150, true);
            Assert.Equal(100.0 * 100 / 150 - 100.0 * 100 / 300, bogen.Lü, 9);
            Assert.Equal(bogen.Lü, new Klothoide(bogen.Lü, 300, 150, false).Lü, 9);
            Assert.Equal(bogen.NormKlothoideR1.Ue, bogen.KlothoidenPunkte.First());
            Assert.Equal(bogen.NormKlothoideR2.Ue, bogen.KlothoidenPunkte.Last());

            // Ohne Übergangsbogen: die Klothoide ist nur ihr Ursprung.
            Klothoide null_ = new Klothoide(0, 100, true);
            Assert.Equal(0, null_.Lü);
            Assert.Single(null_.KlothoidenPunkte);
        }

        [Fact]
        public void Sinuide_ErhaeltPunkteUndWerteWieDieKlothoide()
        {
            // The same A 20 and radius 100 are built as Sinuide and as clothoid, and the points,
            // Xm and DR must match.
            currentKlothoide s = new currentKlothoide(true, (short)KlothoideTyp.Sinuide, 20, 100, true);
            currentKlothoide k = new currentKlothoide(true, (short)KlothoideTyp.Klothoide, 20, 100, true);
            Assert.Equal(100, s.Radius);
            Assert.True(s.KlothoidenPunkte.Count > 1);
            Assert.Equal(k.KlothoidenPunkte, s.KlothoidenPunkte);
            Assert.Equal(k.Xm, s.Xm);
            Assert.Equal(k.DR, s.DR);
            // The expected value is A²/R = 400/100 = 4.
            Assert.Equal(4, s.LausA(20, 100), 12);
        }

        [Fact]
        public void KlothoidenBogen_WinkelAufsteigendUndUeberNull()
        {
            // The points lie at 90° and 0° on a unit circle, and the angles come out ascending,
            // from 0 to π/2.
            KlothoidenBogen b = new KlothoidenBogen(1, new Point3d(), new Point3d(0, 1, 0), new Point3d(1, 0, 0));
            Assert.Equal(0, b.StartWinkel, 12);
            Assert.Equal(Math.PI / 2, b.EndWinkel, 12);
            // An arc across the positive X axis keeps start 1.5π and end 0 rather than a negative
            // start.
            b = new KlothoidenBogen(1, new Point3d(), new Point3d(1, 0, 0), new Point3d(0, -1, 0));
            Assert.Equal(1.5 * Math.PI, b.StartWinkel, 12);
            Assert.Equal(0, b.EndWinkel, 12);
        }

        [Fact]
        public void KonstruktionHelper_LegtLokalePunkteAufDieTangenten()
        {
            // The local point (5, 2) means 5 along the tangent and 2 toward the normal, added to
            // the base (10, 0). Tangent +X with normal +Y gives (15, 2), normal -Y gives (15, -2),
            // and tangent +Y with normal -X gives (10 - 2, 5) = (8, 5).
            Point3d basis = new Point3d(10, 0, 0), lokal = new Point3d(5, 2, 0);
            // Linkskurve: die lokale Y-Seite bleibt links.
            Assert.Equal(new Point3d(15, 2, 0), KonstruktionHelper.TransformPointOnTangente(new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), basis, lokal, true));
            // Rechtskurve: gespiegelt an der Tangente.
            Assert.Equal(new Point3d(15, -2, 0), KonstruktionHelper.TransformPointOnTangente(new Vector3d(1, 0, 0), new Vector3d(0, -1, 0), basis, lokal, true));
            // Tangente nach +Y: um 90° gedreht.
            Point3d q = KonstruktionHelper.TransformPointOnTangente(new Vector3d(0, 1, 0), new Vector3d(-1, 0, 0), basis, lokal, true);
            Assert.Equal(8, q.X, 9);
            Assert.Equal(5, q.Y, 9);
        }

        [Fact]
        public void Verbundkurve_TangentenlaengenUndOhneUebergang()
        {
            Point3d p1 = new Point3d(0, 0, 0), p2 = new Point3d(100, 0, 0), p3 = new Point3d(100, 100, 0);
            // The three constructions read the queued answers in order: A 20 and 20, then A 30 and
            // 20, then Ohne twice, each at radius 100.
            var ed = Acad.Open("", V + "100\nK\n30\n20\n100\nOhne\nOhne\n", new System.IO.StringWriter()).Editor;
            using (var tr = Acad.Db.TransactionManager.StartTransaction())
            {
                // At a 90° corner (R + dR)·tan 45° adds R + dR to Xm for each tangent.
                Verbundkurve vk = new Verbundkurve(ed, Acad.Db, p1, p2, p3, true);
                Klothoide k = new Klothoide(20, 100, true);
                // 90° Ablenkung: tan(45°) = 1.
                Assert.Equal(k.Xm + 100 + k.DR, vk.TG1, 9);
                Assert.Equal(k.Xm + 100 + k.DR, vk.TG2, 9);

                // Ungleiche Übergänge: (R + dR1 - (dR1 - dR2)) und (R + dR2 + (dR1 - dR2)).
                vk = new Verbundkurve(ed, Acad.Db, p1, p2, p3, true);
                Klothoide k30 = new Klothoide(30, 100, true);
                Assert.Equal(k30.Xm + 100 + k.DR, vk.TG1, 9);
                Assert.Equal(k.Xm + 100 + k30.DR, vk.TG2, 9);

                // Without transitions the tangent length is 100·tan 45° = 100, exactly the leg
                // length, so the arc runs from p1 to p3.
                Verbundkurve ohne = new Verbundkurve(ed, Acad.Db, p1, p2, p3, false);
                Assert.Equal(100, ohne.TG1, 9);
                Assert.Equal(0, ohne.VorbogenKlothoide.Lü);
                Assert.Equal(0, p1.DistanceTo(ohne.KlothoidenBogen.StartPunkt), 9);
                Assert.Equal(0, p3.DistanceTo(ohne.KlothoidenBogen.Endpunkt), 9);
                tr.Commit();
            }
            Assert.Single(Neu<Arc>());
            Assert.Empty(Neu<Polyline2d>());
        }
    }
}
