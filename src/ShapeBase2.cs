/*
 * Default behaviour for a 2D vector shape. Most properties and hooks return neutral values (zero
 * counts, -1 indices, NaN points, empty space and filter), so a subclass overrides only what it
 * supports. Measure rates the shape against a rectangle by recursive subdivision: each cell is
 * tested with the signed distance that Offset returns, and the area can first be mapped through an
 * IVectorFactory. Resample converts between point, segment, polyline and face forms by copying
 * every vertex into a Triangulator from ShapeBase.Create and feeding it the edges or faces. The
 * static Read/Write helpers store an empty space or filter as null.
 */
#nullable disable
using System;

abstract partial class ShapeBase2: SerializableBase, IVectorShape, ILayoutInfo, IFactory, IVectorTransforms, ISerializable
{
	/// <summary>
	/// Shared zero-length result of GetIndices for shapes that are not polylines, so callers never
	/// receive null.
	/// </summary>
	private static readonly int[] EmptyIndices = new int[0];

	/// <summary>
	/// Filled on the first GetIndices call for a Polylines shape and never cleared, so later
	/// changes to EdgeCount or PointAt links are not reflected.
	/// </summary>
	private int[] cachedIndices;

	protected ShapeBase2(ReadContext context)
		: base(context)
	{
	}

	public abstract ConfigValue ToConfig();

	public abstract Rect2d Bounds { get; }

	/// <summary>
	/// The Measure helpers treat a result at or above limit as "nothing of the shape within reach
	/// of the point". They treat a negative result as the point lying inside the shape by that
	/// depth.
	/// </summary>
	public abstract double Offset(double x, double y, double limit = 1.7976931348623157e308);

	public abstract double OffsetDetailed(double x, double y, out Edge edge, out Vector3 point, double limit = 1.7976931348623157e308);

	/// <summary>
	/// Called by Clip only when the requested space differs from Space.
	/// </summary>
	protected abstract IVectorShape TransformByFace(CoordinateSystem space);

	/// <summary>
	/// Called by ClipBy only when the requested filter differs from Filter.
	/// </summary>
	protected abstract IVectorShape TransformByLabel(ArrayReader filter);

	/// <summary>
	/// Drives GetIndices and the segment-based conversions, which index SampleAt, PointAt and the
	/// visited arrays over 0..EdgeCount-1.
	/// </summary>
	public virtual int EdgeCount
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// RunsToSegments reverses every segment when this is positive, and Extrude passes it to
	/// BuildAuto.
	/// </summary>
	public virtual int WindingSign
	{
		get
		{
			return 0;
		}
	}

	public virtual CoordinateSystem Space
	{
		get
		{
			return CoordinateSystem.Empty;
		}
	}

	public virtual bool IsEmpty
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// True for exactly the four kinds that Resample can convert directly.
	/// </summary>
	public bool IsComplex
	{
		get
		{
			switch (Kind)
			{
				case Alignment.Points: case Alignment.Segments: case Alignment.Polylines: case Alignment.Faces: return true;
				default: return false;
			}
		}
	}

	public virtual ArrayReader Filter
	{
		get
		{
			return ArrayBuilder.Empty;
		}
	}

	public virtual Boundaries<Rect2d> Boundaries
	{
		get
		{
			return default(Boundaries<Rect2d>);
		}
	}

	/// <summary>
	/// Resample iterates ChildAt over 0..ChildCount2-1 when this shape is a Group.
	/// </summary>
	public virtual int ChildCount2
	{
		get
		{
			return 0;
		}
	}

	public virtual int TriangleCount
	{
		get
		{
			return 0;
		}
	}

	public virtual Alignment Kind
	{
		get
		{
			return Alignment.None;
		}
	}

	public virtual StyleFlags2 FlagSet
	{
		get
		{
			return StyleFlags2.None;
		}
	}

	public virtual Rect2d DefaultBounds
	{
		get
		{
			return Rect2d.Inverted;
		}
	}

	/// <summary>
	/// Every conversion copies VertexAt(0..VertexCount-1) into the triangulator, so produced
	/// indices refer to the same vertex numbering.
	/// </summary>
	public virtual int VertexCount
	{
		get
		{
			return 0;
		}
	}

	public virtual IVectorShape ToAbsolute()
	{
		return new AbsoluteShape(this);
	}

	/// <summary>
	/// Returns -1 if the margin-shrunk bounds are empty, otherwise the code from MeasureBox or
	/// MeasureMapped. That code is 1 when the shape's bounds fit in the area, 2 when a tested cell
	/// lies wholly inside the shape, -1 when they are apart, and 0 when mixed or undecided.
	/// Recursion starts at depth 10.
	/// </summary>
	public virtual int Measure(Rect2d area, double margin = 0, IVectorFactory factory = null)
	{
		Rect2d bounds = Bounds;
		// An unbounded rectangle is not shrunk. For example, margin 2 turns bounds (0,0)-(10,10)
		// into (2,2)-(8,8).
		if (margin != 0.0 && !bounds.Equals(Rect2d.Unbounded))
		{
			bounds = Rect2d.FromCorners(bounds.MinX + margin, bounds.MinY + margin, bounds.MaxX - margin, bounds.MaxY - margin);
			if (bounds.IsEmpty)
			{
				return -1;
			}
		}
		// Without a factory the area is an axis-aligned box. With one, its four corners are mapped
		// through factory.Create and the mapped quadrilateral is measured.
		if (factory == null)
		{
			return MeasureBox(10, bounds, area.MinX, area.MinY, area.MaxX, area.MaxY, margin);
		}
		return MeasureMapped(10, bounds, area.MinX, area.MinY, area.MaxX, area.MaxY, factory, factory.Create(area.MinX, area.MinY), factory.Create(area.MaxX, area.MinY), factory.Create(area.MinX, area.MaxY), factory.Create(area.MaxX, area.MaxY), margin);
	}

	[Hook]
	public virtual IVectorShape Normalize()
	{
		return this;
	}

