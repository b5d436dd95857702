/*
 * Adds either a constant or a second grid to a named grid. It works on the CPU over a dictionary
 * of double grids, or on the GPU over a dictionary of textures. The constructor used sets Scalar,
 * which decides whether Value or the second key m2 is added. Both paths read their inputs by key
 * and store the result under Name, and only the CPU path can remove the inputs. The GPU path draws
 * a full-screen quad with the AddFilter effect into a new Vector4 render target. It uses the
 * static graphics device and content manager held by FilterSandbox.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MilaBex.FileFormats.FMTank;
using System.Collections.Generic;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    class SumFilter : IFilter, IGpuFilter
    {
        private bool Consuming;
        private string Name;
        private bool Scalar;
        private double Value;
        private double[,] data;
        string m1; //data set to use
        string m2;
        /// <summary>
        /// add1 and add2 hold the input grids only while ApplyFilter runs; they are cleared before
        /// it returns.
        /// </summary>
        double[,] add1;
        double[,] add2;
        /// <summary>
        /// Scalar form: Value is added to each cell of the grid under Index, and m2 stays null.
        /// </summary>
        public SumFilter(string Index, string Name, bool Consuming, double Value)
        {
            Scalar = true;
            this.Value = Value;
            this.Consuming = Consuming;
            m1 = Index;
            this.Name = Name;
        }
        /// <summary>
        /// Grid form: adds the grids under m1 and m2 cell by cell.
        /// </summary>
        public SumFilter(string m1, string m2, string Name, bool Consuming)
        {
            Scalar = false;
            this.Consuming = Consuming;
            this.m1 = m1;
            this.m2 = m2;
            this.Name = Name;
        }

        #region IFilter Members

        public void ApplyFilter(ref System.Collections.Generic.Dictionary<string, double[,]> previousData, int batches)
        {
            if (this.Scalar)
            {
                // The dictionary indexer throws KeyNotFoundException if m1 is missing.
                add1 = previousData[m1];
                // Writes into a new array, so the input grid is left unchanged; for example, a
                // cell of 2 with Value 0.5 becomes 2.5.
                data = new double[add1.GetLength(0), add1.GetLength(1)];
                for (int x = 0; x < data.GetLength(0); x++)
                {
                    for (int y = 0; y < data.GetLength(1); y++)
                    {
                        data[x, y] = add1[x, y] + Value;
                    }
                }
                if (Consuming)
                {
                    // Because the removal comes before Add, Name may equal m1 when Consuming is
                    // set. In every other case Add throws if Name already exists.
                    previousData.Remove(m1);
                }
                previousData.Add(Name, data);
            }
            else
            {
                add1 = previousData[m1];
                add2 = previousData[m2];
                // Rows come from add1 and columns from add2. The loop reads both grids at [x, y],
                // so each grid needs at least these dimensions, or an IndexOutOfRangeException is
                // thrown.
                data = new double[add1.GetLength(0), add2.GetLength(1)];

                for (int x = 0; x < data.GetLength(0); x++)
                {
                    for (int y = 0; y < data.GetLength(1); y++)
                    {
                        data[x, y] = add1[x, y] + add2[x, y];
                    }
                }

                if (Consuming)
                {
                    previousData.Remove(m1);
                    // If m1 and m2 are the same key, the second Remove finds nothing and returns
                    // false.
                    previousData.Remove(m2);
                }
                previousData.Add(Name, data);
                

                // Clears the field so the filter object no longer refers to the stored result,
                // then forces a full garbage collection.
                data = null;
                System.GC.Collect();


            }
            // Releases the input references so that removed grids are not kept alive by the filter
            // between calls.
            add1 = null;
            add2 = null;

        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        #endregion



        #region IGpuFilter Members

        /// <summary>
        /// GPU form. It never removes inputs, whatever Consuming says. It adds the result texture
        /// under Name, so Name must not already be in the texture dictionary.
        /// </summary>
        public void ApplyFilter(ref Dictionary<string, Texture2D> previousDataGpu)
        {
            // assign some structures that we will use.
            Texture2D dataSource = previousDataGpu[m1];
            // The render target matches the source size, and the Vector4 format holds four floats
            // per texel.
            RenderTarget2D renderTarget = new RenderTarget2D(MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice,
                                                                    dataSource.Width, dataSource.Height, false, 
                                                                    SurfaceFormat.Vector4 , DepthFormat.None);
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.SetRenderTarget(renderTarget);

            //get the add filter and our vertex list ready
            Effect filterEffect = 
                MilaBex.SignalProcessing.FilterSandbox.ContentMgr.Load<Effect>("AddFilter");
            // Six vertices form two triangles that cover clip space from -1 to 1. The texture
            // coordinates are flipped in y, so the clip corner (-1, 1) samples texel (0, 0).
            VertexBuffer vb = new VertexBuffer(MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice,
                typeof(VertexPositionTexture), 6,
               BufferUsage.WriteOnly);
            List<VertexPositionTexture> vertices = new List<VertexPositionTexture>();
            vertices.AddRange(new VertexPositionTexture[]{new VertexPositionTexture(new Vector3(-1,  1, 0), new Vector2(0,0)),
                                                            new VertexPositionTexture(new Vector3( 1,  1, 0), new Vector2(1,0)), 
                                                            new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0,1)),
                                                            
                                                            new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0,1)),
                                                            new VertexPositionTexture(new Vector3( 1,  1, 0), new Vector2(1,0)), 
                                                            new VertexPositionTexture(new Vector3( 1, -1, 0), new Vector2(1,1))});
            vb.SetData<VertexPositionTexture>(vertices.ToArray());
            // One texel in texture coordinates; for example, a 256 × 64 source gives (1/256,
            // 1/64).
            Vector2 texelSize = new Vector2(1f / dataSource.Width, 1f / dataSource.Height);
            filterEffect.Parameters["SourceTexture1"].SetValue(dataSource);
            
            //determine the inputs
            if (this.Scalar == true)
            {
                // Value is narrowed from double to float for the effect.
                filterEffect.Parameters["addValue"].SetValue((float)this.Value);
            }
            else
            {
                filterEffect.Parameters["addValue"].SetValue(0f);
                Texture2D addSource = previousDataGpu[m2];
                filterEffect.Parameters["SourceTexture2"].SetValue(addSource);
            }

            filterEffect.Parameters["texelSize"].SetValue(texelSize);

            // No culling means triangle winding does not matter. Opaque blending writes the effect
            // output without mixing it with earlier contents of the target.
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.BlendState = BlendState.Opaque;
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.SetVertexBuffer(vb);
            foreach (EffectPass pass in filterEffect.Techniques[0].Passes)
            {
                pass.Apply();
                // Each pass draws the six vertices as two triangles.
                MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
            }
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
            vb.Dispose();

            // The render target must be unbound before GetData is called, because XNA does not
            // allow reading a resource that is still set on the device.
            MilaBex.SignalProcessing.FilterSandbox.GraphicsDevice.SetRenderTarget(null);
            #region testing

            // Reads the source and the result back into local arrays, four floats per texel.
            float[] intermediatesStart = new float[4 * dataSource.Width * dataSource.Height];
            dataSource.GetData<float>(intermediatesStart);


            // From here on, dataSource refers to the render target, so the texture stored under
            // Name is the result and not the input.
            dataSource = renderTarget; //testing
            float[] intermediatesEnd = new float[4 * dataSource.Width * dataSource.Height];
            dataSource.GetData<float>(intermediatesEnd);
            #endregion

            previousDataGpu.Add(Name, dataSource);
        }
        #endregion
    }
}
