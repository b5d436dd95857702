/*
 * Convolves a stored array with a kernel on the CPU and runs a two-pass Gaussian blur through a
 * GPU effect. On the CPU path the source is found by key or by position, its width is split into
 * equal bands, and only bands whose bit is set in WorkOnBatches are processed. Each output cell is
 * the kernel-weighted sum of its neighbours within the band, with the edges mirrored, then divided
 * by Divisor, shifted by Offset and clamped to the limits. The result is added under Name, and
 * with Consuming set the source is removed. The GPU path blurs along x and then along y, and adds
 * the second render target under Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    internal class ConvolveFilter : IFilter, IGpuFilter
    {
        /// <summary>
        /// When true, the source entry is removed once the result exists.
        /// </summary>
        private bool Consuming;

        /// <summary>
        /// Either the sum of all kernel entries (Normalize) or the value passed in. If the kernel
        /// sums to zero, sums become infinite and are clamped to a limit, or NaN, which no
        /// comparison with the limits changes.
        /// </summary>
        private double Divisor;

        private double HighLimit;

        private int Index;

        private double LowLimit;

        /// <summary>
        /// The first dimension runs along the data's first dimension (dy) and the second across the
        /// band (dx). Both sizes are odd so the kernel has a centre cell.
        /// </summary>
        private double[,] Matrix;

        private string Name;

        private double Offset;

        /// <summary>
        /// When null, the source is found by position through Index.
        /// </summary>
        private string Source;

        /// <summary>
        /// A bit mask of bands: bit b set means band b is convolved, and bands left out stay zero
        /// in the output.
        /// </summary>
        private int WorkOnBatches;

        /// <summary>
        /// Looks the source up by key; the integer constructor below differs only in looking it up
        /// by position.
        /// </summary>
        public ConvolveFilter(string Source, string Name, bool Consuming, int WorkOnBatches, double[,] Matrix, double LowLimit, double HighLimit, double Offset, double Divisor, bool Normalize)
        {
            this.Source = Source;
            this.Name = Name;
            this.Consuming = Consuming;
            this.WorkOnBatches = WorkOnBatches;
            this.Matrix = Matrix;
            this.LowLimit = LowLimit;
            this.HighLimit = HighLimit;
            this.Offset = Offset;
            // For example, a 3 by 5 kernel passes and gives halfHeight 1 and halfWidth 2, while a
            // 4 by 3 kernel throws.
            if ((Matrix.GetLength(0) % 2 == 0) || (Matrix.GetLength(1) % 2 == 0))
            {
                throw new Exception("convole matrix not odd sized");
            }
            // With Normalize the Divisor argument is not used: for the row kernel 1, 2, 1 the
            // divisor is 4, so a flat input keeps its level.
            if (Normalize)
            {
                           this.Divisor = 0;
                double value;
                double[,] values = Matrix;
                int upperBound = values.GetUpperBound(0);
                int y = values.GetUpperBound(1);
                for (int i = values.GetLowerBound(0); i <= upperBound; i++)
                {
                    for (int j = values.GetLowerBound(1); j <= y; j++)
                    {
                        value = values[i, j];
                        this.Divisor += value;
                    }
                }
            }
            else
            {
                this.Divisor = Divisor;
            }
        }
        
        public ConvolveFilter(int Index, string Name, bool Consuming, int WorkOnBatches, double[,] Matrix, double LowLimit, double HighLimit, double Offset, double Divisor, bool Normalize)
        {
            this.Index = Index;
            this.Name = Name;
            this.Consuming = Consuming;
            this.WorkOnBatches = WorkOnBatches;
            this.Matrix = Matrix;
            this.LowLimit = LowLimit;
            this.HighLimit = HighLimit;
            this.Offset = Offset;
            if ((Matrix.GetLength(0) % 2 == 0) || (Matrix.GetLength(1) % 2 == 0))
            {
                throw new Exception("convole matrix not odd sized");
            }
            if (Normalize)
            {
                this.Divisor = 0;
                double value;
                double[,] values = Matrix;
                int upperBound = values.GetUpperBound(0);
                int y = values.GetUpperBound(1);
                for (int i = values.GetLowerBound(0); i <= upperBound; i++)
                {
                    for (int j = values.GetLowerBound(1); j <= y; j++)
                    {
                        value = values[i, j];
                        this.Divisor += value;
                    }
                }
            }
            else
            {
                this.Divisor = Divisor;
            }
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            int row;
            int col;
            double[,] sourceData = ((this.Source == null) ? previousData.ElementAt(StoredDataIndexer.GetIndex(this.Index, ref previousData)).Value : previousData[this.Source]);
            double[,] newData = new double[sourceData.GetLength(0), sourceData.GetLength(1)];
            int batchOffset;
            int dx;
            int dy;
            int x;
            int y;
            int halfWidth = (this.Matrix.GetLength(1) - 1) / 2;
            int halfHeight = (this.Matrix.GetLength(0) - 1) / 2;
            // Integer division: a width of 258 with 4 bands gives bands 64 wide, and columns 256
            // and 257 are never written, so they stay zero.
            int batchWidth = newData.GetLength(1) / batches;
            int rowCount = sourceData.GetLength(0);
            double sum;
            for (int batch = 0; batch < batches; batch++)
            {
                // Example: WorkOnBatches 5 (binary 101) processes bands 0 and 2 and skips 1 and 3.
                if ((this.WorkOnBatches >> batch & 1) != 0)
                {
                    // Here col walks the array's first dimension and row walks the columns within
                    // the band.
                    for (col = 0; col < rowCount; col++)
                    {
                        
                        batchOffset = batch * batchWidth;
                        for (row = 0; row < batchWidth; row++)
                        {
                            sum = 0.0;
                            for (dx = -halfWidth; dx <= halfWidth; dx++)
                            {
                                x = row + dx;
                                if (x < 0)
                                {
                                    // Reflection without repeating the edge sample: x equal to -1
                                    // becomes 1, and x equal to the width becomes the width minus
                                    // 2. A kernel half-size that is at least the band size still
                                    // runs out of range.
                                    x = -x;
                                }
                                else if (x >= batchWidth)
                                {
                                    // x is mirrored within the band, not the whole array, so a
                                    // kernel never reads a neighbouring band.
                                    x = ((batchWidth << 1) - x) - 2;
                                }
                                for (dy = -halfHeight; dy <= halfHeight; dy++)
                                {
                                    y = col + dy;
                                    if (y < 0)
                                    {
                                        y = -y;
                                    }
                                    else if (y >= rowCount)
                                    {
                                        // The same mirroring is applied against rowCount along the
                                        // first dimension.
                                        y = ((rowCount << 1) - y) - 2;
                                    }
                                    // Adding batchOffset only after mirroring keeps every sample
                                    // inside the current band.
                                    sum += this.Matrix[dy + halfHeight, dx + halfWidth] * sourceData[y, x + batchOffset];
                                }
                            }
                            // Order matters: divide first, then add Offset, then clamp, so the
                            // limits apply to the final value.
                            sum /= this.Divisor;
                            sum += this.Offset;
                            if (sum > this.HighLimit)
                            {
                                sum = this.HighLimit;
                            }
                            else if (sum < this.LowLimit)
                            {
                                sum = this.LowLimit;
                            }
                            newData[col, row + batchOffset] = sum;
                        }
                    }
                }
            }
            // Removal goes by name when the source was found by name, and by Index otherwise.
            if (this.Consuming)
            {
                previousData.Remove((this.Source == null) ? StoredDataIndexer.GetKey(this.Index, ref previousData) : this.Source);
            }
            // Removing first lets Name equal the consumed source key; otherwise Add throws on an
            // existing Name.
            previousData.Add(this.Name, newData);


        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }
        /// <summary>
        /// The GPU path takes its weights from g1d, not from Matrix, and does not use Divisor,
        /// Offset or the limits.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            var source = (this.Source == null) ? StoredDataIndexer.GetValue(this.Index, ref previousDataGpu) : previousDataGpu[Source];
            // The target matches the source size and holds four floats per texel.
            RenderTarget2D renderTarget = new RenderTarget2D(FilterSandbox.GraphicsDevice,
                source.Width,
                source.Height, false,
                SurfaceFormat.Vector4, DepthFormat.None);

            FilterSandbox.GraphicsDevice.SetRenderTarget(renderTarget);
            var convolveEffect = FilterSandbox.ContentMgr.Load<Effect>("MulAdd");
            var vertexBuffer = new VertexBuffer(FilterSandbox.GraphicsDevice, typeof(VertexPositionTexture), 6, BufferUsage.WriteOnly);

            var vertices = new List<VertexPositionTexture>();
            // Two triangles cover the whole clip space from -1 to 1, with texture v running from 0
            // at the top to 1 at the bottom.
            vertices.AddRange(new VertexPositionTexture[] 
                {
                                new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 0)),
                                new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0)),
                                new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                                new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                                new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0)),
                                new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 1)) });
            vertexBuffer.SetData(vertices.ToArray());

            // Only entries 0 to 4 are filled, for x from -2 to 2; the other three stay zero. With
            // this sigma the centre weight is about 0.66, each neighbour a quarter of that (about
            // 0.17), and the outer pair about 0.003.
            float[] mask = new float[8];
            for (int x = -2; x <= 2; x++)
            {
                mask[x + 2] = (float)g1d(x, 0.60059);
            }

            // The five weights sum to about 1.0, so amp, their reciprocal, is close to 1.
            float amp = 1.0f/mask.Sum();
            Vector2 textureSize = new Vector2(1.0f / source.Width, 1.0f / source.Height);
            convolveEffect.Parameters["SourceTexture"].SetValue((Texture)source);
            convolveEffect.Parameters["texelSize"].SetValue(textureSize);
            convolveEffect.Parameters["scanSize"].SetValue(FilterSandbox.DataSize);
            // For example, a DataSize.Y of 5000 gives 3 stripes.
            float stripes = (float)Math.Ceiling(FilterSandbox.DataSize.Y / 2048f);
            convolveEffect.Parameters["stripes"].SetValue(stripes);
            convolveEffect.Parameters["mask"].SetValue(mask);
            convolveEffect.Parameters["amp"].SetValue(amp);
            // The offset of -2 along x matches mask index 0 standing for x equal to -2 in this
            // first, horizontal pass.
            convolveEffect.Parameters["offset"].SetValue(new Vector2(-2.0f, 0.0f));
            convolveEffect.Parameters["direction"].SetValue(new Vector2(1.0f, 0.0f));
            FilterSandbox.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            FilterSandbox.GraphicsDevice.BlendState = BlendState.Opaque;
            FilterSandbox.GraphicsDevice.SetVertexBuffer(vertexBuffer);
            var pass1 = convolveEffect.Techniques[0].Passes[0];
            pass1.Apply();
            FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            // The second pass reuses the same mask along y.
            convolveEffect.Parameters["offset"].SetValue(new Vector2(0.0f, -2.0f));
            convolveEffect.Parameters["direction"].SetValue(new Vector2(0.0f, 1.0f));
            // A second target is needed because pass 2 samples the first target as its source
            // texture.
            RenderTarget2D renderTarget2 = new RenderTarget2D(FilterSandbox.GraphicsDevice,
                source.Width,
                source.Height, false,
                SurfaceFormat.Vector4, DepthFormat.None);
            FilterSandbox.GraphicsDevice.SetRenderTarget(renderTarget2);
            convolveEffect.Parameters["SourceTexture"].SetValue((Texture)renderTarget);
            var pass2 = convolveEffect.Techniques[0].Passes[0];
            pass2.Apply();
            FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);

            float[] data = new float[4 * source.Width * source.Height];
            source.GetData<float>(data);
            // Unbinding renderTarget2 lets it be read back and later sampled as a texture.
            FilterSandbox.GraphicsDevice.SetRenderTarget(null);
            float[] data1 = new float[4 * source.Width * source.Height];
            renderTarget2.GetData<float>(data1);
            // The dictionary takes over renderTarget2, and only the intermediate target is
            // disposed.
            previousDataGpu.Add(Name, renderTarget2);
            FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
            vertexBuffer.Dispose();
            renderTarget.Dispose();
        }

        private double g1d(double x,double sigma)
            {
               // This is the normal density: at x equal to 0 it gives 1 / (sigma * sqrt(2 pi)).
               return (1.0 / (sigma * Math.Sqrt(2.0 * Math.PI)))*Math.Exp(-((x * x) / (2.0d * sigma * sigma)));
            }

        private double g2d(double x, double y,double sigma)
        {
            return g1d(x,sigma)*g1d(y,sigma);
        }
    }
}
