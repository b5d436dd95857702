using System;
using System.IO;
using System.Linq;

namespace Milabex.Core
{
    public static class StringExtensions
    {
        /// <summary>True when the text can be used as a file name: not blank and free of illegal characters.</summary>
        public static bool IsValidFilename(this string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && name.IndexOfAny(WindowsInvalidChars) < 0;
        }

        /// <summary>The text with every character that a file name may not hold removed.</summary>
        public static string CleanIllegalFileName(this string name)
        {
            if (name == null)
                return null;
            var invalid = Path.GetInvalidFileNameChars().Concat(WindowsInvalidChars).ToArray();
            return new string(name.Where(c => Array.IndexOf(invalid, c) < 0).ToArray());
        }

        // Characters Windows forbids in file names; Mono on Linux only reports '/' and '\0'.
        private static readonly char[] WindowsInvalidChars = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };
    }

    public static class ArrayExtensions
    {
        /// <summary>The <paramref name="count"/> elements from <paramref name="start"/>.</summary>
        public static T[] RangeSubset<T>(this T[] array, int start, int count)
        {
            T[] result = new T[count];
            Array.Copy(array, start, result, 0, count);
            return result;
        }
    }
}
