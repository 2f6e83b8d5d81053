/*
 * Checks that a form built under the fi-FI UI culture shows Finnish texts and checks the Finnish
 * menu entry, while every combo box keeps as many items as in the English form.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RyijyApp;
using Xunit;
using static RyijyTests.TestUi;

namespace RyijyTests
{
    public class FinnishTests
    {
        [Fact]
        public void FinnishUiCultureShowsFinnishTextsAndKeepsTheLists()
        {
            // The English form is built before the culture switch so that it keeps English texts.
            // The finally block restores the thread's UI culture for later tests and disposes that
            // form.
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            Form1 english = new Form1();
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fi-FI");
                using (Form1 finnish = new Form1())
                {
                    Assert.Equal("&File", Get<ToolStripMenuItem>(english, "fileToolStripMenuItem").Text);
                    Assert.Equal("&Tiedosto", Get<ToolStripMenuItem>(finnish, "fileToolStripMenuItem").Text);
                    Assert.Equal("Värit", Get<TabPage>(finnish, "tabPage2").Text);
                    Assert.Equal("Avaa...", Get<Button>(finnish, "buttonLoad").Text);
                    Assert.True(Get<ToolStripMenuItem>(finnish, "finnishToolStripMenuItem").Checked);
                    foreach (ComboBox list in All(english).OfType<ComboBox>())
                        Assert.Equal(list.Items.Count, Get<ComboBox>(finnish, list.Name).Items.Count);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = old;
                english.Dispose();
            }
        }
    }
}
