/*
 * Stores 2D float data in a GZip-compressed format and reads it back. Each file holds a
 * length-prefixed magic string written by BinaryWriter, an Int32 width and an Int32 height, then
 * width × height values of 4 bytes each. The write overloads take either a float array or a
 * texture whose contents are read back as floats; the texture writes publish file progress events
 * as they go. The read methods verify the magic string, then load the payload into a new
 * single-channel float texture, into a TextureLoadJob, or into an RGBA byte texture, using the
 * device given to the constructor.
 */
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.Core.Events;
using Milabex.WPF.Services;
using NLog;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Graphics;
using System;
using System.IO;
using System.IO.Compression;

namespace ZENRITIX.CoreModules.Services.Importers
{
    public class ZipWriter
    {
        /// <summary>
        /// Written with BinaryWriter.Write(string), which prefixes the length, and checked with
        /// ReadString on every read; changing it makes existing files fail with IOException.
        /// </summary>
        public const string MAGIC = "ZIPSCAN1.0";

        /// <summary>
        /// Progress is published at every element index divisible by this value. For 1000 floats
        /// that is indexes 0, 256, 512 and 768, giving 0, 0.256, 0.512 and 0.768, followed by a
        /// final 1.
        /// </summary>
        private const int PROGRESS_STEP_SIZE = 256;

        /// <summary>
        /// Used only by the read methods to create textures; the write methods ignore it.
        /// </summary>
        private GraphicsDevice graphicsDevice;
        private Logger logger = LogManager.GetLogger("ZipWriter");

