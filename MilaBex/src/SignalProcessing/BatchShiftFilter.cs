/*
 * Realigns sensor batches that were recorded with different row offsets. The processor path wraps
 * the source set in a 2D-to-1D adapter split into batches, moves each batch's rows up or down by
 * its offset, copies column 1 into column 0, and stores only the rows that every batch still
 * covers. GetLength and GetOffsets report the trimmed length and the margins that the shifts cut
 * off. The GPU path passes per-batch texture-coordinate windows to the "BatchShift" effect and
 * renders them into a new float target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MilaBex.SignalProcessing
{
    [Serializable]
    public class BatchShiftFilterOffset
    {
        public int EndMargin;
        public int StartMargin;

        public BatchShiftFilterOffset(int Start, int End)
        {
            StartMargin = Start;
            EndMargin = End;
        }
    }

    [Serializable]
    public class BatchShiftFilter : IFilter, IGpuFilter
    {
        private readonly bool Consuming;
        private readonly int DataLength;
        private readonly int DataWidth;
        /// <summary>
        /// Source position resolved through StoredDataIndexer, not a dictionary key.
        /// </summary>
        private readonly int Index;
        private readonly string Name;
        /// <summary>
        /// One row offset per batch; negative values move rows toward the start and positive values
        /// move them toward the end.
        /// </summary>
        private readonly List<int> Offsets;
        /// <summary>
        /// The GPU path always reads the texture named "raw", whatever Index is.
        /// </summary>
        private readonly string[] SourceTextures;
        private FilterAdapter2DTo1D Fa2D = new FilterAdapter2DTo1D();

        public BatchShiftFilter(int Index, string Name, int DataLength, int DataWidth, List<int> Offsets, bool Consuming)
        {
            this.Name = Name;
            this.Consuming = Consuming;
            this.Index = Index;
            this.Offsets = Offsets;
            this.DataLength = DataLength;
            this.DataWidth = DataWidth;

            SourceTextures = new[] {"raw"};
        }

        /// <summary>
        /// Shows a modal information box saying the scan was too short to record.
        /// </summary>
        private void OnDataError()
        {
            MessageBox.Show("Data too short, Scan not recorded", "Information",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public void ApplyFilter(ref Dictionary<string, double[,]> previousData, int batches)
        {
            var sourceData = StoredDataIndexer.GetValue(Index, ref previousData);

            var watch = new System.Diagnostics.Stopwatch();
            watch.Restart();

            // The offset count must equal the batch count, otherwise the filter throws before
            // touching any data.
            if (Offsets.Count() != batches)
            {
                throw new Exception(string.Format("wrong amount of offsets {0} != {1}", Offsets.Count(),
                    batches));
            }

            Fa2D.SetData(sourceData, batches);
            var dataHeight = Fa2D.GetLength(0);

            for (var batch = 0; batch < batches; batch++)
            {
                if (Offsets.ElementAt(batch) != 0)
                {
                    // The adapter is switched to this batch before its rows are moved.
                    Fa2D.SetBatch(batch);

                    // With an offset of -3, row 3 moves to row 0, row 4 to row 1 and so on, and
                    // the last 3 rows keep their old values.
                    if (Offsets.ElementAt(batch) < 0)
                    {
                        //shift earlier
                        var target = 0;

                        for (var i = -Offsets.ElementAt(batch); i < dataHeight; i++)
                        {
                            var temp = Fa2D.GetRow(i);

                            Fa2D.SetRow(target, ref temp);

                            target++;
                        }
                    }
                    else
                    {
                        //shift later, copying from the end
                        var source = dataHeight -
                                     Offsets.ElementAt(batch) - 1;

                        for (var target = dataHeight - 1; target >= Offsets.ElementAt(batch); target--)
                        {
                            var temp = Fa2D.GetRow(source);

                            Fa2D.SetRow(target, ref temp);

                            source--;
                        }
                    }
                }
            }

            var temp2 = Fa2D.GetColumn(1);
            //first column of data is blank so steal from the second
            Fa2D.SetColumn(0, ref temp2);

            watch.Stop();
            if (Consuming)
            {
                // The key to remove is looked up again through StoredDataIndexer, because Index is
                // a position rather than a name.
                previousData.Remove(StoredDataIndexer.GetKey(Index, ref previousData));
            }

            // Only rows 0 to GetLength() are kept, which drops the stale rows at the end; the
            // adapter is then set to null, so the processor ApplyFilter can run only once per
            // instance.
            previousData.Add(Name, Fa2D.GetData(0, GetLength()));
            Fa2D = null;
            GC.Collect();
        }

        public void GenerateStructure()
        {
        }

        public void GenerateStructure(int sourceLength, int sourceWidth)
        {
        }

        /// <summary>
        /// The most positive and the most negative offsets each cut rows from the usable length;
        /// with a length of 1000 and offsets {2,-3,0,1} the result is 1000-2-3=995, and when all
        /// offsets are zero the full length is kept.
        /// </summary>
        public int GetLength()
        {
            //batches are baseline removed in loading, but cropped at the end so we need to lie about the length here
            var maxOffset = Offsets.Max();
            var minOffset = Offsets.Min();

            if (maxOffset < 0)
            {
                maxOffset = 0;
            }

            if (minOffset > 0)
            {
                minOffset = 0;
            }

            return DataLength - maxOffset + minOffset;
        }

        /// <summary>
        /// With offsets {2,-3,0,1}, start is -3 and end is 2, which gives StartMargin 2 and
        /// EndMargin 3; the clamps make each margin zero when no offset has that sign.
        /// </summary>
        public BatchShiftFilterOffset GetOffsets()
        {
            var start = Offsets.Min();
            var end = Offsets.Max();

            if (start > 0)
            {
                start = 0;
            }

            if (end < 0)
            {
                end = 0;
            }

            return new BatchShiftFilterOffset(end, -start);
        }

        public int GetWidth()
        {
            // Integer division of the total width by the batch count, for example 256/4 = 64
            // columns per batch.
            return DataWidth/Offsets.Count();
        }

        public void ApplyFilter(ref Dictionary<string, Microsoft.Xna.Framework.Graphics.Texture2D> previousDataGpu)
        {
            var renderTarget = new Microsoft.Xna.Framework.Graphics.RenderTarget2D(FilterSandbox.GraphicsDevice,
                previousDataGpu[SourceTextures[0]].Width, previousDataGpu[SourceTextures[0]].Height, false,
                Microsoft.Xna.Framework.Graphics.SurfaceFormat.Single, Microsoft.Xna.Framework.Graphics.DepthFormat.None);

            FilterSandbox.GraphicsDevice.SetRenderTarget(renderTarget);

            var effect = FilterSandbox.ContentMgr.Load<Microsoft.Xna.Framework.Graphics.Effect>("BatchShift");
            var vertexBuffer = new Microsoft.Xna.Framework.Graphics.VertexBuffer(FilterSandbox.GraphicsDevice, typeof (Microsoft.Xna.Framework.Graphics.VertexPositionTexture), 6,
                Microsoft.Xna.Framework.Graphics.BufferUsage.WriteOnly);
            var vertexData = new List<Microsoft.Xna.Framework.Graphics.VertexPositionTexture>();

            vertexData.AddRange(new[]
            {
                new Microsoft.Xna.Framework.Graphics.VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(-1, 1, 0), new Microsoft.Xna.Framework.Vector2(0, 0)),
                new Microsoft.Xna.Framework.Graphics.VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(1, 1, 0), new Microsoft.Xna.Framework.Vector2(1, 0)),
                new Microsoft.Xna.Framework.Graphics.VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(-1, -1, 0), new Microsoft.Xna.Framework.Vector2(0, 1)),
                new Microsoft.Xna.Framework.Graphics.VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(-1, -1, 0), new Microsoft.Xna.Framework.Vector2(0, 1)),
                new Microsoft.Xna.Framework.Graphics.VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(1, 1, 0), new Microsoft.Xna.Framework.Vector2(1, 0)),
                new Microsoft.Xna.Framework.Graphics.VertexPositionTexture(new Microsoft.Xna.Framework.Vector3(1, -1, 0), new Microsoft.Xna.Framework.Vector2(1, 1))
            });
            vertexBuffer.SetData(vertexData.ToArray());

            var grabTexture = previousDataGpu[SourceTextures[0]];

            var batchStart = new float[4];
            var batchEnd = new float[4];
            // The render target has the same height as the source, so this ratio is 1 and each
            // window is exactly one texture high.
            var windowHeight = (float) renderTarget.Height/grabTexture.Height;

            for (var i = 0; i < 4; i++)
            {
                // Offsets[0..3] are read, so the GPU path needs at least four offsets; an offset
                // of -3 on a 1000-row texture starts its window at 0.003 and ends it at 1.003.
                batchStart[i] = (float) (-Offsets[i])/grabTexture.Height;
                batchEnd[i] = batchStart[i] + windowHeight;
            }

            var texelSize = new Microsoft.Xna.Framework.Vector2(
                1f/grabTexture.Width,
                1f/grabTexture.Height
                );

            effect.Parameters["SourceTexture"].SetValue(grabTexture);
            // Integer division of the texture width by 64.
            effect.Parameters["Stripes"].SetValue(grabTexture.Width/64);
            effect.Parameters["batchStart"].SetValue(batchStart);
            effect.Parameters["batchEnd"].SetValue(batchEnd);
            effect.Parameters["texelSize"].SetValue(texelSize);

            FilterSandbox.GraphicsDevice.RasterizerState = Microsoft.Xna.Framework.Graphics.RasterizerState.CullNone;
            FilterSandbox.GraphicsDevice.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Opaque;
            FilterSandbox.GraphicsDevice.SetVertexBuffer(vertexBuffer);
            foreach (var pass in effect.Techniques[0].Passes)
            {
                pass.Apply();
                FilterSandbox.GraphicsDevice.DrawPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 2);
            }

            {
                // The target is unbound before it is stored, and the GPU path never removes the
                // "raw" input.
                FilterSandbox.GraphicsDevice.SetRenderTarget(null);
                FilterSandbox.GraphicsDevice.SetVertexBuffer(null);
                vertexBuffer.Dispose();
                grabTexture = renderTarget;
                previousDataGpu.Add(Name, grabTexture);
            }
        }
    }
}
