/*
 * Process-wide format version, set to V1 once, which serializable types copy as their default.
 */
using System;

namespace MilaBex.FileFormats.FMTank
{
    public static class FileFormat
    {
        public static FileFormatVersion Version;
        static FileFormat()
        {
            Version = FileFormatVersion.V1;
        }
    }
}
