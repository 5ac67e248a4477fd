using System;

/// <summary>
/// Turns collected model edges into a single indexed line DrawCall.
/// </summary>
sealed class EdgeLineBuilder : ModelBuilderBase {
	private bool recursive;
	private Int32 layer;
	private IStyleSheet material;
	private DoubleVector4 offset;
	private readonly AdjacencyBuilder buffer;
	public EdgeLineBuilder() {
		offset = DoubleVector4.Zero;
		buffer = new AdjacencyBuilder();
	}
	public override ModelNode CreateDrawData(IModelNode materials, ModelAttributes info, ModelNode passed) {
		ModelNode node = passed;
		DrawCall call;
		IMutableTypeRef geometry;
		// With no previous node, the buffer is refilled and a new node is created.
		if (node == null) {
			buffer.ResetBuffers();
			Collect(materials, info, Affine3d.Identity);
			buffer.Release();
			// Points and EdgeKeys are read only after Release and Flush.
			buffer.Flush();
			node = new ModelNode(materials.Metadata, ScanFlags.Lines);
			call = new DrawCall();
			node.Add(call);
			Int32 pointCount = buffer.Points.Count;
			// With no points, no geometry is made, so the node holds an empty DrawCall and the
			// index step below is skipped.
			if (pointCount > 0) {
				// Two indices per edge key; for example, 12 edges reserve 24 indices.
				geometry = GeometryBase.CreatePoints(pointCount, NameFlags.None, buffer.EdgeKeys.Count * 2);
				DoubleVec3 vertices = geometry.GetVertices();
				for (Int32 c5 = 0; c5 < vertices.Count; ++c5)
					vertices.SetVector(c5, buffer.Points.Get(c5));
				call.Geometry = geometry;
			} else
				geometry = null;
		} else {
			call = null;
			geometry = null;
			DrawCall existing;
			// On reuse the buffer is not refilled. The node is kept only if it has exactly one
			// DrawCall whose vertex count still matches the buffer's point count.
			if (node.Count == 1 && (existing = node.GetPart(0) as DrawCall) != null) {
				IMutableTypeRef existingGeometry = existing.Geometry as IMutableTypeRef;
				if (existingGeometry != null && existingGeometry.VertexCount == buffer.Points.Count) {
					call = existing;
					geometry = existingGeometry;
				}
			}
		}
		if (call != null && geometry != null) {
			Int32[] indices = geometry.GetIndexData();
			Point indexRange;
			// With a zero offset, every edge is written in order: pair i goes to slots 2i and
			// 2i+1. Because c1 is even, c1|1 equals c1+1.
			if (offset.Equals(DoubleVector4.Zero)) {
				Size2[] j = buffer.EdgeKeys.Items;
				for (Int32 c1 = 0; c1 < indices.Length; c1 += 2) {
					Size2 c3 = j[c1 >> 1];
					indices[c1] = c3.X;
					indices[c1 | 1] = c3.Y;
				}
				indexRange = Point.Create(0, indices.Length);
			} else {
				// Otherwise Accumulate picks edges through VertexIds, and only 2 * VertexIds.Count
				// indices are written.
				buffer.Accumulate(offset);
				Size2[] k = buffer.EdgeKeys.Items;
				Int32[] c2 = buffer.VertexIds.Items;
				Int32 l = buffer.VertexIds.Count;
				for (Int32 c3 = 0; c3 < l; ++c3) {
					Size2 x = k[c2[c3]];
					Int32 c4 = c3 << 1;
					indices[c4] = x.X;
					indices[c4 | 1] = x.Y;
				}
				indexRange = Point.Create(0, l * 2);
			}
			// Only the written index range is marked dirty; the vertex range is left empty.
			geometry.ApplyDirtyRanges(Point.Empty, indexRange);
			call.Batch = PrimitiveRange.IndexedLines(indexRange.Start, indexRange.Length, 0);
			call.Layer = layer;
			call.Material = material;
		}
		return node;
	}
	private void Collect(IModelNode node, ModelAttributes attributes, Affine3d x) {
		// A hidden node is skipped together with its whole subtree.
		if ((attributes.GetMode(node) & ElementDisplayFlags.Hidden) != 0)
			return;
		buffer.PointMapper = x;
		NodeTraversal.Visit(node.Container, buffer);
		if (!recursive)
			return;
		for (Int32 y = 0; y < node.Index; ++y) {
			IModelNode child = node.GetChild(y);
			Affine3d transform = attributes.GetOrientation(child);
			// Child orientation, then the slot's local transform, then the parent transform x, so
			// child points land in the parent's space.
			transform = transform.Multiply(NodeTransforms.GetLocal(node, y));
			Collect(child, attributes, transform.Multiply(x));
		}
	}
}
