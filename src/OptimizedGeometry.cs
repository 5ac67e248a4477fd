/*
 * Wraps a geometry and, on the first access to its counts or data, builds a compacted copy with
 * only the vertices its indices reference, renumbered in the order they are first used. Results
 * are cached in mesh and indices. VertexFormat and equality go straight to the source and do not
 * trigger this work.
 */
using System;
/// <summary>Optimized proxy to model</summary>
internal sealed class OptimizedGeometry : GeometryBase {
	public static readonly LogChannel Logger = LogFactory.GetChannel("Tinman.Engine.Models.ModelGeometry_Optimized");
	/// <summary>Proxy to model</summary>
	private readonly ITypeRef source;
	/// <summary>Cached hashcode</summary>
	private readonly int hashCode;
	/// <summary>Triangle indices</summary>
	private int[] indices;
	/// <summary>Vertex buffer</summary>
	private Mesh mesh;
	/// <summary>Triangle index count</summary>
	public override int ComponentCount {
		get {
			EnsureOptimized();
			if (indices != null) {
				return indices.Length;
			}
			return (0);
		}
	}
	/// <summary>Vertex count</summary>
	public override int ComponentSize {
		get {
			EnsureOptimized();
			return (mesh.VertexCount);
		}
	}
	public override NameFlags VertexFormat {
		get {
			return (source.VertexFormat);
		}
	}
	/// <summary>Equality</summary>
	public override bool Equals(IComparableKey other) {
		if ((object)other == (object)this) {
			return (true);
		}
		OptimizedGeometry optimized;
		if ((optimized = other as OptimizedGeometry) == null) {
			return (false);
		}
		// The cached hash is checked first as a cheap rejection before the sources are compared.
		if (hashCode != optimized.hashCode) {
			return (false);
		}
		return (source.Equals(optimized.source));
	}
	public override int GetHashCode() {
		return (hashCode);
	}
	public override ITypeRef Compact() {
		// The data is already compacted, so no further wrapping is needed.
		return (this);
	}
	public override int[] GetIndices() {
		EnsureOptimized();
		return (indices);
	}
	public override Mesh GetVertexData() {
		EnsureOptimized();
		return (mesh);
	}
	/// <summary>Ctor</summary>
	internal OptimizedGeometry(ITypeRef geometry) {
		source = geometry;
		hashCode = HashCodeCombiner.CombineObject((object)geometry, 1039448618);
	}
	/// <summary>Ensure base data</summary>
	private void EnsureOptimized() {
		try {
			// A non-null mesh marks the work as done, including after a failure.
			if (mesh != null) {
				return;
			}
			Mesh original = source.GetVertexData();
			int[] sourceIndices = source.GetIndices();
			if (sourceIndices == null) {
				mesh = original;
				indices = null;
				return;
			}
			IIndexedList<int> unique;
			IDictionaryBase<int, int> map = new ConfigHashMap<int, int>(ArrayUtil.IntHash, ArrayUtil.IntEquals, original.VertexCount);
			unique = new ArrayList<int>(sourceIndices.Length);
			// Example: source indices 5, 2, 5, 7 give unique 5, 2, 7 and map 5 to 0, 2 to 1 and 7
			// to 2. The new indices become 0, 1, 0, 2 over a three-vertex mesh.
			foreach (int index in sourceIndices) {
				if (!map.ContainsKey(index)) {
					map.SetValue(index, unique.Length);
					unique.Add(index);
				}
			}
			VertexAttribute[] attributes = VertexAttribute.All;
			mesh = new Mesh(unique.Length);
			// Only attributes present in the source mesh are added, so the copy keeps the same
			// layout.
			foreach (VertexAttribute attribute in attributes) {
				if (original.HasAttribute(attribute)) {
					mesh.AddAttribute(attribute);
				}
			}
			for (int i = 0; i < unique.Length; i++) {
				original.CopyTo(unique.GetAt(i), mesh, map.GetValueOrDefault(unique.GetAt(i), 0), 1);
			}
			indices = new int[sourceIndices.Length];
			for (int i = 0; i < indices.Length; i++) {
				indices[i] = map.GetValueOrDefault(sourceIndices[i], 0);
			}
		}
		catch (ArchiveIoException ex) {
			if (global::Logger.IsErrorEnabled(Logger)) {
				global::Logger.Error(Logger, ex);
			}
			// After an ArchiveIoException is logged, a one-vertex mesh replaces any partial
			// result, so later calls do not retry.
			mesh = new Mesh(1);
		}
	}
}
