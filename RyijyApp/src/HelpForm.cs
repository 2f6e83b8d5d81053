/*
 * Shows the fixed guide text in a read-only multiline box that fills the window, scrolls
 * vertically and is skipped by Tab.
 */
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
                "and the Picture box gives its height, width and number of colors.\r\n\r\n" +
                "Size and crop\r\n" +
                "On the Picture tab pick a rug size from the Size list, or type the width and height in " +
                "stitches and press Resize; Keep aspect ratio keeps the proportions. To crop, give a " +
                "percentage for each side and press Crop; No crop brings the whole picture back.\r\n\r\n" +
                "Reduce colors\r\n" +
                "On the Colors tab pick a preset, or a color depth or palette, and set the number of " +
                "colors with the slider or its box. Saturation and contrast change the colors of the " +
                "pattern.\r\n\r\n" +
                "Edit colors and pixels\r\n" +
                "The Edit tab lists the colors with their pixel counts. Select colors by clicking rows or " +
                "by clicking the canvas. Replace changes the selected colors to one color, Combine merges " +
                "them into their mean, Add color adds a color to the list, and Draw paints pixels with " +
                "the first selected color. Undo takes back the last edit; Reset reverts them all.\r\n\r\n" +
                "Save and print\r\n" +
                "File > Save stores the pattern as a PNG picture. Print (the button or File > Print) " +
                "shows the chart with grid, symbols and color legend; save it as a picture or print it.\r\n\r\n" +
                "Palettes\r\n" +
                "Choose DMC or one of your own palettes as the color depth to use only its colors; the " +
                "color list then shows their names. Tools > Palette manager creates, renames and deletes " +
                "your palettes and edits their colors.\r\n";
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
