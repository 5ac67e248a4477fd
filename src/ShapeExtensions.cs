/*
 * Works with vector shapes: it collects width runs by following linked indices, measures
 * distances, computes padded bounds, and saves the header and compressed body that ShapeBase.Read
 * expects.
 */
using System;

static partial class ShapeExtensions
{
	public static int[][] GetAllRuns(this IVectorShape shape)
	{
		int[] indices = shape.GetIndices();
		// There is one run array for each index the shape reports.
		int[][] runs = new int[indices.Length][];
		for (int i = 0; i < runs.Length; i++) {
			runs[i] = shape.GetRuns(indices[i]);
		}
		return runs;
	}

	public static int[] GetRuns(this IVectorShape shape, int start)
	{
		var list = new ArrayList<int>(12);
		var sample = shape.SampleAt(start);
		list.Add(sample.Width);
		int index = start;
		// The chain is followed until CountAt returns a negative value or loops back to start. For
		// example, with 0→3→0 the widths of samples 0 and 3 are collected.
		while ((index = shape.CountAt(index)) >= 0 && index != start) {
			sample = shape.SampleAt(index);
			list.Add(sample.Width);
		}
		// The run ends with the height of the last sample visited.
		list.Add(sample.Height);
		return list.ToArray();
	}

	public static double MeasureLength(this IVectorShape shape, Point2 point, double maxDistance = double.MaxValue)
	{
		return shape.Offset(point.X, point.Y, maxDistance);
	}

	public static double MeasureLength(this IVectorShape shape, Point2 point, out Edge edge, out Vector3 position, double maxDistance = double.MaxValue)
	{
		return shape.OffsetDetailed(point.X, point.Y, out edge, out position, maxDistance);
	}

	[Configure]
	public static Drawing ToPath(this IVectorShape shape, FilePath path)
	{
		return new OutlineShape(path, shape);
	}

	[HotPath]
	public static Rect2d GetBounds(this IVectorShape shape, double padding = 0)
	{
		// A closed shape always gets the unit square, whatever the padding.
		if (shape.IsClosed) {
			return Rect2d.FromCorners(0, 0, 1, 1);
		}
		Rect2d bounds = shape.Origin;
		// An unbounded origin falls back to the pivot.
		if (bounds.Equals(Rect2d.Unbounded)) {
			bounds = shape.Pivot;
		}
		// Padding is a fraction of the larger side. For example, a 10×4 box with padding 0.1 grows
		// by 1 on every side.
		padding = MathUtil.Max(bounds.Width, bounds.Height) * padding;
		// An empty box with zero padding is still widened by 0.5 on each side.
		if (bounds.IsEmpty && padding == 0) {
			padding = 0.5d;
		}
		return Rect2d.FromCorners(bounds.MinX - padding, bounds.MinY - padding, bounds.MaxX + padding, bounds.MaxY + padding);
	}

	public static void Save(this IVectorShape shape, BinaryStream stream)
	{
		// The header and version are written uncompressed, before the compressed body.
		stream.WriteInt64(727905341938025353L);
		ArrayUtil.WriteVarInt((ISerializableStream)stream, 1L);
		BinaryStream compressed = BufferedStreamFactory.Compressed(stream.GetBaseStream(), true, 6);
		try {
			ShapeFormat.Write((ISerializable)shape, compressed);
			compressed.Flush();
		} finally {
			// The compressed stream is flushed on success and disposed even if the write throws.
			compressed.Dispose();
		}
	}
}
