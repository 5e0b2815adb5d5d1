/*
 * Runs the app as a single instance. A named mutex decides whether this process is the first one.
 * A later launch posts a message to all top-level windows and exits. The first launch runs the
 * main form and releases the mutex once the message loop ends.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace ChatAsst
{
    internal static class Program
    {
        private static Mutex instanceMutex;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [STAThread]
        static void Main()
        {
            string mutexName = "Global\\ChatAsst";
            bool createdNew;

            // Because initial ownership is requested, createdNew is true only in the process that
            // created the mutex.
            instanceMutex = new Mutex(true, mutexName, out createdNew);
            if (!createdNew)
            {
                NotifyRunningInstance();
                return;
            }

            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMain());
            }
            finally
            {
                if (instanceMutex != null)
                {
                    instanceMutex.ReleaseMutex();
                    instanceMutex.Close();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void NotifyRunningInstance()
        {
            // 0xFFFF is HWND_BROADCAST, so the message goes to every top-level window rather than
            // to one handle.
            IntPtr broadcast = new IntPtr(0x0000FFFF);

            SystemHelpers.NativeHelper.PostMessage(broadcast, SystemHelpers.NativeHelper.ShowMessageId, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
