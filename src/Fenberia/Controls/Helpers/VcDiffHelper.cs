/*
 * Managed wrapper around the native VcdiffDecode export. It rebuilds a target file from an
 * original file and a VCDIFF delta file, and returns the native status as a vcdiff_error value.
 */
using System;
using System.Runtime.InteropServices;
using NCLog;

namespace Fenberia.Controls.Helpers
{
    public class VcDiffHelper
    {
        /// <summary>
        /// Paths are passed as wide strings with the cdecl convention, and the 4-byte native return
        /// value is mapped onto vcdiff_error.
        /// </summary>
        [DllImport("vcdiff.dll", EntryPoint = "VcdiffDecode", CharSet = CharSet.Unicode, SetLastError = true,
            CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern vcdiff_error VcdiffDecode([MarshalAs(UnmanagedType.LPWStr)] string inputFile,
            [MarshalAs(UnmanagedType.LPWStr)] string deltaFile, [MarshalAs(UnmanagedType.LPWStr)] string outputFile,
            uint bufferSize, ref uint errorCode);




        /// <summary>
        /// Status codes returned by the native decoder. Zero means success.
        /// </summary>
        public enum vcdiff_error : uint
        {
            VCDIFF_ERROR_SUCCESS = 0u,
            VCDIFF_ERROR_INVALID_PARAMETER = 1u,
            VCDIFF_ERROR_NOT_ENOUGH_MEMORY = 2u,
            VCDIFF_ERROR_DISK_FULL = 3u,
            VCDIFF_ERROR_CREATE_FILE = 4u,
            VCDIFF_ERROR_OPEN_FILE = 5u,
            VCDIFF_ERROR_READ_FILE = 6u,
            VCDIFF_ERROR_WRITE_FILE = 7u,
            VCDIFF_ERROR_SHARING_VIOLATION = 8u,
            VCDIFF_ERROR_FAILURE = 9u,
            VCDIFF_ERROR_NOT_FOUND = 10u,
        }

        public static vcdiff_error Decode(string originalPath, string deltaPath, string targetPath)
        {
            try
            {
                // A 1 MiB buffer size is passed to the native decoder.
                uint bufferSize = 1024 * 1024;
                uint errorCode = 0;


                vcdiff_error result = VcdiffDecode(originalPath, deltaPath, targetPath, bufferSize, ref errorCode);

                return result;
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so load or marshaling failures still reach the caller. Decode
                // failures come back as vcdiff_error values, not exceptions.
                Logger.Instance.Error(ex);
                throw;
            }

        }
    }
}
