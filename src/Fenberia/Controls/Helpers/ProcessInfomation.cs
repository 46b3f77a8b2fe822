using System;
using System.Runtime.InteropServices;

namespace Fenberia.Controls.Helpers
{
    /// <summary>
    /// The Win32 PROCESS_INFORMATION layout that Kernel32Helper.CreateProcess fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ProcessInfomation
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }
}
