/*
 * Describes and builds model geometry. Derived types supply indices, vertex data and format; from
 * these, ByteSize estimates the encoded size, ToBuffer copies them into a mutable DynamicGeometry,
 * and Create makes a ModelGeometryBuffer that is bound to a shared vertex array when Owner is set.
 * Static factories generate shapes through a GeometryBuilder. CreateTorus sweeps a column of cap
 * and side vertices around the vertical axis, then adds a bottom fan, side quads, a top fan and
 * outline pairs. CreateIcosphere first registers every subdivided vertex in a lookup keyed by its
 * unprojected point, and then emits triangles and outline lines whose indices are read back from
 * that lookup. The With* and Compact methods return a wrapping geometry, or this instance when
 * nothing would change.
 */
using System;

/// <summary>Represents the geometric data of a model.</summary>
internal abstract partial class GeometryBase : ITypeRef, IComparableKey, IEquatable<IComparableKey>, IBufferView
{
	/// <summary>
	/// The golden ratio, used as the long coordinate of the icosahedron's corners.
	/// </summary>
	private const double PhiOrder = 1.6180339887;
	private const double Pi = 3.141592653589793;
	/// <summary>
	/// Two pi, used to turn a slice index into an angle around the axis.
	/// </summary>
	private const double PiDouble = 6.283185307179586;

	/// <summary>
	/// The layout that AppendVertex writes: a position, two custom 3-float elements, a color and
	/// two 1-float tex coords, aligned to 4 bytes.
	/// </summary>
	public static readonly VertexLayout DefaultLayout = CreateLayout();

	/// <summary>
	/// The 20 icosahedron faces, each an Edge holding three indices into IcosahedronNodes.
	/// </summary>
	private static readonly Edge[] IcosahedronIndices = { new Edge(0, 1, 4), new Edge(1, 9, 4), new Edge(4, 9, 5), new Edge(5, 9, 3), new Edge(2, 3, 7), new Edge(3, 2, 5), new Edge(7, 10, 2), new Edge(0, 8, 10), new Edge(0, 4, 8), new Edge(8, 2, 10), new Edge(8, 4, 5), new Edge(8, 5, 2), new Edge(1, 0, 6), new Edge(11, 1, 6), new Edge(3, 9, 11), new Edge(6, 10, 7), new Edge(3, 11, 7), new Edge(11, 6, 7), new Edge(6, 0, 10), new Edge(9, 1, 11) };
	/// <summary>
	/// The 12 icosahedron corners, the cyclic permutations of (±1, ±phi, 0); they are not unit
	/// length, and AddVertex normalizes them.
	/// </summary>
	private static readonly Vector3[] IcosahedronNodes = { new Vector3(1, PhiOrder, 0), new Vector3(-1, PhiOrder, 0), new Vector3(1, -PhiOrder, 0), new Vector3(-1, -PhiOrder, 0), new Vector3(0, 1, PhiOrder), new Vector3(0, -1, PhiOrder), new Vector3(0, 1, -PhiOrder), new Vector3(0, -1, -PhiOrder), new Vector3(PhiOrder, 0, 1), new Vector3(-PhiOrder, 0, 1), new Vector3(PhiOrder, 0, -1), new Vector3(-PhiOrder, 0, -1) };

	public static readonly LogChannel GeometryTypeHandle = LogFactory.GetChannel("Tinman.Engine.Models.ModelGeometry");

	protected GeometryBase()
	{
	}

	public abstract int ComponentCount { get; }

	public abstract int ComponentSize { get; }

	public abstract NameFlags VertexFormat { get; }

	/// <summary>Gets the key of the shared vertex array, if any.</summary>
	public virtual IComparableKey Owner => null;

	/// <summary>Gets the number of bytes required to encode this geometry.</summary>
	public long ByteSize
	{
		// Adds the bytes of each attribute in VertexFormat to a 12-byte base, multiplies by
		// ComponentSize, and adds 4 bytes for each of ComponentCount. Example: with Color and
		// Normal set, 12 + 8 + 12 = 32; with ComponentSize 100 and ComponentCount 300, the result
		// is 3200 + 1200 = 4400.
		get
		{
			NameFlags value = VertexFormat;
			long size = 12L;

			if ((value & NameFlags.Color) != 0)
			{
				size += 8L;
			}

			if ((value & NameFlags.Normal) != 0)
			{
				size += 12L;
			}

			if ((value & NameFlags.Tangent) != 0)
			{
				size += 12L;
			}

			if ((value & NameFlags.BitangentA) != 0)
			{
				size += 12L;
			}

			if ((value & NameFlags.BitangentB) != 0)
			{
				size += 12L;
			}

			if ((value & NameFlags.TextureMap) != 0)
			{
				size += 8L;
			}

			if ((value & NameFlags.BonePartition) != 0)
			{
				size += 8L;
			}

			return size * ComponentSize + 4 * ComponentCount;
		}
	}

