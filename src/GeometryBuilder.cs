/*
 * Collects line, triangle and quad indices in a growing list next to a MeshBuilder that holds the
 * vertices. It then copies both into either an editable DynamicGeometry or a MemoryGeometry split
 * into a triangle range and a line range. Each added index is shifted by vertexOffset, and while
 * reversed is set the winding of triangles and the direction of lines are swapped.
 */
using System;
/// <summary>Builds geometry from indexed lines, triangles and quads</summary>
internal sealed class GeometryBuilder {
	/// <summary>Position to set indices</summary>
	private int startIndex;
	/// <summary>Relative offset to write indices</summary>
	private int vertexOffset;
	/// <summary>Reversed order changes</summary>
	private bool reversed;
	/// <summary>Working indices</summary>
	private readonly ArrayList<int> indices;
	/// <summary>Mesh builder</summary>
	private readonly MeshBuilder builder;
	/// <summary>Index count</summary>
	public int VertexCount {
		get {
			return (indices.Size - startIndex);
		}
	}
	/// <summary>Mesh builder</summary>
	public MeshBuilder Layouts {
		get {
			return builder;
		}
	}
	/// <summary>Create dynamic geometry</summary>
	public IMutableTypeRef CreateGeometry(int winding) {
		NameFlags flags;
		DynamicGeometry geometry;
		Mesh mesh = builder.BuildMesh();
		// A winding of zero keeps the flags derived from the mesh, a negative winding clears
		// Inverted, and a positive winding sets it.
		flags = MeshUtil.GetVertexFlags(mesh, winding == 0);
		if (winding < 0) {
			flags &= ~NameFlags.Inverted;
		}
		else if (winding > 0) {
			flags |= NameFlags.Inverted;
		}
		geometry = new DynamicGeometry(indices.Size, builder.Count, flags);
		if (indices.Size > 0) {
			// Skipped when there are no indices, because DynamicGeometry then has a null index
			// array.
			indices.CopyTo(geometry.indices, 0);
		}
		mesh.CopyTo(0, geometry.buffer, 0, mesh.VertexCount);
		return geometry;
	}
	/// <summary>Create geometry split into triangles and lines</summary>
	public IQualifiedTypeRef CreateSubset(int count) {
		if (count < 0) {
			count = VertexCount;
		}
		// Example: with 10 indices and count 6, the first 6 indices form triangles and the
		// remaining 4 form two lines. A negative count makes every index part of the triangle
		// range.
		int rest = VertexCount - count;
		PrimitiveRange first = count == 0 ? PrimitiveRange.Empty : PrimitiveRange.IndexedTriangles(0, count, 0);
		PrimitiveRange second = rest == 0 ? PrimitiveRange.Empty : PrimitiveRange.IndexedLines(count, rest, 0);
		return CreateMemoryGeometry(first, second);
	}
	/// <summary>Create memory geometry</summary>
	public IQualifiedTypeRef CreateMemoryGeometry(PrimitiveRange first, PrimitiveRange second) {
		int[] data = indices.Size > 0 ? indices.ToArray() : null;
		Mesh mesh = builder.BuildMesh();
		// The ranges are passed in swapped order, so the Offset range of the MemoryGeometry
		// receives the second argument.
		return new MemoryGeometry(data, second, first, mesh);
	}
	/// <summary>Add line</summary>
	public void AddPair(int a, int b) {
		if (reversed) {
			// XOR swap of a and b reverses the direction of the line.
			b ^= a;
			a ^= b;
			b ^= a;
		}
		indices.Add(vertexOffset + a);
		indices.Add(vertexOffset + b);
	}
	/// <summary>Add quad</summary>
	public void AddQuad(int a, int b, int c, int d) {
		// Splits the quad along the a-c diagonal into two triangles with the same winding as
		// a-b-c-d.
		AddTriangle(a, b, c);
		AddTriangle(a, c, d);
	}
	/// <summary>Add triangle</summary>
	public void AddTriangle(int a, int b, int c) {
		if (reversed) {
			b ^= c;
			c ^= b;
			b ^= c;
		}
		indices.Add(vertexOffset + a);
		indices.Add(vertexOffset + b);
		indices.Add(vertexOffset + c);
	}
	/// <summary>Ctor</summary>
	internal GeometryBuilder() {
		builder = new MeshBuilder();
		indices = new ArrayList<int>(12);
	}
}