	/// <summary>
	/// Returns, for a Polylines shape, one starting edge per chain: PointAt(e).First is read as the
	/// predecessor link and Second as the successor, with a negative value meaning none. The result
	/// is computed once and cached.
	/// </summary>
	public int[] GetIndices()
	{
		if (Kind != Alignment.Polylines)
		{
			return EmptyIndices;
		}
		if (cachedIndices == null)
		{
			IIndexedList<int> indices = new ArrayList<int>(12);
			int count = EdgeCount;
			bool[] visited = new bool[count];
			// From each unvisited edge the loop walks backwards until it reaches an edge with no
			// predecessor, returns to i, or meets a visited edge.
			for (int i = 0; i < count; i++)
			{
				if (visited[i])
				{
					continue;
				}
				int current = i;
				visited[current] = true;
				Size2 link = PointAt(current);
				while (link.First >= 0 && link.First != i && !visited[link.First])
				{
					current = link.First;
					visited[current] = true;
					link = PointAt(current);
				}
				// An open chain is recorded by its real head and then walked forward so its other
				// edges are not picked again. Example: links 0->1->2 with PointAt(0).First = -1
				// give index 0 and mark 1 and 2.
				if (link.First < 0)
				{
					indices.Add(current);
					current = link.Second;
					while (current >= 0)
					{
						if (!visited[current])
						{
							visited[current] = true;
							current = PointAt(current).Second;
							continue;
						}
						break;
					}
				}
				else
				{
					indices.Add(i);
				}
			}
			cachedIndices = ((ISequence<int>)(object)indices).ToArray();
		}
		return cachedIndices;
	}

	/// <summary>
	/// Dispatches on the (current, target) kind pair. The same kind returns this, and None to
	/// Segments returns null. The explicit pairs are tested before Group and Solid targets, and
	/// unsupported pairs return null.
	/// </summary>
	public IVectorShape Resample(Alignment kind, double amount = 0)
	{
		Alignment current = Kind;
		if (current == kind)
		{
			return this;
		}
		if (current == Alignment.None && kind == Alignment.Segments)
		{
			return null;
		}
		if (current == Alignment.Points && kind == Alignment.Faces)
		{
			return PointsToFaces();
		}
		if ((current == Alignment.Segments || current == Alignment.Polylines || current == Alignment.Faces) && kind == Alignment.Points)
		{
			return ToPoints();
		}
		if (current == Alignment.Segments && kind == Alignment.Polylines)
		{
			return SegmentsToRuns();
		}
		if (current == Alignment.Segments && kind == Alignment.Faces)
		{
			return SegmentsToFaces();
		}
		if (current == Alignment.Polylines && kind == Alignment.Segments)
		{
			return RunsToSegments();
		}
		if (current == Alignment.Polylines && kind == Alignment.Faces)
		{
			return RunsToFaces();
		}
		if (current == Alignment.Faces && kind == Alignment.Segments)
		{
			return FacesToSegments();
		}
		if (current == Alignment.Faces && kind == Alignment.Polylines)
		{
			return FacesToRuns();
		}
		// Any kind can become a Group (wrapped by Flatten) or a Solid (Rotate with amount as the
		// angle).
		if (kind == Alignment.Group)
		{
			return Flatten();
		}
		if (kind == Alignment.Solid)
		{
			return Rotate(amount);
		}
		// A group is converted child by child. Children that cannot convert return null and are
		// left out of the new group.
		if (current == Alignment.Group)
		{
			IVectorShape group = ShapeBase.Create(Space, null, 0);
			for (int i = 0; i < ChildCount2; i++)
			{
				IVectorShape child = ((IVectorTransforms)ChildAt(i)).Resample(kind);
				if (child != null)
				{
					group.Union(child);
				}
			}
			return group;
		}
		return null;
	}

	/// <summary>
	/// Segment-based conversions read First and Second as the vertex indices at the ends of segment
	/// index. (-1, -1) marks no data.
	/// </summary>
	public virtual Size2 SampleAt(int index)
	{
		return new Size2(-1, -1);
	}

	[Hook]
	public virtual int CountAt(int index)
	{
		return -1;
	}

	[Hook]
	public virtual int IndexOf(int index)
	{
		return -1;
	}

	[Hook]
	public virtual Size2 PointAt(int index)
	{
		return new Size2(-1, -1);
	}

	/// <summary>
	/// Only planar orientation is supported by default, in which case the shape itself is returned.
	/// </summary>
	[Hook]
	public virtual IVectorShape WithMode(Orientation mode)
	{
		if (mode != Orientation.Planar)
		{
			return null;
		}
		return this;
	}

	/// <summary>
	/// Wraps this shape as the single member of a new group in the same Space.
	/// </summary>
	public virtual IVectorShape Flatten()
	{
		IVectorShape group = ShapeBase.Create(Space, null, 0);
		group.Union(this);
		return group;
	}

	public virtual IVectorShape Simplify()
	{
		return new OutlineShape2(this);
	}

	public virtual IVectorShape Intersect(IVectorShape shape)
	{
		if (IsEmpty)
		{
			return this;
		}
		if (shape.IsClosed)
		{
			return shape;
		}
		return new UnionShape(this, shape);
	}

	public virtual IVectorShape Exclude(IVectorShape shape)
	{
		if (IsEmpty)
		{
			return shape;
		}
		if (shape.IsClosed)
		{
			return this;
		}
		return new IntersectShape(this, shape);
	}

	/// <summary>
	/// A zero factor returns this shape unchanged instead of building a wrapper.
	/// </summary>
	public virtual IVectorShape Scaled(double factor)
	{
		if (factor != 0.0)
		{
			return new OffsetShape(this, factor);
		}
		return this;
	}

	[Hook]
	public virtual IVectorShape Invert()
	{
		return this;
	}

	[Hook]
	public virtual IVectorShape Union(IVectorShape shape)
	{
		return null;
	}

	[Hook]
	public virtual IVectorShape ChildAt(int index)
	{
		return null;
	}

	public virtual int ModeIndex(Orientation mode)
	{
		return -1;
	}

	[Hook]
	public virtual int Compare(IVectorShape shape)
	{
		return -1;
	}

	[Hook]
	public virtual IVectorShape Subtract(IVectorShape shape)
	{
		return shape;
	}

	public virtual IVectorShape Repeat(int count)
	{
		return this;
	}

	[Hook]
	public virtual IVectorShape Append(IVectorShape shape)
	{
		return this;
	}

	[Hook]
	public virtual Size2 EdgeAt(int index)
	{
		return new Size2(-1, -1);
	}

	/// <summary>
	/// A matrix nearly equal to identity skips the wrapper, so repeated no-op transforms do not
	/// nest.
	/// </summary>
	public virtual IVectorShape Transform(Matrix3 matrix)
	{
		if (matrix.NearlyEquals(Matrix3.Identity))
		{
			return this;
		}
		return new TransformShape(this, matrix);
	}

