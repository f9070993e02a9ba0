/*
 * Drives the SelviBex plugin through a simulated AutoCAD host and through its Windows Forms
 * controls directly. Its links are kept as name/URL values under HKCU Software\SelviBex. Speichern
 * resets that key before a test, Gespeichert reads it back, and Ctl finds a named control anywhere
 * below a form. The tests check command registration, palette toggling, the settings dialog opened
 * from the palette, and the dialog's add, change and delete rules together with what it writes
 * when closed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SelviBex;
using Xunit;

namespace Tests
{
    /// <summary>Braucht eine Anzeige: dotnet test unter xvfb-run.</summary>
    public class SelviBexTests
    {
        /// <summary>
        /// The assembly handed to Acad.Run, so that the host loads the plugin's commands from it.
        /// </summary>
        static readonly System.Reflection.Assembly Plugin = typeof(SelviBex.ToolMain.mInitialize).Assembly;

        /// <summary>
        /// Single fails when no control or several controls carry the name, so a renamed control
        /// surfaces as a test failure.
        /// </summary>
        static T Ctl<T>(Control _In, string _Name) where T : Control { return (T)_In.Controls.Find(_Name, true).Single(); }

        /// <summary>
        /// The key is dropped first, which makes the stored links exactly the given arguments;
        /// these alternate between name and URL.
        /// </summary>
        static void Speichern(params string[] _NameUrl)
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\SelviBex", false);
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\SelviBex"))
                for (int i = 0; i < _NameUrl.Length; i += 2) k.SetValue(_NameUrl[i], _NameUrl[i + 1]);
        }

        static Dictionary<string, string> Gespeichert()
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\SelviBex"))
                return k.GetValueNames().ToDictionary(n => n, n => (string)k.GetValue(n));
        }

        /// <summary>
        /// Renders each row as "name URL", with the URL taken from the second column.
        /// </summary>
        static List<string> Liste(frmEinstellungen _frm)
        {
            return Ctl<ListView>(_frm, "lvw_links").Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToList();
        }

        static void Waehlen(frmEinstellungen _frm, string _Name)
        {
            Ctl<ListView>(_frm, "lvw_links").Items.Cast<ListViewItem>().Single(i => i.Text == _Name).Selected = true;
        }

        [Fact]
        public void LadenUndUnregister_TragenEinUndEntfernen()
        {
            // Running with no commands only loads the plugin, which registers its loader path and
            // its two commands under this key. Running SelviBex-UNREGISTER removes the whole key
            // again.
            const string schluessel = @"Software\Autodesk\AutoCAD\R18.1\ACAD-9001:409\Applications\SelviBex";
            Acad.Run("", "", Plugin);
            using (RegistryKey app = Registry.CurrentUser.OpenSubKey(schluessel))
            {
                Assert.EndsWith("SelviBex.dll", (string)app.GetValue("LOADER"));
                using (RegistryKey cmds = app.OpenSubKey("Commands"))
                    Assert.Equal(new[] { "SelviBex", "SelviBex-UNREGISTER" }, cmds.GetValueNames().OrderBy(n => n));
            }
            Acad.Run("", "SelviBex-UNREGISTER\n", Plugin);
            Assert.Null(Registry.CurrentUser.OpenSubKey(schluessel));
        }

        [Fact]
        public void SelviBex_ZeigtDiePaletteUndBlendetSieBeimZweitenAufrufAus()
        {
            Speichern("Eins", "http://eins.example.org/");
            // The first call shows the palette window, whose combo box lists the saved names. The
            // second call hides that same window.
            Acad.Run("", "SelviBex\n", Plugin);
            Form set = Application.OpenForms.Cast<Form>().Single(f => f.Text == "SelviBex");
            Assert.True(set.Visible);
            Assert.Equal(new object[] { "Eins" }, Ctl<ComboBox>(set, "cbo_Links").Items.Cast<object>());
            Acad.Run("", "SelviBex\n", Plugin);
            Assert.False(set.Visible);
        }

        [Fact]
        public void Palette_OeffnetDenDialogMitIhrenLinksUndListetDanachNeu()
        {
            Speichern("Eins", "http://eins.example.org/", "Zwei", "http://zwei.example.org/");
            using (ucWebPalette palette = new ucWebPalette())
            using (Form f = new Form())
            {
                f.Controls.Add(palette);
                f.Show();
                ComboBox links = Ctl<ComboBox>(palette, "cbo_Links");
                // The shown palette reads both saved names from the registry.
                Assert.Equal(new object[] { "Eins", "Zwei" }, links.Items.Cast<object>().OrderBy(n => n));
                links.SelectedIndex = 0;

                List<string> imDialog = null;
                // The settings button opens the dialog modally, so PerformClick blocks until the
                // dialog closes. This timer runs on the UI thread, waits until the dialog exists,
                // records its rows, adds Drei and closes it, which lets PerformClick return.
                Timer timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    frmEinstellungen frm = Application.OpenForms.OfType<frmEinstellungen>().FirstOrDefault();
                    if (frm == null) return;
                    timer.Stop();
                    imDialog = Liste(frm);
                    Ctl<Button>(frm, "cmd_Add").PerformClick();
                    Ctl<TextBox>(frm, "txt_Name").Text = "Drei";
                    Ctl<TextBox>(frm, "txt_Link").Text = "http://drei.example.org/";
                    Ctl<Button>(frm, "cmd_Save").PerformClick();
                    Ctl<Button>(frm, "cmd_Close").PerformClick();
                };
                timer.Start();
                Ctl<Button>(palette, "cmd_Einstellungen").PerformClick();

                Assert.Equal(new[] { "Eins http://eins.example.org/", "Zwei http://zwei.example.org/" }, imDialog.OrderBy(n => n));
                // After the dialog closes, the palette lists anew and now includes Drei.
                Assert.Equal(new object[] { "Drei", "Eins", "Zwei" }, links.Items.Cast<object>().OrderBy(n => n));
            }
        }

        [Fact]
        public void Dialog_HinzufuegenAendernLoeschen_BeendenSchreibtGenauDieLinks()
        {
            Speichern("Alt", "http://alt.example.org/", "Eins", "http://eins.example.org/", "Zwei", "http://zwei.example.org/");
            // The dialog edits this list in place. Alt exists only in the registry.
            List<Link> links = new List<Link> { new Link("Eins", "http://eins.example.org/"), new Link("Zwei", "http://zwei.example.org/") };
            using (frmEinstellungen frm = new frmEinstellungen(links))
            {
                frm.Show();
                Ctl<Button>(frm, "cmd_Add").PerformClick();
                Ctl<TextBox>(frm, "txt_Name").Text = "Drei";
                Ctl<TextBox>(frm, "txt_Link").Text = "http://drei.example.org/";
                Ctl<Button>(frm, "cmd_Save").PerformClick();

                // Ändern ersetzt den Link und stellt ihn ans Ende der Liste.
                Waehlen(frm, "Eins");
                // Merely selecting a row leaves delete disabled.
                Assert.False(Ctl<Button>(frm, "cmd_delete").Enabled);
                Ctl<Button>(frm, "cmd_Change").PerformClick();
                Ctl<TextBox>(frm, "txt_Link").Text = "http://eins.example.org/neu";
                Ctl<Button>(frm, "cmd_Save").PerformClick();
                Assert.Equal(new[] { "Zwei http://zwei.example.org/", "Drei http://drei.example.org/", "Eins http://eins.example.org/neu" }, Liste(frm));

                // Löschen erst nach Ändern.
                Waehlen(frm, "Zwei");
                Assert.False(Ctl<Button>(frm, "cmd_delete").Enabled);
                Ctl<Button>(frm, "cmd_Change").PerformClick();
                // Deleting while in change mode removes Zwei.
                Ctl<Button>(frm, "cmd_delete").PerformClick();

                Ctl<Button>(frm, "cmd_Close").PerformClick();
            }
            // Closing leaves the list as Drei and Eins and rewrites the registry to exactly those
            // links, so Alt is gone.
            Assert.Equal(new[] { "Drei", "Eins" }, links.Select(l => l.Name));
            Assert.Equal(new Dictionary<string, string> { { "Drei", "http://drei.example.org/" }, { "Eins", "http://eins.example.org/neu" } }, Gespeichert());
            // Das Schließfeld des Fensters speichert wie "Beenden".
            using (frmEinstellungen frm = new frmEinstellungen(links))
            {
                frm.Show();
                Waehlen(frm, "Drei");
                Ctl<Button>(frm, "cmd_Change").PerformClick();
                Ctl<Button>(frm, "cmd_delete").PerformClick();
                frm.Close();
            }
            // Drei was deleted before the window closed, so only the changed Eins remains stored.
            Assert.Equal(new Dictionary<string, string> { { "Eins", "http://eins.example.org/neu" } }, Gespeichert());
        }
    }
}
