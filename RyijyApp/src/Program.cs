/*
 * Sets the UI culture from the saved Language setting, then runs Form1 as the main window on an
 * STA thread.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

namespace RyijyApp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // An empty setting keeps the system's default UI culture.
            if (Properties.Settings.Default.Language.Length > 0)
            {
                // An unknown culture name throws, and the exception is swallowed, so startup
                // continues with the default culture.
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(Properties.Settings.Default.Language);
                }
                catch (Exception) { }
            }

            Application.EnableVisualStyles();
            // Must run before any control is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