	/// <summary>
	/// Returns this when the target space already equals Space, otherwise wraps the shape in a
	/// space-changing shape.
	/// </summary>
	public virtual IVectorShape Translate(CoordinateSystem space, double height = 0)
	{
		if (space.Equals((INamedItem)Space))
		{
			return this;
		}
		return new ChangeSpaceShape(this, space, height, null, false);
	}

	/// <summary>
	/// Builds a CubeShape using the planar projection of this shape's space and its current filter.
	/// </summary>
	public virtual IVectorShape Rotate(double angle = 0)
	{
		return new CubeShape(this, angle, Space.WithProjection(Orientation.Planar), Filter, null);
	}

	/// <summary>
	/// Returns null when no operation can be resolved. Otherwise it sizes a Triangulator from the
	/// vertex, edge and triangle counts, sets the surface, and, when a transform is given, copies
	/// its projection. It then appends this mesh with all style flags and builds with this shape's
	/// WindingSign.
	/// </summary>
	public virtual IVectorShape Extrude(CoordinateTransformation operation, double offset = 0, GeocentricTransform transform = null, Corner corner = Corner.None)
	{
		CoordinateTransformation resolved;
		if ((resolved = ResolveOperation(operation, transform)) == null)
		{
			return null;
		}
		Triangulator triangulator = ShapeBase.Create(VertexCount, EdgeCount, TriangleCount).SetSettings(Filter).SetSurface(resolved, offset, transform != null, corner);
		if (transform != null)
		{
			triangulator.Projection.CopyFrom(transform);
		}
		return triangulator.AppendMesh(this, false, StyleFlags2.All).BuildAuto(WindingSign, true);
	}

	[Hook]
	public virtual Edge FrameAt(int index)
	{
		return new Edge(-1, -1, -1);
	}

	/// <summary>
	/// Short-circuits when the space already matches, so TransformByFace only sees real changes.
	/// </summary>
	public IVectorShape Clip(CoordinateSystem space)
	{
		if (space.Equals((INamedItem)Space))
		{
			return this;
		}
		return TransformByFace(space);
	}

	/// <summary>
	/// Short-circuits when the filter already matches, so TransformByLabel only sees real changes.
	/// </summary>
	public IVectorShape ClipBy(ArrayReader filter)
	{
		if (filter.Equals(Filter))
		{
			return this;
		}
		return TransformByLabel(filter);
	}

	[Hook]
	public virtual double Weight(int index, StyleFlags2 flags)
	{
		return MathUtil.NaN;
	}

	[Hook]
	public virtual Point2 VertexAt(int index)
	{
		return Point2.NaN;
	}

