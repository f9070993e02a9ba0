/*
 * Keeps three copies of the link set in step: the list view, whose items carry their Link in Tag,
 * the caller's list, and the values under HKCU\Software\SelviBex. A selection loads a link into
 * the read-only text boxes. Add or Change then sets one of two mode flags and unlocks the boxes,
 * and the shared Save handler uses those flags to choose between appending a new link and
 * replacing the selected one. Every handler sets the read-only state and the four buttons itself,
 * and together these make up the dialog's state. Only closing writes to the registry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SelviBex
{
    /// <summary>
    /// Dialog for viewing, adding, changing and deleting palette links. It edits the caller's list
    /// and writes it to the current user's registry on closing.
    /// </summary>
    public class frmEinstellungen : Form
    {
        private Container components = null;
        /// <summary>
        /// Starts as an empty list, but the constructor replaces it with the caller's object, so
        /// what this list holds at the end is what the caller sees.
        /// </summary>
        public List<Link> _Links = new List<Link>();
        /// <summary>
        /// At most one of the two mode flags is true: Add and Change each set one and clear the
        /// other, and Save and Delete clear both. With both false, Save changes no list and only
        /// resets the fields.
        /// </summary>
        private bool _addMode = false;
        private bool _ChangeMode = false;
        private Panel panel2;
        private Button cmd_Close;
        private ListView lvw_links;
        private ColumnHeader col_Name;
        private ColumnHeader col_Link;
        private TextBox txt_Name;
        private TextBox txt_Link;
        private Label label1;
        private Label label2;
        private Panel panel3;
        /// <summary>
        /// The link of the last selected item. Change-mode Save and Delete remove exactly this
        /// object from the list and the view. Save clears it, but Delete leaves it as it was.
        /// </summary>
        private Link _cLink;
        private Button cmd_delete;
        private Button cmd_Add;
        private Button cmd_Change;
        private Button cmd_Save;

        public frmEinstellungen(List<Link> _currentLinks)
        {
            // The caller's list is kept by reference, so every add, change and delete here also
            // changes the caller's list.
            this._Links = _currentLinks;
            // Must run before the loop below, which adds items to the list view that this call
            // creates.
            this.InitializeComponent();
            // Closing with the window's close box saves as "Beenden" does; that button hides the
            // form before it closes, so it saves only once.
            FormClosing += (s, e) => { if (Visible) cmd_Close_Click(s, e); };
            foreach (Link link in _currentLinks)
            {
                ListViewItem itm = lvw_links.Items.Add(link.Name);
                itm.Tag = link;
                itm.SubItems.Add(link.Url.AbsoluteUri);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking follows the order in Controls: panel2, added last, takes the bottom edge first,
        /// panel3 sits above it, and the list view fills what remains. Both text boxes start
        /// read-only and only Add is enabled, which matches the state after Save.
        /// </summary>
        private void InitializeComponent()
        {
            panel2 = new Panel();
            cmd_Close = new Button();
            lvw_links = new ListView();
            col_Name = new ColumnHeader();
            col_Link = new ColumnHeader();
            txt_Name = new TextBox();
            txt_Link = new TextBox();
            label1 = new Label();
            label2 = new Label();
            panel3 = new Panel();
            cmd_delete = new Button();
            cmd_Add = new Button();
            cmd_Change = new Button();
            cmd_Save = new Button();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();
            // 
            // panel2
            // 
            panel2.BorderStyle = BorderStyle.Fixed3D;
            panel2.Controls.Add(this.cmd_Close);
            panel2.Dock = DockStyle.Bottom;
            panel2.Location = new System.Drawing.Point(0, 232);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(470, 38);
            panel2.TabIndex = 1;
            // 
            // cmd_Close
            // 
            cmd_Close.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cmd_Close.Location = new System.Drawing.Point(385, 6);
            cmd_Close.Name = "cmd_Close";
            cmd_Close.Size = new System.Drawing.Size(75, 23);
            cmd_Close.TabIndex = 0;
            cmd_Close.Text = "Beenden";
            cmd_Close.UseVisualStyleBackColor = true;
            cmd_Close.Click += cmd_Close_Click;
            // 
            // lvw_links
            // 
            lvw_links.Columns.AddRange(new ColumnHeader[2] { this.col_Name, this.col_Link });
            lvw_links.Dock = DockStyle.Fill;
            lvw_links.Location = new System.Drawing.Point(0, 0);
            lvw_links.Name = "lvw_links";
            lvw_links.Size = new System.Drawing.Size(470, 145);
            lvw_links.TabIndex = 0;
            lvw_links.UseCompatibleStateImageBehavior = false;
            lvw_links.View = View.Details;
            lvw_links.SelectedIndexChanged += lvw_links_SelectedIndexChanged;
            // 
            // col_Name
            // 
            col_Name.Text = "Name";
            // 
            // col_Link
            // 
            this.col_Link.Text = "Link";
            this.col_Link.Width = 200;
            // 
            // txt_Name
            // 
            txt_Name.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txt_Name.Location = new System.Drawing.Point(44, 6);
            txt_Name.Name = "txt_Name";
            txt_Name.ReadOnly = true;
            txt_Name.Size = new System.Drawing.Size(173, 20);
            txt_Name.TabIndex = 0;
            // 
            // txt_Link
            // 
            txt_Link.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txt_Link.Location = new System.Drawing.Point(44, 32);
            txt_Link.Name = "txt_Link";
            txt_Link.ReadOnly = true;
            txt_Link.Size = new System.Drawing.Size(420, 20);
            txt_Link.TabIndex = 0;
            txt_Link.TextChanged += txt_Link_TextChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(3, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(35, 13);
            label1.TabIndex = 1;
            label1.Text = "Name";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(3, 35);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(27, 13);
            label2.TabIndex = 1;
            label2.Text = "Link";
            // 
            // panel3
            // 
            panel3.Controls.Add(this.cmd_delete);
            panel3.Controls.Add(this.cmd_Add);
            panel3.Controls.Add(this.cmd_Change);
            panel3.Controls.Add(this.cmd_Save);
            panel3.Controls.Add(this.txt_Name);
            panel3.Controls.Add(label2);
            panel3.Controls.Add(this.txt_Link);
            panel3.Controls.Add(label1);
            panel3.Dock = DockStyle.Bottom;
            panel3.Location = new System.Drawing.Point(0, 145);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(470, 87);
            panel3.TabIndex = 2;
            // 
            // cmd_delete
            // 
            cmd_delete.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cmd_delete.Enabled = false;
            cmd_delete.Location = new System.Drawing.Point(389, 3);
            cmd_delete.Name = "cmd_delete";
            cmd_delete.Size = new System.Drawing.Size(75, 23);
            cmd_delete.TabIndex = 4;
            cmd_delete.Text = "Löschen";
            cmd_delete.UseVisualStyleBackColor = true;
            cmd_delete.Click += cmd_delete_Click;
            // 
            // cmd_Add
            // 
            cmd_Add.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cmd_Add.Location = new System.Drawing.Point(308, 3);
            cmd_Add.Name = "cmd_Add";
            cmd_Add.Size = new System.Drawing.Size(75, 23);
            cmd_Add.TabIndex = 4;
            cmd_Add.Text = "Hinzufügen";
            cmd_Add.UseVisualStyleBackColor = true;
            cmd_Add.Click += cmd_Add_Click;
            // 
            // cmd_Change
            // 
            cmd_Change.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cmd_Change.Enabled = false;
            cmd_Change.Location = new System.Drawing.Point(227, 3);
            cmd_Change.Name = "cmd_Change";
            cmd_Change.Size = new System.Drawing.Size(75, 23);
            cmd_Change.TabIndex = 3;
            cmd_Change.Text = "Ändern";
            cmd_Change.UseVisualStyleBackColor = true;
            cmd_Change.Click += cmd_Change_Click;
            // 
            // cmd_Save
            // 
            cmd_Save.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cmd_Save.Enabled = false;
            cmd_Save.Location = new System.Drawing.Point(389, 58);
            cmd_Save.Name = "cmd_Save";
            cmd_Save.Size = new System.Drawing.Size(75, 23);
            cmd_Save.TabIndex = 2;
            cmd_Save.Text = "Speichern";
            cmd_Save.UseVisualStyleBackColor = true;
            cmd_Save.Click += cmd_Save_Click;
            // 
            // frmEinstellungen
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(470, 270);
            Controls.Add(this.lvw_links);
            Controls.Add(this.panel3);
            Controls.Add(this.panel2);
            MinimumSize = new System.Drawing.Size(333, 190);
            Text = "Links in Palette";
            panel2.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Selecting an item always returns to the viewing state, whatever was being edited: both
        /// boxes read-only, Add and Change enabled, Delete disabled.
        /// </summary>
        private void lvw_links_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the selection keeps the previous link and field values.
            if (lvw_links.SelectedItems.Count <= 0)
                return;
            ListViewItem selectedItem = lvw_links.SelectedItems[0];
            Link lnk = (Link)selectedItem.Tag;
            this._cLink = lnk;
            txt_Name.Text = lnk.Name;
            txt_Link.Text = lnk.Url.AbsoluteUri;
            txt_Name.ReadOnly = true;
            txt_Link.ReadOnly = true;
            cmd_Add.Enabled = true;
            cmd_Change.Enabled = true;
            // This must come after the text is set above, because setting the text raises
            // TextChanged, which enables Save.
            cmd_Save.Enabled = false;
            cmd_delete.Enabled = false;
        }

        /// <summary>
        /// Only the link box is unlocked and the name stays read-only, so Save writes a new link
        /// under the same name.
        /// </summary>
        private void cmd_Change_Click(object sender, EventArgs e)
        {
            _ChangeMode = true;
            _addMode = false;
            txt_Name.ReadOnly = true;
            txt_Link.ReadOnly = false;
            cmd_Add.Enabled = false;
            cmd_Change.Enabled = false;
            cmd_Save.Enabled = false;
            // Delete is only enabled here, so a link can be deleted only after Change is clicked.
            cmd_delete.Enabled = true;
        }

        /// <summary>
        /// Only the link box raises this. In add mode Save therefore stays disabled until the
        /// address is edited, however much the name is changed.
        /// </summary>
        private void txt_Link_TextChanged(object sender, EventArgs e)
        {
            cmd_Save.Enabled = true;
        }

        private void cmd_Save_Click(object sender, EventArgs e)
        {
            if (_addMode)
            {
                Link cLink = new Link(txt_Name.Text, txt_Link.Text);
                _Links.Add(cLink);
                ListViewItem itm = lvw_links.Items.Add(cLink.Name);
                itm.Tag = cLink;
                itm.SubItems.Add(cLink.Url.AbsoluteUri);
            }
            if (_ChangeMode)
            {
                // The old entry is removed and the edited one is appended, so a changed link moves
                // to the end of both the list and the view.
                _Links.Remove(_cLink);
                // A value of -1 means no item's Tag matched _cLink; the view is then left
                // unchanged, while the removal from the list above still happens.
                int iGefunden = -1;
                int iIndex = 0;
                foreach (ListViewItem listViewItem in lvw_links.Items)
                {
                    // If several items match, the last one found is the one removed.
                    if (((Link)listViewItem.Tag).Equals(_cLink))
                    {
                        iGefunden = iIndex;
                    }
                    ++iIndex;
                }
                if (iGefunden >= 0)
                    lvw_links.Items.Remove(lvw_links.Items[iGefunden]);
                Link cLink = new Link(txt_Name.Text, txt_Link.Text);
                _Links.Add(cLink);
                ListViewItem itm = lvw_links.Items.Add(cLink.Name);
                itm.Tag = cLink;
                itm.SubItems.Add(cLink.Url.AbsoluteUri);
            }
            _cLink = default(Link);
            txt_Name.Text = "";
            txt_Link.Text = "";
            txt_Name.ReadOnly = true;
            txt_Link.ReadOnly = true;
            cmd_Add.Enabled = true;
            cmd_Change.Enabled = false;
            // Clearing the text above re-enabled Save, so it is disabled again here.
            cmd_Save.Enabled = false;
            cmd_delete.Enabled = false;
            _ChangeMode = false;
            _addMode = false;
        }

        private void cmd_Add_Click(object sender, EventArgs e)
        {
            txt_Name.ReadOnly = false;
            txt_Link.ReadOnly = false;
            // Both boxes get starting text for the user to overwrite, and the name box gets the
            // focus.
            txt_Name.Text = "<Name>";
            txt_Link.Text = "http://www.";
            txt_Name.Select();
            cmd_Add.Enabled = false;
            cmd_Change.Enabled = false;
            // Setting the link text above already enabled Save through TextChanged, so it is
            // disabled again here.
            cmd_Save.Enabled = false;
            cmd_delete.Enabled = false;
            _ChangeMode = false;
            _addMode = true;
        }

        /// <summary>
        /// Removes _cLink from the list and the view, using the same search as Save in change mode.
        /// The registry keeps the link until the dialog closes.
        /// </summary>
        private void cmd_delete_Click(object sender, EventArgs e)
        {
            _Links.Remove(_cLink);
            int iGefunden = -1;
            int iIndex = 0;
            foreach (ListViewItem listViewItem in lvw_links.Items)
            {
                if (((Link)listViewItem.Tag).Equals(_cLink))
                {
                    iGefunden = iIndex;
                }
                ++iIndex;
            }
            if (iGefunden >= 0)
                lvw_links.Items.Remove(lvw_links.Items[iGefunden]);
            txt_Name.Text = "";
            txt_Link.Text = "";
            txt_Name.ReadOnly = true;
            txt_Link.ReadOnly = true;
            cmd_Add.Enabled = true;
            cmd_Change.Enabled = false;
            cmd_Save.Enabled = false;
            cmd_delete.Enabled = false;
            _ChangeMode = false;
            _addMode = false;
        }

        private void cmd_Close_Click(object sender, EventArgs e)
        {
            using (Microsoft.Win32.RegistryKey keySoftware = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true))
            {
                // CreateSubKey opens the key when it exists and creates it otherwise.
                using (Microsoft.Win32.RegistryKey keySelviBex = keySoftware.CreateSubKey("SelviBex"))
                {
                    // Every existing value is removed first so that links deleted in the dialog do
                    // not remain. Link names are the value names, so two links with the same name
                    // leave only the last one.
                    foreach (string name in keySelviBex.GetValueNames())
                        keySelviBex.DeleteValue(name);
                    // Each link becomes a string value whose name is the link name and whose data
                    // is its absolute address, which is the form ucWebPalette reads back.
                    foreach (Link link in _Links)
                        keySelviBex.SetValue(link.Name, link.Url.AbsoluteUri, Microsoft.Win32.RegistryValueKind.String);
                }
            }
            Hide();
            Close();
        }
    }

}