        public ZipWriter(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        /// <summary>
        /// Copies the floats into a byte array with one BlockCopy and writes them in a single call
        /// through a 16384-byte (2 &lt;&lt; 13) buffer, publishing no progress. Write(byte[]) adds
        /// no length prefix, so the layout matches what the read methods expect. Disposing the
        /// nested streams in order flushes the buffer and completes the GZip stream.
        /// </summary>
        public void Write(float[] textureData, int textureWidth, int textureHeight, string path)
        {
            using (FileStream fileStream = File.Create(path))
            {
                using (GZipStream compressionStream = new GZipStream(fileStream, CompressionLevel.Fastest))
                {
                    using (BufferedStream bufferedStream = new BufferedStream(compressionStream, 2 << 13))
                    {
                        using (BinaryWriter writer = new BinaryWriter(bufferedStream))
                        {
                            byte[] bytes = new byte[textureData.Length * 4];
                            System.Buffer.BlockCopy(textureData, 0, bytes, 0, bytes.Length);

                            writer.Write(MAGIC);
                            writer.Write(textureWidth);
                            writer.Write(textureHeight);
                            writer.Write(bytes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the same output as the Texture2D overload; C# picks this one when the
        /// argument's static type is Texture2DBase, as with render targets.
        /// </summary>
        public void Write(Texture2DBase texture, string path)
        {
            using (FileStream fileStream = File.Create(path))
            {
                using (GZipStream compressionStream = new GZipStream(fileStream, CompressionLevel.Fastest))
                {
                    using (BinaryWriter writer = new BinaryWriter(compressionStream))
                    {
                        float[] textureData = texture.GetData<float>();
                        writer.Write(MAGIC);
                        writer.Write(texture.Width);
                        writer.Write(texture.Height);

                        for (var i = 0; i < textureData.Length; i++)
                        {
                            writer.Write(textureData[i]);
                            if ((i % PROGRESS_STEP_SIZE) == 0)
                            {
                                double progress = ((double)i / (double)textureData.Length);
                                ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Publish(new FileProgressEventArgs(progress));
                            }
                        }
                        ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Publish(new FileProgressEventArgs(1));


                    }
                }
            }
        }

        public void Write(Texture2D texture, string path)
        {
            using (FileStream fileStream = File.Create(path))
            {
                using (GZipStream compressionStream = new GZipStream(fileStream, CompressionLevel.Fastest))
                {
                    using (BinaryWriter writer = new BinaryWriter(compressionStream))
                    {
                        // GetData<float> copies the whole texture back before anything is written,
                        // and each float is then written individually.
                        float[] textureData = texture.GetData<float>();
                        writer.Write(MAGIC);
                        writer.Write(texture.Width);
                        writer.Write(texture.Height);

                        for (var i = 0; i < textureData.Length; i++)
                        {
                            writer.Write(textureData[i]);
                            if ((i % PROGRESS_STEP_SIZE) == 0)
                            {
                                double progress = ((double)i / (double)textureData.Length);
                                ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Publish(new FileProgressEventArgs(progress));
                            }
                        }
                        ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Publish(new FileProgressEventArgs(1));


                    }
                }
            }
        }

        /// <summary>
        /// Returns a new texture that the caller must dispose. A missing path does not throw; it
        /// yields a 2 × 2 single-channel float texture with no data set. The payload read is width
        /// × height × 4 bytes, for example 524288 for 512 × 256, and ReadBytes returns fewer bytes
        /// if the stream ends early.
        /// </summary>
        public Texture2D Read(string path)
        {
            if (File.Exists(path))
            {
                using (FileStream fileStream = File.OpenRead(path))
                {
                    using (GZipStream compressionStream = new GZipStream(fileStream, CompressionMode.Decompress))
                    {
                        using (BinaryReader reader = new BinaryReader(compressionStream))
                        {
                            if (reader.ReadString() != MAGIC)
                            {
                                throw new IOException("Invalid file format");
                            }
                            int textureWidth = reader.ReadInt32();
                            int textureHeight = reader.ReadInt32();
                            int length = textureWidth * textureHeight * 4;
                            byte[] data = reader.ReadBytes(length);

                            Texture2D resultTexture = Texture2D.New(graphicsDevice, textureWidth, textureHeight, PixelFormat.R32.Float, TextureFlags.ShaderResource, 1, SharpDX.Direct3D11.ResourceUsage.Default);
                            resultTexture.SetData(data);
                            return resultTexture;
                        }
                    }
                }
            }
            return SharpDX.Toolkit.Graphics.Texture2D.New(graphicsDevice, 2, 2, SharpDX.Toolkit.Graphics.PixelFormat.R32.Float);
        }


        /// <summary>
        /// Performs the same header check as Read but leaves texture creation to the caller by
        /// storing the raw bytes and dimensions on the job. Unlike Read, a missing file throws from
        /// File.OpenRead.
        /// </summary>
        public void ReadData(ZENRITIX.CoreModules.Graphics.TextureLoadJob job)
        {
            using (FileStream fileStream = File.OpenRead(job.Path))
            {
                using (GZipStream compressionStream = new GZipStream(fileStream, CompressionMode.Decompress))
                {
                    using (BinaryReader reader = new BinaryReader(compressionStream))
                    {
                        if (reader.ReadString() != MAGIC)
                        {
                            throw new IOException("Invalid file format");
                        }
                        int textureWidth = reader.ReadInt32();
                        int textureHeight = reader.ReadInt32();
                        int length = textureWidth * textureHeight * 4;
                        byte[] data = reader.ReadBytes(length);

                        job.TextureData = (data);
                        job.DataWidth = textureWidth;
                        job.DataHeight = textureHeight;
                    }
                }
            }
        }


        /// <summary>
        /// Reads the same byte count but treats it as 8-bit RGBA, one 4-byte pixel per stored value
        /// slot, instead of one 32-bit float channel. There is no existence check, so a missing
        /// file throws.
        /// </summary>
        public Texture2D ReadImage(string path)
        {
            using (FileStream fileStream = File.OpenRead(path))
            {
                using (GZipStream compressionStream = new GZipStream(fileStream, CompressionMode.Decompress))
                {
                    using (BinaryReader reader = new BinaryReader(compressionStream))
                    {
                        if (reader.ReadString() != MAGIC)
                        {
                            throw new IOException("Invalid file format");
                        }
                        int textureWidth = reader.ReadInt32();
                        int textureHeight = reader.ReadInt32();
                        int length = textureWidth * textureHeight * 4;
                        byte[] data = reader.ReadBytes(length);

                        Texture2D resultTexture = Texture2D.New(graphicsDevice, textureWidth, textureHeight, PixelFormat.R8G8B8A8.UNorm, TextureFlags.ShaderResource, 1, SharpDX.Direct3D11.ResourceUsage.Default);
                        resultTexture.SetData(data);
                        return resultTexture;
                    }
                }
            }
        }
    }
}
