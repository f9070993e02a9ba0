// Stand-in for AutoCAD's Autodesk.AutoCAD.Windows: a palette set shown as a plain Windows Forms
// window with a tab per palette. Not AutoCAD itself.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Windows
{
    public class Palette
    {
    }

    public class PaletteSet
    {
        internal static readonly List<PaletteSet> All = new List<PaletteSet>();
        internal readonly Form Window;
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };

        public PaletteSet(string name, Guid toolId)
        {
            Window = new Form { Text = name, Width = 320, Height = 480 };
            Window.Controls.Add(_tabs);
            // Closing the window hides the set, as AutoCAD's palettes do.
            Window.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Window.Hide(); } };
            All.Add(this);
        }

        public bool Visible
        {
            get { return Window.Visible; }
            set { Window.Visible = value; }
        }

        public Palette Add(string name, Control control)
        {
            TabPage page = new TabPage(name ?? "");
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            _tabs.TabPages.Add(page);
            return new Palette();
        }
    }
}
