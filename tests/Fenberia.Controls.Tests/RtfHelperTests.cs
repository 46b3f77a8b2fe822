/*
 * Checks how RtfHelper builds licence file paths beside the executing library. For NCW the path
 * has a locale folder and falls back to en-US when the locale's file is missing. Other regions get
 * no locale folder. A random game id keeps the written German file apart from real ones, and
 * Dispose deletes it.
 */
using System;
using System.IO;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Xunit;

namespace Fenberia.Controls.Tests
{
    /// <summary>
    /// The licence files lie beside the library, so the test writes them there with a game id of
    /// its own and removes them afterwards.
    /// </summary>
    public class RtfHelperTests : IDisposable
    {
        private readonly string _GameId = Guid.NewGuid().ToString("N");
        private readonly string _Location = DirectoryHelper.GetExecutingLocation();

        private string LicensePath(string relativePath)
        {
            return Path.Combine(_Location, relativePath);
        }

        public void Dispose()
        {
            // Only the German file is ever written, so it is the only one removed; its folder
            // stays.
            File.Delete(LicensePath($"Resources/NCW/License/de-DE/license_{_GameId}.rtf"));
        }

        [Fact]
        public void GetLicensePath_ForNCWTakesTheLocalesFileWhenPresentElseTheEnglishOne()
        {
            var german = LicensePath($"Resources/NCW/License/de-DE/license_{_GameId}.rtf");
            Directory.CreateDirectory(Path.GetDirectoryName(german));
            File.WriteAllText(german, "{\\rtf1 Lizenz}");

            Assert.Equal(german, RtfHelper.GetLicensePath(ServiceRegions.NCW, "de-DE", _GameId));
            // fr-FR has no file, so the en-US path comes back even though no en-US file was
            // created.
            Assert.Equal(LicensePath($"Resources/NCW/License/en-US/license_{_GameId}.rtf"),
                RtfHelper.GetLicensePath(ServiceRegions.NCW, "fr-FR", _GameId));
        }

        [Fact]
        public void GetLicensePath_ForAnotherRegionHasNoLocaleFolder()
        {
            var region = new ServiceRegion { Name = "Other", RegistryRoot = "Other" };

            // The region's Name becomes the folder segment, and the locale argument plays no part.
            Assert.Equal(LicensePath($"Resources/Other/License/license_{_GameId}.rtf"),
                RtfHelper.GetLicensePath(region, "de-DE", _GameId));
        }
    }
}
