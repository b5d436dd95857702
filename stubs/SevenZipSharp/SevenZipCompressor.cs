// Stand-in for SevenZipSharp (SevenZip namespace), which is not served: only the members Floormap3D calls.
// It writes real zip archives with System.IO.Compression (Deflate) and raises the same progress events.
using System;
using System.IO;
using System.IO.Compression;

namespace SevenZip
{
    public enum OutArchiveFormat { SevenZip, Zip, GZip, BZip2, Tar, XZ }

    public enum CompressionMethod { Default, Copy, Deflate, Deflate64, BZip2, Lzma, Lzma2, Ppmd }

    public enum CompressionLevel { None, Fast, Low, Normal, High, Ultra }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(byte percentDone, byte percentDelta)
        {
            PercentDone = percentDone;
            PercentDelta = percentDelta;
        }

        public byte PercentDone { get; private set; }

        public byte PercentDelta { get; private set; }
    }

    public class FileNameEventArgs : EventArgs
    {
        public FileNameEventArgs(string fileName, byte percentDone)
        {
            FileName = fileName;
            PercentDone = percentDone;
        }

        public string FileName { get; private set; }

        public byte PercentDone { get; private set; }

        public bool Cancel { get; set; }
    }

    public class SevenZipCompressor
    {
        public OutArchiveFormat ArchiveFormat { get; set; } = OutArchiveFormat.Zip;

        public CompressionMethod CompressionMethod { get; set; } = CompressionMethod.Deflate;

        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Normal;

        /// <summary>
        /// True keeps the compressed folder's own name as the root of every entry.
        /// </summary>
        public bool PreserveDirectoryRoot { get; set; }

        public event EventHandler<FileNameEventArgs> FileCompressionStarted;

        public event EventHandler<ProgressEventArgs> Compressing;

        public event EventHandler<EventArgs> CompressionFinished;

        /// <summary>
        /// Zips every file under directory into archiveStream; the stream is left open.
        /// </summary>
        public void CompressDirectory(string directory, Stream archiveStream)
        {
            if (ArchiveFormat != OutArchiveFormat.Zip)
                throw new NotSupportedException("Only zip archives are written.");

            string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar);
            string baseDir = PreserveDirectoryRoot ? Path.GetDirectoryName(root) : root;
            string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
            var level = CompressionLevel == CompressionLevel.None ? System.IO.Compression.CompressionLevel.NoCompression
                : CompressionLevel == CompressionLevel.Fast || CompressionLevel == CompressionLevel.Low ? System.IO.Compression.CompressionLevel.Fastest
                : System.IO.Compression.CompressionLevel.Optimal;

            using (var zip = new ZipArchive(archiveStream, ZipArchiveMode.Create, true))
            {
                byte last = 0;
                for (int i = 0; i < files.Length; i++)
                {
                    byte percent = (byte)(100 * i / files.Length);
                    var started = new FileNameEventArgs(files[i], percent);
                    FileCompressionStarted?.Invoke(this, started);
                    if (started.Cancel) break;

                    string name = files[i].Substring(baseDir.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
                    ZipArchiveEntry entry = zip.CreateEntry(name, level);
                    using (Stream target = entry.Open())
                    using (FileStream source = File.OpenRead(files[i]))
                    {
                        source.CopyTo(target);
                    }

                    byte done = (byte)(100 * (i + 1) / files.Length);
                    Compressing?.Invoke(this, new ProgressEventArgs(done, (byte)(done - last)));
                    last = done;
                }
            }

            CompressionFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
