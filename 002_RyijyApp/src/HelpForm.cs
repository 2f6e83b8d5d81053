using System;
using System.Drawing;
using System.Windows.Forms;

namespace RyijyApp
{
    /// <summary>
    /// Help > User manual: a short read-only guide to the program.
    /// </summary>
    public class HelpForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox textBox1;

        public HelpForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Window;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(520, 440);
            this.textBox1.TabIndex = 0;
            this.textBox1.TabStop = false;
            this.textBox1.Text = 
                "USER MANUAL\r\n\r\n" +
                "Open a picture\r\n" +
                "Choose File > Open or the Load button and pick a picture file. It shows on the canvas, " +
                "and the info box gives its height, width and number of colours.\r\n\r\n" +
                "Size and crop\r\n" +
                "On the Picture tab pick a rug size from the list, or type the width and height in " +
                "stitches and press Resize; the lock keeps the aspect ratio. To crop, give a percentage " +
                "for each side and press Crop; No crop brings the whole picture back.\r\n\r\n" +
                "Reduce colours\r\n" +
                "On the Colours tab pick a preset, or a colour depth or palette from the list, and set " +
                "the number of colours with the slider or its box. Saturation and contrast change the " +
                "colours of the pattern.\r\n\r\n" +
                "Edit colours and pixels\r\n" +
                "The Edit tab lists the colours with their pixel counts. Select colours by clicking rows " +
                "or with the picker on the canvas. Replace changes the selected colours to one colour, " +
                "Combine merges them into their mean, Add colour adds a colour to the list, and Draw " +
                "paints pixels with the first selected colour. Undo takes back the last edit; Reset " +
                "reverts them all.\r\n\r\n" +
                "Save and print\r\n" +
                "File > Save stores the pattern as a PNG picture. Print (the button or File > Print) " +
                "shows the chart with grid, symbols and colour legend; save it as a picture or print it.\r\n\r\n" +
                "Palettes\r\n" +
                "Choose DMC or one of your own palettes in the palette list to use only its colours; " +
                "the colour list then shows their names. Tools > Palette manager creates, renames and " +
                "deletes your palettes and edits their colours.\r\n";
            // 
            // HelpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 440);
            this.Controls.Add(this.textBox1);
            this.Name = "HelpForm";
            this.Text = "User manual";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
