using System;

/// <summary>
/// Represents a simple polygon, one which has no holes and does not intersect itself.
/// </summary>
internal sealed class PolygonShape : CyclicRingBase
{
	public static readonly ReadContext PolygonSimpleDescriptor = new ComponentFormatOf<PolygonShape>("Shape_PolygonSimple_15", 118);

	/// <summary>
	/// Initializes a new instance of the <see cref="PolygonShape"/> class.
	/// </summary>
	[Constructor]
	public PolygonShape()
		: base(PolygonSimpleDescriptor)
	{
	}

	internal PolygonShape(Point2[] vertices, bool inverted, CoordinateSystem space, ArrayReader filter, double[][] measures)
		: base(PolygonSimpleDescriptor, inverted, vertices, space, filter, measures)
	{
	}

	public override double Offset(double x, double y, double maximum = double.MaxValue)
	{
		Edge segment;
		Vector3 location;
		return ResolveCrossing(x, y, MinimumDistance(x, y, out segment, out location), segment, location);
	}

	public override double OffsetDetailed(double x, double y, out Edge segment, out Vector3 location, double maximum = double.MaxValue)
	{
		// Turns the raw distance into the returned offset using the closest segment and location.
		double distance = ResolveCrossing(x, y, MinimumDistance(x, y, out segment, out location), segment, location);
		// A negative third field marks a reversed segment; it is clamped to zero here.
		segment = new Edge(segment.A, segment.B < 0 ? 0 : segment.B, 0);
		return distance;
	}

	public override IVectorShape Simplify()
	{
		// Reuses the same point array and flips Inverted.
		return new PolygonShape(points, !Inverted, Space, Filter, measures);
	}

	protected override IVectorShape TransformByFace(CoordinateSystem space)
	{
		return new PolygonShape(points, Inverted, space, FillBrush, measures);
	}

	protected override IVectorShape TransformByLabel(ArrayReader filter)
	{
		return new PolygonShape(points, Inverted, StrokeColor, filter, measures);
	}

	/// <summary>
	/// Works on coordinates already shifted so the reference point is the origin; min and the
	/// return value are squared distances, and the out values change only when this segment is
	/// closer.
	/// </summary>
	private static double MinimumDistance(int va, int vb, double ax, double ay, double bx, double by, double min
												, ref Edge bestSegment, ref Vector3 bestLocation)
	{
		bx -= ax;
		by -= ay;
		// Projects the origin onto the segment; a dot at or below zero means the nearest point is
		// vertex va itself.
		double dot = -ax * bx - ay * by;
		double t;
		if (dot > 0)
		{
			// Normalises the projection to a 0..1 fraction along the segment; dot at or past 1
			// means vb is nearest and is left to the next segment, where it becomes va.
			dot /= bx * bx + by * by;
			if (dot >= 1.0)
			{
				return min;
			}
			ax += bx * dot;
			ay += by * dot;
			if ((t = ax * ax + ay * ay) > min)
			{
				return min;
			}
			double v;
			// Names the segment from the nearer end, so the location weight on its first vertex is
			// always at least one half.
			if ((v = 1 - dot) > dot)
			{
				if (v < 1)
				{
					// vb wraps to vertex 0 when va is the last index, closing the ring.
					bestSegment = new Edge(va, va < vb ? va + 1 : 0, 1);
					bestLocation = new Vector3(v, dot, 0.0);
					return t;
				}
			}
			else
			{
				bestSegment = new Edge(va < vb ? va + 1 : 0, va, -1);
				bestLocation = new Vector3(dot, v, 0.0);
				return t;
			}
		}
		if ((t = ax * ax + ay * ay) > min)
		{
			return min;
		}
		min = t;
		// Vertex hit: the edge holds va with its previous and next neighbours, wrapping at both
		// ends of the ring.
		bestSegment = new Edge(va, va > 0 ? va - 1 : vb, va < vb ? va + 1 : 0);
		bestLocation = new Vector3(1, 0, 0.0);
		return min;
	}

	/// <summary>
	/// Gets the minimum distance and the associated closest segment and point from the polygon to the specified reference point.
	/// </summary>
	/// <param name="refX">The x coordinate of the reference point.</param>
	/// <param name="refY">The y coordinate of the reference point.</param>
	/// <param name="bestSegment">The closest segment.</param>
	/// <param name="bestLocation">The location on the closest segment.</param>
	/// <returns>The minimum distance.</returns>
	private double MinimumDistance(double refX, double refY, out Edge bestSegment, out Vector3 bestLocation)
	{
		Point2 va, vb;
		int v;
		double min = Double.MaxValue;
		bestSegment = Edge.Empty;
		bestLocation = Vector3.Zero;

		va = points[v = 0];
		for (int i = 1; i <= CurrentIndex; i++)
		{
			vb = points[i];
			min = MinimumDistance(v, CurrentIndex, va.X - refX, va.Y - refY, vb.X - refX, vb.Y - refY, min, ref bestSegment, ref bestLocation);

			va = vb;
			v = i;
		}
		// Closing segment from the last vertex back to vertex 0.
		vb = points[0];
		min = MinimumDistance(v, CurrentIndex, va.X - refX, va.Y - refY, vb.X - refX, vb.Y - refY, min, ref bestSegment, ref bestLocation);

		return MathUtil.Sqrt(min);
	}
}
