using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TelnoTia.Properties;

namespace TelnoTia
{
    static class Program
    {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();

            Application.SetCompatibleTextRenderingDefault(false);
            bool first;
            string strNameMutex = new SOLROTIA.Plugin.Constants().MutexName;

            // The mutex is created already owned; first is false when another console instance
            // holds a mutex with the same name.
            Mutex m = new Mutex(true, strNameMutex, out first);
            // Under Mono a named mutex is private to its process: a lock on a file named after the
            // mutex tells the instances apart there.
            FileStream lockFile = new FileStream(Path.Combine(Path.GetTempPath(), strNameMutex + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                lockFile.Lock(0, 1);
            }
            catch (IOException)
            {
                first = false;
            }

            if (first == false)
            {
                MessageBox.Show(Resources.String20, strNameMutex);
                // A second instance exits with code -4 instead of opening a form.
                Environment.ExitCode = -4;
            }
            else
            {
                Application.Run(new FormConsole());
            }

            // Keeps the mutex alive until Main ends, so a collection cannot release it while the
            // form runs.
            GC.KeepAlive(m);
            GC.KeepAlive(lockFile);
        }
    }
}
