// Stand-in for SharpDX.Toolkit (not served): image files of textures, the Direct3D view of a texture and
// the members the scan importers' mip step (ZENRITIX.CoreModules Services/Importers) calls.
// Save writes the texture's data as an image (8-bit BGRA/RGBA); nothing is drawn on a GPU.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SharpDX.Direct3D11;

namespace SharpDX.Toolkit.Graphics
{
    public enum ImageFileType
    {
        Dds,
        Png,
        Gif,
        Jpg,
        Bmp,
        Tiff,
        Wmp,
        Tktx,
    }

    public partial class Texture2DBase
    {
        private static readonly Dictionary<IntPtr, Texture2DBase> resources = new Dictionary<IntPtr, Texture2DBase>();

        public Texture2DDescription Description
        {
            get
            {
                return new Texture2DDescription
                {
                    Width = Width, Height = Height, MipLevels = 1, ArraySize = 1,
                    SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0)
                };
            }
        }

        /// <summary>Saves the texture data (4 bytes a texel, BGRA) as an image file.</summary>
        public void Save(Stream stream, ImageFileType fileType)
        {
            var pixels = new byte[Width * Height * 4];
            if (data != null)
            {
                var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    Marshal.Copy(handle.AddrOfPinnedObject(), pixels, 0,
                        Math.Min(pixels.Length, data.Length * Marshal.SizeOf(data.GetType().GetElementType())));
                }
                finally
                {
                    handle.Free();
                }
            }
            using (var bitmap = new System.Drawing.Bitmap(Math.Max(1, Width), Math.Max(1, Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                var bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
                Marshal.Copy(pixels, 0, bits.Scan0, Math.Min(pixels.Length, bits.Stride * bitmap.Height));
                bitmap.UnlockBits(bits);
                bitmap.Save(stream, fileType == ImageFileType.Jpg ? System.Drawing.Imaging.ImageFormat.Jpeg
                    : fileType == ImageFileType.Bmp ? System.Drawing.Imaging.ImageFormat.Bmp
                    : System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public void Save(string fileName, ImageFileType fileType)
        {
            using (var stream = File.Create(fileName))
                Save(stream, fileType);
        }

        /// <summary>The Direct3D texture behind this one: a handle that RenderTarget2D.New turns back into it.</summary>
        public static explicit operator Resource(Texture2DBase from)
        {
            lock (resources)
            {
                var handle = new IntPtr(resources.Count + 1);
                resources[handle] = from;
                return new SharpDX.Direct3D11.Texture2D(handle);
            }
        }

        internal void CopyDataFrom(Texture2DBase source)
        {
            data = source.data == null ? null : (Array)source.data.Clone();
        }

        internal static Texture2DBase FromResource(Resource resource)
        {
            lock (resources)
                return resources[resource.NativePointer];
        }
    }

    public partial class Texture2D
    {
        /// <summary>An image file as a B8G8R8A8 texture holding its pixels.</summary>
        public static Texture2D Load(GraphicsDevice device, string fileName)
        {
            using (var bitmap = new System.Drawing.Bitmap(fileName))
            {
                var bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                var pixels = new byte[bitmap.Width * bitmap.Height * 4];
                for (int row = 0; row < bitmap.Height; row++)
                    Marshal.Copy(bits.Scan0 + row * bits.Stride, pixels, row * bitmap.Width * 4, bitmap.Width * 4);
                bitmap.UnlockBits(bits);
                return New(device, bitmap.Width, bitmap.Height, PixelFormat.B8G8R8A8.UNorm, pixels);
            }
        }
    }

    public partial class RenderTarget2D
    {
        /// <summary>A render target holding a copy of an existing texture.</summary>
        public static RenderTarget2D New(GraphicsDevice device, SharpDX.Direct3D11.Texture2D texture)
        {
            var source = FromResource(texture);
            var target = New(device, source.Width, source.Height, PixelFormat.B8G8R8A8.UNorm);
            target.CopyDataFrom(source);
            return target;
        }
    }

    public partial class EffectParameter
    {
        public void SetResource<T>(T resource) where T : class
        {
            SetResource((object)resource);
        }
    }

    public partial class SamplerStateCollection
    {
        public SamplerState AnisotropicClamp { get; } = new SamplerState();
    }

    public partial class GraphicsDevice
    {
        public void Present() { }
    }
}
