/*
 * Scales signal data by a 64-point gain curve in one of two ways. On the CPU it multiplies each
 * 64-column stripe of a named 2D array held in a dictionary. On the GPU it draws a full-screen
 * quad through the CurveFit effect into a new render target. Both paths call CurveCalc with the
 * stored _a, _thickness and curve type. SetThickness replaces the type chosen at construction and
 * sets _a, which is 0 until then, so calling it first decides which curve either ApplyFilter uses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Float32 = System.Single;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MilaBex.SignalProcessing
{
    public class CurveFitFilter : IFilter, INeedsThickness, IGpuFilter
    {
        string _originalDataSet;
        string _output;
        CurveType _Function;
        double _a;
        decimal _thickness;

        public enum CurveType
        {
            Quadratic,
            Quartic,
            Exponential,
            Interpolated,
            Flat
        }

        public CurveFitFilter(string originalDataSet, string output, CurveType Function)
        {
            _originalDataSet = originalDataSet;
            _output = output;
            _Function = Function;
        }

        /// <summary>
        /// Returns 64 gains indexed by column within a stripe, each non-flat case symmetric about
        /// the centre 31.5. aa is read by every case but Flat and Interpolated, and thickness only
        /// by Interpolated.
        /// </summary>
        public static double[] CurveCalc(double aa, double thickness, CurveType function)
        {
            double[] output = new double[64];
            switch (function)
            {
                case CurveType.Flat:
                    for (int i = 0; i < output.Length; i++)
                    {
                        output[i] = 1;
                    }
                    break;
                case CurveType.Quadratic:
                    for (int i = 0; i < output.Length; i++)
                    {
                        // With 64 points the centre is (64 - 1) / 2.0 = 31.5, so column 0 gets aa
                        // * 992.25 and columns 31 and 32 get aa * 0.25; the raw values are
                        // rescaled after the switch.
                        output[i] = aa * Math.Pow(i - ((output.Length - 1) / 2.0), 2);
                    }
                    break;
                case CurveType.Quartic:
                    for (int i = 0; i < output.Length; i++)
                    {
                        output[i] = aa * Math.Pow((i - ((output.Length - 1) / 2.0)), 4);
                    }
                    break;
                case CurveType.Exponential:
                    for (int i = 0; i < output.Length; i++)
                    {
                        // The distance from the centre is normalised to 0..1 and raised to e, so
                        // the gain runs from about 1 at columns 31 and 32 up to aa + 1 at columns
                        // 0 and 63. With aa = 0.7 the edges get 1.7, and no rescaling follows for
                        // this case.
                        output[i] = aa * Math.Pow(Math.Abs(i - ((output.Length - 1) / 2.0)), Math.E) /
                            Math.Pow(Math.Abs(output.Length - 1) / 2.0, Math.E) + 1;
                    }
                    break;
                case CurveType.Interpolated:
                    // a, b and c move linearly with (thickness - 6) / 6, so thickness 6 uses the
                    // constant terms alone and thickness 12 adds each slope once; the edge gain 1
                    // + a + c is about 1.498 at thickness 6 and 1.513 at thickness 12.
                    double a = ((thickness - 6) / 6.0) * 0.109235172 + .351890283;
                    double b = ((thickness - 6) / 6.0) * 5.671894531 + 9.603562302;
                    double c = ((thickness - 6) / 6.0) * -0.093667459 + .145698667;
                    double xnought = (output.Length - 1) / 2.0;

                    for (int i = 0; i < output.Length; i++)
                    {
                        output[i] = a * Math.Pow((Math.Abs(i - xnought) / xnought), b) + 1 + c * Math.Pow(Math.Abs(i - xnought) / xnought, 2);
                    }
                    break;
            }
            // Only Quadratic and Quartic are rescaled. output.Max() is evaluated again on each
            // step while the array is rewritten: with aa = 0.02 column 0 (19.845) becomes 2,
            // column 63 still holds 19.845 and stays the divisor until it also becomes 2, so the
            // centre columns end near 1.00025.
            if (function != CurveType.Exponential && function != CurveType.Interpolated && function != CurveType.Flat)
            {
                for (int i = 0; i < output.Length; i++)
                {
                    output[i] = (output[i] / output.Max()) + 1;
                }
            }
            return output;
        }

        /// <summary>
        /// Multiplies columns k + 64·i of every row by Curve[k] for stripes i = 0 .. batches - 1,
        /// so the array needs at least 64 × batches columns. For batches = 2 columns 0 to 127 are
        /// scaled and any later columns are copied unchanged. A missing source key throws
        /// KeyNotFoundException.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            double[] Curve = CurveCalc(_a, (double)_thickness, _Function);
            // Working on a clone leaves the original array unchanged for any other holder of it,
            // even though its key is removed below.
            double[,] sourceData = (double[,])previousData[_originalDataSet].Clone();

            for (int i = 0; i < batches; i++)
            {
                int batchOffset = i * 64;
                for (int j = 0; j < sourceData.GetLength(0); j++)
                {
                    for (int k = 0; k < 64; k++)
                    {
                        sourceData[j, k + batchOffset] *= Curve[k];
                    }
                }
            }
            // The source key goes before the output is added, so the output may reuse the source
            // name; an output key that already exists makes Add throw.
            previousData.Remove(_originalDataSet);
            previousData.Add(_output, sourceData);

            //Make sure memory is cleared up.
            sourceData = null;
            GC.Collect();
        }

        /// <summary>
        /// Neither overload builds anything, so nothing has to be prepared before ApplyFilter.
        /// </summary>
        public void GenerateStructure()
        {

        }
        public void GenerateStructure(int sourceLength, int sourceWidth)
        {

        }

        /// <summary>
        /// Gives the same coefficients SetThickness stores in _a: 12 and up gives 0.02, 10 up to 12
        /// gives 0.04, 8 up to 10 gives 0.5 and below 8 gives 0.7, so thickness 9 yields 0.5.
        /// </summary>
        public static double GetA(decimal thickness)
        {
            if (thickness >= 12)
            {
                return 0.02;
            }
            else if (thickness >= 10)
            {
                return 0.04;
            }
            else if (thickness >= 8)
            {
                return 5e-1;
            }
            else
            {
                return 7e-1;
            }
        }

        /// <summary>
        /// Every branch overwrites the Quadratic default. Thickness 10 and up selects Flat, whose
        /// curve ignores _a, and below 10 selects Exponential with _a of 0.5 or 0.7; the thickness
        /// itself is not stored.
        /// </summary>
        public void SetThickness(decimal thickness)
        {
            _Function = CurveType.Quadratic;
            if(thickness >= 12)
            {
                _a = 0.02;
                _Function = CurveType.Flat;
            }
            else if (thickness >= 10)
            {
                _a = 0.04;
                _Function = CurveType.Flat;
            }
            else if (thickness >= 8)
            {
                _Function = CurveType.Exponential;
                _a = 5e-1;
            }
            else
            {
                _Function = CurveType.Exponential;
                _a = 7e-1;
            }
        }

        /// <summary>
        /// Does the per-stripe scaling on the GPU: the curve is uploaded as a 64 × 1 single-float
        /// texture, and the shader gets the stripe count and texel sizes for both textures. Unlike
        /// the CPU path, the source entry stays in the dictionary.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            Texture2D sourceTexture = previousDataGpu[_originalDataSet];
            // The target matches the source size with four floats per texel and no depth buffer,
            // and stays bound so the draw below writes into it.
            RenderTarget2D target = new RenderTarget2D(FilterSandbox.GraphicsDevice, sourceTexture.Width, sourceTexture.Height,
                false, SurfaceFormat.Vector4, DepthFormat.None);
            FilterSandbox.GraphicsDevice.SetRenderTarget(target);

            Effect shader = FilterSandbox.ContentMgr.Load<Effect>("CurveFit");

            VertexBuffer screen = new VertexBuffer(FilterSandbox.GraphicsDevice, typeof(VertexPositionTexture), 6, BufferUsage.WriteOnly);
            List<VertexPositionTexture> screenVertices = new List<VertexPositionTexture>();
            // Two triangles cover clip space from -1 to 1; texture V runs from 0 at the top to 1
            // at the bottom because clip-space Y points up.
            screenVertices.AddRange(new VertexPositionTexture[]{
                new VertexPositionTexture(new Vector3(-1,1,0), new Vector2(0,0)),
                new VertexPositionTexture(new Vector3(1,1,0), new Vector2(1,0)),
                new VertexPositionTexture(new Vector3(-1,-1,0), new Vector2(0,1)),
                new VertexPositionTexture(new Vector3(-1,-1,0), new Vector2(0,1)),
                new VertexPositionTexture(new Vector3(1,1,0), new Vector2(1,0)),
                new VertexPositionTexture(new Vector3(1,-1,0), new Vector2(1,1))
            });
            screen.SetData(screenVertices.ToArray());

            Vector2 texelSize = new Vector2(1f / sourceTexture.Width,
                        1f / sourceTexture.Height);
            double[] CurveSourceData = CurveCalc(_a, (double)_thickness, _Function);

            float[] shiftedAvgs = new Float32[CurveSourceData.Length];
            for (int i = 0; i < shiftedAvgs.Length; i++)
            {
                shiftedAvgs[i] = (float)CurveSourceData[i];
            }

            Texture2D CurveData = new Texture2D(FilterSandbox.GraphicsDevice, shiftedAvgs.Length, 1, false, SurfaceFormat.Single);
            CurveData.SetData(shiftedAvgs);
            Vector2 CurveTexelSize = new Vector2(1f / CurveSourceData.Length, 1);

            shader.Parameters["SourceTexture"].SetValue(sourceTexture);
            shader.Parameters["CurveTexture"].SetValue(CurveData);
            // Integer division: a 200-texel-wide source gives 3 stripes, leaving the last 8
            // columns out of the count.
            shader.Parameters["Stripes"].SetValue(sourceTexture.Width / 64);
            shader.Parameters["texelSize"].SetValue(texelSize);
            shader.Parameters["curveSize"].SetValue(CurveTexelSize);

            // CullNone keeps the quad visible whatever its winding, and Opaque writes the shader
            // output over the target without blending.
            FilterSandbox.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            FilterSandbox.GraphicsDevice.BlendState = BlendState.Opaque;
            FilterSandbox.GraphicsDevice.SetVertexBuffer(screen);

            // Each pass of the first technique draws 2 triangles from the 6 vertices.
            foreach (EffectPass pass in shader.Techniques[0].Passes)
            {
                pass.Apply();
                //Actually apply the shader to the source texture
                FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            }
            // The target has to be unbound before it can be read as a texture. The vertex buffer
            // and curve texture are only needed for the draw, so they are disposed here.
            FilterSandbox.GraphicsDevice.SetRenderTarget(null);
            FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
            screen.Dispose();
            CurveData.Dispose();

            float[] bufferCheck = new float[4 * sourceTexture.Width * sourceTexture.Height];
            sourceTexture.GetData(bufferCheck);

            sourceTexture = target;

            float[] bufferCheck2 = new float[4 * sourceTexture.Width * sourceTexture.Height];
            sourceTexture.GetData(bufferCheck2);

            // The render target becomes the output texture and is not disposed here; Add throws if
            // the output key already exists.
            previousDataGpu.Add(_output, sourceTexture);
        }


    }
}
