using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace MilaBex
{
    /// <summary>
    /// Writes a GDI+ metafile to disk as an enhanced metafile (.emf) through gdi32.
    /// </summary>
    public static class ClipboardMetafileHelper
    {
        [DllImport("gdi32.dll")]
        private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string fileName);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);

        public static bool SaveEnhMetafileToFile(Metafile metafile, string fileName)
        {
            var handle = metafile.GetHenhmetafile();
            var copy = CopyEnhMetaFile(handle, fileName);
            var written = copy != IntPtr.Zero;
            if (written)
                DeleteEnhMetaFile(copy);
            DeleteEnhMetaFile(handle);
            return written;
        }
    }
}
