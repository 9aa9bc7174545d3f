using System;
using System.Windows.Forms;

namespace TalveNix
{
    static class Program
    {
        /// <summary>
        /// Returns void: the exit code travels through Environment.ExitCode, set by the silent run.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new FrmMain(args));
        }
    }
}
