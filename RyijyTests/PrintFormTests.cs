/*
 * Exercises PrintForm as reached from the main window. WithPrintForm opens a picture in Form1,
 * queues a check to run on the print form once it appears, and clicks Print. Pages renders the
 * form's PrintDocument through a PreviewPrintController so the page bitmaps can be inspected, and
 * Count and Where measure pixels of one colour on them. Pictures are made of three colours, A, B
 * and C, so each colour can be located in the output. The tests cover preview options, border
 * symbols, the saved PNG layout and printing to a PDF printer.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using RyijyApp;
using Xunit;
using static RyijyTests.TestUi;

namespace RyijyTests
{
    /// <summary>
    /// The print form, opened by the main window's Print button on an opened picture.
    /// </summary>
    public class PrintFormTests
    {
        /// <summary>
        /// None of the three is black, and they differ from each other, so a count of one colour
        /// cannot pick up grid lines, symbols or another band.
        /// </summary>
        static readonly Color A = Color.FromArgb(200, 100, 100), B = Color.FromArgb(0, 100, 0), C = Color.FromArgb(150, 150, 200);

        /// <summary>
        /// Opens the picture, clicks Print and runs check on the print form it shows; the form is
        /// closed afterwards and a failed check fails the test.
        /// </summary>
        static void WithPrintForm(Bitmap picture, Action<PrintForm> check)
        {
            // Without a printer Mono's preview stops on a message box.
            Assert.True(new PrinterSettings().IsValid, "No default printer: start cupsd and add the CUPS-PDF printer.");
            // The check runs inside the print form's message loop. A failed assertion there is
            // caught and stored, then rethrown once the form is closed.
            Exception failure = null;
            PrintForm shown = null;
            using (Form1 form = Open(picture))
            {
                // This must be queued before the click: the click returns only after the answer
                // has closed the print form.
                Answer<PrintForm>(pf =>
                {
                    shown = pf;
                    try { check(pf); }
                    catch (Exception e) { failure = e; }
                    pf.Close();
                });
                Do(form, "buttonPrint_Click");
            }
            // Checked before Dispose, so if the form never appeared the test fails with an
            // assertion instead of throwing here.
            Assert.NotNull(shown);
            shown.Dispose();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>
        /// The pages the preview shows: the form's document run through a preview controller.
        /// </summary>
        static Bitmap[] Pages(PrintForm pf)
        {
            PrintDocument doc = Get<PrintDocument>(pf, "printDocument1");
            PreviewPrintController preview = new PreviewPrintController();
            doc.PrintController = preview;
            // Printing through the preview controller renders pages in memory instead of on a
            // printer; each call renders again with the current settings.
            doc.Print();
            // Each page image is drawn into a new Bitmap so that its pixels can be read with
            // GetPixel.
            return preview.GetPreviewPageInfo().Select(p => new Bitmap(p.Image)).ToArray();
        }

        /// <summary>
        /// Right and Bottom are exclusive, so the rectangle (0, 0, 8, 8) covers 64 pixels.
        /// </summary>
        static int Count(Bitmap bm, Rectangle r, Func<Color, bool> which)
        {
            int n = 0;
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (which(bm.GetPixel(x, y)))
                        n++;
            return n;
        }

        /// <summary>
        /// The bounds of the pixels of a colour.
        /// </summary>
        static Rectangle Where(Bitmap bm, Color color)
        {
            // The bounds start inverted so the first match sets all four. With no match, FromLTRB
            // returns a rectangle of negative size.
            int left = bm.Width, top = bm.Height, right = 0, bottom = 0;
            for (int x = 0; x < bm.Width; x++)
                for (int y = 0; y < bm.Height; y++)
                    if (bm.GetPixel(x, y).ToArgb() == color.ToArgb())
                    {
                        left = Math.Min(left, x);
                        top = Math.Min(top, y);
                        // Adds 1 because the edges are exclusive: a single pixel at (4, 7) gives a
                        // 1 x 1 rectangle.
                        right = Math.Max(right, x + 1);
                        bottom = Math.Max(bottom, y + 1);
                    }
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        static int Count(Bitmap bm, Color color)
        {
            return Count(bm, new Rectangle(Point.Empty, bm.Size), c => c.ToArgb() == color.ToArgb());
        }

        /// <summary>
        /// A picture in three vertical bands of A, B and C.
        /// </summary>
        static Bitmap Bands(int width, int height)
        {
            Bitmap bm = new Bitmap(width, height);
            Color[] colors = { A, B, C };
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    bm.SetPixel(x, y, colors[x * 3 / width]);
            return bm;
        }

        [Fact]
        public void PreviewFollowsGridSymbolsAndLegend()
        {
            WithPrintForm(Bands(30, 20), pf =>
            {
                CheckBox grid = Get<CheckBox>(pf, "checkBoxGrid");
                ComboBox style = Get<ComboBox>(pf, "comboBoxGridStyle"), mode = Get<ComboBox>(pf, "comboBoxMode");
                Bitmap plain = Pages(pf)[0];
                // Without grid or symbols the page has no pure black, and A lies left of C as it
                // does in the picture.
                Assert.Equal(0, Count(plain, Color.Black));
                Assert.True(Where(plain, A).Right < Where(plain, C).Left);

                grid.Checked = true;
                style.SelectedIndex = 1; // black, every stitch
                int fine = Count(Pages(pf)[0], Color.Black);
                style.SelectedIndex = 3; // black, every tenth stitch only
                // A line on every tenth stitch still draws some black, but at most half as much as
                // a line on every stitch.
                Assert.InRange(Count(Pages(pf)[0], Color.Black), 1, fine / 2);
                grid.Checked = false;

                mode.SelectedIndex = 1; // symbols on the colours
                Bitmap symbols = Pages(pf)[0];
                Assert.True(Count(symbols, Color.Black) > 0);
                // Symbols drawn over the A cells cover some of their pixels.
                Assert.True(Count(symbols, A) < Count(plain, A));
                mode.SelectedIndex = 3; // symbols only
                Assert.Equal(0, Count(Pages(pf)[0], A));
                mode.SelectedIndex = 0;

                ComboBox legend = Get<ComboBox>(pf, "comboBoxColors");
                legend.SelectedIndex = 1; // right: an A cell beside the C band
                Bitmap right = Pages(pf)[0];
                // With the legend on the right, an A legend cell lies beyond the left edge of the
                // C band.
                Assert.True(Where(right, A).Right > Where(right, C).Left);
                legend.SelectedIndex = 2; // bottom: the cells below the pattern
                // Compared with the plain page, C now reaches lower, because its legend cell lies
                // below the pattern.
                Assert.True(Where(Pages(pf)[0], C).Bottom > Where(plain, C).Bottom);
                legend.SelectedIndex = 3; // own page: a second page with the table
                Bitmap[] own = Pages(pf);
                Assert.Equal(2, own.Length);
                // The preview shows both pages side by side.
                Assert.Equal(2, Get<PrintPreviewControl>(pf, "printPreviewControl1").Columns);
                Assert.All(new[] { A, B, C }, c => Assert.True(Count(own[1], c) > 0));
            });
        }

        [Fact]
        public void TransparentBackgroundLeavesBorderColourWithoutSymbols()
        {
            // C on the border, which is all C, and A and B inside it.
            Bitmap picture = Bands(9, 9);
            for (int i = 0; i < 9; i++)
            {
                picture.SetPixel(i, 0, C);
                picture.SetPixel(i, 8, C);
                picture.SetPixel(0, i, C);
                picture.SetPixel(8, i, C);
            }
            WithPrintForm(picture, pf =>
            {
                Func<Bitmap> chart = () =>
                {
                    // The chart is 72 pixels for 9 stitches, so each stitch is an 8 x 8 cell and
                    // cell (x, y) starts at (8x, 8y).
                    Bitmap bm = new Bitmap(72, 72);
                    using (Graphics g = Graphics.FromImage(bm))
                        Call(pf, "DrawImage", g, 72, 72);
                    return bm;
                };
                Func<Bitmap, int, int, int> symbolPixels = (bm, x, y) => Count(bm, new Rectangle(x * 8, y * 8, 8, 8), c => c.ToArgb() == Color.Black.ToArgb());
                Get<ComboBox>(pf, "comboBoxMode").SelectedIndex = 1;
                Bitmap plain = chart();
                Get<CheckBox>(pf, "checkBoxTransparentBg").Checked = true;
                Bitmap transparent = chart();
                Assert.True(symbolPixels(plain, 0, 0) > 0);
                // With a transparent background, the corner border cell is all C, with all 64
                // pixels and no symbol.
                Assert.Equal(64, Count(transparent, new Rectangle(0, 0, 8, 8), c => c.ToArgb() == C.ToArgb()));
                // Cell (2, 4) is an A stitch inside the border (2 * 3 / 9 = 0), and its symbol
                // must be the same in both modes.
                Assert.True(symbolPixels(transparent, 2, 4) > 0);
                Assert.Equal(symbolPixels(plain, 2, 4), symbolPixels(transparent, 2, 4));
            });
        }

        [Fact]
        public void SaveImageWritesEightPixelsAStitchWithBottomLegend()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            int[] legend = null;
            WithPrintForm(Bands(30, 20), pf =>
            {
                // Records the form's colour order before saving, to compare with the legend in the
                // saved file.
                legend = pf.Colors.Select(c => c.ToArgb()).ToArray();
                Get<ComboBox>(pf, "comboBoxColors").SelectedIndex = 2;
                AnswerFileDialog(file);
                Do(pf, "buttonSave_Click");
            });
            using (Bitmap saved = new Bitmap(file))
            {
                // 30 x 20 stitches, 10 stitches a band, and a legend strip below.
                Assert.Equal(240, saved.Width);
                // The pattern is 20 stitches of 8 pixels, 160 rows, followed by a legend strip 8
                // to 30 pixels high.
                Assert.InRange(saved.Height, 160 + 8, 160 + 30);
                Assert.Equal(0, Count(saved, new Rectangle(Point.Empty, saved.Size), c => c.A == 0));
                // Each band is 10 stitches, 80 pixels wide, and must fill its whole 80 x 160
                // rectangle with its own colour.
                Assert.Equal(80 * 160, Count(saved, new Rectangle(0, 0, 80, 160), c => c.ToArgb() == A.ToArgb()));
                Assert.Equal(80 * 160, Count(saved, new Rectangle(80, 0, 80, 160), c => c.ToArgb() == B.ToArgb()));
                Assert.Equal(80 * 160, Count(saved, new Rectangle(160, 0, 80, 160), c => c.ToArgb() == C.ToArgb()));
                // One row of legend cells, a cell a colour in the form's order.
                int y = (160 + saved.Height) / 2;
                // Where drops pixels that are not legend colours, and Distinct keeps first
                // occurrences in x order, so the cells must read left to right in the form's
                // Colors order.
                Assert.Equal(legend, Enumerable.Range(0, 240).Select(x => saved.GetPixel(x, y).ToArgb()).Where(legend.Contains).Distinct());
            }
            File.Delete(file);
        }

        [Fact]
        public void PrintAnswersPrinterDialogAndWritesPdf()
        {
            // The CUPS-PDF printer writes to ~/PDF.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // A missing folder counts as holding no PDFs.
            Func<string[]> pdfs = () => Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf") : new string[0];
            string[] before = pdfs();
            WithPrintForm(Bands(30, 20), pf =>
            {
                // Answers the printer dialog by clicking its accept button.
                Answer(f => f.GetType().Name == "DialogForm", f => ((Button)f.AcceptButton).PerformClick());
                Do(pf, "button2_Click");
                // The print form is expected to be hidden after printing.
                Assert.False(pf.Visible);
            });
            string pdf = null;
            // Polls up to 300 times at 100 ms, about 30 seconds, for a new PDF to appear.
            for (int i = 0; i < 300 && pdf == null; i++)
            {
                Thread.Sleep(100);
                // Only a new file whose text ends in %%EOF counts, which skips a PDF that is still
                // being written.
                pdf = pdfs().Except(before).FirstOrDefault(f => File.ReadAllText(f).TrimEnd().EndsWith("%%EOF"));
            }
            Assert.NotNull(pdf);
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            File.Delete(pdf);
        }
    }
}
