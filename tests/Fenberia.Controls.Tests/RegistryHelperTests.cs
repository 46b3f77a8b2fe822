/*
 * Tests the registry helper against a key named after a random root under Software in the local
 * machine hive, reading the written values back directly to check where each call put them.
 * Dispose deletes that whole subtree before the base class cleans up the temp folder. The Run key
 * value sits outside the root, so the startup test removes it itself.
 */
using System;
using System.IO;
using Fenberia.Controls.Helpers;
using Microsoft.Win32;
using Xunit;

namespace Fenberia.Controls.Tests
{
    /// <summary>
    /// Works under a registry root of its own, removed afterwards, and a temp folder.
    /// </summary>
    public class RegistryHelperTests : TempFolderTest
    {
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance works under
        /// its own root and never touches another run's keys.
        /// </summary>
        private readonly string _Root = "FenberiaTests" + Guid.NewGuid().ToString("N");

        public override void Dispose()
        {
            // Passing false keeps cleanup from throwing in tests that never create the root, such
            // as those expecting an exception.
            Registry.LocalMachine.DeleteSubKeyTree("Software\\" + _Root, false);
            base.Dispose();
        }

        private object ReadValue(string key, string name)
        {
            // The null-conditional returns null when the key is absent, which lets tests assert
            // that nothing was written.
            return Registry.LocalMachine.OpenSubKey("Software\\" + _Root + "\\" + key)?.GetValue(name);
        }

        [Fact]
        public void AnInstalledGameExistsOnlyWhileItsFolderDoes()
        {
            var gameFolder = PathOf("Game");
            Directory.CreateDirectory(gameFolder);

            Assert.True(RegistryHelper.CreateInstalledGameToRegistry("G1", _Root, gameFolder));

            Assert.Equal(gameFolder, ReadValue("G1", "BaseDir"));
            Assert.Equal(gameFolder, RegistryHelper.GetInstalledGamePath("G1", _Root));
            Assert.True(RegistryHelper.ExistsRegistry("G1", _Root));
            // The registry entry is still there after this, so the false result that follows shows
            // ExistsRegistry also requires the folder on disk.
            Directory.Delete(gameFolder);
            Assert.False(RegistryHelper.ExistsRegistry("G1", _Root));
            // G2 was never written, so its key is missing altogether.
            Assert.False(RegistryHelper.ExistsRegistry("G2", _Root));
        }

        [Fact]
        public void Lineage2IsKeptAsWorkingdirUnderL2Client()
        {
            Assert.True(RegistryHelper.CreateInstalledGameToRegistry("Lineage2", _Root, Folder));

            // The value is read from L2Client, not from a key named Lineage2, and under workingdir
            // rather than BaseDir.
            Assert.Equal(Folder, ReadValue("L2Client", "workingdir"));
            Assert.True(RegistryHelper.ExistsRegistry("Lineage2", _Root, out var installPath));
            Assert.Equal(Folder, installPath);
        }

        [Fact]
        public void CreateInstalledGameToRegistry_ThrowsForABlankPath()
        {
            // An empty install path surfaces as a NullReferenceException rather than a false
            // result.
            Assert.Throws<NullReferenceException>(() => RegistryHelper.CreateInstalledGameToRegistry("G1", _Root, ""));
        }

        [Fact]
        public void CreateShortcutToRegistry_WritesTheShortcutsValueAndRefusesABlankPath()
        {
            Assert.True(RegistryHelper.CreateShortcutToRegistry("Launcher", "G1", _Root, "/desktop/G1.lnk"));
            Assert.Equal("/desktop/G1.lnk", ReadValue("Launcher\\Shortcuts", "G1"));

            // A blank path returns false, and the following check confirms no value was written
            // for it.
            Assert.False(RegistryHelper.CreateShortcutToRegistry("Launcher", "G2", _Root, ""));
            Assert.Null(ReadValue("Launcher\\Shortcuts", "G2"));
        }

        [Fact]
        public void RegisterInStartupAddsTheRunValueAndUnregisterInStartupRemovesIt()
        {
            // The Run key is created up front so the helper has a key to write into; Close
            // releases the handle straight away.
            Registry.LocalMachine.CreateSubKey(RunKey).Close();

            RegistryHelper.RegisterInStartup(_Root, "/opt/launcher");
            // The value name is the first argument, here the root string, and its data is the
            // launcher path.
            Assert.Equal("/opt/launcher", Registry.LocalMachine.OpenSubKey(RunKey).GetValue(_Root));

            RegistryHelper.UnregisterInStartup(_Root);
            Assert.Null(Registry.LocalMachine.OpenSubKey(RunKey).GetValue(_Root));
        }

        [Fact]
        public void StartupRegistrationThrowsForBlankNames()
        {
            Assert.Throws<ArgumentException>(() => RegistryHelper.RegisterInStartup("", "/opt/launcher"));
            Assert.Throws<ArgumentException>(() => RegistryHelper.RegisterInStartup(_Root, ""));
            Assert.Throws<ArgumentException>(() => RegistryHelper.UnregisterInStartup(""));
        }
    }
}
