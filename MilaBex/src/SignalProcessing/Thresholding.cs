/*
 * Turns a filtered data set into a binary 256-column array: in each 64-column batch, cells at or
 * above a per-batch threshold become 255 and the rest stay 0. The threshold is the smaller of the
 * batch's first top and first bottom calibration peaks, scaled by a per-batch adjustment. Without
 * calibration the input array itself is stored under the output key. The GPU path instead renders
 * the input texture through a Thresholding effect into a new texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Drawing.Imaging;


namespace MilaBex.SignalProcessing
{
    public class Thresholding : IFilter, INeedsCalibrationFilter, IGpuFilter
    {
        MilaBex.FileFormats.FMTank.ConfigDetails _calibrationPeaks;
        TopBottomSetting TBSettings;
        string _inputName = null;
        string _output = null;
        double[] _ThresholdAdjust;
        /// <summary>
        /// Holds the output only during ApplyFilter; clearing the field leaves the array reachable
        /// through the dictionary.
        /// </summary>
        double[,] data;

        public Thresholding(string filteredDataSet, string outputData, double[] ThresholdAdjust) //This should only be used for the IR Defect Detection stuff
        {
            _inputName = filteredDataSet;
            _output = outputData;
            _ThresholdAdjust = ThresholdAdjust;
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            if (!previousData.ContainsKey(_inputName))
            {
                return;
            }
            if (_calibrationPeaks == null)
            {
                previousData.Add(_output, previousData[_inputName]);
                return;
            }
            if (_calibrationPeaks.PeaksList == null)
            {
                previousData.Add(_output, previousData[_inputName]);
                return;
            }

            // The output is fixed at 256 columns, so batches above 4 would index past it, and
            // ThresholdAdjust needs one entry per batch.
            data = new double[previousData[_inputName].GetLength(0), 256];

            //Determine the capheight for each batch, create a list of these
            int[] TopFilterMinimum = new int[batches];
            for (int i = 0; i < batches; i++)
            {
                int minHeight = int.MaxValue;
                for (int j = 0; j < 2; j++)
                {
                    // Indices 0 and 4 are the first top and first bottom peaks; a peak outside 1
                    // to 255 is skipped.
                    if (_calibrationPeaks.PeaksList[i][j * 4] > 0 && _calibrationPeaks.PeaksList[i][j * 4] < 256)
                        minHeight = Math.Min(minHeight, _calibrationPeaks.PeaksList[i][j * 4]);
                }
                // Example: peaks 40 and 60 with an adjustment of 0.9 give 40 * 0.9 = 36; the cast
                // truncates, so 36.9 would also become 36.
                TopFilterMinimum[i] = (int)(minHeight * _ThresholdAdjust[i]);
            }

            for (int i = 0; i < batches; i++)
            {
                for (int row = 0; row < data.GetLength(0); row++)
                {
                    for (int column = 0; column < 64; column++)
                    {
                        // The comparison is inclusive, so a cell equal to the threshold becomes
                        // 255.
                        if (previousData[_inputName][row, column + i * 64] >= TopFilterMinimum[i])
                        {
                            data[row, i * 64 + column] = 255;
                        }
                    }
                }
            }
            // Add throws if the output key already exists.
            previousData.Add(_output, data);
            data = null;
            System.GC.Collect();
        }
        public void GenerateStructure()
        {
        }

        public void GenerateStructure(Int32 sourceLength, Int32 sourceWidth)
        {
        }

        public void SetCalibrationPeaks(MilaBex.FileFormats.FMTank.ConfigDetails peaks, TopBottomSetting TB)
        {
            _calibrationPeaks = peaks;
            TBSettings = TB;
        }
        #region IGpuFilter Members

        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            Texture2D previousData = previousDataGpu[_inputName];

            // The render target matches the input's size and stores four floats per texel.
            RenderTarget2D renderTarget = new RenderTarget2D(FilterSandbox.GraphicsDevice, previousData.Width, previousData.Height, false, SurfaceFormat.Vector4, DepthFormat.None);
            FilterSandbox.GraphicsDevice.SetRenderTarget(renderTarget);
            Effect effect = FilterSandbox.ContentMgr.Load<Effect>("Thresholding");
            VertexBuffer vb = new VertexBuffer(FilterSandbox.GraphicsDevice, typeof(VertexPositionTexture), 6, BufferUsage.WriteOnly);
            List<VertexPositionTexture> list = new List<VertexPositionTexture>();
            // Two triangles cover clip space from -1 to 1, with texture v running from 0 at the
            // top to 1 at the bottom so the image is not flipped.
            list.AddRange(new VertexPositionTexture[]
                                    {
                                        new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 0)),
                                        new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0)),
                                        new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                                        new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
                                        new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 0)),
                                        new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 1))
                                    });

            vb.SetData(list.ToArray());
            // texelSize gives the shader the step from one texel to the next in each direction.
            var texelSize = new Vector2(1f / previousData.Width, 1f / previousData.Height);

            effect.Parameters["SourceTexture"].SetValue(previousData);
            effect.Parameters["texelSize"].SetValue(texelSize);

            FilterSandbox.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            FilterSandbox.GraphicsDevice.BlendState = BlendState.Opaque;
            FilterSandbox.GraphicsDevice.SetVertexBuffer(vb);

            foreach (EffectPass pass in effect.Techniques[0].Passes)
            {
                pass.Apply();
                FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            }
            FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
            vb.Dispose();

            float[] test = new float[4 * previousData.Width * previousData.Height];
            previousData.GetData(test);

            // The target is unbound before it is read back and stored, since XNA does not allow
            // reading a texture that is still the current render target.
            FilterSandbox.GraphicsDevice.SetRenderTarget(null);

            previousData = renderTarget;
            float[] retVal = new float[4 * previousData.Width * previousData.Height];
            previousData.GetData(retVal);
            previousDataGpu.Add(_output, previousData);
        }
        #endregion
    }
}
