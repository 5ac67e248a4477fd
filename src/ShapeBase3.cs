/*
 * Holds a shape's vertex array, optional per-vertex measure and elevation arrays, and the bounding
 * box derived from the vertices. Decode and the value-taking constructor both fill the arrays and
 * then call UpdateBounds and UpdateValueFlags, so the box, tolerance and flag set are recomputed
 * from the new data. Bounds works out ring winding lazily through ComputeWinding, and Weight
 * reaches the value arrays through the slot mapping of IndexFromFlag.
 */
using System;


internal abstract class ShapeBase3 : ShapeBase
{
	protected double tolerance;
	/// <summary>
	/// Slot 0 holds measures and slot 1 elevations (see FlagFromIndex); a null slot or a null array
	/// means that kind of value is absent.
	/// </summary>
	protected double[][] measures;
	protected Rect2d boundingBox;
	protected Point2[] points;
	/// <summary>
	/// 0 means winding not yet computed or matching WindingSign, 1 means the summed ring area has
	/// the other sign, -1 means the shape is not a polygon.
	/// </summary>
	private int orientation;
	private StyleFlags2 valueFlags;

	public sealed override ConfigValue ToConfig() {
		return ShapeCodec.Holder.Get().WriteShapeNode(this);
	}

	public sealed override Rect2d Bounds
	{
		get
		{
			if ((orientation == 0)) {
				ComputeWinding();
			} 
			// Only a polygon whose total ring area sign differs from WindingSign (orientation 1)
			// reports Rect2d.Unbounded; other shapes return the vertex box.
			bool bounded = (orientation <= 0);
			if ((bounded)) {
				return boundingBox;
			} 
			return Rect2d.Unbounded;
		}
	}

	public override int ChildCount
	{
		get
		{
			return 2;
		}
	}

	public override Alignment Kind
	{
		get
		{
			// Triangles take precedence over edges, and edges count as polygons only when
			// WindingSign is non-zero; a shape with neither is treated as points.
			bool hasTriangles = (TriangleCount > 0);
			if ((hasTriangles)) {
				return Alignment.Triangles;
			} 
			bool hasEdges = (EdgeCount > 0);
			if ((hasEdges)) {
				bool hasWinding = (WindingSign != 0);
				if ((hasWinding)) {
					return Alignment.Polygons;
				} 
				return Alignment.Lines;
			} 
			return Alignment.Points;
		}
	}

	public sealed override StyleFlags2 FlagSet
	{
		get
		{
			return valueFlags;
		}
	}

	public sealed override Rect2d DefaultBounds
	{
		get
		{
			return boundingBox;
		}
	}

	public sealed override int VertexCount
	{
		get
		{
			return points.Length;
		}
	}

	[HotPath]
	public static StyleFlags2 FlagFromIndex(int index) {
		switch (index) {
		case 0:
			return StyleFlags2.Measure;
		case 1:
			return StyleFlags2.Elevation;
		}
		return 0;
	}

	[HotPath]
	public static int IndexFromFlag(StyleFlags2 flag) {
		switch (flag) {
		case StyleFlags2.Measure:
			return 0;
		case StyleFlags2.Elevation:
			return 1;
		}
		return -1;
	}

	public override ISerializable Decode(int version, BinaryStream2 stream) {
		base.Decode(version, stream);
		// The flag passed to the point reader is true only for streams newer than version 1.
		points = Point2.Serializer.ReadArray(stream, (version > 1));
		// Version 1 streams carry no measure block. A negative stored length stands for a null
		// measures array, mirroring the -1 written by Encode.
		bool hasMeasures = (version >= 2);
		if ((hasMeasures)) {
			int count = (int) ArrayUtil.ReadLength(stream);
			bool none = (count < 0);
			if ((none)) {
				measures = null;
			} else {
				measures = new double[count][];
				for (int i = 0; (i < measures.Length); i++) {
					measures[i] = stream.ReadDoubleArray();
				}
			} 
		} else {
			measures = null;
		} 
		// Resetting to 0 makes the next Bounds read recompute winding for the newly read vertices.
		orientation = 0;
		UpdateBounds();
		UpdateValueFlags();
		return this;
	}