	/// <summary>
	/// Equality is by reference only, so two geometries with the same data are different keys.
	/// </summary>
	public virtual bool Equals(IComparableKey other) => (object)other == this;

	public abstract int[] GetIndices();

	public abstract Mesh GetVertexData();

	/// <summary>Creates a new geometry builder.</summary>
	[Factory]
	public static GeometryBuilder NewBuilder()
	{
		return new GeometryBuilder();
	}

	/// <summary>Creates a mutable geometry with the given number of vertices and indices.</summary>
	[Factory]
	public static IMutableTypeRef CreatePoints(int vertexCount, NameFlags format, int indexCount = 0)
	{
		return new DynamicGeometry(indexCount, vertexCount, format);
	}

	/// <summary>Constructs a cone frustum with optional spherical caps.</summary>
	/// <param name="height">The height of the shape.</param>
	/// <param name="bottomRadius">The radius at the bottom.</param>
	/// <param name="topRadius">The radius at the top.</param>
	/// <param name="bottomCap">The bottom cap mode.</param>
	/// <param name="topCap">The top cap mode.</param>
	/// <param name="slices">The number of slices around the axis.</param>
	/// <param name="step">The slice and ring step for outline lines.</param>
	[Factory]
	public static IQualifiedTypeRef CreateTorus(double height, double bottomRadius, double topRadius, int bottomCap, int topCap, int slices = 12, int step = 1)
	{
		GeometryBuilder builder = NewBuilder();

		// A near-zero height collapses the shape to a flat disc, so both radii take the smaller of
		// the two.
		if (MathUtil.IsNear(height, 0d))
		{
			height = 0d;
			bottomRadius = topRadius = MathUtil.Min(bottomRadius, topRadius);
		}

		if (MathUtil.IsNear(bottomRadius, 0d))
		{
			bottomRadius = 0d;
		}

		if (MathUtil.IsNear(topRadius, 0d))
		{
			topRadius = 0d;
		}

		if (height == 0d)
		{
			// A flat shape with no radius, or with both caps disabled (negative), has nothing to
			// draw, so the method returns null.
			if (bottomRadius == 0d && topRadius == 0d || bottomCap < 0 && topCap < 0)
			{
				return null;
			}
		}

		// With both radii zero the shape reduces to a vertical segment of two vertices and one
		// line.
		if (bottomRadius == 0d && topRadius == 0d)
		{
			builder.Layouts.AddNormal(0d, 0d, 0d).FinishVertex();
			builder.Layouts.AddNormal(0d, height, 0d).FinishVertex();
			builder.AddPair(0, 1);
			return builder.CreateMemoryGeometry(PrimitiveRange.Empty, PrimitiveRange.Lines(0, 2));
		}

		double bottomAngle, topAngle, bottomOffset, topOffset;

		// Equal radii give a cylinder, whose side has no slant, so no angle or offset is needed.
		if (MathUtil.IsNear(bottomRadius, topRadius))
		{
			bottomAngle = topAngle = 0d;
			bottomOffset = topOffset = 0d;
		}
		else
		{
			// The angles and offsets place each cap's sphere so that it meets the slanted side;
			// for a wider bottom the angles are mirrored by pi minus the angle and the offsets
			// change sign.
			Point2 result = MathUtil.Intersect(0d, bottomRadius, height, topRadius);
			double slope = -result.Y / result.X;

			bottomAngle = MathUtil.Atan2(bottomRadius, -slope);
			topAngle = MathUtil.Atan2(topRadius, height - slope);

			if (bottomRadius > topRadius)
			{
				bottomAngle = Pi - bottomAngle;
				topAngle = Pi - topAngle;

				bottomOffset = -bottomRadius * MathUtil.Tan(bottomAngle);
				topOffset = -topRadius * MathUtil.Tan(topAngle);
			}
			else
			{
				bottomOffset = bottomRadius * MathUtil.Tan(bottomAngle);
				topOffset = topRadius * MathUtil.Tan(topAngle);
			}
		}

		// Rounds slices up to a multiple of step so that outline lines fall evenly. Example: 12
		// slices with step 5 give (12 + 4) / 5 * 5 = 15.
		slices = (slices + step - 1) / step * step;

		int bottomRings;

		if (bottomCap <= 0 || bottomRadius == 0d)
		{
			bottomRings = 1;
		}
		else
		{
			// The ring count follows the arc the cap covers at the side's angular spacing, and is
			// then moved halfway toward the next multiple of step, with a minimum of 2. Example:
			// 12 slices at angle 0 give round(6) / 2 = 3; step 1 leaves 3 and step 2 gives 4.
			bottomRings = MathUtil.Round(slices / PiDouble * (Pi - 2d * bottomAngle)) / 2;
			bottomRings += (bottomRings + step - 1) / step * step - bottomRings + 1 >> 1;
			bottomRings = MathUtil.Max(2, bottomRings);
		}

		int topRings;

		if (topCap <= 0 || topRadius == 0d)
		{
			topRings = 1;
		}
		else
		{
			topRings = MathUtil.Round(slices / PiDouble * (Pi + 2d * topAngle)) / 2;
			topRings += (topRings + step - 1) / step * step - topRings + 1 >> 1;
			topRings = MathUtil.Max(2, topRings);
		}

		// stride is the number of vertices in one slice column: bottomRings - 1 cap vertices, one
		// base vertex, a middle and a top vertex when height > 0, optional flat-cap vertices, and
		// topRings - 1 cap vertices. firstRow and lastRow bound the rows that the side quads join.
		int stride = bottomRings + topRings + 1;
		int firstRow = 0;
		int lastRow = stride - 1;

		// A flat bottom cap (0) adds a duplicate base vertex at row 0 for the fan, so the side
		// quads start one row higher.
		if (bottomCap == 0)
		{
			++stride;
			++firstRow;
			++lastRow;
		}

		// A flat top cap adds a final duplicate row; lastRow is not moved, so the side quads stop
		// before it.
		if (topCap == 0)
		{
			++stride;
		}

		if (height == 0d)
		{
			stride -= 2;
			lastRow -= 2;
		}

		// Counts up as rows are emitted; it ends as the row of the middle side vertex when height
		// > 0, or else of the base vertex, and the outline pass steps away from it.
		int equator = -1;

		for (int i = 0; i < slices; i++)
		{
			double t = PiDouble * i / slices;
			double sin = MathUtil.Sin(t);
			double cos = MathUtil.Cos(t);
			double bx = sin * bottomRadius;
			double bz = cos * bottomRadius;
			double tx = sin * topRadius;
			double tz = cos * topRadius;

			equator = -1;

			Vector3 from = new Vector3(bx, -bottomOffset, bz);
			Vector3 to = new Vector3(0d, -bottomRadius, 0d);

			// Emits the bottom cap from the ring nearest the pole (row 0) up to the ring just
			// below the base, slerping from the base direction toward the pole.
			for (int j = bottomRings - 1; j >= 1; j--)
			{
				Vector3 pos = GeometryUtil.Slerp(from, to, j / (bottomRings - 0.5));

				equator++;

				builder.Layouts.AddNormal(pos.Add(0d, bottomOffset, 0d)).AddPosition(pos.Normalize()).FinishVertex();
			}

			// The side direction of the slant comes from the bottom radius, or from the top radius
			// when the bottom is a point, and is horizontal when both are zero.
			Vector3 normal = bottomRadius > 0d ? new Vector3(bx, -bottomOffset, bz).Normalize() : topRadius > 0d ? new Vector3(tx, -topOffset, tz).Normalize() : new Vector3(sin, 0d, cos);

			if (bottomCap == 0)
			{
				equator++;
				// The flat-cap duplicate shares its position with the base vertex but passes the
				// downward axis to AddPosition, so the cap and side do not share values at this
				// edge.
				builder.Layouts.AddNormal(bx, 0d, bz).AddPosition(0d, -1d, 0d).FinishVertex();
			}

			equator++;
			builder.Layouts.AddNormal(bx, 0d, bz).AddPosition(normal).FinishVertex();

			if (height > 0d)
			{
				equator++;
				builder.Layouts.AddNormal((bx + tx) / 2d, height / 2d, (bz + tz) / 2d).AddPosition(normal).FinishVertex();
				builder.Layouts.AddNormal(tx, height, tz).AddPosition(normal).FinishVertex();
			}

			if (topCap == 0)
			{
				builder.Layouts.AddNormal(tx, height, tz).AddPosition(0d, 1d, 0d).FinishVertex();
			}

			from = new Vector3(tx, -topOffset, tz);
			to = new Vector3(0d, topRadius, 0d);

			// Emits the top cap from just above the top edge toward the pole; the row order stays
			// bottom-to-top along each column.
			for (int k = 1; k < topRings; k++)
			{
				Vector3 pos = GeometryUtil.Slerp(from, to, k / (topRings - 0.5));

				builder.Layouts.AddNormal(pos.Add(0d, height + topOffset, 0d)).AddPosition(pos.Normalize()).FinishVertex();
			}
		}

		if (bottomCap >= 0)
		{
			// The bottom fan joins row 0 of every column.
			AddFan(builder, slices, 0, stride);
		}

		for (int i = 0; i < slices; i++)
		{
			for (int j = firstRow; j < lastRow; j++)
			{
				// Joins rows j and j + 1 of this column with the next column; the modulo wraps the
				// last slice back to slice 0.
				int v1 = i * stride + j;
				int v2 = v1 + 1;
				int v4 = (i + 1) % slices * stride + j;
				int v3 = v4 + 1;

				// The diagonal alternates in a checkerboard by the parity of i + j, so triangles
				// do not all lean the same way.
				if ((i + j & 1) == 0)
				{
					builder.AddQuad(v1, v2, v3, v4);
				}
				else
				{
					builder.AddQuad(v2, v3, v4, v1);
				}
			}
		}

		if (topCap >= 0)
		{
			// The top fan starts at the last vertex of the last column and steps back by stride,
			// so it walks the top row in reverse order.
			AddFan(builder, slices, (slices - 1) * stride + stride - 1, -stride);
		}

		int index = builder.VertexCount;

		for (int i = 0; i < slices; i++)
		{
			// A single row of quads, as in a flat disc with no caps, only needs the ring outline.
			if (firstRow == lastRow)
			{
				int v1 = i * stride, v2 = (i + 1) % slices * stride;
				builder.AddPair(v1, v2);
			}
			else
			{
				// Snaps firstRow and lastRow to whole steps measured from the equator, with offset
				// skipping the middle vertex of a side with height. Repeating this on later slices
				// gives the same values. Example: equator 3, offset 1, step 2, lastRow 7: (7 - 3 -
				// 1) / 2 * 2 = 2, so lastRow becomes 6.
				int offset = height != 0d ? 1 : 0;
				firstRow = equator - (equator - firstRow - offset) / step * step - offset;
				lastRow = equator + (lastRow - equator - offset) / step * step + offset;

				for (int j = firstRow; j <= lastRow; j++)
				{
					int v1 = i * stride + j;
					int v3 = v1 + 1;
					int v2 = (i + 1) % slices * stride + j;

					// Vertical outline segments are drawn only on slices that are multiples of
					// step.
					if (j < lastRow && i % step == 0)
					{
						builder.AddPair(v1, v3);
					}

					// Ring outlines are drawn on rows a whole number of steps from the equator
					// (after offset), and on the equator itself when the shape is flat.
					if (j == equator && height == 0d || (j < equator && (equator - j - offset) % step == 0 || j > equator && (j - equator - offset) % step == 0))
					{
						builder.AddPair(v1, v2);
					}
				}
			}
		}

		return builder.CreateSubset(index);
	}

