/*
 * Browser-related helpers. The first makes a URL bypass caches with a timestamp query. The second
 * finds the default browser executable from the HTTP open command in the registry. The third opens
 * a URL, first checking that a browser exists and showing a localized alert if none is found. The
 * browser lookup reports failure as text beginning with "ERROR:", which HasSystemDefaultBrowser
 * looks for.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.Win32;
using NCLog;

namespace Fenberia.Controls.Helpers
{
    public class WebHelper
    {
        public static string AntiCacheUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return string.Empty;

            // Appends "&" when the URL already has a query and "?" otherwise, followed by "v=" and
            // a 14-digit local timestamp. An empty URL gives an empty string.
            string tokenString = url.Contains("?") ? "&" : "?";
            string antiCacheString = $"v={DateTime.Now.ToString("yyyyMMddHHmmss")}";

            return url + tokenString + antiCacheString;
        }

        // https://stackoverflow.com/questions/325757/detecting-browser-via-registry/326983#326983
        public static string GetSystemDefaultBrowserPath()
        {
            string browser = string.Empty;
            RegistryKey key = null;
            try
            {
                // A missing key leaves key null, and the NullReferenceException that follows is
                // turned into the error text below.
                key = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false);

                //trim off quotes
                browser = key.GetValue(null).ToString().ToLower().Replace("\"", "");
                // Example: a command of "c:\app\b.exe" -url "%1", with quotes removed, becomes
                // c:\app\b.exe -url %1. It is then cut just after the last ".exe", leaving
                // c:\app\b.exe. The path is lowercased.
                if (!browser.EndsWith("exe"))
                {
                    //get rid of everything after the ".exe"
                    browser = browser.Substring(0, browser.LastIndexOf(".exe") + 4);
                }
            }
            catch (Exception ex)
            {
                // Failures return text instead of throwing.
                browser =
                    $"ERROR: An exception of type: {ex.GetType()} occurred in method: {ex.TargetSite} in the following module: {typeof(WebHelper)}";
            }
            finally
            {
                if (key != null)
                {
                    // Closed in finally, so the registry handle is released on both the success
                    // path and the error path.
                    key.Close();
                }
            }

            return browser;
        }

        /// <summary>
        /// True when GetSystemDefaultBrowserPath returns a path; its "ERROR: ..." text of a failed
        /// lookup counts as no browser.
        /// </summary>
        public static bool HasSystemDefaultBrowser()
        {
            string browser = GetSystemDefaultBrowserPath();
            return !string.IsNullOrEmpty(browser) && !browser.StartsWith("ERROR:");
        }

        public static async Task OpenWithDefaultBrowserAsync(string url)
        {
            // With no browser registered, the user is shown the NeedDefaultWebBrowser alert and
            // the URL is not opened.
            if (!HasSystemDefaultBrowser())
            {
                await DialogHelper.OpenAlertDialogAsync((string)DynamicResource.Instance.NeedDefaultWebBrowser, "OK");
                Logger.Instance.Info("There is no default browser.");
                return;
            }

            // Hands the URL to the shell, which opens it with the registered handler.
            Process.Start(url);
        }
    }

}
