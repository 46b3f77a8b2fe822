/*
 * Reads and writes values under HKEY_LOCAL_MACHINE: a game's install folder at
 * Software\<root>\<key>, launcher shortcuts under a Shortcuts subkey, and entries in the Windows
 * Run key. GetRegistryValue and CreateInstalledGameToRegistry choose the same key and value name
 * for a game, so a path written by one is found by the other. Writes need write access to HKLM;
 * without it the open or create call throws.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Fenberia.Controls.Helpers
{
    public class RegistryHelper
    {
        private const string SoftwareMicrosoftWindowsCurrentversionRun = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string Lineage2GameId                            = "Lineage2";
        private const string L2ClientRegistry                          = "L2Client";
        private const string Workingdirectory                          = "workingdir";
        private const string BaseDirectory                             = "BaseDir";
        private const string Software                                  = "Software";
        private const string ShortCuts                                 = "Shortcuts";

        public static bool ExistsRegistry(string gameId, string serviceRegionRegistryRoot)
        {
            // Discards the path and only reports whether it exists.
            return ExistsRegistry(gameId, serviceRegionRegistryRoot, out var installPath);
        }

        public static bool ExistsRegistry(string gameId, string serviceRegionRegistryRoot, out string installPath)
        {
            string path = GetInstalledGamePath(gameId, serviceRegionRegistryRoot);
            installPath = path;
            if (path == null) return false;
            // True only when the value is present and names an existing directory.
            return new DirectoryInfo(path.ToString()).Exists;
        }

        public static string GetInstalledGamePath(string gameId, string serviceRegionRegistryRoot)
        {
            // Null when the key or value is missing.
            return GetRegistryValue(gameId, serviceRegionRegistryRoot)?.ToString();
        }

        private static object GetRegistryValue(string gameId, string serviceRegionRegistryRoot)
        {
            string registryRoot, registryKey, valueName;

            // Lineage2 keeps its folder under the L2Client key in workingdir; every other game
            // uses a key named after its id and the value BaseDir. For example, gameId "X" and
            // root "R" read BaseDir from HKLM\Software\R\X.
            if (gameId == Lineage2GameId)
            {
                registryRoot = serviceRegionRegistryRoot;
                registryKey  = L2ClientRegistry;
                valueName    = Workingdirectory;
            }
            else
            {
                registryRoot = serviceRegionRegistryRoot;
                registryKey  = gameId;
                valueName    = BaseDirectory;
            }

            var    registrySubKey = Path.Combine(Software, registryRoot, registryKey);
            // OpenSubKey returns null for a missing key, which the null-conditional turns into a
            // null result; GetValue expands %VAR% references in ExpandString data.
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(registrySubKey))
            {
                var    registryValue = rk?.GetValue(valueName);
                return registryValue;
            }
        }

        public static bool CreateInstalledGameToRegistry(string gameId, string serviceRegionRegistryRoot, string path)
        {
            // An empty path is rejected with a NullReferenceException before anything is written.
            if (string.IsNullOrEmpty(path)) throw new NullReferenceException("The path is null.");

            string registryRoot, registryKey, valueName;

            if (gameId == Lineage2GameId)
            {
                registryRoot = serviceRegionRegistryRoot;
                registryKey  = L2ClientRegistry;
                valueName    = Workingdirectory;
            }
            else
            {
                registryRoot = serviceRegionRegistryRoot;
                registryKey  = gameId;
                valueName    = BaseDirectory;
            }

            var    registrySubKey = Path.Combine(Software, registryRoot, registryKey);
            // Opens the key as writable, creating the whole chain when it is missing.
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(registrySubKey, true) ?? Registry.LocalMachine.CreateSubKey(registrySubKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (rk == null) throw new NullReferenceException("The key is null.");
                // Stored as ExpandString, which GetRegistryValue reads back expanded.
                rk.SetValue(valueName, path, RegistryValueKind.ExpandString);
            }
            return true;
        }

        public static bool CreateShortcutToRegistry(string launcherId, string gameId, string serviceRegionRegistryRoot, string path)
        {
            if (string.IsNullOrEmpty(path)) return false;

            string registryRoot, registryKey, valueName;


            registryRoot = serviceRegionRegistryRoot;
            registryKey  = launcherId;
            valueName    = gameId;


            // For example, root "R", launcher "L" and game "G" store the path as value G under
            // HKLM\Software\R\L\Shortcuts.
            var    registrySubKey = Path.Combine(Software, registryRoot, registryKey, ShortCuts);
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(registrySubKey, true) ?? Registry.LocalMachine.CreateSubKey(registrySubKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                // A null key or an empty path returns false here, where the install-path writer
                // throws instead.
                if (rk == null) return false;
                rk.SetValue(valueName, path, RegistryValueKind.ExpandString);
            }
            return true;
        }

        public static void RegisterInStartup(string appName, string startupFilePath)
        {
            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentException("appName is blank!");
            }
            if (string.IsNullOrEmpty(startupFilePath))
            {
                throw new ArgumentException("startupFilePath is blank!");
            }

            // Windows starts each command in this Run key at logon, for every user since the key
            // is under HKLM; a missing key is skipped silently.
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(SoftwareMicrosoftWindowsCurrentversionRun, true))
            {
                rk?.SetValue(appName, startupFilePath);
            }
        }

        public static void UnregisterInStartup(string appName)
        {
            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentException("appName is blank!");
            }

            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(SoftwareMicrosoftWindowsCurrentversionRun, true))
            {
                if (rk == null) return;
                // DeleteValue throws for an absent value, so a missing entry is a no-op.
                if (rk.GetValue(appName) == null) return;
                rk.DeleteValue(appName);
            }
        }
    }
}