	public override void Encode(int version, BinaryStream2 stream) {
		base.Encode(version, stream);
		// Writes the version-2 layout: points with the flag set, then the measure block.
		Point2.Serializer.WriteArray(stream, points, true);
		if ((measures != null)) {
			ArrayUtil.WriteLength(stream, measures.Length);
			foreach (double[] values in measures) {
				stream.WriteDoubleArray(values);
			}

			return;
		} 
		ArrayUtil.WriteLength(stream, -1);
	}

	public override double Weight(int index, StyleFlags2 flag) {
		// Masking with valueFlags turns a request for an absent kind into 0, giving slot -1 and
		// NaN. Example: valueFlags Measure with flag Elevation masks to 0, so NaN; flag Measure
		// gives slot 0 and measures[0][index].
		int slot = IndexFromFlag(valueFlags & flag);
		bool known = (slot >= 0);
		if ((known)) {
			double[] values = measures[slot];
			bool present = (values != null);
			if ((present)) {
				return values[index];
			} 
		} 
		return MathUtil.NaN;
	}

	public override Point2 VertexAt(int index) {
		return points[index];
	}

	protected ShapeBase3(ReadContext context) : base(context, null, null) {
		boundingBox = Rect2d.Empty;
	}

	/// <summary>
	/// vertices must be non-null, since UpdateBounds reads its length.
	/// </summary>
	protected ShapeBase3(ReadContext context, Point2[] vertices, CoordinateSystem coordinateSystem, ArrayReader metadata, double[][] values) : base(context, coordinateSystem, metadata) {
		points = vertices;
		measures = values;
		boundingBox = Rect2d.Empty;
		UpdateBounds();
		UpdateValueFlags();
	}

	private void ComputeWinding() {
		bool isPolygon = (Kind == Alignment.Polygons);
		if ((isPolygon)) {
			// Each start index begins a ring; the walk follows CountAt until it returns -1 or
			// loops back to the start, summing the cross products of each edge's endpoints, which
			// is twice the ring's signed area.
			int[] starts = GetIndices();
			double area = 0;
			foreach (int start in starts) {
				int i = start;
				double ringArea = 0;
				do {
					Size2 edge = SampleAt(i);
					ringArea += VertexAt(edge.From).Cross(VertexAt(edge.To));
					i = CountAt(i);
				} while ((i != -1 && i != start));
				area += ringArea;
			}

			orientation = (MathUtil.Sign(area) != WindingSign) ? 1 : 0;
			return;
		} 
		orientation = -1;
	}

	private void UpdateValueFlags() {
		valueFlags = 0;
		bool none = (measures == null);
		if ((none)) {
			return;
		} 
		for (int i = 0; (i < measures.Length); i++) {
			bool present = (measures[i] != null);
			if ((present)) {
				// Slots past index 1 add no flag, since FlagFromIndex returns 0 for them.
				valueFlags |= FlagFromIndex(i);
			} 
		}
	}

	private void UpdateBounds() {
		double minX, maxX, minY, maxY;
		// With no vertices the extremes keep their seed values, so the box is built from inverted
		// corners.
		minX = minY = System.Double.MaxValue;
		maxX = maxY = System.Double.MinValue;
		Point2[] vertices = points;
		for (int i = 0; (i < vertices.Length); i++) {
			Point2 point = vertices[i];
			bool belowMinX = (point.X < minX);
			if ((belowMinX)) {
				minX = point.X;
			} 
			bool aboveMaxX = (point.X > maxX);
			if ((aboveMaxX)) {
				maxX = point.X;
			} 
			bool belowMinY = (point.Y < minY);
			if ((belowMinY)) {
				minY = point.Y;
			} 
			bool aboveMaxY = (point.Y > maxY);
			if ((aboveMaxY)) {
				maxY = point.Y;
			} 
		}

		boundingBox = Rect2d.FromCorners(minX, minY, maxX, maxY);
		// Example: a 100 by 50 box gives (100 + 50) * 5e-15 = 7.5e-13.
		tolerance = (boundingBox.Width + boundingBox.Height) * 5.0E-15;
	}
}
