/*
 * Loads license RTF files into a WPF FlowDocument, filling in a download-size placeholder, and
 * builds the license file path for a region, locale and game under the executable's Resources
 * folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using Fenberia.Data;
using NCLog;

namespace Fenberia.Controls.Helpers
{
    public class RtfHelper
    {
        public static FlowDocument GetDocumentFromRtf(string rtfPath, string fullDownloadSize = null)
        {
            var extension = Path.GetExtension(rtfPath);
            // Returns null for a non-.rtf extension, compared case-insensitively, or for a missing
            // file; a null path also ends here because File.Exists returns false for it.
            if ((extension != null && extension.ToLower() != ".rtf") || !File.Exists(rtfPath)) return null;

            FlowDocument flowDocument = new FlowDocument();
            TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);

            try
            {
                // Opened for reading only, so a read-only file or one in a folder the user cannot
                // write still loads.
                using (FileStream fs = File.OpenRead(rtfPath))
                {
                    textRange.Load(fs, DataFormats.Rtf);
                    // Assigning Text rewrites the range as plain text; a null fullDownloadSize
                    // removes the placeholder.
                    textRange.Text = textRange.Text.Replace("{{FULLDOWNLOADSIZE}}", fullDownloadSize);
                }
            }
            catch (Exception ex)
            {
                // A load error is logged, and the empty or partly filled document is still
                // returned.
                Logger.Instance.Error(ex);
            }

            return flowDocument;
        }

        public static string GetLicensePath(ServiceRegion serviceRegion, string localeCodes, string gameId)
        {
            string licenseRelativePath;
            // Only NCW has per-locale folders, falling back to en-US when the locale's file is
            // absent. For example, locale ko-KR and game X try
            // Resources/<Name>/License/ko-KR/license_X.rtf first.
            if (serviceRegion == ServiceRegions.NCW)
            {
                licenseRelativePath = $"Resources/{serviceRegion.Name}/License/{localeCodes}/license_{gameId}.rtf";

                var licensePath = Path.Combine(DirectoryHelper.GetExecutingLocation(), licenseRelativePath);
                if (File.Exists(licensePath) == false)
                    licenseRelativePath = $"Resources/{serviceRegion.Name}/License/en-US/license_{gameId}.rtf";
            }
            else
            {
                licenseRelativePath = $"Resources/{serviceRegion.Name}/License/license_{gameId}.rtf";
            }

            var licenseFullPath = Path.Combine(DirectoryHelper.GetExecutingLocation(), licenseRelativePath);
            Logger.Instance.Debug($"Environment Path : {licenseFullPath}");
            return licenseFullPath;
        }
    }
}
