/*
 * Replaces each cell of a named grid with the largest value in a window of neighbours, taken
 * either along rows or along columns. The columns are split into equal batches, and a bitmask
 * chooses which batches are processed. Cells in batches that are not chosen stay zero in the
 * output. The CPU path writes a new grid under the output key. The GPU path renders the WindowMax
 * effect over the source texture into a new render target, using the shared FilterSandbox device.
 */
namespace MilaBex.SignalProcessing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class WindowMaxFilter : IFilter, IGpuFilter
    {

        /// <summary>
        /// UpDown moves the window along the first index (rows). LeftRight moves it along the
        /// second index, within a single batch.
        /// </summary>
        public enum Direction
        {
            LeftRight,
            UpDown
        }

        private Direction _MaxDirection;
        private string _source;
        private string _output;
        private bool _consuming;
        /// <summary>
        /// Bitmask in which bit n selects batch n; for example, 5 (binary 101) selects batches 0
        /// and 2.
        /// </summary>
        private int _workOnBatches;
        private int _windowLength;

        /// <summary>
        /// dataIn and dataOut are working arrays kept in fields only for the duration of
        /// ApplyFilter.
        /// </summary>
        double[,] dataIn;
        double[,] dataOut;

        public WindowMaxFilter(string sourceData, string outputData, int batches, Direction MaxDirection,
                               int windowLength, bool consuming)
        {
            this._source = sourceData;
            this._output = outputData;
            this._workOnBatches = batches;
            this._windowLength = windowLength;
            this._consuming = consuming;
            this._MaxDirection = MaxDirection;
        }

        #region IFilter Members

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {   


            // If the source is missing, the method returns without adding any output.
            if (previousData.ContainsKey(this._source) == false) return;

            dataIn = previousData[this._source];
            // A new grid of the same size, so cells that are not processed stay 0.
            dataOut = new double[dataIn.GetLength(0), dataIn.GetLength(1)];

            // Integer division, for example 256 columns in 4 batches gives 64. Leftover columns
            // belong to no batch, and a batches value of 0 throws DivideByZeroException.
            int batchLength = dataIn.GetLength(1) / batches;
            for (int batchInd = 0; batchInd < batches; batchInd++) 
            {
                //if the batch is in our bitmask
                if ((_workOnBatches >> batchInd & 1) != 0)
                {
                    
                    int offset = batchInd * batchLength;
                    double maxFound;
                    int indX; int indY;
                    // For a window length of 5, centerPoint is 2 and offsets run from -2 to +2.
                    int centerPoint = _windowLength/2;
                    // Every column of the batch is processed, so the indices stay inside the grid.
                    for (int i = 0; i < batchLength; i++)
                    {
                        
                        for (int x = 0; x < dataIn.GetLength(0); x++)
                        {
                            // Starting at 0 means that a window holding only negative values gives
                            // 0.
                            maxFound = 0;
                            if (_MaxDirection == Direction.UpDown)
                            {
                                for (int y = 0; y < _windowLength; y++)
                                {
                                    // Indices outside the grid are skipped. With centerPoint 2 at
                                    // x = 0, the indices -2 and -1 are skipped and the rest of the
                                    // window is used.
                                    indX = x + y - centerPoint;
                                    if (indX >= dataIn.GetLength(0) || indX < 0) 
                                            continue;
                                    maxFound = Math.Max(maxFound, dataIn[indX, i + offset]);
                                }
                            }
                            else /* left/right */
                            {
                                for (int y = 0; y < _windowLength; y++)
                                {
                                    // The index is measured inside the batch, so the window never
                                    // reads the neighbouring batch. It skips indices past the edges
                                    // in the same way as the UpDown case.
                                    indY = i + y - centerPoint;
                                    if (indY >= batchLength || indY < 0)
                                        continue;
                                    maxFound = Math.Max(maxFound, dataIn[x, indY + offset]);
                                }
                            }
                            dataOut[x, i + offset] = maxFound;
                        }
                    }
                }
                else
                {
                    continue;
                }
            }

            if (this._consuming == true)
            {
                previousData.Remove(this._source);
            }
            // Add throws if the output key already exists, unless it equals the source key and
            // that key was just removed.
            previousData.Add(this._output, dataOut);
            // Drops the working arrays so the filter does not keep them alive, then forces a full
            // garbage collection.
            dataIn = null;
            dataOut = null;
            System.GC.Collect();

        }

        public void GenerateStructure()
        {
        }

        #endregion


        #region IFilter Members


        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        #endregion


        #region IGpuFilter Members

        /// <summary>
        /// GPU form. The effect gets only the texture, the texel size and FilterSandbox.DataSize.
        /// The bitmask, direction and window length are never passed to it, and the source is never
        /// removed.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            // assign some structures that we will use.
            Texture2D dataSource = previousDataGpu[this._source];
            RenderTarget2D renderTarget = new RenderTarget2D(
                MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice, dataSource.Width, dataSource.Height, false,
                SurfaceFormat.Vector4, DepthFormat.None);
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.SetRenderTarget(renderTarget);
            Effect filterEffect = MilaBex.SignalProcessing.FilterSandbox.ContentMgr.Load<Effect>("WindowMax");

            // setup our vertex buffer
            VertexBuffer vb = new VertexBuffer(MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice,
                                               typeof (VertexPositionTexture), 6,
                                               BufferUsage.WriteOnly);
            // The quad vertices come from FilterSandbox.Vertexes, and the buffer holds six of
            // them.
            vb.SetData(MilaBex.SignalProcessing.FilterSandbox.Vertexes.ToArray());

            Vector2 texelSize = new Vector2(1f/dataSource.Width, 1f/dataSource.Height);

            // setup our parameters
            filterEffect.Parameters["SourceTexture"].SetValue(dataSource);
            filterEffect.Parameters["texelSize"].SetValue(texelSize);
            filterEffect.Parameters["scanSize"].SetValue(MilaBex.SignalProcessing.FilterSandbox.DataSize);

            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.BlendState = BlendState.Opaque;
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.SetVertexBuffer(vb);

            // apply our effect
            foreach (EffectPass pass in filterEffect.Techniques[0].Passes)
            {
                pass.Apply();
                MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);

            }

            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
            vb.Dispose();

            #region testing;

            float[] intermediatesStart = new float[4*dataSource.Width*dataSource.Height];
            dataSource.GetData(intermediatesStart);

            // Unbinds the target before it is read back or stored. From here on, dataSource refers
            // to the rendered result.
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.SetRenderTarget(null);
            dataSource = renderTarget;

            float[] intermediatesEnd = new float[4*dataSource.Width*dataSource.Height];
            dataSource.GetData(intermediatesEnd);

            #endregion //testing


            previousDataGpu.Add(this._output, dataSource);
        }

        #endregion
    }
}
