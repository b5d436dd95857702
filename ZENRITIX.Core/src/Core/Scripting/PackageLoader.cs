/*
 * Loads every .cpk file in one directory as a script package, creating and loading each one
 * through LoadPackage.
 */
#region Includes

using System.Collections.Generic;
using System.IO;

#endregion

namespace ZENRITIX.Core.Scripting
{
    public static class PackageLoader
    {
        private const string PACKAGE_SEARCH_PATTERN = "*.cpk";

        public static IEnumerable<InternalScriptPackage> EnumeratePackages(string packagePath)
        {
            // Only the top directory is searched, and each file loads only when the caller's
            // enumeration reaches it, so load errors surface mid-iteration.
            var dirs = Directory.EnumerateFiles(packagePath, PACKAGE_SEARCH_PATTERN);
            foreach (var dir in dirs)
            {
                yield return LoadPackage(dir);
            }
        }

        public static InternalScriptPackage LoadPackage(string path)
        {
            var package = new InternalScriptPackage();
            package.Load(path);
            return package;
        }
    }
}
