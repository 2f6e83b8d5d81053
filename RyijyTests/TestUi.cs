using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RyijyApp;

namespace RyijyTests
{
    /// <summary>
    /// Drives the program's forms as a user would: private handlers are called by name, and a modal
    /// dialog is answered once it shows.
    /// </summary>
    static class TestUi
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Members).Invoke(target, args);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Members).GetValue(target);
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        /// <summary>
        /// Answers the next open form that <paramref name="which"/> accepts. The answer runs after
        /// the timer tick has returned: Mono's file dialog blocks when clicked from inside a tick.
        /// </summary>
        public static Timer Answer(Func<Form, bool> which, Action<Form> answer)
        {
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(which);
                if (form == null)
                    return;
                timer.Dispose();
                form.BeginInvoke((Action)(() => answer(form)));
            };
            timer.Start();
            return timer;
        }

        public static void Answer<T>(Action<T> answer) where T : Form
        {
            Answer(f => f is T, f => answer((T)f));
        }

        /// <summary>
        /// Answers the file dialog that shows next with a file name and its Open or Save button.
        /// </summary>
        public static void AnswerFileDialog(string fileName)
        {
            Answer(f => f.GetType().Name == "DialogForm", dialog =>
            {
                All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                All(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            });
        }

        /// <summary>
        /// Clicks the named button of the next message box and adds its text to <paramref name="texts"/>.
        /// Disposing the returned timer withdraws the answer.
        /// </summary>
        public static Timer AnswerMessageBox(string button, List<string> texts)
        {
            return Answer(f => f.GetType().Name == "MessageBoxForm", box =>
            {
                texts.Add((string)box.GetType().GetField("msgbox_text", Members).GetValue(box));
                All(box).OfType<Button>().First(b => b.Text == button).PerformClick();
            });
        }

        public static string SavePicture(Bitmap picture)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            picture.Save(file, ImageFormat.Png);
            return file;
        }

        /// <summary>
        /// A shown main window with the picture opened through File > Open.
        /// </summary>
        public static Form1 Open(Bitmap picture)
        {
            Form1 form = new Form1();
            form.Show();
            AnswerFileDialog(SavePicture(picture));
            Call(form, "avaaToolStripMenuItem_Click", form, EventArgs.Empty);
            return form;
        }

        /// <summary>
        /// A picture of the given colours in equal vertical stripes, each two pixels wide.
        /// </summary>
        public static Bitmap Stripes(int height, params Color[] colors)
        {
            Bitmap bm = new Bitmap(colors.Length * 2, height);
            for (int x = 0; x < bm.Width; x++)
                for (int y = 0; y < height; y++)
                    bm.SetPixel(x, y, colors[x / 2]);
            return bm;
        }
    }
}
