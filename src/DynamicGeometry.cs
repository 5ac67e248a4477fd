/*
 * Holds editable geometry: an index array and a vertex mesh whose attribute arrays callers fetch
 * and change in place. After an edit, ApplyDirtyRanges clips the changed vertex and index spans to
 * the current sizes and passes them to each registered IRangeSink, such as ModelGeometryBuffer,
 * which records them for a later upload. Equality is by object identity, and the hash is mixed
 * once from the instance when it is built.
 */
using System.Collections.Generic;
/// <summary>Geometry model</summary>
internal sealed class DynamicGeometry : GeometryBase, IMutableTypeRef, ITypeRef, IComparableKey, System.IEquatable<IComparableKey>, IBufferView {
	/// <summary>Vertex format flags</summary>
	private readonly NameFlags flags;
	/// <summary>Cached hashcode</summary>
	private readonly int hashCode;
	/// <summary>Triangle indices</summary>
	internal readonly int[] indices;
	/// <summary>Listeners</summary>
	private readonly IIndexedList<IRangeSink> listeners;
	/// <summary>Vertex buffer</summary>
	internal readonly Mesh buffer;
	/// <summary>Triangle index count</summary>
	public override int ComponentCount {
		get {
			// Indices are null when the geometry was created with no index count, so the count
			// falls back to zero.
			if (indices != null) {
				return indices.Length;
			}
			return (0);
		}
	}
	/// <summary>Vertex count</summary>
	public override int ComponentSize {
		get {
			return (buffer.VertexCount);
		}
	}
	public override NameFlags VertexFormat {
		get {
			return (flags);
		}
	}
	/// <summary>Cast as geometry</summary>
	public override IMutableTypeRef ToBuffer() {
		return (this);
	}
	public override bool Equals(IComparableKey other) {
		// Reference comparison only, so two instances with identical data are still distinct keys,
		// which matches the hash taken from the instance.
		return (object)other == (object)this;
	}
	public override int GetHashCode() {
		return (hashCode);
	}
	public override int[] GetIndices() {
		return (indices);
	}
	public override Mesh GetVertexData() {
		return (buffer);
	}
	public override string ToString() {
		return ("ModelGeometry_Dynamic");
	}
	/// <summary>Create or get vertex positions</summary>
	public LongScalar GetPositions() {
		return ((LongScalar)buffer.GetAttribute(VertexAttribute.Position));
	}
	/// <summary>Get index data</summary>
	public int[] GetIndexData() {
		return (indices);
	}
	/// <summary>Register listener</summary>
	public void AddListener(IRangeSink listener) {
		listeners.Add(listener);
	}
	/// <summary>Un-register listener</summary>
	public void RemoveListener(IRangeSink listener) {
		listeners.Remove(listener);
	}
	/// <summary>Create or get vertex colors</summary>
	public FloatVec3 GetColors() {
		return ((FloatVec3)buffer.GetAttribute(VertexAttribute.Color));
	}
	/// <summary>Create or get vertex blend indices</summary>
	public DoubleVec3 GetBlendIndices() {
		return ((DoubleVec3)buffer.GetAttribute(VertexAttribute.BlendIndices));
	}
	/// <summary>
	/// The vertex span goes to MarkIndicesDirty and the index span to MarkVerticesDirty. In
	/// ModelGeometryBuffer those methods extend the dirty vertex span and the dirty index span, so
	/// each span reaches the matching buffer. Example: with 100 vertices, a vertex span of 90 to
	/// 120 is clipped to 90 to 100 and reported as start 90, count 10. A span wholly outside the
	/// data is dropped.
	/// </summary>
	public void ApplyDirtyRanges(Point vertexRange, Point indexRange) {
		Point range = vertexRange.Intersect(Point.Range(0, ComponentSize));
		if (!range.IsEmpty) {
			int count = range.Count;
			for (int i = 0; i < listeners.Length; i++) {
				listeners.GetAt(i).MarkIndicesDirty(range.Start, count);
			}
		}
		range = indexRange.Intersect(Point.Range(0, ComponentCount));
		if (!range.IsEmpty) {
			int count = range.Count;
			for (int i = 0; i < listeners.Length; i++) {
				listeners.GetAt(i).MarkVerticesDirty(range.Start, count);
			}
		}
	}
	/// <summary>Create or get texture coordinates</summary>
	public FloatVec3 GetTexCoords(int channel) {
		// Any channel other than 0 selects the second texture coordinate set.
		return ((FloatVec3)buffer.GetAttribute((channel == 0 ? VertexAttribute.TexCoord0 : VertexAttribute.TexCoord1)));
	}
	/// <summary>Create or get vertex weights</summary>
	public FloatVec2 GetWeights(int channel) {
		return ((FloatVec2)buffer.GetAttribute((channel == 0 ? VertexAttribute.Weights0 : VertexAttribute.Weights1)));
	}
	/// <summary>Ctor</summary>
	internal DynamicGeometry(int indexCount, int vertexCount, NameFlags format) {
		int[] data;
		// An index count of zero or less leaves indices null instead of allocating an empty array.
		if (indexCount > 0) {
			data = new int[indexCount];
		}
		else {
			data = null;
		}
		indices = data;
		flags = format;
		buffer = MeshUtil.CreateMesh(format, vertexCount);
		listeners = new ArrayList<IRangeSink>(12);
		hashCode = HashCodeCombiner.MixObject((object)this, 377767874);
	}
}
