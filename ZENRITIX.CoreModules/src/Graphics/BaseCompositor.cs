/*
 * Holds the GPU resources that every compositor shares: a one-unit textured quad in immutable
 * vertex and index buffers, its input layout, an orthographic camera sized to the output, and a
 * process-wide texture loader. The constructor stores the device and content manager, creates the
 * loader only if no earlier instance did, builds the quad, then calls Resize. Resize rebuilds the
 * camera and passes the new size to derived classes through SetSize. Derived classes supply Begin
 * and End.
 */
using System;
using SharpDX.Toolkit.Graphics;
using SharpDX;
using Milabex.Graphics.Cameras;
using System.Windows;
using SharpDX.Toolkit.Content;

namespace ZENRITIX.CoreModules.Graphics
{
    public abstract class BaseCompositor : IDisposable
    {
        // Shared Resources
        public static TextureLoader TextureLoader { get; private set; }

        protected GraphicsDevice GraphicsDevice { get; private set; }
        protected ContentManager ContentManager { get; private set; }
        protected Buffer<VertexPositionTexture> VertexBuffer { get; private set; }
        protected Buffer<short> IndexBuffer { get; private set; }
        protected VertexInputLayout InputLayout { get; private set; }
        public OrthographicCamera Camera { get; private set; }
        public double DisplayZoom { get; set; } = 1.0;
        public System.Windows.Point DisplayCenter { get; set; } = new System.Windows.Point(0, 0);
        public System.Windows.Size DisplaySize { get; set; } = new System.Windows.Size(1, 1);

        public int Width { get; private set; }
        public int Height { get; private set; }

        public bool Async { get; private set; }

        public BaseCompositor(GraphicsDevice graphicsDevice, ContentManager contentManager, int width, int height, bool async)
        {            
            GraphicsDevice = graphicsDevice;
            ContentManager = contentManager;
            Async = async;

            if (TextureLoader == null)
                CreateTextureLoader(async);

            CreateBuffers();
            // Resize calls the virtual SetSize, so a derived override runs here, before the
            // derived constructor's own body has run.
            Resize(width, height);
        }

        public int LoadQueueCount => TextureLoader.LoadQueueCount;

        ~BaseCompositor()
        {            
            Dispose(false);
        }

        private void CreateTextureLoader(bool async)
        {            
            TextureLoader = new TextureLoader(GraphicsDevice, ContentManager, async);
        }

        private void CreateBuffers()
        {
            // Half-extents: the quad spans -0.5..0.5 on X and Y around the origin, and texture V
            // runs from 0 at the top edge to 1 at the bottom.
            const float x = 0.5f;
            const float y = 0.5f;

            VertexBuffer = SharpDX.Toolkit.Graphics.Buffer.Vertex.New(
                GraphicsDevice,
                new[]
                {
                    new VertexPositionTexture(new Vector3(-x,y, 0f), new Vector2(0, 0)),
                    new VertexPositionTexture(new Vector3(x,y, 0f), new Vector2(1, 0)),
                    new VertexPositionTexture(new Vector3(-x,-y, 0f), new Vector2(0, 1)),
                    new VertexPositionTexture(new Vector3(x,-y, 0f), new Vector2(1, 1))                    
                },
                                                                                 SharpDX.Direct3D11.ResourceUsage.Immutable);

            // Two triangles, 0-1-2 (top-left, top-right, bottom-left) and 2-1-3 (bottom-left,
            // top-right, bottom-right), cover the quad with four vertices.
            IndexBuffer = SharpDX.Toolkit.Graphics.Buffer.Index.New<short>(GraphicsDevice,
                new short[] { 0, 1, 2, 2, 1, 3 },
                SharpDX.Direct3D11.ResourceUsage.Immutable);

            InputLayout = VertexInputLayout.FromBuffer(0, VertexBuffer);
        }

        public void Resize(int width, int height)
        {
            // Sizes below 1 are clamped, so Width and Height are always at least 1.
            if (width < 1)
                width = 1;
            if (height < 1)
                height = 1;

            Width = width;
            Height = height;

            // Each call replaces the camera, so code holding the previous Camera instance keeps
            // the old size.
            Camera = new OrthographicCamera(Width, Height);            

            // Notify derived classes of size change
            SetSize(width, height);
        }

        protected virtual void SetSize(int width, int height) { }

        /// <summary>
        /// Dereferences the shared loader, so at least one compositor must have been constructed
        /// first.
        /// </summary>
        public static int UpdateTextureLoader()
        {
            return TextureLoader.ProcessCompletedQueue();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the buffers; the finalizer passes false and frees
            // nothing.
            if (disposing)
            {
                VertexBuffer?.Dispose();
                IndexBuffer?.Dispose();
                GC.SuppressFinalize(this);
            }
        }        

        public abstract void Begin();

        public abstract void End();        
    }
}
