/*
 * Reports the free bytes on the drive holding a path by matching its root case-insensitively
 * against ready drives, or returns -1 when none matches.
 */
using System.IO;

namespace Fenberia.Controls.Helpers
{
    public class DriveHelper
    {
        public static double GetTotalFreeSpace(string driveName)
        {
            string drive = Path.GetPathRoot(driveName);

            foreach (var info in DriveInfo.GetDrives())
            {
                if (drive != null && info.IsReady && info.Name.ToLower() == drive.ToLower())
                {
                    return info.TotalFreeSpace;
                }
            }

            return -1;
        }
    }
}
