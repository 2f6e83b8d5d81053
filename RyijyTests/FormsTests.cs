using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RyijyApp;
using Xunit;

namespace RyijyTests
{
    public class FormsTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        static object Get(Form1 form, string field)
        {
            return typeof(Form1).GetField(field, Private).GetValue(form);
        }

        static void Click(Form1 form, string handler, EventArgs e)
        {
            typeof(Form1).GetMethod(handler, Private).Invoke(form, new object[] { form, e });
        }

        /// <summary>
        /// Runs answer on the modal form that matches once it has been open for half a second:
        /// Mono's file dialog hangs when closed while it still makes its thumbnails.
        /// </summary>
        static void WhenShown(Func<Form, bool> match, Action<Form> answer)
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            int ticks = 0;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal && f.Visible && match(f) && ++ticks == 5)
                    {
                        timer.Stop();
                        answer(f);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// A shown main window with the picture opened through File > Open, the file dialog
        /// answered with a PNG in a folder of its own.
        /// </summary>
        static Form1 Open(Bitmap picture)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            picture.Save(Path.Combine(folder, "picture.png"));
            Form1 form = new Form1();
            form.Show();
            ((OpenFileDialog)Get(form, "openFileDialog1")).FileName = Path.Combine(folder, "picture.png");
            WhenShown(f => true, f => ((Button)f.AcceptButton).PerformClick());
            Click(form, "avaaToolStripMenuItem_Click", EventArgs.Empty);
            Directory.Delete(folder, true);
            return form;
        }

        [Fact]
        public void SelectedColoursAreReplacedWithColourChosenInColorForm()
        {
            Color red = Color.FromArgb(255, 0, 0), green = Color.FromArgb(0, 255, 0), blue = Color.FromArgb(0, 0, 255);
            Color black = Color.FromArgb(0, 0, 0);
            Bitmap picture = new Bitmap(3, 2);
            for (int x = 0; x < 3; ++x)
            {
                picture.SetPixel(x, 0, new Color[] { red, green, blue }[x]);
                picture.SetPixel(x, 1, red);
            }
            using (Form1 form = Open(picture))
            {
                CustomPalette palette = new CustomPalette();
                palette.PaletteName = "test";
                palette.AddColor(red, "1", "Red");
                palette.AddColor(green, "2", "Green");
                palette.AddColor(blue, "3", "Blue");
                palette.AddColor(black, "4", "Black");
                ((System.Collections.Generic.List<CustomPalette>)Get(form, "customPalettes")).Add(palette);
                ComboBox palettes = (ComboBox)Get(form, "comboBoxPalette");
                palettes.SelectedIndex = palettes.Items.Add(palette.PaletteName);

                ((TabControl)Get(form, "tabControl1")).SelectedIndex = 2;
                ListView list = (ListView)Get(form, "listView1");
                for (int i = 0; i < list.VirtualListSize; ++i)
                {
                    ListViewItem item = list.Items[i];
                    if (item.BackColor == red || item.BackColor == green)
                    {
                        Rectangle r = item.Bounds;
                        Click(form, "listView1_MouseClick", new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + r.Height / 2, 0));
                    }
                }

                string[] shown = null;
                WhenShown(f => f is ColorForm, f =>
                {
                    ListView colors = f.Controls.OfType<ListView>().Single();
                    shown = colors.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
                    colors.Items[3].Selected = true;
                    ((Button)f.AcceptButton).PerformClick();
                });
                Click(form, "buttonUserReplace_Click", EventArgs.Empty);

                Assert.Equal(new string[] { "1 Red", "2 Green", "3 Blue", "4 Black" }, shown);
                ImageProcessor ip = (ImageProcessor)Get(form, "imageProcessor");
                Assert.False(ip.TargetHistogram.ContainsKey(red));
                Assert.False(ip.TargetHistogram.ContainsKey(green));
                int count = 0;
                Assert.True(ip.TargetHistogram.TryGetValue(black, ref count));
                Assert.Equal(5, count);
                Assert.Equal(black.ToArgb(), ip.TargetImage.GetPixel(1, 0).ToArgb());
            }
        }

        [Fact]
        public void ColourTestGalleryHoldsItsPicturesWithCaptions()
        {
            Bitmap picture = new Bitmap(40, 30);
            for (int x = 0; x < 40; ++x)
                for (int y = 0; y < 30; ++y)
                    picture.SetPixel(x, y, Color.FromArgb(x * 6, y * 8, 255 - x * 6));
            using (Form1 form = Open(picture))
            {
                Click(form, "colorTestToolStripMenuItem_Click", EventArgs.Empty);

                GalleryForm gallery = Application.OpenForms.OfType<GalleryForm>().Single();
                GroupBox[] boxes = gallery.Controls[0].Controls.OfType<GroupBox>().ToArray();
                Assert.Equal(12, boxes.Length);
                Assert.Equal("Loaded image", boxes[0].Text);
                Assert.Same(Get(form, "loadedImage"), ((PictureBox)boxes[0].Controls[0]).Image);
                for (int i = 1; i < 12; ++i)
                {
                    Assert.StartsWith((i - 1) + ": ", boxes[i].Text);
                    Assert.Equal(new Size(200, 150), ((PictureBox)boxes[i].Controls[0]).Image.Size);
                }
                gallery.Close();
            }
        }
    }
}
