/*
 * Multiplies stored datasets in one of three modes chosen by the constructor: two datasets element
 * by element, one dataset by a scalar into a new array, or selected batches of one dataset scaled
 * in place. ApplyFilter checks batch mode first, then Scalar, and otherwise uses both names. The
 * GPU path draws a full-screen quad through the MultiplyFilter effect into a new render target and
 * stores that target under Name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing {
    /// <summary>
    /// Will element wise multiply two batches togehter.
    /// </summary>
    [Serializable]
    internal class MultiplyFilter : IFilter, IGpuFilter {
        private bool Consuming;
        private string Name;
        private bool Scalar;

        private double Value;
        private int WorkOnValues;

        private double[,] data;

        private int m1;
        private string m1Name;

        private int m2;
        private string m2Name;
        private bool _DoBatches;
        private int _workOnBatches;

        /// <summary>
        /// Two-dataset mode: Scalar and batch mode are both off, so ApplyFilter multiplies m1Name
        /// by m2Name.
        /// </summary>
        public MultiplyFilter(string m1Name, string m2Name, string Name, bool Consuming, int WorkOnValues) {
            m1 = 0;
            m2 = 0;
            this.m1Name = m1Name;
            this.m2Name = m2Name;
            this.Name = Name;
            this.Scalar = false;

            this.Consuming = Consuming;

            this.WorkOnValues = WorkOnValues;
            this._DoBatches = false;
        }

        /// <summary>
        /// Scalar mode: every element of m1Name is multiplied by Value into a new array.
        /// </summary>
        public MultiplyFilter(string m1Name, string Name, bool Consuming, int WorkOnValues, double Value) {
            m1 = 0;
            this.m1Name = m1Name;
            this.Name = Name;
            this.Scalar = true;
            this.Value = Value;

            this.Consuming = Consuming;

            this.WorkOnValues = WorkOnValues;
            this._DoBatches = false;
        }

        /// <summary>
        /// Batch mode: Consuming stays false and m2Name is never set, so only m1Name is read.
        /// </summary>
        public MultiplyFilter(string m1Name, string Name, int WorkOnValues, double Value) {
            m1 = 0;
            m2 = 0;
            this.m1Name = m1Name;
            this.Value = Value;
            this.Name = Name;
            this.Scalar = false;

            this.WorkOnValues = WorkOnValues;
            this._DoBatches = true;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches) {

            if (_DoBatches) {
                // result is the same array as m1Name, not a copy, so the scaling changes the
                // source as well and both keys end up naming one array.
                double[,] result = previousData[m1Name];
                int batch_width = previousData[m1Name].GetLength(1) / batches;

                for (int i = 0; i < batches; i++) {
                    // Bit i of WorkOnValues selects batch i, and within that batch only columns
                    // offset to offset + 63 are scaled. For example, batch 1 of 128-wide batches
                    // covers columns 128 to 191.
                    if (((WorkOnValues >> i) & 1) != 0) {
                        int offset = i * batch_width;
                        for (int k = 0; k < 64; k++) {
                            for (int j = 0; j < previousData[m1Name].GetLength(0); j++) {
                                result[j, offset + k] = result[j, offset + k] * Value;
                            }
                        }
                    }
                }

                previousData.Add(Name, result);

                return;
            }

            if (Scalar) {
                double[,] source = previousData[m1Name];

                data = new double[source.GetLength(0), source.GetLength(1)];

                for (int i = 0; i < data.GetLength(0); i++) {
                    for (int j = 0; j < data.GetLength(1); j++) {
                        data[i, j] = source[i, j] * Value;
                    }
                }

                if (Consuming) {
                    previousData.Remove(m1Name);
                }

                previousData.Add(Name, data);
                return;
            }

            double[,] source1 = previousData[m1Name];
            double[,] source2 = previousData[m2Name];

            // The output takes its row count from the first source and its column count from the
            // second, and both sources are indexed over that whole range, so each must be at least
            // that size.
            data = new double[source1.GetLength(0), source2.GetLength(1)];

            for (int i = 0; i < data.GetLength(0); i++) {
                for (int j = 0; j < data.GetLength(1); j++) {
                    data[i, j] = source1[i, j] * source2[i, j];
                }
            }

            if (Consuming) {
                previousData.Remove(m1Name);
                // If both names are the same key, the second Remove does nothing.
                previousData.Remove(m2Name);
            }

            previousData.Add(Name, data);
        }

        public void GenerateStructure() {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth) {
        }

        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu) {
            Texture2D source = previousDataGpu[m1Name];

            // A Vector4 surface holds four floats per texel, which matches the 4 * Width * Height
            // arrays read below.
            RenderTarget2D Temp = new RenderTarget2D(FilterSandbox.GraphicsDevice, source.Width, source.Height, false, SurfaceFormat.Vector4, DepthFormat.None);

            FilterSandbox.GraphicsDevice.SetRenderTarget(Temp);

            Effect MultiplyFilter = FilterSandbox.ContentMgr.Load<Effect>("MultiplyFilter");

            VertexBuffer TriangleVertexBuffer;
            TriangleVertexBuffer = new VertexBuffer(FilterSandbox.GraphicsDevice, typeof(VertexPositionTexture), 6, BufferUsage.WriteOnly);
            List<VertexPositionTexture> Tvertices = new List<VertexPositionTexture>();
            // Two triangles cover clip space from -1 to 1, with texture coordinate (0,0) at top
            // left and (1,1) at bottom right, so every target pixel samples the matching source
            // texel.
            Tvertices.AddRange(new VertexPositionTexture[] {
                new VertexPositionTexture(new Vector3(-1.0f,   1.0f, 0.0f), new Vector2(0, 0)),
                new VertexPositionTexture(new Vector3( 1.0f,   1.0f, 0.0f), new Vector2(1, 0)),
                new VertexPositionTexture(new Vector3(-1.0f,  -1.0f, 0.0f), new Vector2(0, 1)),

                new VertexPositionTexture(new Vector3(-1.0f,  -1.0f, 0.0f), new Vector2(0, 1)),
                new VertexPositionTexture(new Vector3( 1.0f,   1.0f, 0.0f), new Vector2(1, 0)),
                new VertexPositionTexture(new Vector3( 1.0f,  -1.0f, 0.0f), new Vector2(1, 1)),
            });
            TriangleVertexBuffer.SetData(Tvertices.ToArray());

            Vector2 SourceTextureSize = new Vector2(1f / source.Width, 1f / source.Height);
            MultiplyFilter.Parameters["SourceTexture1"].SetValue(source);
            // In scalar mode the shader gets Value as mulValue. Otherwise mulValue is 0 and
            // SourceTexture2 is bound to m2Name, or in batch mode to a one-texel texture holding Value in
            // the components (one per 64-column batch) that WorkOnValues selects and 1 elsewhere.
            if (Scalar) {
                MultiplyFilter.Parameters["mulValue"].SetValue((float)Value);
            }
            else if (_DoBatches) {
                MultiplyFilter.Parameters["mulValue"].SetValue(0f);
                Func<int, float> factor = bit => ((WorkOnValues >> bit) & 1) != 0 ? (float)Value : 1f;
                Texture2D factors = new Texture2D(FilterSandbox.GraphicsDevice, 1, 1, false, SurfaceFormat.Vector4);
                factors.SetData(new[] { new Vector4(factor(0), factor(1), factor(2), factor(3)) });
                MultiplyFilter.Parameters["SourceTexture2"].SetValue(factors);
            }
            else {
                MultiplyFilter.Parameters["mulValue"].SetValue(0f);
                Texture2D source2 = previousDataGpu[m2Name];
                MultiplyFilter.Parameters["SourceTexture2"].SetValue(source2);
            }
            // texelSize is one pixel in texture coordinates, for example 1/256 for a 256-wide
            // source.
            MultiplyFilter.Parameters["texelSize"].SetValue(SourceTextureSize);

            FilterSandbox.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            FilterSandbox.GraphicsDevice.BlendState = BlendState.Opaque;
            FilterSandbox.GraphicsDevice.SetVertexBuffer(TriangleVertexBuffer);

            foreach (EffectPass pass in MultiplyFilter.Techniques[0].Passes) {
                pass.Apply();
                FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            }

            FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
            TriangleVertexBuffer.Dispose();

            float[] FloatData = new float[4 * source.Width * source.Height];

            source.GetData(FloatData);

            // Unbinding sends drawing back to the back buffer, after which the render target can
            // be read and used as a texture.
            FilterSandbox.GraphicsDevice.SetRenderTarget(null);
            source = Temp;
            float[] FloatData2 = new float[4 * source.Width * source.Height];
            source.GetData(FloatData2);

            previousDataGpu.Add(Name, source);
        }
    }
}
