/*
 * Exercises the DwgHelper library against a small drawing written as text. Each line of that text
 * is an entity or block definition, and the lines after a "Block" line belong to that block. Every
 * test opens the drawing through Oeffnen with a script of user answers, calls a prompt, property,
 * extension-dictionary, xref or geometry helper, and checks the returned values and the text the
 * editor wrote. Id resolves handles in the most recently opened drawing, so it only works after
 * Oeffnen. The static Ausgabe is replaced on each open, so Contains checks see only that test's
 * output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DwgHelper;
using Xunit;

namespace Tests
{
    public class DwgHelperTests
    {
        /// <summary>
        /// Model space holds lines A1 and A2, polyline B1, reference C1 with attribute C2, and
        /// reference F1. SCHILD contains line D1, AUSSEN contains E1, a reference to SCHILD at
        /// 0,3,0, and XREF and OVERLAY are the two blocks flagged as references.
        /// </summary>
        const string Zeichnung =
            "Line; Handle=A1; StartPoint=0,0,0; EndPoint=10,10,0\n" +
            "Line; Handle=A2; StartPoint=0,10,0; EndPoint=10,5,0\n" +
            "Polyline2d; Handle=B1; Vertices=0,0,0 20,0,0 20,20,0\n" +
            "BlockReference; Handle=C1; Name=SCHILD; Position=100,50,0\n" +
            "AttributeReference; Handle=C2; Tag=NR; TextString=7; Position=100,50,0; Height=2.5\n" +
            "BlockReference; Handle=F1; Name=AUSSEN; Position=10,0,0\n" +
            "Block; Name=SCHILD\n" +
            "AttributeDefinition; Tag=NR; Prompt=Nummer; TextString=1; Position=0,0,0; Height=2.5\n" +
            "Line; Handle=D1; StartPoint=0,0,0; EndPoint=5,0,0\n" +
            "Block; Name=AUSSEN\n" +
            "BlockReference; Handle=E1; Name=SCHILD; Position=0,3,0\n" +
            "Block; Name=XREF; IsFromExternalReference=True\n" +
            "Block; Name=OVERLAY; IsFromOverlayReference=True\n";

        /// <summary>
        /// Collects everything the scripted editor prints, including prompts, echoed answers and
        /// messages.
        /// </summary>
        static StringWriter Ausgabe;
        /// <summary>
        /// Each line of _Antworten answers one prompt. An empty line acts as Enter and "*Cancel*"
        /// as Esc, as the tests below rely on.
        /// </summary>
        static Editor Oeffnen(string _Antworten)
        {
            Ausgabe = new StringWriter();
            return Acad.Open(Zeichnung, _Antworten, Ausgabe).Editor;
        }
        static ObjectId Id(string _Handle) { return Acad.Get<DBObject>(_Handle).ObjectId; }

        /// <summary>
        /// None is the first member, but the prompt offers only Gerade/Bogen, and typing "None" is
        /// refused as an invalid keyword.
        /// </summary>
        enum Art { None, Gerade, Bogen }

        [Fact]
        public void Abfragen_Schluesselwoerter_Zahlen_Polylinien()
        {
            // Answers in order: "None" is refused and "b" picks Bogen, then Esc makes the second
            // call return null. Enter yields "Ja" and "n" yields "Nein". "4" is read, Enter takes
            // the default 7, and "e" answers the keyword eXit. A1 is refused with "Keine Polylinie
            // gewählt!" before B1 is taken, and "B1 5,6,0" picks B1 at that point.
            Editor ed = Oeffnen("None\nb\n*Cancel*\n\nn\n4\n\ne\nA1\nB1\nB1 5,6,0\n");
            Assert.Equal(Art.Bogen, BenutzerAbfragen.GetKWordByEnum(ed, "Art?", typeof(Art), Art.Gerade));
            Assert.Contains("Art? [Gerade/Bogen] <Gerade>: None\nInvalid option keyword.", Ausgabe.ToString());
            Assert.Null(BenutzerAbfragen.GetKWordByEnum(ed, "Art?", typeof(Art), Art.Gerade));
            Assert.Equal("Ja", BenutzerAbfragen.GetKWord(ed, "Weiter?", new List<string> { "Ja", "Nein" }).StringResult);
            Assert.Equal("Nein", BenutzerAbfragen.GetKWord(ed, "Weiter?", new List<string> { "Ja", "Nein" }).StringResult);
            Assert.Equal(4, BenutzerAbfragen.GetReal(ed, "Zahl:", false, true));
            PromptDoubleResult r = BenutzerAbfragen.GetReal(ed, "Zahl:", false, true, 7, new List<string> { "eXit" });
            Assert.Equal(7, r.Value);
            r = BenutzerAbfragen.GetReal(ed, "Zahl:", false, true, new List<string> { "eXit" });
            Assert.Equal(PromptStatus.Keyword, r.Status);
            Assert.Equal("eXit", r.StringResult);

            Assert.Equal(Id("B1"), BenutzerAbfragen.SelectPolyline(ed, "Polylinie:"));
            Assert.Contains("Keine Polylinie gewählt!", Ausgabe.ToString());
            Point3d pick;
            Assert.Equal(Id("B1"), BenutzerAbfragen.SelectPolyline(ed, "Polylinie:", out pick));
            Assert.Equal(new Point3d(5, 6, 0), pick);
        }

        [Fact]
        public void GetReal_EnterMitUndOhneVorgabe_EscGibtNaN()
        {
            // Enter takes the default 2.5. For the second prompt, Enter, -1 and 0 are refused and
            // 3 is accepted. Esc on the third prompt yields NaN instead of its default.
            Editor ed = Oeffnen("\n\n-1\n0\n3\n*Cancel*\n");
            Assert.Equal(2.5, BenutzerAbfragen.GetReal(ed, "Mit Vorgabe:", false, true, 2.5));
            // Ohne Vorgabe fragt Enter erneut, ebenso eine negative Zahl und die nicht erlaubte Null.
            Assert.Equal(3, BenutzerAbfragen.GetReal(ed, "Ohne Vorgabe:", false, false));
            Assert.Contains("Value must be positive.", Ausgabe.ToString());
            Assert.Contains("Value must be nonzero.", Ausgabe.ToString());
            Assert.True(double.IsNaN(BenutzerAbfragen.GetReal(ed, "Esc:", false, true, 2.5)));
        }

        [Fact]
        public void SelectNestedBlockReference_ReferenzContainerUndTransformation()
        {
            // Answers: A1, then the pick path D1 in E1 in F1, then attribute C2, then Esc.
            Editor ed = Oeffnen("A1\nD1 E1 F1\nC2\n*Cancel*\n");
            Matrix3d m;
            List<ObjectId> container;
            ObjectId br;
            // A1 liegt in keinem Block: es wird erneut gefragt, bis D1 in E1 in F1 kommt.
            PromptNestedEntityResult res = BenutzerAbfragen.SelectNestedBlockReference("Block:", "", true, out m, out container, out br, ed);
            Assert.Equal(Id("D1"), res.ObjectId);
            Assert.Equal(Id("E1"), br);
            Assert.Equal(new[] { Id("F1") }, container);
            // The matrix maps the origin to 10,0,0, which is F1's position, without E1's own
            // offset of 0,3,0.
            Assert.Equal(new Point3d(10, 0, 0), new Point3d().TransformBy(m));

            // Picking attribute C2 yields its owning reference C1, and the container list is empty
            // because C1 sits in model space.
            BenutzerAbfragen.SelectNestedBlockReference("Block:", "", true, out m, out container, out br, ed);
            Assert.Equal(Id("C1"), br);
            Assert.Empty(container);

            res = BenutzerAbfragen.SelectNestedBlockReference("Block:", "", true, out m, out container, out br, ed);
            // On cancel the out reference is reset to ObjectId.Null.
            Assert.Equal(PromptStatus.Cancel, res.Status);
            Assert.Equal(ObjectId.Null, br);
        }

        [Fact]
        public void Nentsel_ExakterTypOderAuchAbgeleiteteTypen()
        {
            // The first call refuses polyline B1 and prints the given message, then takes A1. A
            // Line passes for Curve when the exactness flag is false, because Line derives from
            // Curve. In the last call, "D1 C1" picks D1 nested in C1, and the picked entity D1 is
            // what the call returns.
            Editor ed = Oeffnen("B1\nA1\nA1\nA1\nA1\nD1 C1\n");
            Assert.Equal(Id("A1"), BenutzerAbfragen.Nentsel(typeof(Line), "Linie:", "Falsch!", true, ed).ObjectId);
            Assert.Contains("Falsch!", Ausgabe.ToString());
            Assert.Equal(Id("A1"), BenutzerAbfragen.Nentsel(typeof(Curve), "Kurve:", "Falsch!", false, ed).ObjectId);
            // Ohne exakten Typ gilt auch der Typ selbst.
            Assert.Equal(Id("A1"), BenutzerAbfragen.Nentsel(typeof(Line), "Linie:", "Falsch!", false, ed).ObjectId);
            // Eine Blockreferenz: A1 liegt in keinem Block, es wird erneut gefragt.
            Assert.Equal(Id("D1"), BenutzerAbfragen.Nentsel(typeof(BlockReference), "Block:", "", true, ed).ObjectId);
        }

        [Fact]
        public void DrawingProperties_SetzenLesenLoeschen_OhneUeberschreiben()
        {
            Oeffnen("");
            Database db = Acad.Db;
            // Each of the 13 characters before x is replaced by an underscore, which gives 13
            // underscores followed by x.
            Assert.Equal("_____________x", DrawingProperties.RemoveZeichenFromKey("\\<>/?\":;*|,=`x"));
            // "a/b:c" is stored under the cleaned key a_b_c. The following call with overwrite
            // false therefore leaves "1" in place.
            DrawingProperties.SetCostumProperties(db, "a/b:c", "1", false);
            DrawingProperties.SetCostumProperties(db, "a_b_c", "2", false);
            Assert.Equal("1", DrawingProperties.GetCostumProperties(db)["a_b_c"]);
            DrawingProperties.SetCostumProperties(db, "a_b_c", "2", true);
            Assert.Equal("2", DrawingProperties.GetCostumProperties(db)["a_b_c"]);
            // Deleting by the uncleaned name removes the entry, since it is cleaned the same way,
            // and the drawing then has no custom properties.
            DrawingProperties.DeleteCostumProperties(db, "a/b:c");
            Assert.Empty(DrawingProperties.GetCostumProperties(db));
        }

        [Fact]
        public void XDictionary_SchreibenUndLesenInDerReihenfolge_HandleHinUndZurueck()
        {
            Oeffnen("");
            ObjectId b1 = Id("B1");
            // Each value's CLR type selects its type code (string 1, double 40, int 90, short 70,
            // ObjectId 330, Point3d 10), and reading back keeps the order.
            XDictionary.AppendXDictAt(b1, "OBJ", new object[] { "Text", 1.5, 42, (short)7, Id("A1"), new Point3d(1, 2, 3) });
            Assert.Equal(new object[] { "Text", 1.5, 42, (short)7, Id("A1"), new Point3d(1, 2, 3) }, XDictionary.GetXdata(b1, "OBJ").Select(v => v.Value));
            Assert.Equal(new short[] { 1, 40, 90, 70, 330, 10 }, XDictionary.GetXdata(b1, "OBJ").Select(v => v.TypeCode));
            // TypedValue arrays and ResultBuffers are stored with the codes they already carry.
            XDictionary.AppendXDictAt(b1, "TV", new[] { new TypedValue(1000, "a"), new TypedValue(1070, 5) });
            XDictionary.AppendXDictAt(b1, "RB", new ResultBuffer(new TypedValue(1040, 2.0)));
            Assert.Equal(new object[] { "a", 5 }, XDictionary.GetXdata(b1, "TV").Select(v => v.Value));
            Assert.Equal(2.0, XDictionary.GetXdata(b1, "RB").Single().Value);
            // The second argument supplies the code for the long, so the record's first value has
            // code 160.
            Assert.Equal(160, XDictionary.MakeXRecord(new object[] { 9L }, (int)DxfCode.Int64).Data.AsArray()[0].TypeCode);

            // Handles come back as upper-case hex, and lookup also accepts the lower-case "b1".
            Assert.Equal("B1", XDictionary.ObjectID2Handle(b1));
            Assert.Equal(b1, XDictionary.Handle2ObjectID("b1"));
        }

        [Fact]
        public void XDictionary_LeereAntwort_ErsetzterEintrag_UnbekannterHandle()
        {
            Oeffnen("");
            ObjectId a1 = Id("A1");
            // A missing dictionary, or a missing key in an existing one, yields an empty result
            // rather than null.
            Assert.Empty(XDictionary.GetXdata(a1, "X"));
            XDictionary.AppendXDictAt(a1, "X", new object[] { "alt", 1 });
            Assert.Empty(XDictionary.GetXdata(a1, "Y"));
            // Appending under an existing key replaces the old record completely, so "alt" and 1
            // are gone.
            XDictionary.AppendXDictAt(a1, "X", new object[] { "neu" });
            Assert.Equal(new object[] { "neu" }, XDictionary.GetXdata(a1, "X").Select(v => v.Value));
            // Both an unused handle and text that is no handle yield ObjectId.Null instead of
            // throwing.
            Assert.Equal(ObjectId.Null, XDictionary.Handle2ObjectID("FFFF"));
            Assert.Equal(ObjectId.Null, XDictionary.Handle2ObjectID("kein Handle"));
        }

        [Fact]
        public void AcHelper_XrefsUndObjekteGenauEinesTyps()
        {
            Oeffnen("");
            List<ObjectId> xrefs;
            // XREF and OVERLAY both count, so external and overlay references are reported alike.
            Assert.True(AcHelper.HasXrefs(Acad.Db, out xrefs));
            Assert.Equal(2, xrefs.Count);
            // Only exact-type matches are returned, and D1 inside SCHILD is not among them. No
            // entity is exactly a Curve, so that list is empty.
            Assert.Equal(new[] { Id("A1"), Id("A2") }, AcHelper.GetAllNestedBySameType(Acad.Db, typeof(Line)));
            Assert.Empty(AcHelper.GetAllNestedBySameType(Acad.Db, typeof(Curve)));
        }

        [Fact]
        public void Mathe_SchnittpunktWinkelQuadrant()
        {
            // The diagonals of the square from 0,0 to 2,2 cross at its centre.
            Assert.Equal(new Point3d(1, 1, 0), Mathe.Inters(new Point3d(0, 0, 0), new Point3d(2, 2, 0), new Point3d(0, 2, 0), new Point3d(2, 0, 0)));
            // The direction -1,-1 gives 225 degrees, an angle in the 0 to 360 range rather than
            // -135.
            Assert.Equal(225, Mathe.RadInGrad(Mathe.WinkelZuXAchse(new Vector3d(-1, -1, 0).GetNormal())), 9);
            Assert.Equal(4, Mathe.GetQuadrant(new Vector3d(1, -1, 0)));
            // The x-axis and a line along y meet at 90 degrees. Rad2Deg is the factor from radians
            // to degrees.
            Assert.Equal(90, Mathe.Rad2Deg * Mathe.Winkel2Geraden(new Point3d(), new Point3d(1, 0, 0), new Point3d(), new Point3d(0, 5, 0)), 9);
        }

        /// <summary>
        /// In every row the expected value is either the raw difference of the two angles or 360
        /// minus it, whichever is at most 180. For 10 and 200 the difference is 190, giving 170,
        /// and the order of the two angles does not change the result.
        /// </summary>
        [Theory]
        [InlineData(0, 170, 170)]   // Nachbarquadranten
        [InlineData(10, 200, 170)]  // Quadranten 1 und 3
        [InlineData(10, 350, 20)]   // Quadranten 1 und 4
        [InlineData(350, 10, 20)]
        public void Winkel2Geraden_FaltetNachQuadranten(double _Grad1, double _Grad2, double _Erwartet)
        {
            // Builds the unit vector for an angle given in degrees by dividing by Rad2Deg.
            Func<double, Vector3d> v = g => new Vector3d(Math.Cos(g / Mathe.Rad2Deg), Math.Sin(g / Mathe.Rad2Deg), 0);
            Assert.Equal(_Erwartet, Mathe.Rad2Deg * Mathe.Winkel2Geraden(v(_Grad1), v(_Grad2)), 9);
        }

        [Fact]
        public void ObjectHelper_Eigenschaften()
        {
            // With both flags true the keys are upper-case and the writable StartPoint is absent.
            // With both flags false the original casing is kept and StartPoint is listed.
            var nurLesbar = ObjectHelper.GetObjectProperties(typeof(Line), true, true);
            Assert.True(nurLesbar.ContainsKey("OBJECTID"));
            Assert.False(nurLesbar.ContainsKey("STARTPOINT"));
            Assert.True(ObjectHelper.GetObjectProperties(typeof(Line), false, false).ContainsKey("StartPoint"));

            DBText text = new DBText();
            ObjectEigenschaften e = new ObjectEigenschaften(typeof(DBText));
            // Only these three DBText properties are offered, in this order, and name lookup
            // ignores case.
            Assert.Equal(new[] { "Height", "Layer", "TextString" }, e.Names);
            Assert.True(e.SetValue("textstring", text, "neu"));
            Assert.Equal("neu", e.GetValue("TEXTSTRING", text));
            // SetValue reports false when the value has the wrong type, when the property is not
            // in the list, and for the read-only IsErased.
            Assert.False(e.SetValue("Height", text, "kein double"));
            Assert.False(e.SetValue("Position", text, new Point3d()));
            Assert.False(new ObjectEigenschaft(typeof(DBText).GetProperty("IsErased")).SetValue(text, true));
        }
    }
}
