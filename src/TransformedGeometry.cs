/*
 * Presents an inner geometry with a matrix applied to its vertices, passing counts, format and
 * indices through unchanged. Vertex data is produced on each call by copying the inner mesh and
 * transforming the copy, so the inner mesh is left as it is. A further transform is folded into
 * one matrix on the inner geometry instead of nesting wrappers.
 */
using System.Collections.Generic;
/// <summary>Transformed proxy to model</summary>
internal sealed class TransformedGeometry : GeometryBase {
	/// <summary>Listening to</summary>
	private readonly ITypeRef inner;
	/// <summary>Cached hashcode</summary>
	private readonly int hashCode;
	/// <summary>Transform</summary>
	private readonly Matrix42 transform;
	/// <summary>Triangle index count</summary>
	public override int ComponentCount {
		get {
			return (inner.ComponentCount);
		}
	}
	/// <summary>Vertex count</summary>
	public override int ComponentSize {
		get {
			return (inner.ComponentSize);
		}
	}
	public override NameFlags VertexFormat {
		get {
			return (inner.VertexFormat);
		}
	}
	public override int GetHashCode() {
		return (hashCode);
	}
	public override ITypeRef Compact() {
		ITypeRef compacted = inner.Compact();
		if ((object)compacted == (object)inner) {
			return (this);
		}
		// If compaction yields a new inner geometry, the same transform is applied to it.
		// Otherwise this instance is reused.
		return (compacted.WithTransform(transform));
	}
	public override int[] GetIndices() {
		return (inner.GetIndices());
	}
	/// <summary>Vertex buffer</summary>
	public override Mesh GetVertexData() {
		Mesh original = inner.GetVertexData();
		Mesh result;
		{
			VertexAttribute[] attributes = VertexAttribute.All;
			// A fresh mesh with the inner mesh's attributes is built on every call, and nothing is
			// cached.
			result = new Mesh(original.VertexCount);
			foreach (VertexAttribute attribute in attributes) {
				if (original.HasAttribute(attribute)) {
					result.AddAttribute(attribute);
				}
			}
			original.CopyTo(0, result, 0, result.VertexCount);
			MeshUtil.TransformMesh(result, transform, 0, -1);
			return (result);
		}
	}
	/// <summary>Apply transform</summary>
	public override ITypeRef WithTransform(Matrix42 matrix) {
		// The new matrix is multiplied with the stored one and applied to the inner geometry, so
		// this wrapper is replaced instead of nested.
		return (inner.WithTransform(matrix.Multiply(transform)));
	}
	/// <summary>Ctor</summary>
	internal TransformedGeometry(ITypeRef geometry, Matrix42 matrix) {
		inner = geometry;
		transform = matrix;
		// The hash combines the inner geometry with the listed matrix elements in this exact
		// order. Changing the order changes every resulting hash.
		int hash = HashCodeCombiner.CombineObject((object)geometry, 933756779);
		hash = HashCodeCombiner.CombineDouble(matrix.M00, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M01, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M02, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M14, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M10, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M11, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M12, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M24, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M20, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M21, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M22, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M34, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M41, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M42, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M43, hash);
		hash = HashCodeCombiner.CombineDouble(matrix.M44, hash);
		hashCode = hash;
	}
}