	/// <summary>Constructs an icosphere by recursive subdivision of an icosahedron.</summary>
	/// <param name="center">The center of the sphere.</param>
	/// <param name="radius">The radius of the sphere.</param>
	/// <param name="subdivisions">The number of subdivisions for the triangles.</param>
	/// <param name="lineSubdivisions">The number of subdivisions for the outline.</param>
	/// <param name="textured">A value indicating whether texture coordinates are generated.</param>
	[Factory]
	public static IQualifiedTypeRef CreateIcosphere(Vector3 center, double radius, int subdivisions, int lineSubdivisions = 0, bool textured = false)
	{
		GeometryBuilder builder = NewBuilder();
		// Maps each unprojected point to its vertex index, so that a midpoint shared by two faces
		// is created once; this relies on exact equality, which holds because every midpoint is
		// computed by the same halving.
		ConfigHashMap<Vector3, int> lookup = new ConfigHashMap<Vector3, int>(new Equality<Vector3>(DefaultEquality<Vector3>.Default), 12);

		// Line subdivision never goes deeper than triangle subdivision, so every line endpoint is
		// already in the lookup.
		subdivisions = MathUtil.Max(subdivisions, lineSubdivisions);

		foreach (Vector3 node in IcosahedronNodes)
		{
			RegisterVertex(builder, node, center, radius, lookup, textured);
		}

		// Every vertex is registered before any triangle is emitted, because AddFaces only reads
		// indices from the lookup.
		foreach (Edge face in IcosahedronIndices)
		{
			AddMidpoints(builder, center, radius, subdivisions, IcosahedronNodes[face.X], IcosahedronNodes[face.Y], IcosahedronNodes[face.Z], lookup, textured);
		}

		foreach (Edge face in IcosahedronIndices)
		{
			AddFaces(builder, center, radius, subdivisions, 0, false, IcosahedronNodes[face.X], IcosahedronNodes[face.Y], IcosahedronNodes[face.Z], lookup, textured);
		}

		// The builder's count read here separates the triangle range from the line range appended
		// after it.
		int count = builder.VertexCount;
		PrimitiveRange triangles = PrimitiveRange.IndexedTriangles(0, count, 0);

		foreach (Edge face in IcosahedronIndices)
		{
			// Lines split the faces only lineSubdivisions deep, and AddEdge then bisects each
			// outline edge for the remaining levels, so the outline follows the finer vertices.
			AddFaces(builder, center, radius, lineSubdivisions, subdivisions - lineSubdivisions, true, IcosahedronNodes[face.X], IcosahedronNodes[face.Y], IcosahedronNodes[face.Z], lookup, textured);
		}

		PrimitiveRange lines = PrimitiveRange.IndexedLines(count, builder.VertexCount - count, 0);

		return builder.CreateMemoryGeometry(triangles, lines);
	}

