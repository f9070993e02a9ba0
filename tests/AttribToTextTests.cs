/*
 * Drives the AttribToText plug-in through the command-line host. Acad.Run takes a drawing text,
 * typed answers and the plug-in assembly, and the test then reads the output, the registry and the
 * objects that Acad.Get and Acad.ModelSpace fetch by handle or space. Loading is checked for its
 * banner and its demand-load entries, and the unregister command for removing them. Conversion is
 * checked per answer sequence through the new texts of each space. Renaming is checked through
 * tags, prompts, values and layer locks. The registry tests work on the real current-user hive of
 * the machine running them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class AttribToTextTests
    {
        static readonly System.Reflection.Assembly Plugin = typeof(AttribToText.ToolMain.mInitialize).Assembly;
        /// <summary>
        /// These are the demand-load entries under HKEY_CURRENT_USER. The load test reads and then
        /// deletes them, and the unregister test expects them gone.
        /// </summary>
        const string Schluessel = @"Software\Autodesk\AutoCAD\R18.1\ACAD-9001:409\Applications\AttribToText";

        // Zwei Blöcke mit Attributen (TUER nur im Modellbereich, SCHILD nur im Papierbereich), FENSTER
        // im Modellbereich auf einem gesperrten Layer, der das Öffnen zum Schreiben verwehrt, und im Papierbereich, PLAN aus einer externen Referenz.
        const string Zeichnung =
            "Layer; Name=Gesperrt; IsLocked=True\n" +
            "BlockReference; Handle=A1; Name=TUER; Position=10,10,0\n" +
            "AttributeReference; Handle=A2; Tag=COD_NR; TextString=T1; Position=10,10,0; Height=2.5\n" +
            "AttributeReference; Handle=A3; Tag=COD_TYP; TextString=Holz COD; Position=10,15,0; Height=2.5\n" +
            "BlockReference; Handle=A4; Name=TUER; Position=30,10,0\n" +
            "AttributeReference; Handle=A5; Tag=COD_NR; TextString=T2; Position=30,10,0; Height=2.5\n" +
            "AttributeReference; Handle=A6; Tag=COD_TYP; TextString=Stahl; Position=30,15,0; Height=2.5\n" +
            "BlockReference; Handle=B1; Name=FENSTER; Position=50,10,0; Layer=Gesperrt\n" +
            "AttributeReference; Handle=B2; Tag=COD_NR; TextString=F1; Position=50,10,0; Height=2; Layer=Gesperrt\n" +
            "BlockReference; Handle=E1; Name=PLAN; Position=0,0,0\n" +
            "AttributeReference; Handle=E2; Tag=X; TextString=x1; Position=0,0,0; Height=1\n" +
            "Block; Name=*Paper_Space\n" +
            "BlockReference; Handle=C1; Name=SCHILD; Position=5,5,0\n" +
            "AttributeReference; Handle=C2; Tag=COD_NR; TextString=S1; Position=5,5,0; Height=3\n" +
            "BlockReference; Handle=C3; Name=FENSTER; Position=1,1,0\n" +
            "AttributeReference; Handle=C4; Tag=COD_NR; TextString=F2; Position=1,1,0; Height=2\n" +
            "Block; Name=TUER\n" +
            "AttributeDefinition; Handle=D2; Tag=COD_NR; Prompt=COD Nummer; TextString=T0; Position=0,0,0; Height=2.5\n" +
            "AttributeDefinition; Handle=D3; Tag=COD_TYP; Prompt=Typ; TextString=COD; Position=0,5,0; Height=2.5\n" +
            "Line; Handle=D1; StartPoint=0,0,0; EndPoint=5,0,0\n" +
            "Block; Name=FENSTER\n" +
            "AttributeDefinition; Tag=COD_NR; Prompt=Nummer; TextString=F0; Position=0,0,0; Height=2\n" +
            "Block; Name=SCHILD\n" +
            "AttributeDefinition; Tag=COD_NR; Prompt=Nummer; TextString=S0; Position=0,0,0; Height=3\n" +
            "Block; Name=PLAN; IsFromExternalReference=True\n" +
            "AttributeDefinition; Tag=X; Prompt=X; TextString=x; Position=0,0,0; Height=1\n";

        /// <summary>Die neuen Texte je Bereich als "Wert@x,y/Höhe/Layer".</summary>
        static string Texte(string _Bereich)
        {
            // Only objects whose exact type is DBText count here, because AttributeReference and
            // AttributeDefinition derive from DBText and must be left out. For example, A3
            // converted gives "Holz COD@10,15/2.5/0": its value, position, height and layer.
            // Sorting makes the result independent of the order in which the command adds texts.
            // An empty space gives the empty string.
            List<string> texte = Acad.ModelSpace(_Bereich).Where(x => x.GetType() == typeof(DBText)).Cast<DBText>()
                .Select(x => x.TextString + "@" + x.Position.X + "," + x.Position.Y + "/" + x.Height + "/" + x.Layer).ToList();
            texte.Sort();
            return string.Join(" ", texte);
        }

        [Fact]
        public void Laden_ZeigtDieBefehleUndTraegtSichZumBedarfsladenEin()
        {
            // With an empty drawing and no commands only loading runs, so the banner and the
            // registry entries come from NetLoad alone.
            string output = Acad.Run("", "", Plugin);
            Assert.Contains("ACM Attribute in Text umwandeln\n", output);
            Assert.Contains("Start mit: \"ACM-Attributes-ToText-UNREGISTER\"", output);
            using (RegistryKey app = Registry.CurrentUser.OpenSubKey(Schluessel))
            {
                Assert.Equal(2, app.GetValue("LOADCTRLS"));
                Assert.Equal(1, app.GetValue("MANAGED"));
                Assert.EndsWith("AttribToText.dll", (string)app.GetValue("LOADER"));
                using (RegistryKey cmds = app.OpenSubKey("Commands"))
                    Assert.Equal(new[] { "ACM-Attributes-ReName", "ACM-Attributes-ToText", "ACM-Attributes-ToText-UNREGISTER" }, cmds.GetValueNames().OrderBy(n => n));
                Assert.NotNull(app.OpenSubKey("Groups"));
            }

            // Beim Start ohne offene Zeichnung: eingetragen, ohne Banner.
            Registry.CurrentUser.DeleteSubKeyTree(Schluessel, false);
            // With the active document set to null, the second NetLoad runs as if no drawing were
            // open at startup. The key was deleted just before, so the next assertion shows that
            // this load writes it again.
            typeof(DocumentCollection).GetProperty("MdiActiveDocument").SetValue(Application.DocumentManager, null);
            AcadStandIn.Host.NetLoad(Plugin);
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(Schluessel));
        }

        [Fact]
        public void Unregister_EntferntDieEintraege()
        {
            // The command alone must remove the whole key that loading created.
            Acad.Run("", "ACM-Attributes-ToText-UNREGISTER\n", Plugin);
            Assert.Null(Registry.CurrentUser.OpenSubKey(Schluessel));
        }

        /// <summary>
        /// Each row gives the answers after the command, one per line, and the expected sorted
        /// texts of model and paper space. FENSTER on the locked layer still gets its text F1, on
        /// layer Gesperrt.
        /// </summary>
        [Theory]
        // Alle: jeder Block mit Attributen, außer dem der externen Referenz.
        [InlineData("Alle", "F1@50,10/2/Gesperrt Holz COD@10,15/2.5/0 Stahl@30,15/2.5/0 T1@10,10/2.5/0 T2@30,10/2.5/0", "F2@1,1/2/0 S1@5,5/3/0")]
        // Modellbereich: nur Blöcke ohne Referenz im Papierbereich, also nicht FENSTER.
        [InlineData("Modellbereich", "Holz COD@10,15/2.5/0 Stahl@30,15/2.5/0 T1@10,10/2.5/0 T2@30,10/2.5/0", "")]
        [InlineData("Papierbereich", "", "S1@5,5/3/0")]
        // Ein gewähltes Attribut: nur sein Tag, in jeder Referenz seines Blocks ...
        [InlineData("A2\nGewähltes", "T1@10,10/2.5/0 T2@30,10/2.5/0", "")]
        // ... oder alle Attribute seines Blocks.
        [InlineData("A6\nAlle", "Holz COD@10,15/2.5/0 Stahl@30,15/2.5/0 T1@10,10/2.5/0 T2@30,10/2.5/0", "")]
        // Ein anderes Objekt im Block: Nein fragt erneut, Ja nimmt alle Attribute des Blocks.
        [InlineData("D1 A1\nNein\nD1 A4\nJa", "Holz COD@10,15/2.5/0 Stahl@30,15/2.5/0 T1@10,10/2.5/0 T2@30,10/2.5/0", "")]
        public void AttributeZuText_JeAntwort(string _Antworten, string _Modell, string _Papier)
        {
            // The command name goes first so the host runs it before the answers are read. The
            // trailing newline ends the last answer.
            string output = Acad.Run(Zeichnung, "ACM-Attributes-ToText\n" + _Antworten + "\n", Plugin);
            Assert.Equal(_Modell, Texte(BlockTableRecord.ModelSpace));
            Assert.Equal(_Papier, Texte(BlockTableRecord.PaperSpace));
            // The warning is expected exactly when a row answers Nein, where a picked object
            // inside a block is refused and the prompt repeats.
            Assert.Equal(_Antworten.Contains("Nein"), output.Contains("Keine Blockreferenz oder Attribute gewählt!"));
            // Die Attribute bleiben.
            Assert.Equal("T1", Acad.Get<AttributeReference>("A2").TextString);
        }

        [Theory]
        [InlineData("Ja", "ABC_TYP", "Holz ABC", "ABC")]
        [InlineData("", "ABC_TYP", "Holz COD", "COD")]
        public void Umbenennen_TagsUndPromptsWerteNurAufJa_GesperrteLayerBleibenGesperrt(string _Werte, string _Tag, string _Wert, string _DefWert)
        {
            // The empty line accepts the offered default; the results show it to be COD, which is
            // replaced by ABC. The last answer decides whether values change as well.
            Acad.Run(Zeichnung, "ACM-Attributes-ReName\n\nABC\n" + _Werte + "\n", Plugin);
            Assert.Equal(_Tag, Acad.Get<AttributeReference>("A3").Tag);
            Assert.Equal(_Wert, Acad.Get<AttributeReference>("A3").TextString);
            // B2 lies on the locked layer Gesperrt, which denies opening for write, yet its tag
            // must be renamed too.
            Assert.Equal("ABC_NR", Acad.Get<AttributeReference>("B2").Tag);
            AttributeDefinition d = Acad.Get<AttributeDefinition>("D2");
            Assert.Equal("ABC_NR", d.Tag);
            // The prompt of D2 follows the tag even without Ja, while the default value of D3
            // changes only with Ja.
            Assert.Equal("ABC Nummer", d.Prompt);
            Assert.Equal(_DefWert, Acad.Get<AttributeDefinition>("D3").TextString);
            // Afterwards Gesperrt must be locked again and layer 0 must still be unlocked.
            using (Transaction t = Acad.Db.TransactionManager.StartTransaction())
            {
                LayerTable lt = (LayerTable)t.GetObject(Acad.Db.LayerTableId, OpenMode.ForRead);
                Assert.True(((LayerTableRecord)t.GetObject(lt["Gesperrt"], OpenMode.ForRead)).IsLocked);
                Assert.False(((LayerTableRecord)t.GetObject(lt["0"], OpenMode.ForRead)).IsLocked);
            }
        }
    }
}
