/*
 * Entry point that allows one running instance per mutex name; with the single argument
 * --closeAll, it instead ends the other running processes that share this program's name.
 * Application.Run is started without a form, so closing windows does not end the loop, and the
 * MainForm created here lives on until Application.Exit is called.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

namespace EvtaRo
{
    static class Program
    {
        /// <summary>
        /// Names the mutex used to detect a second instance.
        /// </summary>
        static string appGuid = "87f48e33-142c-41a5-85ed-84cac5f4396e"; 

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args != null &&
                args.Length == 1 &&
                args[0] == "--closeAll")
            {
                closeAll();
                return;
            }

            using (Mutex mutex = new Mutex(false, appGuid))
            {
                // WaitOne with a zero timeout only tests the mutex without waiting; false means
                // another instance holds it.
                if (!mutex.WaitOne(0, false))
                {
                    MessageBox.Show(
                        "Application Already Running",
                        "Attention",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                new MainForm();
                Application.Run();
            }
        }

        /// <summary>
        /// Skips the current process in both passes. Each other process is first asked to close its
        /// main window and given 500 ms, and any process still listed afterwards is killed.
        /// </summary>
        static void closeAll()
        {
            int currentProcId = Process.GetCurrentProcess().Id;
            string currentProcName = Process.GetCurrentProcess().ProcessName;
            Process[] procsByName = Process.GetProcessesByName(currentProcName);
            // first try to gracefully close other procs
            foreach (var proc in procsByName)
            {
                if (proc.Id == currentProcId) continue;

                proc.CloseMainWindow();
                proc.WaitForExit(500);
            }
            // if needed forcibly close remaining procs
            procsByName = Process.GetProcessesByName(currentProcName);
            foreach (var proc in procsByName)
            {
                if (proc.Id == currentProcId) continue;

                proc.Kill();
                proc.WaitForExit(500);
            }
        }
    }
}