	/// <summary>Creates geometry from the given vertex data and indices.</summary>
	[Factory]
	[HotPath]
	public static ITypeRef CreateFromData(Mesh mesh, int[] indices = null)
	{
		return new MemoryGeometry(indices, PrimitiveRange.Empty, PrimitiveRange.Empty, mesh);
	}

	/// <summary>Appends a vertex in the default layout to the given buffer.</summary>
	public static void AppendVertex(ByteBuffer buffer, float x, float y, float z, float ux = 1f, float uy = 0f, float uz = 0f, float vx = 0f, float vy = 1f, float vz = 0f, float su = 1f, long color = -1L, float sv = 1f)
	{
		// Writes 12 four-byte fields in DefaultLayout order: position, two 3-float vectors, a
		// color packed by PackedColor.ToAbgr8888, and two single-float tex coords.
		buffer.PutFloat(x);
		buffer.PutFloat(y);
		buffer.PutFloat(z);
		buffer.PutFloat(ux);
		buffer.PutFloat(uy);
		buffer.PutFloat(uz);
		buffer.PutFloat(vx);
		buffer.PutFloat(vy);
		buffer.PutFloat(vz);
		buffer.PutInt32(PackedColor.ToAbgr8888(color, true));
		buffer.PutFloat(su);
		buffer.PutFloat(sv);
	}

