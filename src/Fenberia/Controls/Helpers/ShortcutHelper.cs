/*
 * Creates a desktop .lnk shortcut for a game and then records it in the registry. The shortcut
 * targets Matryoshka.exe beside the running program, with command-line switches taken from the
 * game's updater settings. The result is true only when the registry helper reports success; any
 * exception is logged and gives false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Fenberia.Data;
using IWshRuntimeLibrary;
using NCLog;

namespace Fenberia.Controls.Helpers
{
    public class ShortcutHelper
    {
        public static bool MakeGameShortcut(Game game)
        {
            var result = false;

            // The shortcut file is named after GameName, so games with the same name overwrite one
            // another's shortcut.
            string shortcutLocation = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + game.GameName + ".lnk";
            string matryoshkaExePath = Path.Combine(DirectoryHelper.GetExecutingLocation(), "Matryoshka.exe");
            string iconPath = Path.Combine(DirectoryHelper.GetExecutingLocation(), "Resources/" + game.ServiceRegion.Name + "/Skin/" + game.ResourceId + "/icon.ico");

            Logger.Instance.Debug("Environment Path : " + iconPath);

            var serviceNetwork = game.GameUpdater.ServiceNetwork.ToLower();
            var selfUpdate = game.GameUpdater.SelfUpdate.ToLower();

            // Example: GameId 7 with ServiceNetwork "QA" and SelfUpdate "No" gives "/GameID:7
            // /ServiceNetwork:qa /SelfUpdate:no". The "live" network and any SelfUpdate other than
            // "no" add no switch.
            var argumentString = "/GameID:" + game.GameId;

            if (serviceNetwork != "live")
            {
                argumentString += " " + "/ServiceNetwork:" + serviceNetwork;
            }

            if (selfUpdate == "no")
            {
                argumentString += " " + "/SelfUpdate:" + selfUpdate;
            }

            try
            {
                // Creates the shell COM object through its CLSID and casts it to WshShell to reach
                // CreateShortcut.
                var shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutLocation);

                shortcut.TargetPath = matryoshkaExePath;
                shortcut.Arguments = argumentString;

                if (iconPath != null)
                    shortcut.IconLocation = iconPath;

                // The .lnk file is written before the registry call, so a registry failure still
                // leaves the shortcut on disk.
                shortcut.Save();

                result = RegistryHelper.CreateShortcutToRegistry(game.GameUpdater.LauncherId, game.GameId, game.ServiceRegion.RegistryRoot, shortcutLocation);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }

            return result;
        }
    }

}
