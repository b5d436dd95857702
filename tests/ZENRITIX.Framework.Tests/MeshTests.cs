using System;
using System.IO;
using System.Linq;
using System.Text;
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
        public void Stl_file_read_and_written_back_keeps_its_triangles_with_the_read_normals()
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
            byte[] expected = File.ReadAllBytes(source);
            byte[] actual = File.ReadAllBytes(copy);
            Assert.Equal(expected.Length, actual.Length);
            Assert.Equal(expected.Take(84), actual.Take(84));
            for (int t = 84; t < expected.Length; t += 50)
            {
                // The reader keeps each normal negated and the writer writes the mesh's normal as it is.
                for (int i = 0; i < 12; i += 4)
                    Assert.Equal(-BitConverter.ToSingle(expected, t + i), BitConverter.ToSingle(actual, t + i));
                Assert.Equal(expected.Skip(t + 12).Take(38), actual.Skip(t + 12).Take(38));
            }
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
        public void Xml_mesh_file_gives_its_vertices_colours_and_triangles_with_outward_normals()
        {
            // A unit cube: 8 shared corners, triangles counter-clockwise seen from outside.
            StringBuilder xml = new StringBuilder("<Mesh><Vertices>");
            for (int i = 0; i < 8; i++)
            {
                xml.AppendFormat("<Vertex X=\"{0}\" Y=\"{1}\" Z=\"{2}\" C=\"#{3:X2}0000\" />", i & 1, (i >> 1) & 1, (i >> 2) & 1, i * 16);
            }

            xml.Append("</Vertices><Triangles>");
            uint[] indices = { 0,3,1, 0,2,3,  4,7,6, 4,5,7,  0,5,4, 0,1,5,  2,7,3, 2,6,7,  0,6,2, 0,4,6,  1,7,5, 1,3,7 };
            for (int t = 0; t < indices.Length; t += 3)
            {
                xml.AppendFormat("<Triangle I1=\"{0}\" I2=\"{1}\" I3=\"{2}\" />", indices[t], indices[t + 1], indices[t + 2]);
            }

            xml.Append("</Triangles></Mesh>");
            string path = Path.Combine(directory, "cube.mesh");
            File.WriteAllText(path, xml.ToString());

            Mesh mesh = MeshReader.ReadMeshFile(path);

            Assert.Equal(8, mesh.VertexCount);
            Assert.Equal(new Vector3(1, 1, 0), mesh.Vertices[3]);
            Assert.Equal(new byte[] { 48, 0, 0, 255 }, new[] { mesh.Colors[3].R, mesh.Colors[3].G, mesh.Colors[3].B, mesh.Colors[3].A });
            Assert.Equal(new uint[] { 0, 1, 3 }, mesh.Indices.GetRange(0, 3));
            Vector3 centre = new Vector3(0.5f, 0.5f, 0.5f);
            for (int i = 0; i < 8; i++)
            {
                // Each corner sums the normals of its triangles, so it points out of the cube.
                Vector3 outward = mesh.Vertices[i] - centre;
                Vector3 normal = mesh.Normals[i];
                Assert.Equal(Math.Sign(outward.X), Math.Sign(normal.X));
                Assert.Equal(Math.Sign(outward.Y), Math.Sign(normal.Y));
                Assert.Equal(Math.Sign(outward.Z), Math.Sign(normal.Z));
            }
        }
    }
}
