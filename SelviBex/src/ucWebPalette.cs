/*
 * Shows a web page picked from a drop-down of named links. The constructor builds a top panel,
 * holding the drop-down and the Links... button, above a browser, and then loads the links from
 * the registry. Picking an entry navigates the browser. The button opens frmEinstellungen on the
 * same list and then reloads everything from the registry, which the dialog has just rewritten.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SelviBex
{
    /// <summary>
    /// Inhalt der Palette: die unter HKCU\Software\SelviBex gespeicherten Links (Wertname = Name,
    /// Wert = Adresse), die gewählte Seite und der Dialog zum Bearbeiten der Links.
    /// </summary>
    public class ucWebPalette : UserControl
    {
        /// <summary>
        /// Index i of this list is item i of the drop-down, because LinksLaden fills both in the
        /// same order; the selection handler depends on that.
        /// </summary>
        private List<Link> _Links = new List<Link>();
        private ComboBox cbo_Links;
        private Button cmd_Einstellungen;
        private WebBrowser wbr_Seite;

        public ucWebPalette()
        {
            cbo_Links = new ComboBox();
            cmd_Einstellungen = new Button();
            wbr_Seite = new WebBrowser();
            Panel panel1 = new Panel();
            panel1.Dock = DockStyle.Top;
            panel1.Height = 27;
            cbo_Links.Name = "cbo_Links";
            cbo_Links.DropDownStyle = ComboBoxStyle.DropDownList;
            cbo_Links.Dock = DockStyle.Fill;
            cbo_Links.SelectedIndexChanged += cbo_Links_SelectedIndexChanged;
            cmd_Einstellungen.Name = "cmd_Einstellungen";
            cmd_Einstellungen.Text = "Links...";
            cmd_Einstellungen.Dock = DockStyle.Right;
            cmd_Einstellungen.Click += cmd_Einstellungen_Click;
            wbr_Seite.Name = "wbr_Seite";
            wbr_Seite.Dock = DockStyle.Fill;
            panel1.Controls.Add(cbo_Links);
            panel1.Controls.Add(cmd_Einstellungen);
            Controls.Add(wbr_Seite);
            // Docking follows the order in Controls: panel1, added last, takes the top edge first,
            // and the browser fills the rest.
            Controls.Add(panel1);
            LinksLaden();
        }

        /// <summary>
        /// Liest die Links aus der Registry und listet sie.
        /// </summary>
        private void LinksLaden()
        {
            _Links = new List<Link>();
            using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\SelviBex"))
            {
                // When no links have been saved yet, the key is missing and the list stays empty.
                if (registryKey != null)
                    foreach (string name in registryKey.GetValueNames())
                        _Links.Add(new Link(name, (string)registryKey.GetValue(name)));
            }
            cbo_Links.Items.Clear();
            foreach (Link link in _Links)
                cbo_Links.Items.Add(link.Name);
        }

        private void cbo_Links_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen, and this guard keeps the list from being
            // indexed with -1.
            if (cbo_Links.SelectedIndex >= 0)
                wbr_Seite.Navigate(_Links[cbo_Links.SelectedIndex].Url);
        }

        private void cmd_Einstellungen_Click(object sender, EventArgs e)
        {
            using (frmEinstellungen frm = new frmEinstellungen(_Links))
                frm.ShowDialog(this);
            // Reloading builds a new list and refills the drop-down, so no entry is selected
            // afterwards, while the page already shown stays.
            LinksLaden();
        }
    }
}
