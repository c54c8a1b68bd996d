/*
 * Chooses the mode. With no arguments it shows the version-switch window. With any arguments it
 * runs VersionToolRunner once, with no window, and exits when that returns.
 */
using System;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.VersionTool {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            if (args == null || args.Length <= 0) {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMain());
            } else {
                VersionToolRunner runner = new VersionToolRunner(args);
                runner.Run();
            }
        }
    }
}
