/*
 * A modal window for managing the user palettes. It lists them on the left, shows the selected
 * palette's colours in the middle grid, and shows a system palette chosen in the combo box on the
 * right. The caller sets UserPaletteList and SystemPaletteList after construction. Each setter
 * fills its control and selects the first entry, which fires the selection handlers that bind the
 * grids through ColorItemBinder objects. New, Rename and Delete act on the palette files. Copy,
 * Remove and cell edits change the selected palette, save it, and refresh the system binder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using RyijyApp.Properties;

namespace RyijyApp
{
    /// <summary>
    /// Palette manager: creates, renames and deletes the user palettes and copies colours into
    /// them from a system palette. Every change is written to the palette's file at once.
    /// </summary>
    class PaletteMgrForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox listBoxPalettes;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Button buttonNew;
        private System.Windows.Forms.Button buttonRename;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.DataGridView dataGridViewUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnUserName;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnUserText;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnUserColor;
        private System.Windows.Forms.Button buttonCopy;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.ComboBox comboBoxSystem;
        private System.Windows.Forms.DataGridView dataGridViewSystem;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnSystemName;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnSystemText;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnSystemColor;
        private System.Windows.Forms.Button buttonClose;

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer dispose pattern: the components container is released only on an explicit
        /// dispose, not from the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoGenerateColumns is off, so each grid shows only the Name, Text and Color properties
        /// named by DataPropertyName. The user Colour column is read-only. The whole system grid is
        /// read-only. buttonClose doubles as the CancelButton, so Escape closes the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxPalettes = new System.Windows.Forms.ListBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.buttonNew = new System.Windows.Forms.Button();
            this.buttonRename = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.dataGridViewUser = new System.Windows.Forms.DataGridView();
            this.columnUserName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnUserText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnUserColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonCopy = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.comboBoxSystem = new System.Windows.Forms.ComboBox();
            this.dataGridViewSystem = new System.Windows.Forms.DataGridView();
            this.columnSystemName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnSystemText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnSystemColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewUser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSystem)).BeginInit();
            this.SuspendLayout();
            // 
            // listBoxPalettes
            // 
            this.listBoxPalettes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listBoxPalettes.IntegralHeight = false;
            this.listBoxPalettes.Location = new System.Drawing.Point(12, 12);
            this.listBoxPalettes.Name = "listBoxPalettes";
            this.listBoxPalettes.Size = new System.Drawing.Size(160, 368);
            this.listBoxPalettes.TabIndex = 0;
            this.listBoxPalettes.SelectedIndexChanged += new System.EventHandler(this.listBoxPalettes_SelectedIndexChanged);
            // 
            // textBoxName
            // 
            this.textBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxName.Location = new System.Drawing.Point(12, 388);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(100, 20);
            this.textBoxName.TabIndex = 1;
            // 
            // buttonNew
            // 
            this.buttonNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonNew.Location = new System.Drawing.Point(118, 386);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new System.Drawing.Size(54, 23);
            this.buttonNew.TabIndex = 2;
            this.buttonNew.Text = "New";
            this.buttonNew.UseVisualStyleBackColor = true;
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // buttonRename
            // 
            this.buttonRename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRename.Location = new System.Drawing.Point(12, 415);
            this.buttonRename.Name = "buttonRename";
            this.buttonRename.Size = new System.Drawing.Size(77, 23);
            this.buttonRename.TabIndex = 3;
            this.buttonRename.Text = "Rename...";
            this.buttonRename.UseVisualStyleBackColor = true;
            this.buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.Location = new System.Drawing.Point(95, 415);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(77, 23);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // dataGridViewUser
            // 
            this.dataGridViewUser.AllowUserToAddRows = false;
            this.dataGridViewUser.AllowUserToDeleteRows = false;
            this.dataGridViewUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.dataGridViewUser.AutoGenerateColumns = false;
            this.dataGridViewUser.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnUserName,
            this.columnUserText,
            this.columnUserColor});
            this.dataGridViewUser.Location = new System.Drawing.Point(184, 12);
            this.dataGridViewUser.Name = "dataGridViewUser";
            this.dataGridViewUser.RowHeadersVisible = false;
            this.dataGridViewUser.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewUser.Size = new System.Drawing.Size(300, 426);
            this.dataGridViewUser.TabIndex = 5;
            this.dataGridViewUser.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.dataGridViewUser.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewUser_CellValueChanged);
            // 
            // columnUserName
            // 
            this.columnUserName.DataPropertyName = "Name";
            this.columnUserName.HeaderText = "Name";
            this.columnUserName.Name = "columnUserName";
            this.columnUserName.Width = 70;
            // 
            // columnUserText
            // 
            this.columnUserText.DataPropertyName = "Text";
            this.columnUserText.HeaderText = "Text";
            this.columnUserText.Name = "columnUserText";
            this.columnUserText.Width = 150;
            // 
            // columnUserColor
            // 
            this.columnUserColor.DataPropertyName = "Color";
            this.columnUserColor.HeaderText = "Colour";
            this.columnUserColor.Name = "columnUserColor";
            this.columnUserColor.ReadOnly = true;
            this.columnUserColor.Width = 60;
            // 
            // buttonCopy
            // 
            this.buttonCopy.Location = new System.Drawing.Point(492, 160);
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Size = new System.Drawing.Size(75, 23);
            this.buttonCopy.TabIndex = 6;
            this.buttonCopy.Text = "<< Copy";
            this.buttonCopy.UseVisualStyleBackColor = true;
            this.buttonCopy.Click += new System.EventHandler(this.buttonCopy_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(492, 192);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(75, 23);
            this.buttonRemove.TabIndex = 7;
            this.buttonRemove.Text = "Remove >>";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // comboBoxSystem
            // 
            this.comboBoxSystem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSystem.Location = new System.Drawing.Point(575, 12);
            this.comboBoxSystem.Name = "comboBoxSystem";
            this.comboBoxSystem.Size = new System.Drawing.Size(300, 21);
            this.comboBoxSystem.TabIndex = 8;
            this.comboBoxSystem.SelectedIndexChanged += new System.EventHandler(this.comboBoxSystem_SelectedIndexChanged);
            // 
            // dataGridViewSystem
            // 
            this.dataGridViewSystem.AllowUserToAddRows = false;
            this.dataGridViewSystem.AllowUserToDeleteRows = false;
            this.dataGridViewSystem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.dataGridViewSystem.AutoGenerateColumns = false;
            this.dataGridViewSystem.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnSystemName,
            this.columnSystemText,
            this.columnSystemColor});
            this.dataGridViewSystem.Location = new System.Drawing.Point(575, 41);
            this.dataGridViewSystem.Name = "dataGridViewSystem";
            this.dataGridViewSystem.ReadOnly = true;
            this.dataGridViewSystem.RowHeadersVisible = false;
            this.dataGridViewSystem.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewSystem.Size = new System.Drawing.Size(300, 397);
            this.dataGridViewSystem.TabIndex = 9;
            this.dataGridViewSystem.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            // 
            // columnSystemName
            // 
            this.columnSystemName.DataPropertyName = "Name";
            this.columnSystemName.HeaderText = "Name";
            this.columnSystemName.Name = "columnSystemName";
            this.columnSystemName.Width = 70;
            // 
            // columnSystemText
            // 
            this.columnSystemText.DataPropertyName = "Text";
            this.columnSystemText.HeaderText = "Text";
            this.columnSystemText.Name = "columnSystemText";
            this.columnSystemText.Width = 150;
            // 
            // columnSystemColor
            // 
            this.columnSystemColor.DataPropertyName = "Color";
            this.columnSystemColor.HeaderText = "Colour";
            this.columnSystemColor.Name = "columnSystemColor";
            this.columnSystemColor.Width = 60;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(800, 446);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 10;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // PaletteMgrForm
            // 
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(887, 481);
            this.Controls.Add(this.listBoxPalettes);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.buttonNew);
            this.Controls.Add(this.buttonRename);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.dataGridViewUser);
            this.Controls.Add(this.buttonCopy);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.comboBoxSystem);
            this.Controls.Add(this.dataGridViewSystem);
            this.Controls.Add(this.buttonClose);
            this.MinimizeBox = false;
            this.Name = "PaletteMgrForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Palette manager";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewUser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSystem)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// This is the caller's list itself, not a copy, so additions and removals here are seen by
        /// the caller.
        /// </summary>
        List<CustomPalette> userPaletteList;
        List<CustomPalette> systemPaletteList;

        // The chosen palettes' colours as shown in the two grids.
        ColorItemBinder userColors;
        /// <summary>
        /// This stays null until the combo box has a selection, which is why the list-box handler
        /// checks it.
        /// </summary>
        ColorItemBinder systemColors;

        /// <summary>
        /// New palettes are saved where Form1.LoadPalettes reads them: beside the executable when
        /// standalone, else in the parent folder of UserAppDataPath.
        /// </summary>
        string paletteFolder = Settings.Default.Standalone ? Application.StartupPath : Path.GetDirectoryName(Application.UserAppDataPath);

        /// <summary>
        /// Both lists are empty until the two properties are set.
        /// </summary>
        public PaletteMgrForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edited in place: new palettes are appended, deleted ones removed.
        /// </summary>
        public List<CustomPalette> UserPaletteList
        {
            get { return userPaletteList; }
            set
            {
                userPaletteList = value;
                // Passing null selects the first palette, which raises SelectedIndexChanged and
                // binds the user grid; a null value would fail at ToArray.
                FillPaletteList(null);
            }
        }

        public List<CustomPalette> SystemPaletteList
        {
            get { return systemPaletteList; }
            set
            {
                systemPaletteList = value;
                // AddRange appends to any existing items. Setting index 0 needs at least one
                // system palette, and it raises comboBoxSystem_SelectedIndexChanged.
                comboBoxSystem.Items.AddRange(value.ToArray());
                comboBoxSystem.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lists the user palettes again, so renamed ones show their new name, and selects the
        /// given palette, or the first one when it is null.
        /// </summary>
        private void FillPaletteList(CustomPalette selected)
        {
            listBoxPalettes.Items.Clear();
            listBoxPalettes.Items.AddRange(userPaletteList.ToArray());
            if (selected != null)
                listBoxPalettes.SelectedItem = selected;
            else if (listBoxPalettes.Items.Count > 0)
                listBoxPalettes.SelectedIndex = 0;
        }

        /// <summary>
        /// A name is refused, with a message, when a user palette already has it.
        /// </summary>
        private bool NameIsFree(string name)
        {
            // Comparison is exact and case-sensitive. In Rename the palette's own name also
            // matches, so keeping the same name is refused.
            foreach (CustomPalette palette in userPaletteList)
            {
                if (palette.PaletteName == name)
                {
                    MessageBox.Show(Resources.PaletteErrorNameExists);
                    return false;
                }
            }
            return true;
        }

        private void listBoxPalettes_SelectedIndexChanged(object sender, EventArgs e)
        {
            CustomPalette palette = listBoxPalettes.SelectedItem as CustomPalette;
            // A fresh binder is built per selection, so the user grid reflects the palette's
            // current colours.
            userColors = palette == null ? null : new ColorItemBinder(palette);
            dataGridViewUser.DataSource = userColors;
            // The system grid hides the colours the chosen palette already has.
            if (systemColors != null)
                systemColors.ExcludePalette = palette;
        }

        private void comboBoxSystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            systemColors = new ColorItemBinder((CustomPalette)comboBoxSystem.SelectedItem);
            // `as` yields null when no user palette is selected, leaving nothing excluded.
            systemColors.ExcludePalette = listBoxPalettes.SelectedItem as CustomPalette;
            dataGridViewSystem.DataSource = systemColors;
        }

        private void buttonNew_Click(object sender, EventArgs e)
        {
            string name = textBoxName.Text;
            // An empty name is ignored without a message. NameIsFree runs only for a non-empty
            // name, because of short-circuiting.
            if (name.Length == 0 || !NameIsFree(name))
                return;
            CustomPalette palette = new CustomPalette();
            palette.PaletteName = name;
            palette.UserPalette = true;
            // For example, "Reds" is saved as "Reds_palette.txt" in paletteFolder. Saving happens
            // before the list is changed, so a failed save leaves the list untouched.
            palette.Save(Path.Combine(paletteFolder, name + "_palette.txt"));
            userPaletteList.Add(palette);
            FillPaletteList(palette);
        }

        /// <summary>
        /// The file is renamed in the folder it was read from.
        /// </summary>
        private void buttonRename_Click(object sender, EventArgs e)
        {
            CustomPalette palette = listBoxPalettes.SelectedItem as CustomPalette;
            if (palette == null)
                return;
            // AskText returns null on Cancel, so IsNullOrEmpty covers both cancelling and an empty
            // entry.
            string name = AskText(String.Format(Resources.PaletteNewName, palette.PaletteName), palette.PaletteName);
            if (String.IsNullOrEmpty(name) || !NameIsFree(name))
                return;
            // For example, ...\Old_palette.txt renamed to "Blue" becomes ...\Blue_palette.txt in
            // the same directory.
            string file = Path.Combine(Path.GetDirectoryName(palette.FileName), name + "_palette.txt");
            // The move comes first; if it throws, for instance because the target file exists, the
            // palette object keeps its old name and file.
            File.Move(palette.FileName, file);
            palette.FileName = file;
            palette.PaletteName = name;
            // The list box does not repaint item text on its own, so it is refilled to show the
            // new name.
            FillPaletteList(palette);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            CustomPalette palette = listBoxPalettes.SelectedItem as CustomPalette;
            // The confirmation uses the form's title as its caption, and it is not shown when
            // nothing is selected.
            if (palette == null || MessageBox.Show(Resources.PaletteConfirmDelete, Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            File.Delete(palette.FileName);
            userPaletteList.Remove(palette);
            // The first remaining palette becomes selected, if any remain.
            FillPaletteList(null);
        }

        /// <summary>
        /// The selected system colours are added as copies, so editing their names leaves the
        /// system palette as it is.
        /// </summary>
        private void buttonCopy_Click(object sender, EventArgs e)
        {
            if (userColors == null)
                return;
            foreach (DataGridViewRow row in dataGridViewSystem.SelectedRows)
            {
                userColors.Add(new CustomPalette.ColorItem((CustomPalette.ColorItem)row.DataBoundItem));
            }
            // The palette is saved once after all rows are added. The system binder is refreshed
            // so the newly copied colours join its exclusion.
            userColors.Palette.Save();
            // systemColors is non-null here once SystemPaletteList has been set.
            systemColors.RefreshColors();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (userColors == null)
                return;
            // Removing a bound item deletes its grid row and can change SelectedRows, so the items
            // are gathered before any removal.
            List<CustomPalette.ColorItem> items = new List<CustomPalette.ColorItem>();
            foreach (DataGridViewRow row in dataGridViewUser.SelectedRows)
            {
                items.Add((CustomPalette.ColorItem)row.DataBoundItem);
            }
            foreach (CustomPalette.ColorItem item in items)
            {
                userColors.Remove(item);
            }
            userColors.Palette.Save();
            systemColors.RefreshColors();
        }

        /// <summary>
        /// This fires for edits to the Name and Text cells, since Colour is read-only. Each edit
        /// rewrites the file.
        /// </summary>
        private void dataGridViewUser_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            userColors.Palette.Save();
        }

        /// <summary>
        /// The colour column shows a swatch of the colour instead of its value.
        /// </summary>
        private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only boxed Color values are affected; the name and text cells keep their default
            // formatting.
            if (e.Value is Color)
            {
                e.CellStyle.BackColor = (Color)e.Value;
                // Setting the selection colour too keeps the swatch visible on a selected row.
                e.CellStyle.SelectionBackColor = (Color)e.Value;
                e.Value = "";
                // This marks the empty string as final, so the grid does no further conversion of
                // the value.
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Asks for one line of text; returns null when cancelled.
        /// </summary>
        string AskText(string prompt, string text)
        {
            // The using block disposes the dialog and its controls; box.Text is read before that
            // happens.
            using (Form form = new Form())
            {
                Label label = new Label();
                label.Text = prompt;
                label.SetBounds(12, 12, 320, 30);
                TextBox box = new TextBox();
                box.Text = text;
                box.SetBounds(12, 46, 320, 20);
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(176, 76, 75, 23);
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(257, 76, 75, 23);
                form.Controls.AddRange(new Control[] { label, box, ok, cancel });
                // Enter accepts and Escape cancels.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.ClientSize = new Size(344, 111);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                // Passing this makes the manager the owner, so CenterParent centres the prompt on
                // it.
                return form.ShowDialog(this) == DialogResult.OK ? box.Text : null;
            }
        }
    }
}
