/*
 * Builds a new data set whose every value is twice the absolute value of a named input set, on the
 * processor or on the graphics card. Both paths read the input from a shared dictionary keyed by
 * name and add the result under this filter's own name. On the processor path the input can also
 * be removed afterwards. The GPU path renders one full-screen quad through the "AbsFilter" effect
 * into a new float render target of the same size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    internal class AbsFilter : IFilter, IGpuFilter
    {
        /// <summary>
        /// When true, the processor path removes the input entry after adding its result.
        /// </summary>
        private readonly bool Consuming;
        private readonly string Index;
        private readonly string Name;
        /// <summary>
        /// Working arrays that exist only during the processor ApplyFilter call; they are cleared
        /// at its end.
        /// </summary>
        private double[,] data;
        private double[,] source;

        public AbsFilter(string Index, string Name, bool Consuming)
        {
            this.Index = Index;
            this.Consuming = Consuming;
            this.Name = Name;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            source = previousData[Index];
            // The input is cloned, so the input array itself stays unchanged even when its entry
            // is removed later.
            data = (double[,]) source.Clone();

            for (var i = 0; i < source.GetLength(0); i++)
            {
                for (var j = 0; j < source.GetLength(1); j++)
                {
                    // Each cell becomes 2*|x|, for example -1.5 gives 3.0 and 0.25 gives 0.5.
                    data[i, j] = 2*Math.Abs(source[i, j]);
                }
            }

            if (Consuming)
            {
                previousData.Remove(Index);
            }

            // Dictionary.Add throws if Name is already a key, so every filter in a chain needs a
            // distinct output name.
            previousData.Add(Name, data);

            source = null;
            data = null;
            GC.Collect();
        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            var originalSource = previousDataGpu[Index];
            // The output is a single-channel float target with the input's width and height, so
            // each input texel maps to one output texel.
            var renderTarget = new RenderTarget2D(FilterSandbox.GraphicsDevice, originalSource.Width,
                originalSource.Height, false, SurfaceFormat.Single, DepthFormat.None);

            FilterSandbox.GraphicsDevice.SetRenderTarget(renderTarget);

            var effect = FilterSandbox.ContentMgr.Load<Effect>("AbsFilter");
            var vertexBuffer = new VertexBuffer(FilterSandbox.GraphicsDevice, typeof (VertexPositionTexture), 6,
                BufferUsage.WriteOnly);
            var vertexData = new List<VertexPositionTexture>();

            // Two triangles cover clip space from -1 to 1, with texture coordinates running from
            // (0,0) at the top left to (1,1) at the bottom right, so the whole source is sampled
            // once.
            vertexData.AddRange(new[]
            {
                new VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(-1, 1, 0), new Microsoft.Xna.Framework.Vector2(0, 0)),
                new VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(1, 1, 0), new Microsoft.Xna.Framework.Vector2(1, 0)),
                new VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(-1, -1, 0), new Microsoft.Xna.Framework.Vector2(0, 1)),
                new VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(-1, -1, 0), new Microsoft.Xna.Framework.Vector2(0, 1)),
                new VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(1, 1, 0), new Microsoft.Xna.Framework.Vector2(1, 0)),
                new VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(1, -1, 0), new Microsoft.Xna.Framework.Vector2(1, 1))
            });
            vertexBuffer.SetData(vertexData.ToArray());

            var texelSize = new Microsoft.Xna.Framework.Vector2(
                1f/originalSource.Width,
                1f/originalSource.Height
                );

            effect.Parameters["SourceTexture"].SetValue(originalSource);
            // The factor 2 passed to the shader matches the factor used on the processor path.
            effect.Parameters["mult"].SetValue(2f);
            effect.Parameters["texelSize"].SetValue(texelSize);

            // Culling is off so the winding order of the quad does not matter, and opaque blending
            // overwrites the target instead of mixing with it.
            FilterSandbox.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            FilterSandbox.GraphicsDevice.BlendState = BlendState.Opaque;
            FilterSandbox.GraphicsDevice.SetVertexBuffer(vertexBuffer);
            foreach (var pass in effect.Techniques[0].Passes)
            {
                pass.Apply();
                FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            }
            FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
            vertexBuffer.Dispose();

            {
                var output = new float[4*originalSource.Width*originalSource.Height];
                originalSource.GetData(output);
                // The render target has to be unbound before it can be read back or used as an
                // input texture by later filters.
                FilterSandbox.GraphicsDevice.SetRenderTarget(null);
                originalSource = renderTarget;
                {
                    var outputA = new float[originalSource.Width*originalSource.Height];
                    originalSource.GetData(outputA);
                    // The GPU path adds the rendered target under Name and never removes the input
                    // entry.
                    previousDataGpu.Add(Name, originalSource);
                }
            }
        }
    }
}
