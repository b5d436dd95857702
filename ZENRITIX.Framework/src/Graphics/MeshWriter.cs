/*
 * Writes a mesh as a binary STL file, undoing the axis swap and winding reversal that
 * MeshReader.ReadSTLFile applies. Each triangle is written with the normal stored for its first
 * vertex, as stored, without the negation the reader applies. The header and the attribute field
 * of every record are written as zero bytes.
 */
using System;
using System.IO;

namespace ZENRITIX.Framework.Graphics;

public static class MeshWriter
{
	public static void Write(Mesh mesh, string path)
	{
		byte[] header = new byte[80];
		byte[] attributeByteCount = new byte[2];

		using (FileStream fileStream = File.Create(path))
		{
			using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
			{
				// HEADER
				// Header data
				binaryWriter.Write(header);

				// Triangle count
				int triangleCount = mesh.IndexCount / 3;
				// IndexCount / 3 drops leftover indices, and the int fills the same 4 bytes as the
				// STL count; a mesh without indices writes a count of 0 and no records.
				binaryWriter.Write(triangleCount);

				int linearIndex = 0;
				for (int i = 0; i < triangleCount; i++)
				{
					// BODY
					uint index0 = mesh.Indices[linearIndex];
					uint index1 = mesh.Indices[linearIndex + 1];
					uint index2 = mesh.Indices[linearIndex + 2];

					// Normal
					uint normalIndex = index0;
					// Requires Normals to cover every indexed vertex, as ReadSTLFile and
					// GenerateNormals provide.
					binaryWriter.Write(Vector3ToBytes(mesh.Normals[(int)normalIndex]));

					// Vertices
					binaryWriter.Write(Vector3ToBytes(mesh.Vertices[(int)index0]));
					// The order 0, 2, 1 gives back the file order for a mesh read by ReadSTLFile,
					// which stored v1, v3, v2.
					binaryWriter.Write(Vector3ToBytes(mesh.Vertices[(int)index2]));
					binaryWriter.Write(Vector3ToBytes(mesh.Vertices[(int)index1]));

					// Attribute byte count
					binaryWriter.Write(attributeByteCount);

					linearIndex += 3;
				}
			}
		}
	}

	public static byte[] Vector3ToBytes(Vector3 vector)
	{
		byte[] data = new byte[12];

		Array.Copy(BitConverter.GetBytes(vector.X), 0, data, 0, 4);
		// Writing Z before Y mirrors the swap in MeshReader.Vector3FromBytes, so a round trip
		// returns the original file coordinates.
		Array.Copy(BitConverter.GetBytes(vector.Z), 0, data, 4, 4);
		Array.Copy(BitConverter.GetBytes(vector.Y), 0, data, 8, 4);

		return data;
	}
}
