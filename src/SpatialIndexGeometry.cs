/*
 * Spatial index over graph edges in which each item is a link index. links[i] names an edge's two
 * end vertices, and neighbours[i] names the links adjoining its start (X) and its end (Y), or
 * holds a negative value when there is none. EdgeBoundsProvider supplies each edge's box, stores
 * the reference segment that IsValid sets for Compare, and matches duplicate or reversed links.
 * EdgeProbe measures a point's distance to an edge and names the nearest feature.
 */
using System;

/// <summary>
/// Provides a spatial index over the edges of a planar graph.
/// </summary>
internal sealed class PolygonEdgeIndex : BoundingGridQuery<int, EdgeBoundsProvider, EdgeProbe>
{
	internal PolygonEdgeIndex(Point2[] vertices, Size2[] links, Size2[] neighbours)
		: base(new EdgeBoundsProvider(vertices, links), new EdgeProbe(vertices, links, neighbours))
	{
	}
}

[Tag]
[Flag]
[Inline]
internal struct EdgeProbe : IValueEvaluator<int, Point2>
{
	private readonly Size2[] links;
	private readonly Size2[] neighbours;
	private readonly Point2[] vertices;

	public double Evaluate(Point2 refPoint, double min, int item)
	{
		Size2 node = this.links[item];
		Point2 va = this.vertices[node.X], vb = this.vertices[node.Y];
		return GeometryUtil.CartesianDistance(va.X - refPoint.X, va.Y - refPoint.Y, vb.X - refPoint.X, vb.Y - refPoint.Y);
	}

	public double Distance(Point2 refPoint, double min, int item, out Edge bestSegment, out Vector3 bestLocation)
	{
		Size2 node = this.links[item];
		Point2 va = this.vertices[node.X], vb = this.vertices[node.Y];
		// Overwrites va: X becomes the returned value and Y the position along the edge, which the
		// code below compares to 0, 0.5 and 1.
		GeometryUtil.CartesianLocation(va.X - refPoint.X, va.Y - refPoint.Y, vb.X - refPoint.X, vb.Y - refPoint.Y, out va);
		// At the end vertex, the segment lists that vertex, then the start, then the far vertex of
		// the following link, or the negative value when there is none.
		if (va.Y == 1.0)
		{
			int next = this.neighbours[item].Y;
			if (next >= 0) { next = this.links[next].Y; }
			bestSegment = new Edge(node.Y, node.X, next);
			bestLocation = new Vector3(1, 0, 0);
			return va.X;
		}

		double d = 1 - va.Y;
		// A Y of 0 or less means the start vertex, which is paired with the start of the preceding
		// link.
		if (d >= 1.0)
		{
			int next = this.neighbours[item].X;
			if (next >= 0) { next = this.links[next].X; }
			bestSegment = new Edge(node.X, next, node.Y);
			bestLocation = new Vector3(1, 0, 0);
		}
		else if (va.Y <= 0.5)
		{
			// Inside the edge, the nearer end comes first and takes the larger weight: Y 0.25
			// gives start-to-end with flag 1 and weights 0.75, 0.25, while Y 0.75 gives
			// end-to-start with -1 and the same weights.
			bestSegment = new Edge(node.X, node.Y, 1);
			bestLocation = new Vector3(d, va.Y, 0.0);
		}
		else
		{
			bestSegment = new Edge(node.Y, node.X, -1);
			bestLocation = new Vector3(va.Y, d, 0.0);
		}
		return va.X;
	}

	internal EdgeProbe(Point2[] vertices, Size2[] links, Size2[] neighbours)
	{
		this.vertices = vertices;
		this.links = links;
		this.neighbours = neighbours;
	}
}

internal sealed class EdgeBoundsProvider : IValueComparer<int, Rect2d>
{
	private Point2 refFrom;
	private Point2 refTo;

	private readonly Size2[] links;
	private readonly Point2[] vertices;


	public Rect2d Convert(int item)
	{
		Size2 link = this.links[item];
		return Rect2d.FromCorners(this.vertices[link.X], this.vertices[link.Y]);
	}

	public int Compare(int item, Rect2d bounds)
	{
		return bounds.ClassifySegment(this.refFrom, this.refTo);
	}

	/// <summary>
	/// Two items match when they are the same item, share an identical link, or have both endpoints
	/// IntersectsLinear pair by pair.
	/// </summary>
	public bool IsLess(int left, int right)
	{
		if (left == right)
		{
			return true;
		}

		Size2 leftLink, rightLink;
		leftLink = this.links[left];
		rightLink = this.links[right];
		if (leftLink.Equals(rightLink))
		{
			return true;
		}

		return this.vertices[leftLink.X].IntersectsLinear(this.vertices[rightLink.X]) && this.vertices[leftLink.Y].IntersectsLinear(this.vertices[rightLink.Y]);
	}

	/// <summary>
	/// True when link left is right reversed, so both directions of one graph edge can be matched.
	/// </summary>
	public bool IsGreater(int left, int right)
	{
		Size2 rightLink = this.links[right];
		return this.links[left].Matches(rightLink.Y, rightLink.X);
	}

	/// <summary>
	/// Stores the reference item's end points for Compare and always returns true; it must run
	/// before Compare, or Compare uses earlier or zero points.
	/// </summary>
	public bool IsValid(int reference)
	{
		Size2 link;
		link = this.links[reference];

		this.refFrom = this.vertices[link.X];
		this.refTo = this.vertices[link.Y];
		return true;
	}

	internal EdgeBoundsProvider(Point2[] vertices, Size2[] links)
	{
		this.links = links;
		this.vertices = vertices;
		this.refFrom = Point2.Zero;
		this.refTo = Point2.Zero;
	}
}