	/// <summary>
	/// Mirrors WriteSpace, which stores an empty space as null. With useDefault a null read becomes
	/// CoordinateSystem.Empty. Without it an Empty read becomes null, so callers get one consistent
	/// representation.
	/// </summary>
	protected static CoordinateSystem ReadSpace(BinaryStream2 stream, bool useDefault)
	{
		CoordinateSystem result = (CoordinateSystem)(object)stream.ReadObject();
		if (result == null & useDefault)
		{
			result = CoordinateSystem.Empty;
		}
		else if (result != null && result.Equals((INamedItem)CoordinateSystem.Empty) && !useDefault)
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Same mapping as ReadSpace for filters: a null read becomes ArrayBuilder.Empty when
	/// useDefault is set, and an empty filter becomes null when it is not.
	/// </summary>
	protected static ArrayReader ReadFilter(BinaryStream2 stream, bool useDefault)
	{
		ArrayReader result = (ArrayReader)(object)stream.ReadObject();
		if (result == null & useDefault)
		{
			result = ArrayBuilder.Empty;
		}
		else if (result != null && result.IsEmpty && !useDefault)
		{
			result = null;
		}
		return result;
	}

	protected static void WriteSpace(BinaryStream2 stream, CoordinateSystem space)
	{
		stream.WriteObject((space == null || space.Equals((INamedItem)CoordinateSystem.Empty)) ? null : space);
	}

	protected static void WriteFilter(BinaryStream2 stream, ArrayReader filter)
	{
		stream.WriteObject((filter == null || filter.IsEmpty) ? null : (object)filter as ISerializable);
	}

	/// <summary>
	/// An explicit operation wins. Otherwise one is built from Space to the transform's
	/// GeoReference. A GeorefException leaves the result null, which makes Extrude return null.
	/// </summary>
	protected CoordinateTransformation ResolveOperation(CoordinateTransformation operation, GeocentricTransform transform = null)
	{
		CoordinateTransformation result = operation;
		if (result == null && transform != null)
		{
			try
			{
				result = new CoordinateTransformation(Space, transform.GeoReference, null, true);
			}
			catch (GeorefException)
			{
			}
		}
		return result;
	}

	/// <summary>
	/// True only when point is strictly on the negative side of the line through origin with the
	/// given unit normal. Dividing by the offset length turns dot into a cosine. Example: normal
	/// (0,1), origin (0,0), point (3,-4) gives -4/5 = -0.8, so it is behind. A point on the line or
	/// equal to origin is not behind.
	/// </summary>
	[HotPath]
	private static bool IsBehind(Point2 point, Point2 origin, Point2 normal)
	{
		Point2 offset = point.Minus(origin);
		var dot = normal.Dot(offset);
		if (dot < 0.0)
		{
			return dot / offset.Length <= -1e-15;
		}
		return false;
	}

	/// <summary>
	/// Unit direction from `to` towards `from`, turned a quarter turn. Example: from (1,0), to
	/// (0,0) gives (0,1) when clockwise is false and (0,-1) when it is true.
	/// </summary>
	[HotPath]
	private static Point2 EdgeNormal(Point2 from, Point2 to, bool clockwise)
	{
		Point2 direction = from.Minus(to).Normalize();
		if (!clockwise)
		{
			return new Point2(-direction.Y, direction.X);
		}
		return new Point2(direction.Y, -direction.X);
	}

	/// <summary>
	/// Checks bounds against the cell first (disjoint gives -1, contained gives 1). It then asks
	/// Offset for the distance at the cell centre, limited to the half-diagonal minus margin, and
	/// splits the cell along its longer side.
	/// </summary>
	private int MeasureBox(int depth, Rect2d bounds, double minX, double minY, double maxX, double maxY, double margin)
	{
		if (bounds.MinX > maxX || bounds.MinY > maxY || bounds.MaxX < minX || bounds.MaxY < minY)
		{
			return -1;
		}
		if (bounds.MinX >= minX && bounds.MinY >= minY && bounds.MaxX <= maxX && bounds.MaxY <= maxY)
		{
			return 1;
		}
		// When the cell is so small that its midpoint rounds onto an edge, no further split is
		// possible and the result is undecided.
		var centerX = (minX + maxX) * 0.5;
		if (centerX == minX || centerX == maxX)
		{
			return 0;
		}
		var centerY = (minY + maxY) * 0.5;
		if (centerY == minY || centerY == maxY)
		{
			return 0;
		}
		var halfWidth = (maxX - minX) * 0.5;
		var halfHeight = (maxY - minY) * 0.5;
		var radius = MathUtil.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
		var limit = MathUtil.Max(0.0, radius - margin);
		var distance = Offset(centerX, centerY, limit);
		// No part of the shape lies within the circle around the cell, so the whole cell is
		// outside.
		if (distance >= limit)
		{
			return -1;
		}
		distance += margin;
		// The boundary is farther than the half-diagonal, so the whole cell is inside the shape.
		if (distance < -radius)
		{
			return 2;
		}
		// Post-decrement: a cell tested at depth 0 stops here, and children receive one less.
		if (depth-- <= 0)
		{
			return 0;
		}
		// The central band within reach of the centre lies inside the circle of radius distance,
		// which contains no boundary, so only the two outer strips are recursed. Example: cell
		// 0..8 by 0..4 with distance 2.5 gives reach sqrt(6.25-4) = 1.5 and strips x 0..2.5 and
		// 5.5..8.
		if (halfWidth >= halfHeight)
		{
			if (distance <= halfHeight)
			{
				return 0;
			}
			var reach = MathUtil.Sqrt(distance * distance - halfHeight * halfHeight);
			var left = MeasureBox(depth, bounds, minX, minY, centerX - reach, maxY, margin);
			if (left == 0)
			{
				return 0;
			}
			var right = MeasureBox(depth, bounds, centerX + reach, minY, maxX, maxY, margin);
			if (right == 0)
			{
				return 0;
			}
			// Strips that disagree mean the cell is mixed. Equal results carry up.
			if (left != right)
			{
				return 0;
			}
			return left;
		}
		else
		{
			if (distance <= halfWidth)
			{
				return 0;
			}
			var reach = MathUtil.Sqrt(distance * distance - halfWidth * halfWidth);
			int bottom = MeasureBox(depth, bounds, minX, minY, maxX, centerY - reach, margin);
			if (bottom == 0)
			{
				return 0;
			}
			int top = MeasureBox(depth, bounds, minX, centerY + reach, maxX, maxY, margin);
			if (top == 0)
			{
				return 0;
			}
			if (bottom != top)
			{
				return 0;
			}
			return bottom;
		}
	}

	/// <summary>
	/// Same test as MeasureBox for a quadrilateral with corners ordered 0,1,3,2 around its
	/// boundary. The radius is the largest corner distance from the corner average. Splitting is by
	/// edge midpoints instead of a band.
	/// </summary>
	private int MeasureQuad(int depth, Rect2d bounds, double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3, double margin)
	{
		// When ClassifySegment is negative for all four edges, only the side of the rectangle's
		// min corner relative to every edge decides. The same orientation for all four gives 1,
		// otherwise -1.
		if (bounds.ClassifySegment(x0, y0, x1, y1) < 0 && bounds.ClassifySegment(x1, y1, x3, y3) < 0 && bounds.ClassifySegment(x3, y3, x2, y2) < 0 && bounds.ClassifySegment(x2, y2, x0, y0) < 0)
		{
			var inside = GeometryUtil.Orient(bounds.MinX, bounds.MinY, x0, y0, x1, y1) < 0;
			if (inside == (GeometryUtil.Orient(bounds.MinX, bounds.MinY, x1, y1, x3, y3) < 0) && inside == (GeometryUtil.Orient(bounds.MinX, bounds.MinY, x3, y3, x2, y2) < 0) && inside == (GeometryUtil.Orient(bounds.MinX, bounds.MinY, x2, y2, x0, y0) < 0))
			{
				return 1;
			}
			return -1;
		}
		var centerX = (x0 + x1 + x2 + x3) / 4.0;
		if (centerX == x0 || centerX == x1 || centerX == x2 || centerX == x3)
		{
			return 0;
		}
		var centerY = (y0 + y1 + y2 + y3) / 4.0;
		if (centerY == y0 || centerY == y1 || centerY == y2 || centerY == y3)
		{
			return 0;
		}
		var radius = MathUtil.Sqrt(MathUtil.Max(MathUtil.Max(GeometryUtil.LengthSquared(x0 - centerX, y0 - centerY), GeometryUtil.LengthSquared(x1 - centerX, y1 - centerY)), MathUtil.Max(GeometryUtil.LengthSquared(x2 - centerX, y2 - centerY), GeometryUtil.LengthSquared(x3 - centerX, y3 - centerY))));
		var limit = MathUtil.Max(0.0, radius - margin);
		var distance = Offset(centerX, centerY, limit);
		if (distance >= limit)
		{
			return -1;
		}
		if (distance + margin < -radius)
		{
			return 2;
		}
		if (depth-- <= 0)
		{
			return 0;
		}
		// Splits across the longer pair of opposite sides (0-1 and 2-3 against 0-2 and 1-3),
		// keeping the pieces from becoming thin.
		if (GeometryUtil.Hypot(x0 - x1, y0 - y1) + GeometryUtil.Hypot(x2 - x3, y2 - y3) >= GeometryUtil.Hypot(x0 - x2, y0 - y2) + GeometryUtil.Hypot(x1 - x3, y1 - y3))
		{
			var midX01 = (x0 + x1) / 2.0;
			var midY01 = (y0 + y1) / 2.0;
			var midX23 = (x2 + x3) / 2.0;
			var midY23 = (y2 + y3) / 2.0;
			var first = MeasureQuad(depth, bounds, x0, y0, midX01, midY01, x2, y2, midX23, midY23, margin);
			if (first == 0)
			{
				return 0;
			}
			var second = MeasureQuad(depth, bounds, midX01, midY01, x1, y1, midX23, midY23, x3, y3, margin);
			if (second == 0)
			{
				return 0;
			}
			if (first != second)
			{
				return 0;
			}
			return first;
		}
		else
		{
			var midX02 = (x0 + x2) / 2.0;
			var midY02 = (y0 + y2) / 2.0;
			var midX13 = (x1 + x3) / 2.0;
			var midY13 = (y1 + y3) / 2.0;
			var first = MeasureQuad(depth, bounds, x0, y0, x1, y1, midX02, midY02, midX13, midY13, margin);
			if (first == 0)
			{
				return 0;
			}
			var second = MeasureQuad(depth, bounds, midX02, midY02, midX13, midY13, x2, y2, x3, y3, margin);
			if (second == 0)
			{
				return 0;
			}
			if (first != second)
			{
				return 0;
			}
			return first;
		}
	}

	/// <summary>
	/// Corners are the factory images of the area corners. A cell whose mapped corners are valid,
	/// untwisted and close to a linear map is handed to MeasureQuad. Otherwise the source rectangle
	/// is halved and the new edge points are mapped, with shared points reused by both halves.
	/// </summary>
	private int MeasureMapped(int depth, Rect2d bounds, double minX, double minY, double maxX, double maxY, IVectorFactory factory, Point2 corner00, Point2 corner10, Point2 corner01, Point2 corner11, double margin)
	{
		var centerX = (minX + maxX) / 2.0;
		var centerY = (minY + maxY) / 2.0;
		if (!corner00.IsNaN && !corner10.IsNaN && !corner01.IsNaN && !corner11.IsNaN && !GeometryUtil.IsTwisted(corner00, corner10, corner11, corner01))
		{
			// Out of depth with a usable quad, the result is one MeasureQuad test with no further
			// splits.
			if (depth <= 0)
			{
				return MeasureQuad(0, bounds, corner00.X, corner00.Y, corner10.X, corner10.Y, corner01.X, corner01.Y, corner11.X, corner11.Y, margin);
			}
			var point = corner00.Plus(corner10);
			point = point.Plus(corner01);
			point = point.Plus(corner11);
			var center = point.Divide(4.0);
			point = corner00.Minus(center);
			var distance00 = point.LengthSquared;
			point = corner10.Minus(center);
			var distance10 = MathUtil.Max(distance00, point.LengthSquared);
			point = corner01.Minus(center);
			var distance01 = point.LengthSquared;
			point = corner11.Minus(center);
			var radiusSquared = MathUtil.Max(distance10, MathUtil.Max(distance01, point.LengthSquared));
			var limit = MathUtil.Max(0.0, MathUtil.Sqrt(radiusSquared) - margin);
			// The shape is farther from the mapped centre than every mapped corner, so the cell is
			// outside.
			if (Offset(center.X, center.Y, limit) >= limit)
			{
				return -1;
			}
			point = corner00.Plus(corner10);
			var midBottom = point.Divide(2.0);
			point = corner00.Plus(corner01);
			var midLeft = point.Divide(2.0);
			point = corner10.Plus(corner11);
			var midRight = point.Divide(2.0);
			point = corner01.Plus(corner11);
			var midTop = point.Divide(2.0);
			// Each mapped mid-edge and centre point must lie within this squared distance of the
			// average of the mapped corners. Example: radiusSquared 100 gives 1e-6, so within
			// 0.001 units.
			var tolerance = 1E-08 * radiusSquared;
			point = factory.Create(centerX, minY);
			point = point.Minus(midBottom);
			if (point.LengthSquared < tolerance)
			{
				point = factory.Create(minX, centerY);
				point = point.Minus(midLeft);
				if (point.LengthSquared < tolerance)
				{
					point = factory.Create(centerX, centerY);
					point = point.Minus(center);
					if (point.LengthSquared < tolerance)
					{
						point = factory.Create(maxX, centerY);
						point = point.Minus(midRight);
						if (point.LengthSquared < tolerance)
						{
							point = factory.Create(centerX, maxY);
							point = point.Minus(midTop);
							if (point.LengthSquared < tolerance)
							{
								return MeasureQuad(depth, bounds, corner00.X, corner00.Y, corner10.X, corner10.Y, corner01.X, corner01.Y, corner11.X, corner11.Y, margin);
							}
						}
					}
				}
			}
		}
		// Reached with NaN or twisted corners, or a mapping too curved for a single quad. Running
		// out of depth in that state gives -1.
		if (depth-- <= 0)
		{
			return -1;
		}
		if (maxX - minX >= maxY - minY)
		{
			var bottom = factory.Create(centerX, minY);
			var top = factory.Create(centerX, maxY);
			var first = MeasureMapped(depth, bounds, minX, minY, centerX, maxY, factory, corner00, bottom, corner01, top, margin);
			if (first == 0)
			{
				return 0;
			}
			var second = MeasureMapped(depth, bounds, centerX, minY, maxX, maxY, factory, bottom, corner10, top, corner11, margin);
			if (second == 0)
			{
				return 0;
			}
			if (first != second)
			{
				return 0;
			}
			return first;
		}
		else
		{
			var left = factory.Create(minX, centerY);
			var right = factory.Create(maxX, centerY);
			var first = MeasureMapped(depth, bounds, minX, minY, maxX, centerY, factory, corner00, corner10, left, right, margin);
			if (first == 0)
			{
				return 0;
			}
			var second = MeasureMapped(depth, bounds, minX, centerY, maxX, maxY, factory, left, right, corner01, corner11, margin);
			if (second == 0)
			{
				return 0;
			}
			if (first != second)
			{
				return 0;
			}
			return first;
		}
	}

	/// <summary>
	/// Keeps only the vertices, in VertexAt order, as a point cloud.
	/// </summary>
	private IVectorShape ToPoints()
	{
		int vertexCount = VertexCount;
		Triangulator triangulator = ShapeBase.Create(vertexCount, 0, 0).SetCoordinateSystem(Space).SetSettings(Filter);
		for (int i = 0; i < vertexCount; i++)
		{
			triangulator.InsertPoint(VertexAt(i));
		}
		return triangulator.BuildPointCloud(true);
	}

	/// <summary>
	/// Groups segments into triangles by matching endpoints. The pending list holds Edge triples of
	/// segment indices, with -1 for missing slots, and its first `completed` entries are closed
	/// triangles. Example: segments 0:(5,6), 1:(6,7), 2:(7,5) build (0,-1,-1), then (0,1,-1), then
	/// (0,1,2), giving face 5,6,7.
	/// </summary>
	private IVectorShape SegmentsToFaces()
	{
		int vertexCount = VertexCount;
		int segmentCount = EdgeCount;
		ArrayList<Edge> pending = new ArrayList<Edge>(12);
		Triangulator triangulator = ShapeBase.Create(vertexCount, segmentCount / 3, 0).SetCoordinateSystem(Space).SetSettings(Filter);
		for (int i = 0; i < vertexCount; i++)
		{
			triangulator.InsertPoint(VertexAt(i));
		}
		var completed = 0;
		for (int j = 0; j < segmentCount; j++)
		{
			Size2 segment = SampleAt(j);
			var matched = false;
			for (int k = completed; k < pending.Count; k++)
			{
				Edge candidate = pending.GetAt(k);
				Size2 firstSegment = SampleAt(candidate.A);
				int secondIndex = candidate.B;
				// A lone segment gains j after it (its end equals j's start) or j before it (j's
				// end equals its start).
				if (secondIndex < 0)
				{
					if (firstSegment.Second == segment.First)
					{
						matched = true;
						pending.ReplaceAt(k, new Edge(candidate.A, j, -1));
						break;
					}
					if (firstSegment.First != segment.Second)
					{
						continue;
					}
					matched = true;
					pending.ReplaceAt(k, new Edge(j, candidate.A, -1));
					break;
				}
				// j closes a two-segment chain when it runs from the second segment's end back to
				// the first segment's start. The triangle is swapped into slot `completed` so
				// closed entries stay contiguous at the front.
				if (SampleAt(candidate.B).Second == segment.First && firstSegment.First == segment.Second)
				{
					matched = true;
					if (k != completed)
					{
						pending.ReplaceAt(k, pending.GetAt(completed));
					}
					pending.ReplaceAt(completed++, new Edge(candidate.A, candidate.B, j));
					break;
				}
			}
			if (!matched)
			{
				pending.Add(new Edge(j, -1, -1));
			}
		}
		// Each face uses the start vertex of its three segments.
		for (int l = 0; l < completed; l++)
		{
			Edge face = pending.GetAt(l);
			Size2 first = SampleAt(face.A);
			Size2 second = SampleAt(face.B);
			Size2 third = SampleAt(face.C);
			triangulator.AddFace(first.First, second.First, third.First);
		}
		return triangulator.BuildFaceMesh(true);
	}

	/// <summary>
	/// Copies every vertex and segment into the triangulator and lets BuildWithEdgeFlips produce
	/// the runs.
	/// </summary>
	private IVectorShape SegmentsToRuns()
	{
		int vertexCount = VertexCount;
		int segmentCount = EdgeCount;
		var triangulator = ShapeBase.Create(vertexCount, segmentCount, 0).SetCoordinateSystem(Space).SetSettings(Filter);
		for (int i = 0; i < vertexCount; i++)
		{
			triangulator.InsertPoint(VertexAt(i));
		}
		for (int j = 0; j < segmentCount; j++)
		{
			triangulator.InsertEdge(SampleAt(j));
		}
		return triangulator.BuildWithEdgeFlips(true, true);
	}

	/// <summary>
	/// Each triangle adds its three edges in A-&gt;B-&gt;C order, so an edge shared by two faces is
	/// added once from each face.
	/// </summary>
	private IVectorShape FacesToSegments()
	{
		var triangulator = ShapeBase.Create(VertexCount, TriangleCount, 0).SetCoordinateSystem(Space).SetSettings(Filter);
		int vertexCount = VertexCount;
		int faceCount = TriangleCount;
		for (int i = 0; i < vertexCount; i++)
		{
			triangulator.InsertPoint(VertexAt(i));
		}
		for (int j = 0; j < faceCount; j++)
		{
			Edge face = FrameAt(j);
			triangulator.AddEdge(face.A, face.B);
			triangulator.AddEdge(face.B, face.C);
			triangulator.AddEdge(face.C, face.A);
		}
		return triangulator.BuildTriangulation(true);
	}

	/// <summary>
	/// Adds each triangle's edges in reverse order (C-&gt;B, B-&gt;A, A-&gt;C) with
	/// RouteOption.Reverse set on the triangulator.
	/// </summary>
	private IVectorShape FacesToRuns()
	{
		int vertexCount = VertexCount;
		int faceCount = TriangleCount;
		Triangulator triangulator = ShapeBase.Create(vertexCount, faceCount * 3, 0).SetCoordinateSystem(Space).SetSettings(Filter).SetOptions(RouteOption.Reverse);
		for (int i = 0; i < vertexCount; i++)
		{
			triangulator.InsertPoint(VertexAt(i));
		}
		for (int j = 0; j < faceCount; j++)
		{
			Edge face = FrameAt(j);
			triangulator.AddEdge(face.C, face.B);
			triangulator.AddEdge(face.B, face.A);
			triangulator.AddEdge(face.A, face.C);
		}
		return triangulator.BuildWithEdgeFlips(true, true);
	}

	/// <summary>
	/// The triangulation runs on a separate point array; the same vertices are then copied into the
	/// triangulator so face indices match. A null triangulation gives null.
	/// </summary>
	private IVectorShape PointsToFaces()
	{
		int vertexCount = VertexCount;
		Point2[] points = new Point2[vertexCount];
		for (int i = 0; i < vertexCount; i++)
		{
			points[i] = VertexAt(i);
		}
		Edge[] faces = PartitionUtil.Triangulate(points);
		if (faces == null)
		{
			return null;
		}
		Triangulator triangulator = ShapeBase.Create(vertexCount, faces.Length, 0).SetCoordinateSystem(Space).SetSettings(Filter);
		for (int j = 0; j < vertexCount; j++)
		{
			triangulator.InsertPoint(VertexAt(j));
		}
		foreach (Edge face in faces)
		{
			triangulator.InsertFace(face);
		}
		return triangulator.BuildFaceMesh(true);
	}

	/// <summary>
	/// With a positive WindingSign every segment is added end to start.
	/// </summary>
	private IVectorShape RunsToSegments()
	{
		int vertexCount = VertexCount;
		int segmentCount = EdgeCount;
		bool reversed = WindingSign > 0;
		Triangulator triangulator = ShapeBase.Create(vertexCount, segmentCount, 0).SetCoordinateSystem(Space).SetSettings(Filter);
		for (int i = 0; i < vertexCount; i++)
		{
			triangulator.InsertPoint(VertexAt(i));
		}
		for (int j = 0; j < segmentCount; j++)
		{
			Size2 segment = SampleAt(j);
			if (reversed)
			{
				triangulator.AddEdge(segment.Second, segment.First);
			}
			else
			{
				triangulator.AddEdge(segment.First, segment.Second);
			}
		}
		return triangulator.BuildTriangulation(true);
	}

	/// <summary>
	/// Every run must be closed (first index equals last), otherwise null. Several runs are merged
	/// into one ring through bridges, and the ring is then ear-clipped.
	/// </summary>
	private IVectorShape RunsToFaces()
	{
		int[][] runs = ShapeExtensions.GetAllRuns(this);
		foreach (int[] run in runs)
		{
			if (run[0] != run[run.Length - 1])
			{
				return null;
			}
		}
		int[] merged;
		if (runs.Length > 1)
		{
			var remaining = runs.Length;
			// Each pass joins the two runs with the closest vertex pair whose connecting segment
			// crosses no segment that avoids both vertices. The last run is moved into the freed
			// slot. If no such pair exists the result is null.
			while (remaining > 1)
			{
				Size2 bestRuns = new Size2(-1, -1);
				Size2 bestVertices = new Size2(-1, -1);
				double bestDistance = double.MaxValue;
				for (int j = 0; j < remaining; j++)
				{
					for (var k = j + 1; k < remaining; k++)
					{
						// Runs are closed, so the final repeated vertex is skipped.
						for (var m = 0; m < runs[j].Length - 1; m++)
						{
							for (var n = 0; n < runs[k].Length - 1; n++)
							{
								int first = runs[j][m];
								int second = runs[k][n];
								Point2 firstPoint = VertexAt(first);
								Point2 secondPoint = VertexAt(second);
								bool clear;
								var distance = firstPoint.Minus(secondPoint).LengthSquared;
								// Written as a negation so a NaN distance also enters. The later
								// `distance < bestDistance` test keeps NaN from being chosen.
								if (!(distance >= bestDistance))
								{
									clear = true;
									for (int e = 0; e < EdgeCount; e++)
									{
										Size2 segment = SampleAt(e);
										if (segment.First != first && segment.Second != first && segment.First != second && segment.Second != second)
										{
											Point2 start = VertexAt(segment.First);
											Point2 end = VertexAt(segment.Second);
											if (GeometryUtil.SegmentsCross(firstPoint, secondPoint, start, end))
											{
												clear = false;
												break;
											}
										}
									}
									if (clear && distance < bestDistance)
									{
										bestRuns = new Size2(j, k);
										bestVertices = new Size2(first, second);
										bestDistance = distance;
									}
								}
							}
						}
					}
				}
				if (bestRuns.First >= 0 && bestRuns.Second >= 0 && bestVertices.First >= 0 && bestVertices.Second >= 0)
				{
					// The bridge is walked both ways, so the ring is first run to the bridge
					// vertex, the whole second run back to its bridge vertex, then the rest of the
					// first run. Example: [0,1,2,0] and [3,4,5,3] bridged at 1 and 4 give
					// [0,1,4,5,3,4,1,2,0], of length 4+4+1.
					int[] joined = new int[runs[bestRuns.First].Length + runs[bestRuns.Second].Length + 1];
					int position;
					var firstIndex = ArrayUtil2<int>.IndexOf(bestVertices.First, runs[bestRuns.First], null);
					var secondIndex = ArrayUtil2<int>.IndexOf(bestVertices.Second, runs[bestRuns.Second], null);
					ArrayUtil.Copy(runs[bestRuns.First], 0, joined, position = 0, firstIndex + 1);
					ArrayUtil.Copy(runs[bestRuns.Second], secondIndex, joined, position += firstIndex + 1, runs[bestRuns.Second].Length - secondIndex - 1);
					ArrayUtil.Copy(runs[bestRuns.Second], 0, joined, position += runs[bestRuns.Second].Length - secondIndex - 1, secondIndex + 1);
					position += secondIndex + 1;
					ArrayUtil.Copy(runs[bestRuns.First], firstIndex, joined, position, runs[bestRuns.First].Length - firstIndex);
					remaining--;
					runs[bestRuns.First] = joined;
					runs[bestRuns.Second] = runs[remaining];
					runs[remaining] = null;
					continue;
				}
				return null;
			}
			merged = runs[0];
		}
		else
		{
			merged = ShapeExtensions.GetRuns(this, 0);
		}
		// The repeated closing index is dropped so the ring has no duplicate end.
		var length = merged.Length;
		if (merged[0] == merged[length - 1])
		{
			length--;
		}
		var triangulator = ShapeBase.Create(VertexCount, 0, 0).SetCoordinateSystem(Space).SetSettings(Filter);
		for (int l = 0; l < VertexCount; l++)
		{
			triangulator.InsertPoint(VertexAt(l));
		}
		TriangulatePolygon(merged, length, triangulator);
		return triangulator.BuildFaceMesh(true);
	}

	/// <summary>
	/// Ear-clips the first count entries of ring, whose values are vertex indices. Rings of up to
	/// two entries add nothing.
	/// </summary>
	private void TriangulatePolygon([ArrayParam] int[] ring, int count, Triangulator triangulator)
	{
		switch (count)
		{
			case 0: case 1: case 2: return;
			case 3: triangulator.AddFace(ring[0], ring[1], ring[2]); return;
			case 4:
				{
					Point2 p0 = VertexAt(ring[0]);
					Point2 p1 = VertexAt(ring[1]);
					Point2 p2 = VertexAt(ring[2]);
					Point2 p3 = VertexAt(ring[3]);
					// The sign of the product of two cross products of opposite sides picks the
					// diagonal. Non-negative splits along ring[1]-ring[3], otherwise along
					// ring[0]-ring[2].
					if (((p0.X - p1.X) * (p2.Y - p3.Y) - (p0.Y - p1.Y) * (p2.X - p3.X)) * ((p0.X - p3.X) * (p2.Y - p1.Y) - (p0.Y - p3.Y) * (p2.X - p1.X)) >= 0.0)
					{
						triangulator.AddFace(ring[0], ring[1], ring[3]);
						triangulator.AddFace(ring[3], ring[1], ring[2]);
					}
					else
					{
						triangulator.AddFace(ring[1], ring[2], ring[0]);
						triangulator.AddFace(ring[0], ring[2], ring[3]);
					}
					break;
				}
			default:
				{
					bool[] active = new bool[count];
					for (int i = 0; i < count; i++)
					{
						active[i] = true;
					}
					// Shoelace sum. Example: (0,0),(1,0),(1,1),(0,1) gives 2, so the ring is not
					// clockwise.
					var area = 0.0;
					var previous = count - 1;
					Point2 previousPoint = VertexAt(ring[previous]);
					for (int j = 0; j < count; j++)
					{
						Point2 last = previousPoint;
						previousPoint = VertexAt(ring[j]);
						area += last.X * previousPoint.Y - last.Y * previousPoint.X;
					}
					var clockwise = area < 0.0;
					// The window is four consecutive active positions: beforePrevious, previous,
					// current, next. stop is -1 after any cut and otherwise holds the position
					// where the current run of failed slides began.
					var stop = 0;
					var current = 0;
					Point2 currentPoint = VertexAt(ring[0]);
					var next = 1;
					Point2 nextPoint = VertexAt(ring[next]);
					var beforePrevious = count - 2;
					Point2 beforePreviousPoint = VertexAt(ring[beforePrevious]);
					var lastForward = false;
					while (true)
					{
						// Only three active vertices remain, so the last triangle closes the ring.
						if (next == beforePrevious)
						{
							triangulator.AddFace(ring[previous], ring[current], ring[next]);
							break;
						}
						var cutForward = false;
						var cutBackward = false;
						Point2 normal = EdgeNormal(previousPoint, nextPoint, clockwise);
						// An ear at current requires current strictly on the normal side of
						// previous-next. No other active vertex may lie inside the triangle, that
						// is, on the non-behind side of all three edge lines. Vertices are
						// compared by index, so bridge duplicates of the triangle's corners do not
						// block it.
						if (normal.X * (currentPoint.X - nextPoint.X) + normal.Y * (currentPoint.Y - nextPoint.Y) > 1E-15)
						{
							cutForward = true;
							var previousNormal = EdgeNormal(currentPoint, previousPoint, clockwise);
							var nextNormal = EdgeNormal(nextPoint, currentPoint, clockwise);
							for (int k = 0; k < count; k++)
							{
								var vertex = ring[k];
								if (active[k] && vertex != ring[current] && vertex != ring[next] && vertex != ring[previous])
								{
									Point2 point = VertexAt(vertex);
									if (!IsBehind(point, nextPoint, normal) && !IsBehind(point, previousPoint, previousNormal) && !IsBehind(point, currentPoint, nextNormal))
									{
										cutForward = false;
										break;
									}
								}
							}
						}
						normal = EdgeNormal(beforePreviousPoint, currentPoint, clockwise);
						// The same test for an ear at previous, formed by beforePrevious, previous
						// and current.
						if (normal.X * (previousPoint.X - currentPoint.X) + normal.Y * (previousPoint.Y - currentPoint.Y) > 1E-15)
						{
							cutBackward = true;
							var outerNormal = EdgeNormal(previousPoint, beforePreviousPoint, clockwise);
							var innerNormal = EdgeNormal(currentPoint, previousPoint, clockwise);
							for (int k = 0; k < count; k++)
							{
								var vertex = ring[k];
								if (active[k] && vertex != ring[previous] && vertex != ring[beforePrevious] && vertex != ring[current])
								{
									Point2 point = VertexAt(vertex);
									if (!IsBehind(point, currentPoint, normal) && !IsBehind(point, beforePreviousPoint, outerNormal) && !IsBehind(point, previousPoint, innerNormal))
									{
										cutBackward = false;
										break;
									}
								}
							}
						}
						// When both ears are valid, the cosines at previous and at current are
						// compared and the forward cut is kept when its cosine is smaller. On a
						// tie, the side opposite the last cut is used.
						if (cutForward && cutBackward)
						{
							Point2 direction = nextPoint.Minus(previousPoint);
							direction = direction.Normalize();
							var forwardAngle = direction.Dot(beforePreviousPoint.Minus(previousPoint).Normalize());
							direction = beforePreviousPoint.Minus(currentPoint);
							direction = direction.Normalize();
							var backwardAngle = direction.Dot(nextPoint.Minus(currentPoint).Normalize());
							if (MathUtil.Abs(forwardAngle - backwardAngle) < 1E-15)
							{
								if (lastForward)
								{
									cutForward = false;
								}
								else
								{
									cutBackward = false;
								}
							}
							else if (forwardAngle < backwardAngle)
							{
								cutBackward = false;
							}
							else
							{
								cutForward = false;
							}
						}
						// Removing current moves current and next to the following active
						// positions.
						if (cutForward)
						{
							active[current] = false;
							triangulator.AddFace(ring[previous], ring[current], ring[next]);
							do
							{
								if (++current == count)
								{
									current = 0;
								}
							} while (!active[current]);
							currentPoint = VertexAt(ring[current]);
							do
							{
								if (++next == count)
								{
									next = 0;
								}
							} while (!active[next]);
							nextPoint = VertexAt(ring[next]);
							lastForward = true;
							stop = -1;
						}
						else if (cutBackward)
						{
							// Removing previous moves previous and beforePrevious back to the
							// preceding active positions.
							active[previous] = false;
							triangulator.AddFace(ring[beforePrevious], ring[previous], ring[current]);
							do
							{
								if (--previous < 0)
								{
									previous += count;
								}
							} while (!active[previous]);
							previousPoint = VertexAt(ring[previous]);
							do
							{
								if (--beforePrevious < 0)
								{
									beforePrevious += count;
								}
							} while (!active[beforePrevious]);
							beforePreviousPoint = VertexAt(ring[beforePrevious]);
							lastForward = false;
							stop = -1;
						}
						else
						{
							// No ear here, so the window slides forward. After a full lap with no
							// cut the loop ends, and any vertices still active get no faces.
							if (stop < 0)
							{
								stop = next;
							}
							else if (next == stop) {break;}
							beforePrevious = previous;
							previous = current;
							current = next;
							beforePreviousPoint = previousPoint;
							previousPoint = currentPoint;
							currentPoint = nextPoint;
							do
							{
								if (++next == count)
								{
									next = 0;
								}
							} while (!active[next]);
							nextPoint = VertexAt(ring[next]);
						}
					}
					break;
				}
		}
	}
}
