/*
 * Declares kernel32 functions for starting a process, resuming its thread, waiting on a handle and
 * closing handles.
 */
using System;
using System.Runtime.InteropServices;

namespace Fenberia.Controls.Helpers
{
    public class Kernel32Helper
    {
        /// <summary>
        /// lpApplicationName is an IntPtr so that IntPtr.Zero can be passed, letting the command
        /// line name the executable; SetLastError lets Marshal.GetLastWin32Error read the failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CreateProcess(
            IntPtr                 lpApplicationName,
            string                 lpCommandLine,
            IntPtr                 lpProcessAttributes,
            IntPtr                 lpThreadAttributes,
            bool                   bInheritHandles,
            uint                   dwCreationFlags,
            IntPtr                 lpEnvironment,
            string                 lpCurrentDirectory,
            [In] ref StartupInfo   lpStartupInfo,
            out   ProcessInfomation lpProcessInformation);

        /// <summary>
        /// Returns the previous suspend count, or 0xFFFFFFFF on failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint ResumeThread(IntPtr hThread);

        /// <summary>
        /// A timeout of 0xFFFFFFFF waits without limit; a return of 0 means the object was
        /// signaled.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint WaitForSingleObject(
            IntPtr hHandle,
            uint   dwMilliseconds);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
