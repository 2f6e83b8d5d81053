/*
 * Lets the user pick one colour from a palette. The caller must set ColorPalette before showing
 * the form, because the Load handler builds the rows from it, and reads SelectedColor after OK.
 * Each row keeps its palette item in Tag and its swatch at the same index in the image list. OK
 * stays disabled until a row is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RyijyApp
{
    /// <summary>
    /// The colour dialog of palette mode. Lists the colours of ColorPalette, each with its swatch,
    /// name and text; OK returns the chosen one in SelectedColor.
    /// </summary>
    public class ColorForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderText;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        private CustomPalette colorPalette;

        public ColorForm()
        {
            InitializeComponent();
        }

        internal CustomPalette ColorPalette
        {
            get { return colorPalette; }
            set { colorPalette = value; }
        }

        /// <summary>
        /// The colour of the selected row. OK is enabled only while a row is selected.
        /// </summary>
        public Color SelectedColor
        {
            // Reads the first selected row, and MultiSelect is off, so there is at most one. With
            // no row selected the index throws, so read this only after OK.
            get { return ((CustomPalette.ColorItem)listView1.SelectedItems[0].Tag).Color; }
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderText = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderText});
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(12, 12);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(360, 380);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Text = "Name";
            this.columnHeaderName.Width = 110;
            // 
            // columnHeaderText
            // 
            this.columnHeaderText.Text = "Description";
            this.columnHeaderText.Width = 220;
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(216, 404);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(297, 404);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ColorForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 439);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Palette colors";
            this.Load += new System.EventHandler(this.ColorForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// One row a palette colour: a 16x16 swatch, its name and its text. Tag holds the item.
        /// </summary>
        private void ColorForm_Load(object sender, EventArgs e)
        {
            ListViewItem[] items = new ListViewItem[colorPalette.Colors.Count];
            for (int i = 0; i < items.Length; ++i)
            {
                CustomPalette.ColorItem ci = colorPalette.Colors[i];
                Bitmap swatch = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(swatch))
                {
                    g.Clear(ci.Color);
                    // The gray outline drawn on pixels 0 to 15 lets a swatch close to the list
                    // background still show its edge.
                    g.DrawRectangle(Pens.Gray, 0, 0, 15, 15);
                }
                imageList1.Images.Add(swatch);
                // The image index i matches the swatch just added, because imageList1 starts empty
                // and gains one image per row, in row order.
                items[i] = new ListViewItem(new string[] { ci.Name, ci.Text }, i);
                items[i].Tag = ci;
            }
            listView1.Items.AddRange(items);
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This keeps OK enabled only while SelectedColor has a row to read.
            buttonOK.Enabled = listView1.SelectedItems.Count > 0;
        }
    }
}
