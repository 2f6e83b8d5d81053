/*
 * Exercises the main window end to end: each test opens a picture, calls Form1's event handlers by
 * name through the TestUi helpers, and checks the ImageProcessor's target image and histogram
 * together with the controls. The tests cover picture, resize and crop handling, and colour
 * reduction by preset, palette, depth, count and saturation. They also cover the Edit tab's list,
 * picker, pen, combine, undo and reset, plus saving and the language menu. Dialogs and message
 * boxes are answered by replies registered before the handler that opens them. Palette, dmc.txt
 * and saved pattern files that the tests create are removed again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RyijyApp;
using RyijyApp.Properties;
using Xunit;
using static RyijyTests.TestUi;

namespace RyijyTests
{
    /// <summary>
    /// The main window, driven through its own handlers as a user would.
    /// </summary>
    public class Form1Tests
    {
        /// <summary>
        /// Three distinct colours for striped test pictures; the expected counts and sort orders
        /// below depend on these exact values.
        /// </summary>
        static readonly Color A = Color.FromArgb(200, 100, 100), B = Color.FromArgb(0, 100, 0), C = Color.FromArgb(150, 150, 200);

        static ImageProcessor Processor(Form1 form)
        {
            return Get<ImageProcessor>(form, "imageProcessor");
        }

        /// <summary>
        /// Reads the target histogram's pixel count for a colour into a counter that starts at 0.
        /// </summary>
        static int Count(Form1 form, Color color)
        {
            int count = 0;
            Processor(form).TargetHistogram.TryGetValue(color, ref count);
            return count;
        }

        /// <summary>
        /// 128 x 128 pixels, every one of its own colour.
        /// </summary>
        static Bitmap ManyColours()
        {
            // Red and green step by 2 from 0 to 254 with blue fixed at 0, which is where the 128 *
            // 128 = 16384 colours expected in later tests come from.
            Bitmap bm = new Bitmap(128, 128);
            for (int x = 0; x < 128; x++)
                for (int y = 0; y < 128; y++)
                    bm.SetPixel(x, y, Color.FromArgb(x * 2, y * 2, 0));
            return bm;
        }

        static Color[] Shades(int n)
        {
            // The colours differ only in red, going 0, 5, 10 and so on. An n above 52 would push
            // red past 255, and Color.FromArgb would throw.
            return Enumerable.Range(0, n).Select(i => Color.FromArgb(i * 5, 100, 50)).ToArray();
        }

        static void EditTab(Form1 form)
        {
            // Two Next clicks move from the Picture tab to the third, Edit, tab, and the Enter
            // handler of that tab is then raised directly.
            Do(form, "buttonNext_Click");
            Do(form, "buttonNext_Click");
            Do(form, "tabPage3_Enter");
        }

        /// <summary>
        /// The canvas point in the middle of a pattern pixel.
        /// </summary>
        static MouseEventArgs AtPixel(Form1 form, int x, int y)
        {
            float zoom = Get<DrawingCanvas>(form, "drawingCanvas1").Zoom;
            // Pixel x at zoom z becomes (x + 0.5) * z truncated; for example, pixel 9 at zoom 4
            // gives canvas x 38, inside that pixel's 36 to 39 span.
            return new MouseEventArgs(MouseButtons.Left, 1, (int)((x + 0.5f) * zoom), (int)((y + 0.5f) * zoom), 0);
        }

        static void AddColour(Form1 form, Color color)
        {
            // The colour is preset on the dialog, and the reply that clicks OK in the next
            // DialogForm is registered before the Add click opens it.
            Get<ColorDialog>(form, "colorDialog1").Color = color;
            Answer(f => f.GetType().Name == "DialogForm", f => All(f).OfType<Button>().First(b => b.Text == "OK").PerformClick());
            Do(form, "buttonAddColor_Click");
        }

        [Fact]
        public void StartShowsTabsAndButtonsAndReadsUserPalettes()
        {
            // A unique name keeps the palette file apart from real user palettes. The file sits in
            // the parent folder of UserAppDataPath as <name>_palette.txt, with a # header and
            // tab-separated name, description and RGB columns.
            string name = "t" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(Path.GetDirectoryName(Application.UserAppDataPath), name + "_palette.txt");
            File.WriteAllText(file, "#Name\tDescription\tRed\tGreen\tBlue\n1\tWool red\t200\t30\t30\n");
            try
            {
                using (Form1 form = new Form1())
                {
                    form.Show();
                    Assert.Equal(new[] { "Picture", "Colors", "Edit" }, Get<TabControl>(form, "tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text));
                    Assert.All(new[] { "buttonPrint", "buttonLoad", "buttonClose", "buttonNext" }, b => Assert.True(Get<Button>(form, b).Visible));
                    Assert.True(Get<MenuStrip>(form, "menuStrip1").Visible);
                    ComboBox palettes = Get<ComboBox>(form, "comboBoxPalette");
                    int index = palettes.Items.IndexOf(name);
                    // User palettes follow five fixed entries in the list, so list index i maps to
                    // customPalettes[i - 5].
                    Assert.True(index >= 5);
                    Assert.Equal(name, Get<List<CustomPalette>>(form, "customPalettes")[index - 5].PaletteName);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void OpenShowsPictureSizeAndInfoAndRefusesNoPicture()
        {
            // A file saved as a picture is overwritten with text, so opening it fails and shows
            // the ErrorOpenFailed message, which is answered with OK.
            string text = SavePicture(new Bitmap(1, 1));
            File.WriteAllText(text, "no picture");
            string picture = SavePicture(Stripes(5, A, B, C));
            using (Form1 form = new Form1())
            {
                form.Show();
                AnswerFileDialog(text);
                List<string> shown = AnswerMessageBox("OK");
                Do(form, "labelKuva_Click");
                Assert.Equal(new[] { Resources.ErrorOpenFailed }, shown);

                // A picture reduced to 2 colours, then the picture under test.
                AnswerFileDialog(SavePicture(Stripes(10, Shades(10))));
                Do(form, "buttonLoad_Click");
                TextBox count = Get<TextBox>(form, "textBoxColorTarget");
                count.Text = "2";
                // Pressing Return in the count box applies the typed count.
                Call(form, "textBoxColorTarget_PreviewKeyDown", count, new PreviewKeyDownEventArgs(Keys.Return));
                Assert.Equal(2, Processor(form).TargetColors);

                AnswerFileDialog(picture);
                Do(form, "buttonLoad_Click");
                Assert.Equal(new Size(6, 5), Get<DrawingCanvas>(form, "drawingCanvas1").Picture.Size);
                Assert.Equal("6", Get<TextBox>(form, "textBoxWidth").Text);
                Assert.Equal("5", Get<TextBox>(form, "textBoxHeight").Text);
                // The properties text is formatted with 5, 6 and 3 for the 6 x 5 picture and its
                // three colours.
                Assert.Equal(string.Format(Resources.ImagePropertiesText, 5, 6, 3), Get<Label>(form, "labelKuva").Text);
                Assert.Equal(picture + " - " + Resources.MainTitle, form.Text);
                // The previous picture's reduction is gone, and the size list names the new size.
                Assert.Equal(3, Processor(form).TargetColors);
                Assert.Equal(string.Format(Resources.RyijySizeOriginal, 6, 5), Get<ComboBox>(form, "comboBoxSizes").Text);
            }
        }

        [Fact]
        public void SizeFromListKeepsAspectAndTypedWidthIsChecked()
        {
            using (Form1 form = Open(Stripes(10, Shades(10))))
            {
                TextBox width = Get<TextBox>(form, "textBoxWidth");
                Get<ComboBox>(form, "comboBoxSizes").SelectedIndex = 5; // card 30 x 45, aspect lock on
                // With the aspect lock on, the card's height of 45 is kept and the width follows
                // the opened picture's 2:1 ratio, giving 45 * 2 = 90.
                Assert.Equal(new Size(90, 45), Processor(form).TargetImage.Size);

                width.Text = "40";
                CancelEventArgs check = new CancelEventArgs();
                // The width box is validated through the height box's handler, which accepts 40;
                // typing a size also clears the size list's selection to -1.
                Call(form, "textBoxHeight_Validating", width, check);
                Assert.Equal(-1, Get<ComboBox>(form, "comboBoxSizes").SelectedIndex);
                Assert.Equal("40", width.Text);
                // Leaving the width box with the lock on sets the height to 40 / 2 = 20, and
                // Resize then applies 40 x 20.
                Call(form, "textBoxWidth_Leave", width, EventArgs.Empty);
                Do(form, "buttonResize_Click");
                Assert.False(check.Cancel);
                Assert.Equal(new Size(40, 20), Processor(form).TargetImage.Size);

                // With the lock on, leaving a box that holds no integer leaves the other box alone.
                TextBox height = Get<TextBox>(form, "textBoxHeight");
                height.Text = "abc";
                Call(form, "textBoxHeight_Leave", height, EventArgs.Empty);
                Assert.Equal("40", width.Text);
                width.Text = "0";
                foreach (TextBox box in new[] { height, width })
                {
                    check = new CancelEventArgs();
                    // Both "abc" in the height box and "0" in the width box cancel validation and
                    // set ErrorSizeNotInteger, formatted with the box's Tag.
                    Call(form, "textBoxHeight_Validating", box, check);
                    Assert.True(check.Cancel);
                    Assert.Equal(string.Format(Resources.ErrorSizeNotInteger, box.Tag), Get<ErrorProvider>(form, "errorProvider1").GetError(box));
                }
            }
        }

        [Fact]
        public void CropShowsCueCutsCompoundsAndGoesBack()
        {
            using (Form1 form = Open(Stripes(50, Shades(50)), ImageFormat.Gif)) // an indexed picture
            {
                // Sets one crop box and validates it through the shared up-box handler; only the
                // value 100 is expected to cancel.
                Action<string, string> side = (box, value) =>
                {
                    TextBox tb = Get<TextBox>(form, box);
                    tb.Text = value;
                    CancelEventArgs check = new CancelEventArgs();
                    Call(form, "textBoxCropUp_Validating", tb, check);
                    Assert.Equal(value == "100", check.Cancel);
                };
                side("textBoxCropUp", "10");
                side("textBoxCropLeft", "20");
                // Crop values are percentages of the 100 x 50 picture: 10% of 50 is 5 rows off the
                // top and 20% of 100 is 20 columns off the left, leaving 80 x 45 at (20, 5).
                Assert.Equal(new Rectangle(20, 5, 80, 45), Get<DrawingCanvas>(form, "drawingCanvas1").CropCue.CropRect);

                Do(form, "buttonCrop_Click");
                Assert.Equal(new Size(80, 45), Processor(form).TargetImage.Size);
                Assert.Equal("80", Get<TextBox>(form, "textBoxWidth").Text);
                // A second crop works on the already cropped picture: 50% of 80 leaves 40 columns,
                // and the height stays 45.
                side("textBoxCropLeft", "50");
                Do(form, "buttonCrop_Click");
                Assert.Equal(new Size(40, 45), Processor(form).TargetImage.Size);

                side("textBoxCropUp", "10");
                // No crop goes back to the full 100 x 50 picture, clears the canvas cue and resets
                // both size boxes, even with an up value of 10 still pending.
                Do(form, "buttonNoCrop_Click");
                Assert.Equal(new Size(100, 50), Processor(form).TargetImage.Size);
                Assert.Equal(Rectangle.Empty, Get<DrawingCanvas>(form, "drawingCanvas1").CropCue.CropRect);
                Assert.Equal(new[] { "100", "50" }, new[] { Get<TextBox>(form, "textBoxWidth").Text, Get<TextBox>(form, "textBoxHeight").Text });

                side("textBoxCropRight", "100");
                // Cropping away the whole width is refused with ErrorCropNotValid1 on the right
                // box.
                Assert.Equal(Resources.ErrorCropNotValid1, Get<ErrorProvider>(form, "errorProvider1").GetError(Get<TextBox>(form, "textBoxCropRight")));
            }
        }

        [Fact]
        public void ReduceColoursByPresetDepthListAndCountBox()
        {
            Bitmap picture = new Bitmap(64, 64);
            // x * 4 and y * 4 run from 0 to 252 with blue at 100, so the picture has 64 x 64 =
            // 4096 colours.
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 64; y++)
                    picture.SetPixel(x, y, Color.FromArgb(x * 4, y * 4, 100));
            // The DMC entry reads dmc.txt beside the running program, here the test host.
            string dmcFile = Path.Combine(Application.StartupPath, "dmc.txt");
            // dmc.txt is copied from the test output folder only when it is absent, and only a
            // copied file is deleted afterwards.
            bool placed = !File.Exists(dmcFile);
            if (placed)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dmc.txt"), dmcFile);
            try
            {
                using (Form1 form = Open(picture))
                {
                    CustomPalette dmc = new CustomPalette();
                    dmc.Load(dmcFile);
                    Get<ComboBox>(form, "comboBoxColorPresets").SelectedIndex = 4; // DMC, 32 colours
                    Assert.Equal(4, Get<ComboBox>(form, "comboBoxPalette").SelectedIndex);
                    Assert.Equal(32, Processor(form).TargetColors);
                    // Every row's second column is the DMC name and description of its colour, and
                    // no name is empty, so each listed colour is a DMC entry.
                    Assert.All(Rows(form), r => Assert.Equal(dmc.GetName(r.BackColor) + " " + dmc.GetText(r.BackColor), r.SubItems[1].Text));
                    Assert.All(Rows(form), r => Assert.NotEqual("", dmc.GetName(r.BackColor)));

                    Get<ComboBox>(form, "comboBoxPalette").SelectedIndex = 3; // 8 levels a channel
                    Assert.Null(Processor(form).CustomColorPalette);
                    // The expected 64 matches 8 red levels times 8 green levels, since blue is the
                    // same 100 everywhere.
                    Assert.Equal(64, Processor(form).TargetDepthColors);

                    TextBox count = Get<TextBox>(form, "textBoxColorTarget");
                    count.Text = "10";
                    Call(form, "textBoxColorTarget_PreviewKeyDown", count, new PreviewKeyDownEventArgs(Keys.Return));
                    Assert.Equal(10, Processor(form).TargetColors);
                    count.Text = "5";
                    // Escape discards the typed 5 and puts back the applied 10.
                    Call(form, "textBoxColorTarget_PreviewKeyDown", count, new PreviewKeyDownEventArgs(Keys.Escape));
                    Assert.Equal("10", count.Text);
                    Assert.Equal(10, Processor(form).TargetColors);
                }
            }
            finally
            {
                if (placed)
                    File.Delete(dmcFile);
            }
        }

        [Fact]
        public void OverMaxColoursTheNoticeSwitchesToSmallerDepth()
        {
            using (Form1 form = Open(ManyColours()))
            {
                // With 16384 colours the colour controls are disabled and the notice is shown.
                Do(form, "buttonNext_Click");
                Label notice = Get<Label>(form, "labelColorsError");
                Assert.False(Get<TrackBar>(form, "trackBarColors2").Enabled);
                Assert.False(Get<TextBox>(form, "textBoxColorTarget").Enabled);
                Assert.True(notice.Visible);

                // Clicking the notice selects palette entry 1, which brings the target down to
                // 1024 colours, re-enables the controls and hides the notice.
                Do(form, "labelColorsError_Click");
                Assert.Equal(1, Get<ComboBox>(form, "comboBoxPalette").SelectedIndex);
                Assert.Equal(1024, Processor(form).TargetColors);
                Assert.True(Get<TrackBar>(form, "trackBarColors2").Enabled);
                Assert.False(notice.Visible);
            }
        }

        [Fact]
        public void SaturationZeroMakesPatternGreyAndBackKeepsChosenCount()
        {
            using (Form1 form = Open(ManyColours()))
            {
                TrackBar saturation = Get<TrackBar>(form, "trackBarSaturation");
                // Sets the saturation bar and raises its scroll handler, trackBar2_Scroll, by
                // hand.
                Action<int> saturate = value =>
                {
                    saturation.Value = value;
                    Call(form, "trackBar2_Scroll", saturation, EventArgs.Empty);
                };
                saturate(0);
                Assert.Equal("0", Get<Label>(form, "labelSaturationValue").Text);
                // At saturation 0 every target colour is a grey with equal red, green and blue.
                Assert.All(Processor(form).TargetHistogram.GetColors(), c => Assert.True(c.R == c.G && c.G == c.B));
                saturate(100);
                Assert.Equal(128 * 128, Processor(form).TargetColors);

                Get<ComboBox>(form, "comboBoxColorPresets").SelectedIndex = 3; // 16 colours
                saturate(0);
                // With the 16-colour preset, saturation 0 leaves between 1 and 15 colours;
                // returning to 100 restores the chosen 16.
                Assert.InRange(Processor(form).TargetColors, 1, 15);
                saturate(100);
                Assert.Equal(16, Processor(form).TargetColors);
            }
        }

        [Fact]
        public void ColourListRowsSortOrdersAndPicker()
        {
            using (Form1 form = Open(Stripes(1, A, B, B, B, C, C)))
            {
                EditTab(form);
                // Row text is the pixel count: A has 2, B has 6 and C has 4.
                Assert.Equal(new[] { "2", "6", "4" }, Rows(form).Select(r => r.Text));
                ComboBox sort = Get<ComboBox>(form, "comboBoxSortColors");
                Color[][] orders = { new[] { A, B, C }, new[] { A, C, B }, new[] { B, A, C }, new[] { C, A, B } };
                // Each sort index gives a fixed order of A, B and C; index 1, for example, puts
                // them in rising count order 2, 4, 6.
                for (int i = 0; i < 4; i++)
                {
                    sort.SelectedIndex = i;
                    Assert.Equal(orders[i].Select(c => c.ToArgb()), Rows(form).Select(r => r.BackColor.ToArgb()));
                }

                // Pixel 9 lies in C's part of the stripes, so the click selects C alone and checks
                // only its row.
                Call(form, "drawingCanvas1_MouseClick", Get<DrawingCanvas>(form, "drawingCanvas1"), AtPixel(form, 9, 0));
                Assert.Equal(new[] { C.ToArgb() }, Get<List<int>>(form, "selectedColors"));
                Assert.True(Rows(form).Single(r => r.Checked).BackColor.ToArgb() == C.ToArgb());
            }
        }

        [Fact]
        public void PickerTogglesRowOutOfView()
        {
            Color[] shades = Shades(40);
            using (Form1 form = Open(Stripes(1, shades)))
            {
                EditTab(form);
                // The first shade's row is the list's last.
                Call(form, "drawingCanvas1_MouseClick", Get<DrawingCanvas>(form, "drawingCanvas1"), AtPixel(form, 0, 0));
                Assert.Equal(new[] { shades[0].ToArgb() }, Get<List<int>>(form, "selectedColors"));
                // Even though that row is the last of 40, the click checks it.
                Assert.Equal(shades[0].ToArgb(), Rows(form).Last().BackColor.ToArgb());
                Assert.True(Rows(form).Last().Checked);
            }
        }

        [Fact]
        public void ColourListOverTenThousandWaitsForUpdateButton()
        {
            using (Form1 form = Open(ManyColours()))
            {
                EditTab(form);
                ListView list = Get<ListView>(form, "listView1");
                // Above ten thousand colours the list stays empty and disabled, with the update
                // button shown, until that button is clicked; then it lists all 16384.
                Assert.Equal(0, list.VirtualListSize);
                Assert.False(list.Enabled);
                Assert.True(Get<Button>(form, "buttonUpdateColorlist").Visible);

                Do(form, "buttonUpdateColorlist_Click");
                Assert.Equal(128 * 128, list.VirtualListSize);
                Assert.True(list.Enabled);
            }
        }

        [Fact]
        public void CombineMakesPixelWeightedMean()
        {
            Color red = Color.FromArgb(200, 0, 0), blue = Color.FromArgb(0, 0, 200);
            using (Form1 form = Open(Stripes(1, red, red, red, blue)))
            {
                EditTab(form);
                // Red has 6 of the 8 pixels and blue has 2. The mean is therefore (6 * 200 + 2 *
                // 0) / 8 = 150 red and (2 * 200) / 8 = 50 blue, and the merged colour holds all 8
                // pixels.
                ClickRow(form, red);
                ClickRow(form, blue);
                Do(form, "buttonCombineColors_Click");
                Color mean = Color.FromArgb(150, 0, 50);
                Assert.Equal(1, Processor(form).TargetColors);
                Assert.Equal(8, Count(form, mean));
                Assert.Equal(mean.ToArgb(), Processor(form).TargetImage.GetPixel(7, 0).ToArgb());
            }
        }

        [Fact]
        public void AddedColourIsListedAndPenPaintsIt()
        {
            Color added = Color.FromArgb(10, 200, 30);
            using (Form1 form = Open(Stripes(1, A, B)))
            {
                EditTab(form);
                AddColour(form, added);
                // A newly added colour is listed with a count of 0 until it is painted.
                Assert.Equal("0", Rows(form).Single(r => r.BackColor.ToArgb() == added.ToArgb()).Text);

                ClickRow(form, added);
                Get<CheckBox>(form, "checkBoxDraw").Checked = true;
                // With the added colour selected and draw mode on, a press and release on pixel 3
                // paints it and raises its count to 1.
                Call(form, "drawingCanvas1_MouseDown", Get<DrawingCanvas>(form, "drawingCanvas1"), AtPixel(form, 3, 0));
                Call(form, "drawingCanvas1_MouseUp", Get<DrawingCanvas>(form, "drawingCanvas1"), AtPixel(form, 3, 0));
                Assert.Equal(added.ToArgb(), Processor(form).TargetImage.GetPixel(3, 0).ToArgb());
                Assert.Equal("1", Rows(form).Single(r => r.BackColor.ToArgb() == added.ToArgb()).Text);
            }
        }

        [Fact]
        public void UndoTakesBackLastEditAndResetDropsAll()
        {
            Color added = Color.FromArgb(10, 200, 30);
            using (Form1 form = Open(Stripes(1, A, A, B)))
            {
                EditTab(form);
                Button undo = Get<Button>(form, "buttonColorBack");
                ClickRow(form, A);
                ClickRow(form, B);
                Do(form, "buttonCombineColors_Click");
                Assert.True(undo.Enabled);
                // button1_Click undoes the combine: A and B get back their 4 and 2 pixels, pixel 5
                // is B again, and undo is disabled with nothing left to take back.
                Do(form, "button1_Click");
                Assert.False(undo.Enabled);
                Assert.Equal(new[] { 4, 2 }, new[] { Count(form, A), Count(form, B) });
                Assert.Equal(B.ToArgb(), Processor(form).TargetImage.GetPixel(5, 0).ToArgb());

                AddColour(form, added);
                ClickRow(form, A);
                ClickRow(form, B);
                Do(form, "buttonCombineColors_Click");
                ClickRow(form, added);
                Get<CheckBox>(form, "checkBoxDraw").Checked = true;
                // Reset follows several edits. Afterwards a press on pixel 0 leaves it A, the rows
                // are A and B with 4 and 2 pixels, the added colour is gone, and undo is disabled.
                Do(form, "buttonUserReset_Click");
                Call(form, "drawingCanvas1_MouseDown", Get<DrawingCanvas>(form, "drawingCanvas1"), AtPixel(form, 0, 0));
                Call(form, "drawingCanvas1_MouseUp", Get<DrawingCanvas>(form, "drawingCanvas1"), AtPixel(form, 0, 0));
                Assert.Equal(A.ToArgb(), Processor(form).TargetImage.GetPixel(0, 0).ToArgb());
                Assert.Equal(new[] { A.ToArgb(), B.ToArgb() }, Rows(form).Select(r => r.BackColor.ToArgb()));
                Assert.Equal(new[] { "4", "2" }, Rows(form).Select(r => r.Text));
                Assert.Equal(B.ToArgb(), Processor(form).TargetImage.GetPixel(5, 0).ToArgb());
                Assert.False(undo.Enabled);
            }
        }

        [Fact]
        public void SaveWritesPatternAsPngWithDefaultName()
        {
            using (Form1 form = Open(Stripes(3, A, B)))
            {
                string opened = Get<OpenFileDialog>(form, "openFileDialog1").FileName;
                // The proposed save name is the opened file's name with _rsd.png appended, in the
                // same folder.
                string expected = Path.Combine(Path.GetDirectoryName(opened), Path.GetFileNameWithoutExtension(opened) + "_rsd.png");
                string proposed = null;
                Answer(f => f.GetType().Name == "DialogForm", dialog =>
                {
                    // The file name box is the dialog's plain ComboBox with an editable drop-down;
                    // its text is captured before Save is clicked.
                    proposed = All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text;
                    ClickFileDialog(dialog, All(dialog).OfType<Button>().First(b => b.Text == "Save"));
                });
                Do(form, "saveToolStripMenuItem_Click");
                Assert.Equal(Path.GetFileName(expected), proposed);
                using (Bitmap saved = new Bitmap(expected))
                {
                    Assert.Equal(ImageFormat.Png, saved.RawFormat);
                    // Pixel (3, 2) lies in B's stripe, so the check covers content as well as PNG
                    // format; the file is removed afterwards.
                    Assert.Equal(B.ToArgb(), saved.GetPixel(3, 2).ToArgb());
                }
                File.Delete(expected);
            }
        }

        [Fact]
        public void LanguageCancelKeepsSetting()
        {
            string before = Settings.Default.Language;
            using (Form1 form = new Form1())
            {
                form.Show();
                // Cancelling the restart notice must leave the saved Language setting untouched.
                List<string> shown = AnswerMessageBox("Cancel");
                Do(form, "finnishToolStripMenuItem_Click");
                Assert.Equal(new[] { Resources.NeedsRestart }, shown);
                Assert.Equal(before, Settings.Default.Language);
            }
        }
    }
}
