/// <summary>Override winding order</summary>
internal sealed class UnflippedGeometry : GeometryBase {
	/// <summary>Listening to</summary>
	private readonly ITypeRef inner;
	/// <summary>Cached hashcode</summary>
	private readonly int hashCode;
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
			// Only the Inverted bit is cleared. All other format flags come from the inner
			// geometry.
			return (inner.VertexFormat & ~NameFlags.Inverted);
		}
	}
	/// <summary>Equality</summary>
	public override bool Equals(IComparableKey other) {
		if ((object)other == (object)this) {
			return (true);
		}
		UnflippedGeometry unflipped;
		if ((unflipped = other as UnflippedGeometry) == null) {
			return (false);
		}
		// Different cached hashes reject the match early, before the inner geometries are
		// compared.
		if (hashCode != unflipped.hashCode) {
			return (false);
		}
		return (inner.Equals(unflipped.inner));
	}
	public override int GetHashCode() {
		return (hashCode);
	}
	public override ITypeRef WithMaterial(IComparableKey material) {
		// When the inner geometry changes, WithInvertedNormals(true) is called on the new result
		// so the override is kept. Compact and WithTransform follow the same pattern.
		ITypeRef result = inner.WithMaterial(material);
		if ((object)result == (object)inner) {
			return (this);
		}
		return (result.WithInvertedNormals(true));
	}
	public override ITypeRef Compact() {
		ITypeRef compacted = inner.Compact();
		if ((object)compacted == (object)inner) {
			return (this);
		}
		return (compacted.WithInvertedNormals(true));
	}
	public override int[] GetIndices() {
		return (inner.GetIndices());
	}
	public override Mesh GetVertexData() {
		return (inner.GetVertexData());
	}
	/// <summary>Flip the winding order</summary>
	public override ITypeRef WithInvertedNormals(bool inverted) {
		// true keeps the override and returns this instance. false removes it by returning the
		// unwrapped inner geometry.
		if (inverted) {
			return (this);
		}
		return (inner);
	}
	/// <summary>Apply transform</summary>
	public override ITypeRef WithTransform(Matrix42 transform) {
		ITypeRef transformed = inner.WithTransform(transform);
		if ((object)transformed == (object)inner) {
			return (this);
		}
		return (transformed.WithInvertedNormals(true));
	}
	/// <summary>Ctor</summary>
	internal UnflippedGeometry(ITypeRef geometry) {
		inner = geometry;
		// The hash comes from the inner geometry and a fixed seed, so two wrappers of the same
		// inner object hash alike.
		hashCode = HashCodeCombiner.CombineObject((object)geometry, 1233201893);
	}
}
