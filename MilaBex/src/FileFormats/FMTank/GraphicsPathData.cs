/*
 * Copies a GraphicsPath's point types, points and fill mode into plain arrays so the shape can be
 * serialized, and rebuilds a GraphicsPath from them. Custom serialization packs everything into
 * one byte array stored under "data" through SerializationWriter. The streaming constructor reads
 * that array back in the same order, starting with a version number that selects the layout.
 * Coordinates are written as doubles and narrowed back to float on reading.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using FastSerializer.Serialization;

namespace MilaBex.FileFormats.FMTank
{
    [Serializable]
    public class GraphicsPathData : ISerializable
    {
        public byte[] Types;
        public PointF[] Points;

        public FillMode FillMode;

        /// <summary>
        /// Starts as FileFormat.Version; the deserializing constructor replaces it with the version
        /// stored in the data.
        /// </summary>
        public FileFormatVersion FileFormatVersion = FileFormat.Version;

        public GraphicsPathData(GraphicsPath gp)
        {
            this.Types = gp.PathTypes;
            this.Points = gp.PathPoints;
            this.FillMode = gp.FillMode;
        }

        public GraphicsPathData()
        {

        }
        /// <summary>
        /// Only the V1 layout is read; any other stored version leaves Types and Points null and
        /// FillMode at its default.
        /// </summary>
        public GraphicsPathData(SerializationInfo info, StreamingContext context)
        {
                var reader = new SerializationReader((byte[])info.GetValue("data", typeof(byte[])));

                FileFormatVersion = (FileFormatVersion)reader.ReadInt32();
            
                switch (FileFormatVersion)
                {
                    case FileFormatVersion.V1:
                    {
                        // Each array is preceded by its count, and the order (types, points, fill
                        // mode) must match GetObjectData exactly.
                        var count = reader.ReadInt32();
                        Types = new byte[count];
                        for (var i = 0; i < count; i++)
                        {
                            this.Types[i] = reader.ReadByte();
                        }
                        count = reader.ReadInt32();
                        this.Points = new PointF[count];
                        for (var i = 0; i < count; i++)
                        {
                            this.Points[i].X = (float) reader.ReadDouble();
                            this.Points[i].Y = (float) reader.ReadDouble();
                        }
                        this.FillMode = (FillMode) reader.ReadInt32();
                        break;
                    }
                }
        }

        /// <summary>
        /// Writes this instance's version number but always in the V1 layout.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
              var writer = new SerializationWriter();

              writer.Write((int) this.FileFormatVersion);
            
              // Types and Points must be set before serializing, because their lengths are written
              // first.
              writer.Write(this.Types.Length);
              foreach (var type in this.Types)
              {
                  writer.Write(type);
              }

              writer.Write(this.Points.Length);
              foreach (var point in this.Points)
              {
                  writer.Write((double)point.X);
                  writer.Write((double)point.Y);
              }

              writer.Write((int) this.FillMode);
              info.AddValue("data", writer.ToArray());
        }

        /// <summary>
        /// Points and Types must have equal length, or the GraphicsPath constructor rejects them.
        /// </summary>
        public static GraphicsPath GetGraphicsPath(GraphicsPathData gpd)
        {
            return new GraphicsPath(gpd.Points, gpd.Types, gpd.FillMode);
        }
    }
}
