using System.IO;
using System.Reflection;

namespace Fenberia.Controls.Helpers
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// The folder that holds this assembly, which the resource and program paths start from.
        /// </summary>
        public static string GetExecutingLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
