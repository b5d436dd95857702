using System;
using System.IO;
using Xunit;
using ZENRITIX.Framework.Graphics;

namespace ZENRITIX.Framework.Tests
{
    public class MeshTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), "zfw-" + Guid.NewGuid().ToString("N"));

        public MeshTests()
        {
            Directory.CreateDirectory(directory);
        }

        public void Dispose()
        {
            Directory.Delete(directory, true);
        }

        // A unit cube as 12 binary STL triangles, counter-clockwise seen from outside, with outward normals.
        private static byte[] CubeStl()
        {
            float[][] faces =
            {
                // normal, then the two triangles of the face
                new float[] { 0, 0, -1,  0,0,0, 0,1,0, 1,1,0,  0,0,0, 1,1,0, 1,0,0 },
                new float[] { 0, 0, 1,   0,0,1, 1,0,1, 1,1,1,  0,0,1, 1,1,1, 0,1,1 },
                new float[] { 0, -1, 0,  0,0,0, 1,0,0, 1,0,1,  0,0,0, 1,0,1, 0,0,1 },
                new float[] { 0, 1, 0,   0,1,0, 0,1,1, 1,1,1,  0,1,0, 1,1,1, 1,1,0 },
                new float[] { -1, 0, 0,  0,0,0, 0,0,1, 0,1,1,  0,0,0, 0,1,1, 0,1,0 },
                new float[] { 1, 0, 0,   1,0,0, 1,1,0, 1,1,1,  1,0,0, 1,1,1, 1,0,1 },
            };

            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(new byte[80]);
                writer.Write(12);
                foreach (float[] face in faces)
                {
                    for (int t = 0; t < 2; t++)
                    {
                        for (int i = 0; i < 3; i++)
                            writer.Write(face[i]);
                        for (int i = 0; i < 9; i++)
                            writer.Write(face[3 + t * 9 + i]);
                        writer.Write((ushort)0);
                    }
                }

                writer.Flush();
                return stream.ToArray();
            }
        }

        private static void AssertClose(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).Length() < 1e-5f, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void Stl_file_read_and_written_back_keeps_its_triangles_and_normals()
        {
            string source = Path.Combine(directory, "cube.stl");
            string copy = Path.Combine(directory, "copy.stl");
            File.WriteAllBytes(source, CubeStl());
            // A longer file already at the target must not leave its tail behind.
            File.WriteAllBytes(copy, new byte[4096]);

            Mesh mesh = MeshReader.ReadSTLFile(source);
            MeshWriter.Write(mesh, copy);

            Assert.Equal(36, mesh.VertexCount);
            Assert.Equal(12, mesh.PrimitiveCount);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(copy));
        }

        [Fact]
        public void Normals_generated_for_a_read_cube_match_the_normals_in_the_file()
        {
            string source = Path.Combine(directory, "cube.stl");
            File.WriteAllBytes(source, CubeStl());
            Mesh mesh = MeshReader.ReadSTLFile(source);
            Vector3[] read = mesh.Normals.ToArray();

            mesh.GenerateNormals();

            Assert.Equal(read.Length, mesh.Normals.Count);
            for (int i = 0; i < read.Length; i++)
            {
                AssertClose(read[i], mesh.Normals[i]);
            }
        }

        [Fact]
        public void Normals_generated_for_a_cube_with_shared_corners_point_outward()
        {
            Mesh mesh = new Mesh(PrimitiveType.TriangleList);
            for (int i = 0; i < 8; i++)
            {
                mesh.Vertices.Add(new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1));
            }

            // Clockwise seen from outside: the winding the mesh readers produce for outward faces.
            uint[] indices = { 0,1,3, 0,3,2,  4,6,7, 4,7,5,  0,4,5, 0,5,1,  2,3,7, 2,7,6,  0,2,6, 0,6,4,  1,5,7, 1,7,3 };
            mesh.Indices.AddRange(indices);

            mesh.GenerateNormals();

            Vector3 centre = new Vector3(0.5f, 0.5f, 0.5f);
            for (int i = 0; i < 8; i++)
            {
                Vector3 outward = mesh.Vertices[i] - centre;
                Vector3 normal = mesh.Normals[i];
                Assert.Equal(Math.Sign(outward.X), Math.Sign(normal.X));
                Assert.Equal(Math.Sign(outward.Y), Math.Sign(normal.Y));
                Assert.Equal(Math.Sign(outward.Z), Math.Sign(normal.Z));
            }
        }
    }
}
