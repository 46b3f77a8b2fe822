/*
 * Small file utilities: picking an installer from a file list, writing a list of lines to a file,
 * and joining files end to end by copying each one into a single output stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Fenberia.Controls.Helpers
{
    public class FileHelper
    {
        public static string GetInstallerTypeFileName(IList<string> fileList)
        {
            // The extension match is case-sensitive, so "setup.EXE" is skipped; returns null when
            // nothing matches.
            return fileList.FirstOrDefault(x => Path.GetExtension(x) == ".exe" || Path.GetExtension(x) == ".msi");
        }

        public static void WriteFileInfoMap(string localFileInfoPath, List<string> contens)
        {
            using (FileStream fs = new FileStream(localFileInfoPath, FileMode.Create))
            {
                using (BinaryWriter w = new BinaryWriter(fs))
                {
                    foreach (var content in contens)
                    {
                        // Each entry is ASCII-encoded and ended by a lone carriage return;
                        // characters outside ASCII become '?'.
                        byte[] data = new ASCIIEncoding().GetBytes(content + "\r");

                        w.Write(data);
                    }
                }
            }
        }

        public static bool ConcatenateFiles(string outputFile, string[] inputFiles)
        {
            // Returns false only for these argument checks; file errors surface as exceptions.
            if (string.IsNullOrEmpty(outputFile) || inputFiles == null)
                return false;

            using (var output = new FileStream(outputFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // Null entries are skipped; inputs are appended in array order and each is opened
                // exclusively while it is copied.
                foreach (var inputFile in inputFiles.Where(x => x != null).ToList())
                {
                    using (var input = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        CopyStream(input, output);
                    }
                }
            }

            return true;
        }

        private static void CopyStream(Stream input, Stream output)
        {
            if (input == null) return;

            // Copies in 8 KB chunks until Read returns 0 at end of stream.
            byte[] buffer = new byte[8192];
            int    bytesRead;

            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }
    }
}
