using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Win32 calls the dialogs need. A background process may not take the foreground by itself,
    /// so SetForegroundWindowForce joins the input of the foreground thread first.
    /// </summary>
    public static class NativeAPI
    {
        #region - Win32

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool BringWindowToTop(IntPtr hWnd);

        #endregion

        #region - public method

        /// <summary>
        /// Brings the window to the foreground even when another process owns it.
        /// </summary>
        public static void SetForegroundWindowForce(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            uint foregroundThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            uint currentThread = GetCurrentThreadId();
            bool attached = foregroundThread != currentThread && AttachThreadInput(currentThread, foregroundThread, true);
            try
            {
                SetForegroundWindow(handle);
                BringWindowToTop(handle);
                window.Activate();
            }
            finally
            {
                if (attached)
                {
                    AttachThreadInput(currentThread, foregroundThread, false);
                }
            }
        }

        #endregion
    }
}
