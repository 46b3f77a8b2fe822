/*
 * Formats a byte count as text in units from B up to TB, rounded to a given number of decimal
 * places.
 */
using System;

namespace Fenberia.Controls.Helpers
{
    public class FileSizeHelper
    {
        private static readonly string[] Sizes = { "B", "KB", "MB", "GB", "TB" };

        public static string SizeToHumanReadableText(double size, int decimalPlace = 2)
        {
            int order = 0;
            // Divides by 1024 until the value drops below 1024 or TB is reached. For example, 1536
            // becomes 1.5 with order 1, giving "1.5 KB".
            while (size >= 1024 && order < Sizes.Length - 1)
            {
                order++;
                size = size / 1024;
            }

            // Rounded
            size = (Math.Round(size, decimalPlace));

            // Builds a format such as "0.##", which drops trailing zeros, so 1024 prints as "1
            // KB". The current culture picks the decimal separator.
            var startformat = "0.";
            for (int i = 0; i < decimalPlace; i++)
            {
                startformat += "#";
            }

            string result = size.ToString(startformat) + " " + Sizes[order];

            return result;
        }

    }
}
