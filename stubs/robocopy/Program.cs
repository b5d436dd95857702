// Stand-in for Windows' robocopy.exe, which Floormap3D's PnlArchive.RoboCopy starts for a plain (uncompressed)
// archive: robocopy "source" "destination" /E /ETA /NJS /NJH /COPY:DAT /W:0 /R:0. It copies the source folder's
// files, and with /E its subfolders, into the destination, keeping data, attributes and timestamps, skips files
// that are already there unchanged, and prints one line per file copied. Exit codes as robocopy's: 0 nothing
// needed copying, 1 files were copied, 8 some files could not be copied, 16 a fatal error (no source folder, or a
// folder that cannot be made or read).
using System;
using System.IO;
using System.Linq;

namespace RoboCopy
{
    internal static class Program
    {
        private static int copied;
        private static int failed;

        private static int Main(string[] args)
        {
            // robocopy <source> <destination> [options]: the folders come first.
            if (args.Length < 2 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("ERROR : source folder not found: " + (args.Length > 0 ? args[0] : "(none)"));
                return 16;
            }
            bool subfolders = args.Skip(2).Any(a => a.Equals("/E", StringComparison.OrdinalIgnoreCase));
            try
            {
                Copy(new DirectoryInfo(args[0]), args[1], subfolders);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("ERROR : " + e.Message);
                return 16;
            }
            return failed > 0 ? 8 : copied > 0 ? 1 : 0;
        }

        private static void Copy(DirectoryInfo source, string destFolder, bool subfolders)
        {
            Directory.CreateDirectory(destFolder);
            foreach (FileInfo file in source.GetFiles())
            {
                var target = new FileInfo(Path.Combine(destFolder, file.Name));
                // Same size and time within two seconds (a FAT removable drive keeps no finer time) is unchanged.
                if (target.Exists && target.Length == file.Length && Math.Abs((target.LastWriteTimeUtc - file.LastWriteTimeUtc).TotalSeconds) < 2)
                {
                    continue;
                }
                try
                {
                    file.CopyTo(target.FullName, true);
                    File.SetLastWriteTimeUtc(target.FullName, file.LastWriteTimeUtc);
                    File.SetAttributes(target.FullName, file.Attributes);
                    Console.WriteLine("\t{0,12}\t{1}", file.Length, target.FullName);
                    copied++;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Console.Error.WriteLine("ERROR : " + file.FullName + " : " + e.Message);
                    failed++;
                }
            }
            if (subfolders)
            {
                foreach (DirectoryInfo folder in source.GetDirectories())
                {
                    Copy(folder, Path.Combine(destFolder, folder.Name), true);
                }
            }
        }
    }
}
