/*
 * Loads TriangleList meshes from two formats: binary STL, and an XML document of Vertex and
 * Triangle elements. Both readers reverse the winding of each triangle as it enters the mesh, and
 * the STL path also swaps the Y and Z axes of every vector it reads. The STL path takes normals
 * from the file, while the XML path computes them afterwards with Mesh.GenerateNormals.
 */
using System;
using System.IO;
using System.Linq;

namespace ZENRITIX.Framework.Graphics;

public static class MeshReader
{
	public static Mesh ReadSTLFile(string path)
	{
		Mesh mesh = new Mesh(PrimitiveType.TriangleList);

		using (FileStream fileStream = File.OpenRead(path))
		{
			using (BinaryReader binaryReader = new BinaryReader(fileStream))
			{
				// Binary STL opens with an 80-byte header, skipped here, followed by a 32-bit
				// triangle count.
				binaryReader.ReadBytes(80);
				uint triangleCount = binaryReader.ReadUInt32();
				int linearIndex = 0;

				// Each record is 50 bytes: a normal and three vertices of three floats each (12
				// bytes per vector), then a 2-byte attribute count that is read and discarded.
				for (int i = 0; i < triangleCount; i++)
				{
					Vector3 normal = Vector3FromBytes(binaryReader.ReadBytes(12));
					Vector3 v1 = Vector3FromBytes(binaryReader.ReadBytes(12));
					Vector3 v2 = Vector3FromBytes(binaryReader.ReadBytes(12));
					Vector3 v3 = Vector3FromBytes(binaryReader.ReadBytes(12));

					// Vertices are not shared: triangle k gets its own indices 3k, 3k+1 and 3k+2,
					// and each of its vertices carries a copy of the negated face normal and the
					// color green.
					for (int j = 0; j < 3; j++)
					{
						mesh.Normals.Add(-normal);
						mesh.Colors.Add(Color.Green);
						mesh.Indices.Add((uint)(linearIndex + j));
					}

					// Storing v1, v3, v2 reverses the file's winding; MeshWriter.Write reads
					// indices 0, 2, 1 to restore it.
					mesh.Vertices.Add(v1);
					mesh.Vertices.Add(v3);
					mesh.Vertices.Add(v2);

					linearIndex += 3;

					binaryReader.ReadUInt16();
				}
			}
		}

		return mesh;
	}

	/// <summary>
	/// The second float goes to Z and the third to Y, swapping those axes; a short read at end of
	/// file yields a zero vector instead of an exception.
	/// </summary>
	private static Vector3 Vector3FromBytes(byte[] data)
	{
		if (data.Length < 12)
		{
			return Vector3.Zero;
		}

		return new Vector3
		{
			X = BitConverter.ToSingle(data, 0),
			Z = BitConverter.ToSingle(data, 4),
			Y = BitConverter.ToSingle(data, 8)
		};
	}

    public static Mesh ReadMeshFile(string path)
    {
        Mesh mesh = new Mesh(PrimitiveType.TriangleList);           
        using (FileStream fileStream = File.OpenRead(path))
        {
            var doc = System.Xml.Linq.XDocument.Load(fileStream);
            // Coordinates are parsed with the invariant culture, so '.' is the decimal separator
            // whatever the machine's locale.
            var vertices = doc.Descendants("Vertex")
                              .Select(s => new Vector3(float.Parse(s.Attribute("X").Value, System.Globalization.CultureInfo.InvariantCulture), float.Parse(s.Attribute("Y").Value, System.Globalization.CultureInfo.InvariantCulture), float.Parse(s.Attribute("Z").Value, System.Globalization.CultureInfo.InvariantCulture)));
            var triangles = doc.Descendants("Triangle")
                              .Select(s => new Triangle(uint.Parse(s.Attribute("I1").Value), uint.Parse(s.Attribute("I2").Value), uint.Parse(s.Attribute("I3").Value)));
            // Colors come from the same Vertex elements in the same order, so color i pairs with
            // vertex i; a Vertex without a C attribute makes .Value throw on the null attribute.
            var colors = doc.Descendants("Vertex")
                              .Select(v => Milabex.Graphics.ColorHelper.FromHTMLFormattedString(v.Attribute("C").Value).Value);
            foreach (var vertex in vertices)
            {
                mesh.Vertices.Add(vertex);
            }
            foreach (var color in colors)
            {
                // Alpha is forced to 255 whatever the parsed color holds.
                mesh.Colors.Add(new Color(color.R, color.G, color.B, (byte)255));
            }
            foreach (var triangle in triangles)
            {
                // Writing I1, I3, I2 reverses each triangle's winding, as ReadSTLFile does.
                mesh.Indices.Add(triangle.I1);
                mesh.Indices.Add(triangle.I3);
                mesh.Indices.Add(triangle.I2);
            }
        }
        // The XML carries no normals, so they are derived from the triangles here.
        mesh.GenerateNormals();
        return mesh;
    }

    /// <summary>
    /// Holds the three vertex indices of one Triangle element in file order.
    /// </summary>
    private struct Triangle
    {
        public uint I1;
        public uint I2;
        public uint I3;

		public Triangle(uint i1, uint i2, uint i3)
        {
            I1 = i1;
            I2 = i2;
            I3 = i3;
        }
    }


}
