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

        /// <summary>
        /// Runs an event handler of a form as the form's own event.
        /// </summary>
        public static void Do(Form form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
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
        public static void Answer(Func<Form, bool> which, Action<Form> answer)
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
            // Mono's dialog starts in the last folder it used (~/.mono/mwf_config), else on the
            // desktop; a missing one of both stops it with a message box.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            Answer(f => f.GetType().Name == "DialogForm", dialog =>
            {
                All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                ClickFileDialog(dialog, All(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save"));
            });
        }

        /// <summary>
        /// Clicks a file dialog's button while holding the lock of the dialog's thumbnail maker:
        /// closing stops that thread under its lock, and Mono deadlocks if the thread is inside it
        /// waiting for the UI thread. Otherwise the click waits for the UI thread's next turn.
        /// </summary>
        public static void ClickFileDialog(Form dialog, Button button)
        {
            Control view = All(dialog).First(c => c.GetType().Name == "MWFFileView");
            object maker = view.GetType().GetField("thumbCreator", Members).GetValue(view);
            object gate = maker == null ? new object() : maker.GetType().GetField("lockobject", Members).GetValue(maker);
            if (!System.Threading.Monitor.TryEnter(gate))
            {
                dialog.BeginInvoke((Action)(() => ClickFileDialog(dialog, button)));
                return;
            }
            try
            {
                button.PerformClick();
            }
            finally
            {
                System.Threading.Monitor.Exit(gate);
            }
        }

        /// <summary>
        /// Clicks the named button of the next message box; the returned list receives its text.
        /// </summary>
        public static List<string> AnswerMessageBox(string button)
        {
            List<string> texts = new List<string>();
            Answer(f => f.GetType().Name == "MessageBoxForm", box =>
            {
                texts.Add((string)box.GetType().GetField("msgbox_text", Members).GetValue(box));
                All(box).OfType<Button>().First(b => b.Text == button).PerformClick();
            });
            return texts;
        }

        /// <summary>
        /// Saves the picture alone in a new folder: Mono's file dialog deadlocks when Open is
        /// clicked while it is still making thumbnails of a folder's other pictures.
        /// </summary>
        public static string SavePicture(Bitmap picture, ImageFormat format = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "picture.png");
            picture.Save(file, format ?? ImageFormat.Png);
            return file;
        }

        /// <summary>
        /// A shown main window with the picture opened through File > Open.
        /// </summary>
        public static Form1 Open(Bitmap picture, ImageFormat format = null)
        {
            Form1 form = new Form1();
            form.Show();
            AnswerFileDialog(SavePicture(picture, format));
            Do(form, "avaaToolStripMenuItem_Click");
            return form;
        }

        /// <summary>
        /// The rows of the main window's colour list.
        /// </summary>
        public static ListViewItem[] Rows(Form1 form)
        {
            ListView list = Get<ListView>(form, "listView1");
            return Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i]).ToArray();
        }

        /// <summary>
        /// Clicks the colour list's row of a colour.
        /// </summary>
        public static void ClickRow(Form1 form, Color color)
        {
            Rectangle r = Rows(form).First(i => i.BackColor.ToArgb() == color.ToArgb()).Bounds;
            Call(form, "listView1_MouseClick", Get<ListView>(form, "listView1"), new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + r.Height / 2, 0));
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