	public IGridCell Create(RenderContext context)
	{
		// Without an Owner the buffer keeps its own vertex data; with one, the shared VertexArray
		// is fetched from the resource cache by that key, and GetOrThrow fails if it is not there.
		ModelGeometryBuffer buffer = new ModelGeometryBuffer(context.Device, this);
		IComparableKey owner = Owner;

		if (owner == null)
		{
			return buffer;
		}

		buffer.ReplaceGeometry(context.Device, (VertexArray)ResourceCacheExtensions.GetOrThrow(context.Resources, owner));
		return buffer;
	}

	public virtual IMutableTypeRef ToBuffer()
	{
		int[] indices = GetIndices();
		Mesh mesh = GetVertexData();
		// A null index array becomes an empty index section; the vertices are always copied.
		DynamicGeometry result = new DynamicGeometry(indices == null ? 0 : indices.Length, mesh.VertexCount, VertexFormat);

		if (indices != null)
		{
			ArrayUtil.Copy(indices, 0, result.indices, 0, indices.Length);
		}

		mesh.CopyTo(0, result.buffer, 0, mesh.VertexCount);
		return result;
	}

	public virtual ITypeRef WithMaterial(IComparableKey material)
	{
		if (material == null)
		{
			return this;
		}

		return new GeometryWrapper(this, material);
	}

