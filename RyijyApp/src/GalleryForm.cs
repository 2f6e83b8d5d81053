/*
 * A resizable window whose flow panel wraps captioned picture boxes into rows and scrolls when
 * they overflow. Each picture is added through AddImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RyijyApp
{
    /// <summary>
    /// Shows the pictures of the Test menu's colour and distance tests, each with its caption, in
    /// a scrolling window.
    /// </summary>
    public class GalleryForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;

        public GalleryForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds a 200x150 box captioned with text that shows the picture scaled to fit.
        /// </summary>
        public void AddImage(Bitmap image, string text)
        {
            // The box is 210x175, so the caption and the borders fit around the picture area.
            GroupBox box = new GroupBox();
            box.Size = new Size(210, 175);
            box.Text = text;
            PictureBox pictureBox = new PictureBox();
            pictureBox.Dock = DockStyle.Fill;
            // Zoom scales the picture to fit the box and keeps its aspect ratio.
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.Image = image;
            box.Controls.Add(pictureBox);
            flowLayoutPanel1.Controls.Add(box);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(700, 560);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // GalleryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 560);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "GalleryForm";
            this.Text = "Gallery";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
