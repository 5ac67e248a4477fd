/*
 * Pairs an inner geometry with an owner material and passes every data query on to the inner
 * geometry. Operations that produce a new inner geometry reapply the owner through WithMaterial.
 * When the inner geometry returns itself, the wrapper returns itself too.
 */
using System;
/// <summary>Override drawable</summary>
internal sealed class GeometryWrapper : GeometryBase {
	/// <summary>Listening to</summary>
	private readonly ITypeRef inner;
	/// <summary>Owner</summary>
	private readonly IComparableKey owner;
	/// <summary>Triangle index count</summary>
	public override int ComponentCount {
		get {
			return (inner.ComponentCount);
		}
	}
	/// <summary>Type of drawable</summary>
	public override IComparableKey Owner {
		get {
			return (owner);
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
	/// <summary>Equality</summary>
	public override bool Equals(IComparableKey other) {
		if ((object)other == (object)this) {
			return (true);
		}
		// Two wrappers compare by their inner geometries. Any other key is compared directly with
		// the inner geometry, which matches the hash taken from the inner geometry.
		if (other is GeometryWrapper) {
			return (inner.Equals(((GeometryWrapper)other).inner));
		}
		return (inner.Equals(other));
	}
	public override int GetHashCode() {
		return (inner.GetHashCode());
	}
	public override ITypeRef WithMaterial(IComparableKey material) {
		// A different material is applied to the unwrapped inner geometry, so wrappers do not
		// stack.
		if (material.Equals(owner)) {
			return (this);
		}
		return (inner.WithMaterial(material));
	}
	public override ITypeRef Compact() {
		ITypeRef compacted = inner.Compact();
		if ((object)compacted == (object)inner) {
			return (this);
		}
		return (compacted.WithMaterial(owner));
	}
	public override int[] GetIndices() {
		return (inner.GetIndices());
	}
	public override Mesh GetVertexData() {
		return (inner.GetVertexData());
	}
	/// <summary>Apply transform</summary>
	public override ITypeRef WithTransform(Matrix42 transform) {
		ITypeRef transformed = inner.WithTransform(transform);
		if ((object)transformed == (object)inner) {
			return (this);
		}
		return (transformed.WithMaterial(owner));
	}
	/// <summary>Ctor</summary>
	internal GeometryWrapper(ITypeRef geometry, IComparableKey material) {
		inner = geometry;
		owner = material;
	}
}
