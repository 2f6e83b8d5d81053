/*
 * Drives PaletteMgrForm through its private click handlers against a throwaway folder and a shared
 * user palette list. Open builds the form with a three-colour system palette and uses reflection
 * to point its private paletteFolder field at the folder, so saved palette files land there. New
 * types a name and clicks New. Tests then check the form's grids and lists together with the files
 * or CustomPalette objects behind them, and each test deletes the folder after disposing the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RyijyApp;
using RyijyApp.Properties;
using Xunit;
using static RyijyTests.TestUi;

namespace RyijyTests
{
    public class PaletteMgrTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own random folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The form receives this same list object, so the tests see the palettes the form adds or
        /// removes.
        /// </summary>
        readonly List<CustomPalette> user = new List<CustomPalette>();

        /// <summary>
        /// A shown manager whose palettes live in a temporary folder, with a small DMC palette.
        /// </summary>
        PaletteMgrForm Open()
        {
            Directory.CreateDirectory(folder);
            CustomPalette dmc = new CustomPalette();
            dmc.PaletteName = "DMC";
            dmc.AddColor(Color.FromArgb(0, 0, 0), "310", "Black");
            dmc.AddColor(Color.FromArgb(199, 43, 59), "321", "Red");
            dmc.AddColor(Color.FromArgb(19, 71, 125), "797", "Royal Blue");
            PaletteMgrForm form = new PaletteMgrForm();
            // The field is not public, so it is set by reflection before the form is shown.
            typeof(PaletteMgrForm).GetField("paletteFolder", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, folder);
            form.UserPaletteList = user;
            form.SystemPaletteList = new List<CustomPalette> { dmc };
            form.Show();
            return form;
        }

        /// <summary>
        /// Only the name box is filled before the handler runs; the handler reads the name from
        /// there.
        /// </summary>
        static void New(PaletteMgrForm form, string name)
        {
            Get<TextBox>(form, "textBoxName").Text = name;
            Do(form, "buttonNew_Click");
        }

        [Fact]
        public void NewPaletteWithCopiedColoursIsSavedAndReadBack()
        {
            using (PaletteMgrForm form = Open())
            {
                New(form, "wool");
                DataGridView system = Get<DataGridView>(form, "dataGridViewSystem");
                system.ClearSelection();
                // Rows 0 and 2 are Black "310" and Royal Blue "797", in the order they were added.
                system.Rows[0].Selected = true;
                system.Rows[2].Selected = true;
                Do(form, "buttonCopy_Click");

                // Copying takes colours out of the system grid: after two of the three rows are
                // copied, only Red is left.
                Assert.Equal(1, system.Rows.Count);
                CustomPalette read = new CustomPalette();
                // The file name is the palette name plus "_palette.txt". A separate CustomPalette
                // reads it back, so the check goes through Load rather than the in-memory object.
                Assert.True(read.Load(Path.Combine(folder, "wool_palette.txt")));
                Assert.Equal("wool", read.PaletteName);
                Assert.Equal(2, read.Colors.Count);
                Assert.True(read.Contains(Color.FromArgb(0, 0, 0)));
                // GetName returns the second AddColor argument, the code, not the description.
                Assert.Equal("797", read.GetName(Color.FromArgb(19, 71, 125)));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CopiedColourIsMatchedAtOnce()
        {
            Color black = Color.FromArgb(0, 0, 0), blue = Color.FromArgb(19, 71, 125);
            using (PaletteMgrForm form = Open())
            using (Bitmap pixel = new Bitmap(1, 1))
            {
                New(form, "wool");
                DataGridView system = Get<DataGridView>(form, "dataGridViewSystem");
                // Copies one colour, then runs a blue pixel through the user palette's Process;
                // the result shows which palette colour blue maps to at that moment.
                Func<Color, Color> copyAndMatch = color =>
                {
                    system.ClearSelection();
                    system.Rows.Cast<DataGridViewRow>().Single(r => ((CustomPalette.ColorItem)r.DataBoundItem).Color == color).Selected = true;
                    Do(form, "buttonCopy_Click");
                    pixel.SetPixel(0, 0, blue);
                    user[0].Process(pixel);
                    return pixel.GetPixel(0, 0);
                };
                // With only black copied, blue maps to black.
                Assert.Equal(black.ToArgb(), copyAndMatch(black).ToArgb());
                // Once blue is copied too, blue maps to itself, so the matching sees each copy
                // straight away.
                Assert.Equal(blue.ToArgb(), copyAndMatch(blue).ToArgb());
                // The rows are the palette's own items, so an edited name reaches the palette.
                Assert.All(Get<DataGridView>(form, "dataGridViewUser").Rows.Cast<DataGridViewRow>(), r => Assert.Contains(r.DataBoundItem, user[0].Colors));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TakenNameIsRefused()
        {
            using (PaletteMgrForm form = Open())
            {
                New(form, "wool");
                // The answer is queued before the second New because the message box is modal and
                // the handler waits until it is clicked.
                List<string> shown = AnswerMessageBox("OK");
                New(form, "wool");

                // The list holds the text of each box shown; exactly one box, with the name-exists
                // text, is expected.
                Assert.Equal(new[] { Resources.PaletteErrorNameExists }, shown);
                // The refused duplicate adds nothing to the user list or the list box.
                Assert.Single(user);
                Assert.Single(Get<ListBox>(form, "listBoxPalettes").Items);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DeleteRemovesFileAndListEntry()
        {
            using (PaletteMgrForm form = Open())
            {
                New(form, "wool");
                Assert.True(File.Exists(Path.Combine(folder, "wool_palette.txt")));
                // Queues Yes for the confirmation box before the handler shows it.
                AnswerMessageBox("Yes");
                Do(form, "buttonDelete_Click");

                Assert.False(File.Exists(Path.Combine(folder, "wool_palette.txt")));
                Assert.Empty(user);
                Assert.Empty(Get<ListBox>(form, "listBoxPalettes").Items);
            }
            Directory.Delete(folder, true);
        }
    }
}
