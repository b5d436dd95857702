namespace ZENRITIX.Core
{
    using System;
    using System.Text.RegularExpressions;

    public static class ViewNameHelper
    {
        public static String MakeSafeName(String name)
        {
            String pattern = @"[|!:']"; // Matches character to be replaced

            return Regex.Replace(name, pattern, "_"); // Replaces with underscore
        }
    }
}
