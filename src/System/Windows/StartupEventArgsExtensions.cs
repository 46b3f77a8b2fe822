/*
 * Turns command-line arguments into a key/value dictionary. An argument holding a launcher URL
 * scheme is read as a query string. Any other argument must have the form "/key:value". When a key
 * repeats, its first value is kept.
 */
using NCLog;
using System.Collections.Generic;

namespace System.Windows
{
    /// <summary>
    /// Start up event arguments Extension class.
    /// </summary>
    public static class StartupEventArgsExtensions
    {
        private const string UrlProtocolLauncher = "nc-launcher2://";
        private const string UrlProtocolLauncherBeta = "nc-launcher2beta://";

        /// <summary>
        /// Convert start up args to dictionary.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this StartupEventArgs me)
        {
            var retVal = new Dictionary<string, string>();
            foreach (var arg in me.Args)
            {
                if (string.IsNullOrEmpty(arg))
                {
                    continue;
                }

                // The scheme may appear anywhere in the argument. The first such argument ends the
                // loop whether or not it parses, so any later arguments are never read.
                if (arg.Contains(UrlProtocolLauncher) || arg.Contains(UrlProtocolLauncherBeta))
                {
                    var indexIfQuestionMark = arg.IndexOf('?');
                    if (indexIfQuestionMark < 0)
                    {
                        Logger.Instance.Debug("Invalid Custom Url Schemea StartupEventArgs: " + arg);
                        break;
                    }

                    var paramSet = arg.Remove(0, indexIfQuestionMark + 1).Split('&');
                    foreach (string s in paramSet)
                    {
                        // A pair with no '=' is skipped. Only the text up to the second '=' is
                        // kept, so "t=x=y" stores "x".
                        var param = s.Split('=');
                        if (param.Length < 2)
                        {
                            continue;
                        }

                        if (!retVal.ContainsKey(param[0]))
                        {
                            retVal.Add(param[0], param[1]);
                        }
                    }

                    break;
                }
                else
                {
                    if (!arg.StartsWith("/"))
                    {
                        Logger.Instance.Debug("Invalid StartupEventArgs: " + arg);
                        continue;
                    }

                    var index = arg.IndexOf(':');
                    if (index < 0)
                    {
                        Logger.Instance.Debug("Invalid StartupEventArgs: " + arg);
                        continue;
                    }

                    // For "/mode:full", index is 5, so the key is "mode" and the value is "full".
                    // Later colons stay in the value, and "/x:" stores an empty value.
                    var key = arg.Substring(1, index - 1);
                    var value = arg.Substring(index + 1, arg.Length - index - 1);
                    if (!retVal.ContainsKey(key))
                    {
                        retVal.Add(key, value);
                    }

                    continue;
                }
            }

            return retVal;
        }
    }
}
