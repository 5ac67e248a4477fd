/*
 * Owns the render group built from a geometry's vertex and index data. Static geometry is encoded
 * and uploaded once in the constructor. Mutable geometry gets dynamic buffers, registers this
 * object as a listener, and has its whole range marked dirty, so the first UploadPending fills it.
 * Later edits reported through the IRangeSink methods widen the dirty spans, and UploadPending
 * writes only those spans and then clears them.
 */
using System;
/// <summary>Geometry buffer</summary>
internal sealed class ModelGeometryBuffer : ResourceBase, IRangeSink {
	/// <summary>Source geometry</summary>
	private IMutableTypeRef source;
	/// <summary>Vertex writer</summary>
	private IVertexWriter vertexWriter;
	/// <summary>Geometry buffers</summary>
	[Borrowed] private IRenderGroup renderGroup;
	/// <summary>Current flags</summary>
	internal NameFlags flags;
	/// <summary>Dirty index data</summary>
	private Point dirtyIndices;
	/// <summary>Dirty vertex data</summary>
	private Point dirtyVertices;
	/// <summary>Buffer usage</summary>
	public override ValueKind Usage {
		get {
			return renderGroup.Value;
		}
	}
	public IRenderGroup Geometry {
		get {
			return renderGroup;
		}
	}
	/// <summary>Size in bytes</summary>
	public override long ByteSize {
		get {
			return (ArrayUtil.SizeOf(renderGroup.Vertices) + ArrayUtil.SizeOf(renderGroup.Indices));
		}
	}
	/// <summary>Ctor</summary>
	public ModelGeometryBuffer(IElementNode node, ITypeRef geometry) {
		try {
			dirtyIndices = Point.Empty;
			dirtyVertices = Point.Empty;
			IndexBuffer indexBuffer;
			Mesh mesh = geometry.GetVertexData();
			// The writer is built from the geometry's vertex format and visits the mesh before any
			// buffer exists. A TinmanException from that visit is reported, and the constructor
			// returns at that point.
			vertexWriter = MeshUtil.BuildVertexFormat(flags = geometry.VertexFormat);
			VertexArray vertexArray;
			try {
				vertexWriter.Visit(mesh);
			} catch (TinmanException ex) {
				TinmanException.ReportImpossible("ModelGeometryBuffer.ModelGeometryBuffer", ex);
				return;
			}
			if (geometry is IMutableTypeRef) {
				source = (IMutableTypeRef)geometry;
				source.AddListener(this);
				int count;
				if ((count = source.ComponentCount) > 0) {
					// Dynamic buffers are only sized here. Their contents come from UploadPending,
					// because both full ranges are marked dirty.
					indexBuffer = node.Device.CreateIndexBuffer(count, ShapeFlags.Dynamic);
					dirtyIndices = Point.Range(0, count);
				}
				else {
					indexBuffer = null;
				}
				count = source.ComponentSize;
				vertexArray = node.Device.CreateVertexArray(vertexWriter.Bounds, count, ShapeFlags.Dynamic);
				dirtyVertices = Point.Range(0, count);
			}
			else {
				int[] indices;
				if ((indices = geometry.GetIndices()) != null) {
					indexBuffer = node.Device.CreateIndexBuffer(indices, 0, 0);
				}
				else {
					indexBuffer = null;
				}
				// Static path: vertices are encoded into a temporary buffer of VertexCount times
				// stride bytes, handed to the device, and the temporary buffer is then disposed.
				ByteBuffer data = ByteBuffer.Allocate((mesh.VertexCount * vertexWriter.Bounds.Stride));
				try {
					vertexWriter.Begin(data, null);
					vertexWriter.WriteVertices(0, mesh.VertexCount, null);
					vertexWriter.End();
					vertexArray = node.Device.CreateVertexArray(vertexWriter.Bounds, data.Flip());
				}
				finally {
					data.Dispose();
				}
				// Static geometry gets no later writes, because no listener is registered and both
				// dirty spans stay empty.
				vertexWriter = null;
			}
			renderGroup = node.CreateRenderGroup(vertexArray, indexBuffer, null);
		}
		catch (System.Exception) {
			// Any failure disposes what has been built so far, which also unregisters the
			// listener, before the exception is rethrown.
			Dispose();
			throw;
		}
	}
	/// <summary>Dirty indices [will be uploaded in <see cref="UploadPending"/>]</summary>
	public void MarkVerticesDirty(int start, int count) {
		// Grows the dirty span so that it holds both the first and the last index of the reported
		// run. DynamicGeometry calls this with its clipped index span.
		dirtyIndices = dirtyIndices.Include(start).Include((start + count) - 1);
	}
	/// <summary>Upload dirty vertex/index data</summary>
	public void UploadPending() {
		if (!dirtyIndices.IsEmpty) {
			((IGridBuffer)renderGroup.Indices).WriteIndices(dirtyIndices.Start, source.GetIndexData(), dirtyIndices.Start, dirtyIndices.Count, Anchor.None);
			dirtyIndices = Point.Empty;
		}
		if (!dirtyVertices.IsEmpty) {
			VertexArray vertices = renderGroup.Vertices;
			// The whole vertex buffer is locked, and the writer encodes only the dirty vertex span
			// before the flush.
			ByteBuffer data = ((IGridBuffer)vertices).Lock(Anchor.None, -1);
			vertexWriter.Begin(data, vertices);
			vertexWriter.WriteVertices(dirtyVertices.Start, dirtyVertices.Count, null);
			vertexWriter.End();
			vertices.Flush();
			dirtyVertices = Point.Empty;
		}
	}
	/// <summary>Dirty vertices [will be uploaded in <see cref="UploadPending"/>]</summary>
	public void MarkIndicesDirty(int start, int count) {
		dirtyVertices = dirtyVertices.Include(start).Include((start + count) - 1);
	}
	/// <summary>Debug name of this object</summary>
	protected override string DebugName {
		get {
			return ("ModelGeometryBuffer");
		}
	}
	/// <summary>Dispose of managed resources</summary>
	protected override void ReleaseResources() {
		if (source != null) {
			source.RemoveListener(this);
			source = null;
		}
		if (renderGroup != null) {
			renderGroup.Dispose();
			renderGroup = null;
		}
		vertexWriter = null;
		base.ReleaseResources();
	}
	/// <summary>Replace geometry</summary>
	internal void ReplaceGeometry(IElementNode node, [Borrowed] VertexArray vertices) {
		// Bindings of the current buffers are taken before the old group is disposed, then reused
		// in a new group together with the extra vertex array.
		VertexArray current = (VertexArray)renderGroup.Vertices.AsBinding();
		IndexBuffer indices;
		if (renderGroup.Indices == null) {
			indices = null;
		}
		else {
			indices = (IndexBuffer)renderGroup.Indices.AsBinding();
		}
		renderGroup.Dispose();
		renderGroup = null;
		renderGroup = node.CreateRenderGroup(current, indices, vertices);
	}
}
