using System.Text.RegularExpressions;

namespace Milabex.Text
{
    public static class NameUtil
    {
        /// <summary>
        /// One more than the highest number that the pattern's group "index" finds among the names, or 1.
        /// </summary>
        public static int GetNextNameIndex(string[] names, string pattern)
        {
            var regex = new Regex(pattern);
            int max = 0;
            foreach (string name in names)
            {
                if (name == null)
                    continue;
                Match match = regex.Match(name);
                int index;
                if (match.Success && int.TryParse(match.Groups["index"].Value, out index) && index > max)
                    max = index;
            }
            return max + 1;
        }
    }
}