	public virtual ITypeRef Compact()
	{
		if (ComponentCount == 0)
		{
			return this;
		}

		return new OptimizedGeometry(this);
	}

	public virtual ITypeRef WithInvertedNormals(bool invert)
	{
		if (invert)
		{
			return new UnflippedGeometry(this);
		}

		return this;
	}

	public virtual ITypeRef WithTransform(Matrix42 matrix)
	{
		if (matrix.Equals(Matrix42.Identity))
		{
			return this;
		}

		return new TransformedGeometry(this, matrix);
	}

	private static void AddEdge(GeometryBuilder builder, int depth, Vector3 from, Vector3 to, IDictionaryBase<Vector3, int> lookup)
	{
		// Bisects the edge depth times, which gives 2^depth segments, and at each leaf adds a pair
		// from the lookup indices; a point missing from the lookup yields -1.
		if (depth-- <= 0)
		{
			int v1 = lookup.GetValueOrDefault(from, -1);
			int v2 = lookup.GetValueOrDefault(to, -1);

			builder.AddPair(v1, v2);

			return;
		}

		Vector3 mid = from.Add(to).Divide(2d);
		AddEdge(builder, depth, from, mid, lookup);
		AddEdge(builder, depth, mid, to, lookup);
	}

	private static void AddFaces(GeometryBuilder builder, Vector3 center, double radius, int depth, int lineDepth, bool lines, Vector3 c0, Vector3 c1, Vector3 c2, IDictionaryBase<Vector3, int> lookup, bool textured)
	{
		// At depth 0 the three corners are looked up and emitted; otherwise the face splits into
		// four at its edge midpoints, so a face yields 4^depth leaves.
		if (depth-- <= 0)
		{
			int i0 = lookup.GetValueOrDefault(c0, -1);
			int i1 = lookup.GetValueOrDefault(c1, -1);
			int i2 = lookup.GetValueOrDefault(c2, -1);

			if (lines)
			{
				// An edge shared by two faces appears in opposite order in each, so comparing
				// indices draws it from only one of them.
				if (i0 < i1)
				{
					AddEdge(builder, lineDepth, c0, c1, lookup);
				}

				if (i1 < i2)
				{
					AddEdge(builder, lineDepth, c1, c2, lookup);
				}

				if (i2 < i0)
				{
					AddEdge(builder, lineDepth, c2, c0, lookup);
				}
			}
			else
			{
				// Texture u comes from longitude, so a triangle whose u values differ by more than
				// 0.5 crosses the seam. The lone vertex on the far side is duplicated with u
				// shifted by 1: up if it is the low one, down otherwise. Example: u = 0.05, 0.95,
				// 0.9 makes seam01 and seam02 true, so vertex 0 is copied with u 1.05. These
				// copies are not added to the lookup.
				if (textured)
				{
					double u0 = TexCoordOf(c0).X;
					double u1 = TexCoordOf(c1).X;
					double u2 = TexCoordOf(c2).X;
					bool seam01 = MathUtil.Abs(u0 - u1) > 0.5;
					bool seam02 = MathUtil.Abs(u0 - u2) > 0.5;
					bool seam12 = MathUtil.Abs(u1 - u2) > 0.5;

					if (seam01 && seam02)
					{
						i0 = AddVertex(builder, c0, center, radius, u0 < MathUtil.Max(u1, u2) ? 1d : -1d, true);
					}

					if (seam01 && seam12)
					{
						i1 = AddVertex(builder, c1, center, radius, u1 < MathUtil.Max(u0, u2) ? 1d : -1d, true);
					}

					if (seam02 && seam12)
					{
						i2 = AddVertex(builder, c2, center, radius, u2 < MathUtil.Max(u0, u1) ? 1d : -1d, true);
					}
				}

				builder.AddTriangle(i0, i1, i2);
			}

			return;
		}

		Vector3 m01 = c0.Add(c1).Divide(2d);
		Vector3 m02 = c0.Add(c2).Divide(2d);
		Vector3 m12 = c1.Add(c2).Divide(2d);

		// The corner order of the four children keeps the parent's winding.
		AddFaces(builder, center, radius, depth, lineDepth, lines, c0, m01, m02, lookup, textured);
		AddFaces(builder, center, radius, depth, lineDepth, lines, c1, m12, m01, lookup, textured);
		AddFaces(builder, center, radius, depth, lineDepth, lines, c2, m02, m12, lookup, textured);
		AddFaces(builder, center, radius, depth, lineDepth, lines, m01, m12, m02, lookup, textured);
	}

