/*
 * Spatial index over the closed ring of a polygon's vertices, where item i is the segment from
 * vertex i to the next one and the last wraps to vertex 0. SegmentBoundsProvider supplies each
 * segment's box and the reference segment for Compare. VertexProbe measures the distance to a
 * segment and names the nearest vertex or side, taking neighbours from the wrap-around order.
 */
using System;

/// <summary>
/// Provides a spatial indexing service from a polygon's vertices.
/// </summary>
internal sealed class PolygonVertexTree : BoundingGridQuery<int, SegmentBoundsProvider, VertexProbe>
{
	internal PolygonVertexTree(Point2[] vertices)
		: base(new SegmentBoundsProvider(vertices), new VertexProbe(vertices))
	{
	}
}

[Tag]
[Flag]
[Inline]
internal struct VertexProbe : IValueEvaluator<int, Point2>
{
	private readonly int vmax;
	private readonly Point2[] vertices;


	public double Evaluate(Point2 refPoint, double min, int item)
	{
		Point2 va = vertices[item], vb = vertices[NextVertex(item)];
		return GeometryUtil.CartesianDistance(va.X - refPoint.X, va.Y - refPoint.Y, vb.X - refPoint.X, vb.Y - refPoint.Y);
	}

	public double Distance(Point2 refPoint, double min, int item, out Edge bestSegment, out Vector3 bestLocation)
	{
		int next = NextVertex(item);
		Point2 va = vertices[item], vb = vertices[next];
		GeometryUtil.CartesianLocation(va.X - refPoint.X, va.Y - refPoint.Y, vb.X - refPoint.X, vb.Y - refPoint.Y, out va);
		if (va.Y == 1)
		{
			// At the end vertex, the segment lists that vertex, then the start, then the vertex
			// after it; the start-vertex case below uses the vertex before the start instead.
			bestSegment = new Edge(next, item, NextVertex(next));
			bestLocation = new Vector3(1, 0, 0);
			return va.X;
		}

		double d = 1 - va.Y;
		if (d >= 1.0)
		{
			bestSegment = new Edge(item, PreviousVertex(item), next);
			bestLocation = new Vector3(1, 0, 0);
		}
		else if (va.Y <= 0.5)
		{
			// Interior points put the nearer end first with the larger weight, flagged 1 when
			// forward and -1 when reversed.
			bestSegment = new Edge(item, next, 1);
			bestLocation = new Vector3(d, va.Y, 0.0);
		}
		else
		{
			bestSegment = new Edge(next, item, -1);
			bestLocation = new Vector3(va.Y, d, 0.0);
		}
		return va.X;
	}

	internal VertexProbe(Point2[] vertices)
	{
		this.vertices = vertices;
		// vmax is the last index, so with 5 vertices NextVertex(4) is 0 and PreviousVertex(0) is
		// 4.
		this.vmax = vertices.Length - 1;
	}

	private int NextVertex(int item)
	{
		if (item >= this.vmax)
		{
			return 0;
		}
		return item + 1;
	}

	private int PreviousVertex(int item)
	{
		if (item <= 0)
		{
			return this.vmax;
		}
		return item - 1;
	}
}

internal sealed class SegmentBoundsProvider : IValueComparer<int, Rect2d>
{
	private Point2 refFrom;
	private Point2 refTo;

	private readonly int vmax;
	private readonly Point2[] vertices;


	public Rect2d Convert(int item)
	{
		return Rect2d.FromCorners(this.vertices[item], this.vertices[item < this.vmax ? item + 1 : 0]);
	}

	public int Compare(int item, Rect2d bounds)
	{
		return bounds.ClassifySegment(this.refFrom, this.refTo);
	}

	public bool IsLess(int finger, int entry)
	{
		if (finger == entry)
		{
			return true;
		}
		// Two items match when they are equal or their start vertices IntersectsLinear; IsGreater
		// below never reports a match.
		return this.vertices[finger].IntersectsLinear(this.vertices[entry]);
	}

	public bool IsGreater(int finger, int entry)
	{
		return false;
	}

	public bool IsValid(int reference)
	{
		// Must run before Compare; it sets the reference segment using the same wrap-around as
		// Convert.
		this.refFrom = this.vertices[reference];
		this.refTo = this.vertices[reference < this.vmax ? reference + 1 : 0];

		return true;
	}

	internal SegmentBoundsProvider(Point2[] vertices)
	{
		this.vertices = vertices;
		this.vmax = vertices.Length - 1;
		this.refFrom = Point2.Zero;
		this.refTo = Point2.Zero;
	}
}
