using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RyijyApp;
using Xunit;

namespace RyijyTests
{
    public class PaletteMgrTests
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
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
            Field("paletteFolder").SetValue(form, folder);
            form.UserPaletteList = user;
            form.SystemPaletteList = new List<CustomPalette> { dmc };
            form.Show();
            return form;
        }

        static FieldInfo Field(string name)
        {
            return typeof(PaletteMgrForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        static T Get<T>(PaletteMgrForm form, string name)
        {
            return (T)Field(name).GetValue(form);
        }

        static void Click(PaletteMgrForm form, string handler)
        {
            typeof(PaletteMgrForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        static void New(PaletteMgrForm form, string name)
        {
            Get<TextBox>(form, "textBoxName").Text = name;
            Click(form, "buttonNew_Click");
        }

        /// <summary>
        /// Closes the next message box with the given answer; the returned list gets the box.
        /// </summary>
        static List<Form> Answer(DialogResult result)
        {
            List<Form> shown = new List<Form>();
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal)
                    {
                        timer.Stop();
                        shown.Add(f);
                        f.DialogResult = result;
                        return;
                    }
                }
            };
            timer.Start();
            return shown;
        }

        [Fact]
        public void NewPaletteWithCopiedColoursIsSavedAndReadBack()
        {
            using (PaletteMgrForm form = Open())
            {
                New(form, "wool");
                DataGridView system = Get<DataGridView>(form, "dataGridViewSystem");
                system.ClearSelection();
                system.Rows[0].Selected = true;
                system.Rows[2].Selected = true;
                Click(form, "buttonCopy_Click");

                Assert.Equal(1, system.Rows.Count);
                CustomPalette read = new CustomPalette();
                Assert.True(read.Load(Path.Combine(folder, "wool_palette.txt")));
                Assert.Equal("wool", read.PaletteName);
                Assert.Equal(2, read.Colors.Count);
                Assert.True(read.Contains(Color.FromArgb(0, 0, 0)));
                Assert.Equal("797", read.GetName(Color.FromArgb(19, 71, 125)));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TakenNameIsRefused()
        {
            using (PaletteMgrForm form = Open())
            {
                New(form, "wool");
                List<Form> shown = Answer(DialogResult.OK);
                New(form, "wool");

                Assert.Single(shown);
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
                Answer(DialogResult.Yes);
                Click(form, "buttonDelete_Click");

                Assert.False(File.Exists(Path.Combine(folder, "wool_palette.txt")));
                Assert.Empty(user);
                Assert.Empty(Get<ListBox>(form, "listBoxPalettes").Items);
            }
            Directory.Delete(folder, true);
        }
    }
}