	private static void RegisterVertex(GeometryBuilder builder, Vector3 point, Vector3 center, double radius, IDictionaryBase<Vector3, int> lookup, bool textured)
	{
		lookup.SetValue(point, AddVertex(builder, point, center, radius, 0d, textured));
	}

	private static int AddVertex(GeometryBuilder builder, Vector3 point, Vector3 center, double radius, double shift, bool textured)
	{
		MeshBuilder mesh = builder.Layouts;
		int index = mesh.Count;
		// The scaled point on the sphere goes through AddNormal, and the unit direction through
		// AddPosition.
		Vector3 direction = point.Normalize();

		mesh.AddNormal(direction.Multiply(radius).Add(center)).AddPosition(direction);

		if (textured)
		{
			// shift moves u by a whole turn for vertices duplicated across the seam; it is 0 for
			// registered vertices.
			mesh.AddTexCoord(TexCoordOf(point).Add(shift, 0d));
		}

		mesh.FinishVertex();
		return index;
	}

	private static void AddMidpoints(GeometryBuilder builder, Vector3 center, double radius, int depth, Vector3 c0, Vector3 c1, Vector3 c2, IDictionaryBase<Vector3, int> lookup, bool textured)
	{
		// Mirrors the recursion of AddFaces exactly, so that every midpoint AddFaces later looks
		// up has already been registered.
		if (depth-- <= 0)
		{
			return;
		}

		Vector3 m01 = c0.Add(c1).Divide(2d);
		Vector3 m02 = c0.Add(c2).Divide(2d);
		Vector3 m12 = c1.Add(c2).Divide(2d);

		if (!lookup.ContainsKey(m01))
		{
			RegisterVertex(builder, m01, center, radius, lookup, textured);
		}

		if (!lookup.ContainsKey(m02))
		{
			RegisterVertex(builder, m02, center, radius, lookup, textured);
		}

		if (!lookup.ContainsKey(m12))
		{
			RegisterVertex(builder, m12, center, radius, lookup, textured);
		}

		AddMidpoints(builder, center, radius, depth, c0, m01, m02, lookup, textured);
		AddMidpoints(builder, center, radius, depth, c1, m12, m01, lookup, textured);
		AddMidpoints(builder, center, radius, depth, c2, m02, m12, lookup, textured);
		AddMidpoints(builder, center, radius, depth, m01, m12, m02, lookup, textured);
	}

	private static VertexLayout CreateLayout()
	{
		VertexElement element = new VertexElement(Direction2.Custom, ColorIndex.Float, 3, Permission.None, 0);
		return VertexLayout.Empty.Add(VertexElement.Position).Add(element).Add(element).Add(VertexElement.Color).Add(Direction2.TexCoord, ColorIndex.Float, 1, Permission.None).Add(Direction2.TexCoord, ColorIndex.Float, 1, Permission.None).Align(4);
	}

	[HotPath]
	private static Point2 TexCoordOf(Vector3 point)
	{
		Vector3 spherical = GeometryUtil.ToSpherical(point);
		// Maps (Y + pi) / 2pi to u and Z / pi to v, both clamped to [0, 1]; for example, Y = 0
		// gives u = 0.5.
		return new Point2(MathUtil.Clamp((spherical.Y + Pi) / PiDouble, 0d, 1d), MathUtil.Clamp(spherical.Z / Pi, 0d, 1d));
	}

	private static void AddFan(GeometryBuilder builder, int count, int start, int stride)
	{
		// Triangulates count vertices placed stride apart from start. It alternates between taking
		// the next vertex from the front and the next from the back, and stops when the two meet.
		int a = 0;
		int b = 1;
		int c = count - 1;
		int last;

		do
		{
			builder.AddTriangle(start + a * stride, start + b * stride, start + c * stride);
			a = b;
			b++;

			if (a == c)
			{
				break;
			}

			builder.AddTriangle(start + a * stride, start + b * stride, start + c * stride);
			last = c;
			c--;
			a = last;
		}
		while (last != b);
	}
}
