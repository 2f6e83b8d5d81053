/*
 * Covers Form1's secondary windows and menus. One test replaces selected colours with a colour
 * chosen in ColorForm from a custom palette. Others cover the colour test gallery and the
 * colour-tree dump, the web and bug-report menu entries, and the About box and user manual. Modal
 * forms are answered by callbacks registered before the handler opens them, while the gallery and
 * help forms are found among Application.OpenForms and closed by the test. The menu-link test
 * changes PATH and restores it in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RyijyApp;
using Xunit;
using static RyijyTests.TestUi;

namespace RyijyTests
{
    public class FormsTests
    {
        [Fact]
        public void SelectedColoursAreReplacedWithColourChosenInColorForm()
        {
            Color red = Color.FromArgb(255, 0, 0), green = Color.FromArgb(0, 255, 0), blue = Color.FromArgb(0, 0, 255);
            Color black = Color.FromArgb(0, 0, 0);
            Bitmap picture = new Bitmap(3, 2);
            for (int x = 0; x < 3; ++x)
            {
                // The top row is red, green, blue and the bottom row is all red, so red has 4
                // pixels and green has 1.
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
                // The palette goes into customPalettes before its combo entry is selected, so the
                // selection can find it.
                Get<List<CustomPalette>>(form, "customPalettes").Add(palette);
                ComboBox palettes = Get<ComboBox>(form, "comboBoxPalette");
                palettes.SelectedIndex = palettes.Items.Add(palette.PaletteName);

                Get<TabControl>(form, "tabControl1").SelectedIndex = 2;
                ClickRow(form, red);
                ClickRow(form, green);

                string[] shown = null;
                // The reply records every listed colour as number and name, selects the fourth
                // entry, black, and clicks the form's accept button.
                Answer<ColorForm>(f =>
                {
                    ListView colors = f.Controls.OfType<ListView>().Single();
                    shown = colors.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
                    colors.Items[3].Selected = true;
                    ((Button)f.AcceptButton).PerformClick();
                });
                Do(form, "buttonUserReplace_Click");

                Assert.Equal(new string[] { "1 Red", "2 Green", "3 Blue", "4 Black" }, shown);
                ImageProcessor ip = Get<ImageProcessor>(form, "imageProcessor");
                // Red and green are gone and black holds their 4 + 1 = 5 pixels; pixel (1, 0),
                // which was green, is now black.
                Assert.False(ip.TargetHistogram.ContainsKey(red));
                Assert.False(ip.TargetHistogram.ContainsKey(green));
                int count = 0;
                Assert.True(ip.TargetHistogram.TryGetValue(black, ref count));
                Assert.Equal(5, count);
                Assert.Equal(black.ToArgb(), ip.TargetImage.GetPixel(1, 0).ToArgb());
            }
        }

        [Fact]
        public void TestMenuShowsColourGalleryAndDumpsColourTree()
        {
            Bitmap picture = new Bitmap(40, 30);
            for (int x = 0; x < 40; ++x)
                for (int y = 0; y < 30; ++y)
                    picture.SetPixel(x, y, Color.FromArgb(x * 6, y * 8, 255 - x * 6));
            using (Form1 form = Open(picture))
            {
                Do(form, "colorTestToolStripMenuItem_Click");

                GalleryForm gallery = Application.OpenForms.OfType<GalleryForm>().Single();
                GroupBox[] boxes = gallery.Controls[0].Controls.OfType<GroupBox>().ToArray();
                // There are twelve boxes: the loaded image itself, then entries numbered 0 to 10,
                // each with a 200 x 150 image.
                Assert.Equal(12, boxes.Length);
                Assert.Equal("Loaded image", boxes[0].Text);
                Assert.Same(Get<Bitmap>(form, "loadedImage"), ((PictureBox)boxes[0].Controls[0]).Image);
                for (int i = 1; i < 12; ++i)
                {
                    Assert.StartsWith((i - 1) + ": ", boxes[i].Text);
                    Assert.Equal(new Size(200, 150), ((PictureBox)boxes[i].Controls[0]).Image.Size);
                }
                gallery.Close();

                // The root line, unindented: its box, all the colours and all their pixels.
                Dictionary<Color, int> colors = Get<ImageProcessor>(form, "imageProcessor").PaletteHistogram;
                Do(form, "dumpColorTreeToolStripMenuItem_Click");
                // The dump goes to cubedump2.txt in the working directory; its first line must
                // give the root's colour count and pixel total from PaletteHistogram.
                Assert.Matches(@"^\(\d+,\d+,\d+\)-\(\d+,\d+,\d+\) colors " + colors.Count + " pixels " + colors.Values.Sum() + "$", File.ReadLines("cubedump2.txt").First());
                File.Delete("cubedump2.txt");
            }
        }

        [Fact]
        public void WebPageAndBugReportHandTheirAddressesToXdgOpen()
        {
            // The browser's stand-in: an xdg-open first on PATH that writes down its argument.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // A folder of its own holds the xdg-open script, which appends its first argument to
            // opened.txt. The script is made executable and put at the front of PATH so that it is
            // found first.
            Directory.CreateDirectory(folder);
            string opened = Path.Combine(folder, "opened.txt");
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(folder, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                using (Form1 form = new Form1())
                {
                    form.Show();
                    foreach (string handler in new[] { "wwwToolStripMenuItem_Click", "bugToolStripMenuItem_Click" })
                    {
                        int before = File.Exists(opened) ? File.ReadAllLines(opened).Length : 0;
                        Do(form, handler);
                        // Opening runs in another process, so after each click the test waits up
                        // to 100 * 50 ms = 5 s for opened.txt to gain a line.
                        for (int i = 0; i < 100 && (!File.Exists(opened) || File.ReadAllLines(opened).Length == before); i++)
                            Thread.Sleep(50);
                    }
                }
                // The two menu entries must each have passed one address, in click order.
                Assert.Equal(new[] { "http://project.example/", "http://project.example/issues/list" }, File.ReadAllLines(opened));
            }
            finally
            {
                // PATH is restored and the folder removed even when an assertion fails.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void HelpMenuShowsAboutAndUserManual()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                string about = null;
                Answer<AboutBox1>(box =>
                {
                    // All control texts of the About box are joined before its single button
                    // closes it, and they must include the main title.
                    about = string.Join(" ", All(box).Select(c => c.Text));
                    All(box).OfType<Button>().Single().PerformClick();
                });
                Do(form, "aboutToolStripMenuItem_Click");
                Assert.Contains(RyijyApp.Properties.Resources.MainTitle, about);

                Do(form, "userManualToolStripMenuItem_Click");
                // The user manual opens without blocking, so its HelpForm is found among the open
                // forms and closed at the end.
                HelpForm help = Application.OpenForms.OfType<HelpForm>().Single();
                Assert.True(help.Visible);
                Assert.Contains("palette", string.Join(" ", All(help).Select(c => c.Text)), System.StringComparison.OrdinalIgnoreCase);
                help.Close();
            }
        }
    }
}
