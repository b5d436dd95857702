/*
 * Keeps mesh geometry as parallel CPU-side lists of positions, indices, normals, colors and
 * texture coordinates, and turns them into Direct3D 11 vertex and index buffers on demand. Bind
 * checks a dirty flag; when it is set, Build disposes any old buffers, interleaves the lists into
 * one vertex per position and uploads them. Bind then sets the topology and binds both buffers to
 * the input assembler, vertex data at slot 0. GenerateNormals fills Normals from the triangle
 * indices. PrimitiveCount derives the draw count from the indices when there are any, and from the
 * vertices otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;

namespace ZENRITIX.Framework.Graphics;

public class Mesh
{
	SharpDX.Direct3D11.Buffer vertexBuffer;
	SharpDX.Direct3D11.Buffer indexBuffer;
	/// <summary>
	/// Only the constructor and Clear set this, and Build resets it, so list edits made after a
	/// Bind reach the GPU only once Clear has marked the mesh dirty again.
	/// </summary>
	bool isDirty;

	public PrimitiveType PrimitiveType { get; private set; }

	public List<Vector3> Vertices { get; } = new List<Vector3>();
	public List<uint> Indices { get; } = new List<uint>();
	public List<Vector3> Normals { get; } = new List<Vector3>();
	public List<Color> Colors { get; } = new List<Color>();
	public List<Vector2> TexCoords { get; } = new List<Vector2>();

	public Mesh(PrimitiveType primitiveType)
	{
		this.PrimitiveType = primitiveType;
		this.isDirty = true;
	}

	public void Clear()
	{
		Vertices.Clear();
		Indices.Clear();
		Normals.Clear();
		Colors.Clear();
		TexCoords.Clear();
		isDirty = true;
	}

	private void Build(GraphicsDevice graphicsDevice)
	{
		if (vertexBuffer != null)
			vertexBuffer.Dispose();
		vertexBuffer = null;

		if (indexBuffer != null)
			indexBuffer.Dispose();
		indexBuffer = null;

		if (Vertices.Count > 0)
		{
			List<VertexPositionNormalColorTexture> vertexData = new List<VertexPositionNormalColorTexture>();
			for (int i = 0; i < Vertices.Count; i++)
			{
				VertexPositionNormalColorTexture v = new VertexPositionNormalColorTexture();

				v.Position = Vertices[i];

				// An optional list is used only when it is non-empty, and then it must hold an
				// entry for every vertex index i; unused attributes keep the struct's default
				// value.
				if (Normals.Count > 0)
					v.Normal = Normals[i];

				if (Colors.Count > 0)
					v.Color = Colors[i].ToVector4();

				if (TexCoords.Count > 0)
					v.TextureCoordinate = TexCoords[i];

				vertexData.Add(v);
			}

			// Default usage with no CPU access: the contents stay fixed until the next Build
			// recreates the buffer.
			vertexBuffer = SharpDX.Direct3D11.Buffer.Create(graphicsDevice.DX11Device, BindFlags.VertexBuffer, vertexData.ToArray(), 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None);
		}

		// Non-indexed meshes leave indexBuffer null, so Bind skips SetIndexBuffer.
		if (Indices.Count > 0)
			indexBuffer = SharpDX.Direct3D11.Buffer.Create<UInt32>(graphicsDevice.DX11Device, BindFlags.IndexBuffer, Indices.ToArray(), 0, ResourceUsage.Default, CpuAccessFlags.None, ResourceOptionFlags.None);

		isDirty = false;
	}

	internal void Bind(GraphicsDevice graphicsDevice)
	{
		if (isDirty)
			Build(graphicsDevice);

		// Only these two types map to a topology; any other leaves the context's previous topology
		// in place.
		switch (PrimitiveType)
		{
			case PrimitiveType.LineList: graphicsDevice.DX11DeviceContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.LineList; break;
			case PrimitiveType.TriangleList: graphicsDevice.DX11DeviceContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList; break;
		}

		if (vertexBuffer != null)
		{
			// 12 + 12 + 16 + 8 = 48 bytes per vertex: position, normal, color as Vector4 and
			// texture coordinate.
			var stride = Utilities.SizeOf<Vector3>() + Utilities.SizeOf<Vector3>() + Utilities.SizeOf<Vector4>() + Utilities.SizeOf<Vector2>();
			graphicsDevice.DX11DeviceContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, stride, 0));
		}

		// R32_UInt matches the uint entries held in Indices.
		if (indexBuffer != null)
			graphicsDevice.DX11DeviceContext.InputAssembler.SetIndexBuffer(indexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);
	}

	public int VertexCount { get { return Vertices.Count; } }
	public int IndexCount { get { return Indices.Count; } }

	/// <summary>
	/// Each vertex gets the sum of the unit normals of every triangle that indexes it, and the sum
	/// is not normalized; a vertex shared by faces with normals (0,1,0) and (1,0,0) ends with
	/// (1,1,0). Indices are read in groups of three whatever the primitive type, and with no
	/// indices every normal stays zero.
	/// </summary>
	public void GenerateNormals()
	{
		if (PrimitiveCount > 0)
		{
			Normals.Clear();
			for (int i = 0; i < Vertices.Count; i++)
			{
				Normals.Add(Vector3.Zero);
			}

			for (int i = 0; i < Indices.Count / 3; i++)
			{
				var v0 = Vertices[(int)Indices[i * 3 + 0]];
				var v1 = Vertices[(int)Indices[i * 3 + 1]];
				var v2 = Vertices[(int)Indices[i * 3 + 2]];

				var e01 = v1 - v0;
				// The normal's direction depends on this edge order; reversing either operand of
				// the cross product flips it.
				var e02 = v0 - v2;

				var n = Vector3.Cross(e01, e02);
				n.Normalize();

				Normals[(int)Indices[i * 3 + 0]] = Normals[(int)Indices[i * 3 + 0]] + n;
				Normals[(int)Indices[i * 3 + 1]] = Normals[(int)Indices[i * 3 + 1]] + n;
				Normals[(int)Indices[i * 3 + 2]] = Normals[(int)Indices[i * 3 + 2]] + n;
			}
		}
	}

	/// <summary>
	/// Integer division drops incomplete primitives: 7 indices in a TriangleList give 2, and 5
	/// vertices in a LineList give 2; any other primitive type throws.
	/// </summary>
	public int PrimitiveCount
	{
		get
		{
			if (Indices.Count > 0)
			{
				if (PrimitiveType == PrimitiveType.LineList)
					return Indices.Count / 2;
				else if (PrimitiveType == PrimitiveType.TriangleList)
					return Indices.Count / 3;
				else
					throw new Exception("Unsupported primitive type");
			}
			else
			{
				if (PrimitiveType == PrimitiveType.LineList)
					return Vertices.Count / 2;
				else if (PrimitiveType == PrimitiveType.TriangleList)
					return Vertices.Count / 3;
				else
					throw new Exception("Unsupported primitive type");
			}
		}
	}
}
