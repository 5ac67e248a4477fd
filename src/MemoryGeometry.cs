/// <summary>Geometry model</summary>
internal sealed class MemoryGeometry : GeometryBase, IQualifiedTypeRef, ITypeRef, IComparableKey, System.IEquatable<IComparableKey>, IBufferView {
	/// <summary>Vertex format flags</summary>
	private readonly NameFlags flags;
	/// <summary>Cached hashcode</summary>
	private readonly int hashCode;
	/// <summary>Triangle indices</summary>
	private readonly int[] indices;
	/// <summary>First primitive range</summary>
	private readonly PrimitiveRange offset;
	/// <summary>Second primitive range</summary>
	private readonly PrimitiveRange count;
	/// <summary>Vertex buffer</summary>
	private readonly Mesh mesh;
	/// <summary>Triangle index count</summary>
	public override int ComponentCount {
		get {
			// A null index array means non-indexed geometry, reported as zero indices.
			if (indices != null) {
				return indices.Length;
			}
			return (0);
		}
	}
	/// <summary>First primitive range</summary>
	public PrimitiveRange Offset {
		get {
			return (offset);
		}
	}
	/// <summary>Second primitive range</summary>
	public PrimitiveRange Count {
		get {
			return (count);
		}
	}
	/// <summary>Vertex count</summary>
	public override int ComponentSize {
		get {
			return (mesh.VertexCount);
		}
	}
	public override NameFlags VertexFormat {
		get {
			return (flags);
		}
	}
	/// <summary>
	/// The value is computed once in the constructor and does not follow later changes to the mesh.
	/// </summary>
	public override int GetHashCode() {
		return (hashCode);
	}
	public override int[] GetIndices() {
		return (indices);
	}
	public override Mesh GetVertexData() {
		return (mesh);
	}
	public override string ToString() {
		return ("ModelGeometry_Memory");
	}
	/// <summary>Ctor</summary>
	internal MemoryGeometry(int[] data, PrimitiveRange first, PrimitiveRange second, Mesh vertices) {
		// The index array and the mesh are kept by reference, without copying.
		indices = data;
		offset = first;
		count = second;
		mesh = vertices;
		// Flags are derived from the vertex mesh instead of being passed in.
		flags = MeshUtil.GetVertexFlags(vertices, true);
		// The hash mixes only flags, sizes and ranges, never index or vertex contents, so
		// different data with the same shape hashes alike.
		int hash = HashCodeCombiner.MixInt((int)flags, 390368979);
		hash = HashCodeCombiner.MixInt((data == null ? 0 : data.Length), hash);
		hash = HashCodeCombiner.CombineInt(first.GetHashCode(), hash);
		hash = HashCodeCombiner.CombineInt(second.GetHashCode(), hash);
		hash = HashCodeCombiner.MixInt(vertices.VertexCount, hash);
		hashCode = hash;
	}
}
