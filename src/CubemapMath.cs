/*
 * Converts between points on the surface of the axis-aligned cube spanning 0 to size on every axis
 * and per-face (u, v) coordinates, and between those surface points, unit directions and
 * longitude/latitude pairs. Surface-to-face lookups pick a face from the first boundary plane the
 * point lies on. FaceToCube goes the other way and hands coordinates that fall off a face to the
 * private Wrap* methods, which call each other until the point lands on a neighbouring face. The
 * direction and angle conversions pass the in-face coordinates through ApplyCubicWarp, and
 * DirectionToFaceVector uses its inverse RemoveCubicWarp, so NormalizeToCube undoes
 * DirectionToFaceVector up to length. The only shared state is the lazily built face binder; every
 * other member is a pure function of its arguments, with size defaulting to DefaultSize.
 */
using System;

/// <summary>
/// Cubemap faces metadata and interactions.
/// </summary>
static partial class CubemapMath
{
    /// <summary>
    /// Edge length used whenever a caller omits size. It is 2^30, so size &gt;&gt; 1 halves it
    /// exactly, and coordinates from 0 to size, as well as size minus any of them, stay within int
    /// range.
    /// </summary>
    const int DefaultSize = 1073741824;

    /// <summary>
    /// Built on the first read of FaceEnum. A Lazy&lt;T&gt; created with only a factory runs that
    /// factory once even when several threads read it together, so all callers, CubeCoordSerializer
    /// included, share one binder.
    /// </summary>
    static readonly Lazy<IBinder<Orientation>> faceEnum = new Lazy<IBinder<Orientation>>(() => {
        var mapper = EnumFactory<Orientation>.Create("Solvedex.Cubemap.Face", TerrainCacheConfig.Instance);

        mapper.Add("PosX", Orientation.PosX);
        mapper.Add("NegX", Orientation.NegX);
        mapper.Add("PosY", Orientation.PosY);
        mapper.Add("NegY", Orientation.NegY);
        mapper.Add("PosZ", Orientation.PosZ);
        // NegZ is the binder's default. CubeCoord and CubeDirection use the same face when none is
        // given, and CubeCoordSerializer writes it as the default of its face field.
        mapper.AddDefault("NegZ", Orientation.NegZ);
        // None gets a name as well, since it is the face carried by the Invalid values of
        // CubeCoord and CubeDirection.
        mapper.Add("None", Orientation.None);

        return mapper.Build(false, false);
    });

    /// <summary>
    /// Gets the binder of the <see cref="Orientation"/> type.
    /// </summary>
    /// <returns>
    /// a binder of the <see cref="Orientation"/> type.
    /// </returns>
    public static IBinder<Orientation> FaceEnum => faceEnum.Value;

    /// <summary>
    /// Projects the part of the given bounds that lies on the given face onto that face.
    /// </summary>
    [HotPath]
    public static CubemapRect ProjectBoundsToFace(CubeBounds bounds, Orientation face, int size = DefaultSize)
    {
        // Each face's bounds are a flat box with one axis fixed at 0 or size, so the intersection
        // keeps only the part of bounds that touches that plane. Bounds that never reach the plane
        // give Empty.
        CubeBounds clipped = bounds.Intersect(FaceBounds(face, size));
        if (clipped.IsEmpty)
        {
            return CubemapRect.Empty;
        }

        // Both clipped corners lie on the face plane, so the plane check in IntPointToFaceCoord
        // passes. On NegX, NegY and PosZ one face axis runs against a cube axis, so the min corner
        // can yield the larger coordinate: with size 8 on NegX, z from 2 to 5 gives u 6 and 3. The
        // corners reach FromCorners in that mapped order.
        CubeCoord min = IntPointToFaceCoord(clipped.MinX, clipped.MinY, clipped.MinZ, face, size);
        CubeCoord max = IntPointToFaceCoord(clipped.MaxX, clipped.MaxY, clipped.MaxZ, face, size);
        return CubemapRect.FromCorners(min.X, min.Y, max.X, max.Y, face);
    }

    /// <summary>
    /// Maps a point on the cube surface to its face coordinate.
    /// </summary>
    [HotPath]
    public static CubeDirection VectorToCubeFace(Vector3 point, int size = DefaultSize)
    {
        return PointToCubeFace(point.X, point.Y, point.Z, size);
    }

    /// <summary>
    /// Maps a point on the cube surface to its face coordinate.
    /// </summary>
    [HotPath]
    public static CubeDirection PointToCubeFace(double x, double y, double z, int size = DefaultSize)
    {
        // Faces are tried in the order PosX, NegX, PosY, NegY, PosZ, NegZ, so a point on an edge
        // or corner goes to the first face whose plane it lies on. With size 8, (8, 0, 3) lies on
        // both PosX and NegY and comes back as (3, 0) on PosX. The tests use exact floating-point
        // equality, so a point slightly off a plane counts as off the surface.
        if (x == size)
        {
            return new CubeDirection(z, y, Orientation.PosX);
        }
        if (x == 0d)
        {
            // NegX mirrors z so that u runs the opposite way from PosX: with size 8, z 2 gives u
            // 6.
            return new CubeDirection(size - z, y, Orientation.NegX);
        }
        if (y == size)
        {
            return new CubeDirection(x, z, Orientation.PosY);
        }
        if (y == 0d)
        {
            return new CubeDirection(x, size - z, Orientation.NegY);
        }
        if (z == size)
        {
            return new CubeDirection(size - x, y, Orientation.PosZ);
        }
        if (z == 0d)
        {
            return new CubeDirection(x, y, Orientation.NegZ);
        }
        // Points strictly inside or outside the cube touch no plane and get Invalid, whose NaN
        // coordinates and None face each make IsInvalid true.
        return CubeDirection.Invalid;
    }

    /// <summary>
    /// Maps an integral point on the cube surface to its face coordinate.
    /// </summary>
    [HotPath]
    public static CubeCoord IntVectorToCubeCoord(Edge point, int size = DefaultSize)
    {
        return IntPointToCubeCoord(point.X, point.Y, point.Z, size);
    }

    /// <summary>
    /// Maps an integral point on the cube surface to its face coordinate.
    /// </summary>
    [HotPath]
    public static CubeCoord IntPointToCubeCoord(int x, int y, int z, int size = DefaultSize)
    {
        // Integer twin of PointToCubeFace, with the same face order and the same mapping per face:
        // with size 8, (0, 5, 2) gives (6, 5) on NegX.
        if (x == size)
        {
            return new CubeCoord(z, y, Orientation.PosX);
        }
        if (x == 0)
        {
            return new CubeCoord(size - z, y, Orientation.NegX);
        }
        if (y == size)
        {
            return new CubeCoord(x, z, Orientation.PosY);
        }
        if (y == 0)
        {
            return new CubeCoord(x, size - z, Orientation.NegY);
        }
        if (z == size)
        {
            return new CubeCoord(size - x, y, Orientation.PosZ);
        }
        if (z == 0)
        {
            return new CubeCoord(x, y, Orientation.NegZ);
        }
        // No plane matched, so the result is (0, 0) on None. IsInvalid reports it, but its
        // coordinates alone look like a real origin.
        return CubeCoord.Invalid;
    }

    /// <summary>
    /// Maps an integral point on the cube surface to a coordinate on the given face.
    /// </summary>
    public static CubeCoord IntVectorToFaceCoord(Edge point, Orientation face, int size = DefaultSize)
    {
        return IntPointToFaceCoord(point.X, point.Y, point.Z, face, size);
    }

    /// <summary>
    /// Maps an integral point on the cube surface to a coordinate on the given face.
    /// </summary>
    public static CubeCoord IntPointToFaceCoord(int x, int y, int z, Orientation face, int size = DefaultSize)
    {
        // Unlike IntPointToCubeCoord, the caller picks the face, which matters for edge points
        // shared by two faces. With size 8, (8, 0, 3) gives (3, 0) for PosX but (8, 5) when NegY
        // is asked for. A point off the chosen face's plane gives Invalid rather than a different
        // face.
        switch (face)
        {
            case Orientation.PosX:
                if (x != size)
                {
                    return CubeCoord.Invalid;
                }
                return new CubeCoord(z, y, face);
            case Orientation.NegX:
                if (x != 0)
                {
                    return CubeCoord.Invalid;
                }
                return new CubeCoord(size - z, y, face);
            case Orientation.PosY:
                if (y != size)
                {
                    return CubeCoord.Invalid;
                }
                return new CubeCoord(x, z, face);
            case Orientation.NegY:
                if (y != 0)
                {
                    return CubeCoord.Invalid;
                }
                return new CubeCoord(x, size - z, face);
            case Orientation.PosZ:
                if (z != size)
                {
                    return CubeCoord.Invalid;
                }
                return new CubeCoord(size - x, y, face);
            case Orientation.NegZ:
                if (z != 0)
                {
                    return CubeCoord.Invalid;
                }
                return new CubeCoord(x, y, face);
            case Orientation.None:
                // None means no face was chosen, so the face is picked automatically, as in
                // IntPointToCubeCoord.
                return IntPointToCubeCoord(x, y, z, size);
            default:
                // Any other value, All included, is reported; if the report returns, the caller
                // gets default(CubeCoord).
                TinmanException.ReportUnknownItem("Cubemap.CubeToFace", "CubemapFace", (int)face);
                return default(CubeCoord);
        }
    }

    /// <summary>
    /// Maps a point on the cube surface to a coordinate on the given face.
    /// </summary>
    public static CubeDirection VectorToFaceCoord(Vector3 point, Orientation face, int size = DefaultSize)
    {
        return PointToFaceCoord(point.X, point.Y, point.Z, face, size);
    }

    /// <summary>
    /// Maps a point on the cube surface to a coordinate on the given face.
    /// </summary>
    public static CubeDirection PointToFaceCoord(double x, double y, double z, Orientation face, int size = DefaultSize)
    {
        // Floating-point twin of IntPointToFaceCoord with the same face mappings. The plane tests
        // compare exactly, so the coordinate on the fixed axis must be exactly 0 or size.
        switch (face)
        {
            case Orientation.PosX:
                if (x != size)
                {
                    return CubeDirection.Invalid;
                }
                return new CubeDirection(z, y, face);
            case Orientation.NegX:
                if (x != 0d)
                {
                    return CubeDirection.Invalid;
                }
                return new CubeDirection(size - z, y, face);
            case Orientation.PosY:
                if (y != size)
                {
                    return CubeDirection.Invalid;
                }
                return new CubeDirection(x, z, face);
            case Orientation.NegY:
                if (y != 0d)
                {
                    return CubeDirection.Invalid;
                }
                return new CubeDirection(x, size - z, face);
            case Orientation.PosZ:
                if (z != size)
                {
                    return CubeDirection.Invalid;
                }
                return new CubeDirection(size - x, y, face);
            case Orientation.NegZ:
                if (z != 0d)
                {
                    return CubeDirection.Invalid;
                }
                return new CubeDirection(x, y, face);
            case Orientation.None:
                // As in the integer version, None falls back to the automatic choice made by
                // PointToCubeFace.
                return PointToCubeFace(x, y, z, size);
            default:
                TinmanException.ReportUnknownItem("Cubemap.CubeToFace", "CubemapFace", (int)face);
                return default(CubeDirection);
        }
    }

    /// <summary>
    /// Maps a point on the cube surface to longitude and latitude.
    /// </summary>
    [HotPath]
    public static Point2 VectorToFacePixel(Vector3 point, int size = DefaultSize)
    {
        // Takes a surface point like the other methods, but the result is the longitude and
        // latitude pair computed by PointToFaceUv, not a pixel position.
        return PointToFaceUv(point.X, point.Y, point.Z, size);
    }

    /// <summary>
    /// Maps a point on the cube surface to longitude and latitude.
    /// </summary>
    [HotPath]
    public static Point2 PointToFaceUv(double x, double y, double z, int size = DefaultSize)
    {
        // The first plane found decides which two coordinates lie in the face. Only those two are
        // warped, and the fixed one stays at 0 or size. ApplyCubicWarp keeps 0, size / 2 and size
        // in place, so face edges stay on the edges.
        if (x == 0d || x == size)
        {
            y = ApplyCubicWarp(y, size);
            z = ApplyCubicWarp(z, size);
        }
        else if (y == 0d || y == size)
        {
            x = ApplyCubicWarp(x, size);
            z = ApplyCubicWarp(z, size);
        }
        else if (z == 0d || z == size)
        {
            x = ApplyCubicWarp(x, size);
            y = ApplyCubicWarp(y, size);
        }
        else
        {
            // Points off the surface have no angle and return Undefined.
            return Point2.Undefined;
        }

        // Centres the point on the middle of the cube. y and z are negated while x is not, which
        // puts the centre of NegZ straight ahead: with size 8, (4, 4, 0) becomes (0, 0, 4).
        int half = size >> 1;
        x -= half;
        y = half - y;
        z = half - z;
        // Longitude is atan2 of the centred x and negated z. Latitude is the asin of the negated y
        // over the point's distance from the centre, as computed by GeometryUtil.Length. The NegZ
        // centre above gives longitude 0 and latitude 0, which is also where SphericalToCubeVector
        // sends (0, 0).
        return new Point2(MathUtil.Atan2(x, z), MathUtil.Asin(y / GeometryUtil.Length(z, x, y)));
    }

    /// <summary>
    /// Computes a linear index for an integral point on the cube surface.
    /// </summary>
    [HotPath]
    public static int CoordToLinearIndex(int x, int y, int z, int size)
    {
        // Gives each face a band of size * size indices: PosX starts at 0, and NegX, PosY, NegY,
        // PosZ and NegZ each start size * size further on. The mix of strict and non-strict bounds
        // decides which band an edge point falls in. With size 4, (4, 1, 2) on PosX gives 1 * 4 +
        // 2 = 6.
        if (x == size && z < size && y < size)
        {
            return y * size + z;
        }
        if (x == 0 && z > 0 && y > 0)
        {
            // Within NegX the index grows with y and falls with z. With y and z running from 1 to
            // size, the band fills size * size up to 2 * size * size - 1.
            return size * (size + y) - z;
        }
        if (y == size && x > 0 && z < size)
        {
            // The minus one shifts x, which runs from 1 to size here, to start at 0, so PosY
            // begins exactly at 2 * size * size.
            return size * ((size << 1) + z) + x - 1;
        }
        if (y == 0 && x < size && z > 0)
        {
            // Here z runs from 1 to size and is subtracted, so z equal to size gives the start of
            // the NegY band at 3 * size * size.
            return size * ((size << 2) - z) + x;
        }
        if (z == size && x > 0 && y > 0)
        {
            return size * ((size << 2) + y) - x;
        }
        if (z == 0 && x < size && y < size)
        {
            // NegZ takes the last band, from 5 * size * size to 6 * size * size - 1.
            return size * ((size << 2) + size + y) + x;
        }

        // Some points match no band, such as the corners (0, size, 0) and (size, 0, size) or any
        // point off the surface. They get 6 * size * size, or one more when x is not 0. Together
        // with the six bands this makes 6 * size * size + 2 indices, the same count
        // CubeVertexCount gives for size subdivisions.
        int index = size * size * 6;
        if (x != 0)
        {
            index++;
        }
        return index;
    }

    /// <summary>
    /// Maps a point on the cube surface to a unit direction vector.
    /// </summary>
    [HotPath]
    public static Vector3 NormalizeToCube(double x, double y, double z, int size = DefaultSize)
    {
        // Warps the two in-face coordinates exactly as PointToFaceUv does; the first plane found
        // fixes which two.
        if (x == 0d || x == size)
        {
            y = ApplyCubicWarp(y, size);
            z = ApplyCubicWarp(z, size);
        }
        else if (y == 0d || y == size)
        {
            x = ApplyCubicWarp(x, size);
            z = ApplyCubicWarp(z, size);
        }
        else if (z == 0d || z == size)
        {
            x = ApplyCubicWarp(x, size);
            y = ApplyCubicWarp(y, size);
        }
        else
        {
            // Off-surface points have no direction and return Undefined.
            return Vector3.Undefined;
        }

        // Unlike PointToFaceUv, nothing is negated, so the result points from the cube's centre
        // toward the point: with size 8, (8, 4, 4) gives (1, 0, 0). This also inverts
        // DirectionToFaceVector, since the warp here undoes the RemoveCubicWarp used there. The
        // length is never zero, because the fixed coordinate is 0 or size and ends up at minus or
        // plus half.
        int half = size >> 1;
        x -= half;
        y -= half;
        z -= half;
        double length = GeometryUtil.Length(x, y, z);
        return new Vector3(x / length, y / length, z / length);
    }

    /// <summary>
    /// Computes the cube bounds of a rectangle on a face.
    /// </summary>
    [HotPath]
    public static CubeBounds RectToBounds(CubemapRect rect, int size = DefaultSize)
    {
        // Both corners go through the integer FaceToCube, so they wrap onto other faces if the
        // rect extends past its face. On faces with a reversed axis, such as NegX, Left maps to
        // the larger z.
        Edge min = FaceToCube(rect.Left, rect.Top, rect.Face, size);
        Edge max = FaceToCube(rect.Right, rect.Bottom, rect.Face, size);
        return CubeBounds.Create(min, max);
    }

    /// <summary>
    /// Maps a face coordinate to a point on the cube surface.
    /// </summary>
    [HotPath]
    public static Edge FaceToCube(CubeCoord coord, int size = DefaultSize)
    {
        return FaceToCube(coord.X, coord.Y, coord.Face, size);
    }

    /// <summary>
    /// Maps a face coordinate to a point on the cube surface, wrapping onto adjacent faces.
    /// </summary>
    [HotPath]
    public static Edge FaceToCube(int u, int v, Orientation face, int size = DefaultSize)
    {
        // Coordinates below -size are refused. The test u >> 1 > size lets through values up to 2
        // * size + 1: with size 8, u 17 passes (17 >> 1 is 8) while 18 does not. Anything beyond
        // gives Undefined; values that pass may lie off the face and are resolved by the Wrap*
        // methods.
        if (u < -size || u >> 1 > size || v < -size || v >> 1 > size)
        {
            return Edge.Undefined;
        }

        // None, All and any other value give Undefined without being reported, unlike in
        // FaceBounds and IntPointToFaceCoord.
        switch (face)
        {
            case Orientation.PosX:
                return WrapPosX(u, v, size);
            case Orientation.NegX:
                return WrapNegX(u, v, size);
            case Orientation.PosY:
                return WrapPosY(u, v, size);
            case Orientation.NegY:
                return WrapNegY(u, v, size);
            case Orientation.PosZ:
                return WrapPosZ(u, v, size);
            case Orientation.NegZ:
                return WrapNegZ(u, v, size);
            default:
                return Edge.Undefined;
        }
    }

    /// <summary>
    /// Maps a face coordinate to a point on the cube surface, wrapping onto adjacent faces.
    /// </summary>
    [HotPath]
    public static Vector3 FaceToCube(double u, double v, Orientation face, int size = DefaultSize)
    {
        // Same limits as the integer overload, except that dividing by two instead of shifting
        // makes 2 * size the exact upper bound.
        if (u < -size || u / 2d > size || v < -size || v / 2d > size)
        {
            return Vector3.Undefined;
        }

        switch (face)
        {
            case Orientation.PosX:
                return WrapPosX(u, v, size);
            case Orientation.NegX:
                return WrapNegX(u, v, size);
            case Orientation.PosY:
                return WrapPosY(u, v, size);
            case Orientation.NegY:
                return WrapNegY(u, v, size);
            case Orientation.PosZ:
                return WrapPosZ(u, v, size);
            case Orientation.NegZ:
                return WrapNegZ(u, v, size);
            default:
                return Vector3.Undefined;
        }
    }

    /// <summary>
    /// Maps longitude and latitude to a point on the cube surface.
    /// </summary>
    [HotPath]
    public static Vector3 SphericalToCubeVector(double longitude, double latitude, int size = DefaultSize)
    {
        // Builds a unit direction whose y is minus the sine of the latitude and whose z is minus
        // the cosine of the longitude times the cosine of the latitude, matching the negations in
        // PointToFaceUv. Longitude 0 and latitude 0 give (0, 0, -1), which DirectionToFaceVector
        // places at the centre of NegZ.
        double cosLatitude = MathUtil.Cos(latitude);
        return DirectionToFaceVector(MathUtil.Sin(longitude) * cosLatitude, -MathUtil.Sin(latitude), -MathUtil.Cos(longitude) * cosLatitude, size);
    }

    /// <summary>
    /// Gets the bounds of the given face.
    /// </summary>
    [HotPath]
    public static CubeBounds FaceBounds(Orientation face, int size = DefaultSize)
    {
        // Every face box spans 0 to size on its two in-face axes and has both ends equal on the
        // fixed axis. Each box therefore includes the edges it shares with its neighbours.
        switch (face)
        {
            case Orientation.PosX:
                return CubeBounds.Create(size, 0, 0, size, size, size);
            case Orientation.NegX:
                return CubeBounds.Create(0, 0, 0, 0, size, size);
            case Orientation.PosY:
                return CubeBounds.Create(0, size, 0, size, size, size);
            case Orientation.NegY:
                return CubeBounds.Create(0, 0, 0, size, 0, size);
            case Orientation.PosZ:
                return CubeBounds.Create(0, 0, size, size, size, size);
            case Orientation.NegZ:
                return CubeBounds.Create(0, 0, 0, size, size, 0);
            default:
                // None and All have no bounds, so they are reported along with any other unknown
                // value.
                TinmanException.ReportUnknownItem("Cubemap.GetFaceBounds", "CubemapFace", (int)face);
                return default(CubeBounds);
        }
    }

    /// <summary>
    /// Gets the display name of the given face.
    /// </summary>
    [HotPath]
    public static string FaceName(Orientation face)
    {
        // Used by the ToString of CubeCoord and CubeDirection. None and All get names too, so
        // invalid coordinates can still be printed; other values are reported and give null.
        switch (face)
        {
            case Orientation.PosX:
                return "X+";
            case Orientation.NegX:
                return "X-";
            case Orientation.PosY:
                return "Y+";
            case Orientation.NegY:
                return "Y-";
            case Orientation.PosZ:
                return "Z+";
            case Orientation.NegZ:
                return "Z-";
            case Orientation.None:
                return "None";
            case Orientation.All:
                return "All";
            default:
                TinmanException.ReportUnknownItem("Cubemap.GetFaceName", "CubemapFace", (int)face);
                return null;
        }
    }

    /// <summary>
    /// Gets the number of vertices on a cube with the given number of subdivisions per edge.
    /// </summary>
    [HotPath]
    public static int CubeVertexCount(int subdivisions)
    {
        // A cube with n steps per edge has (n + 1)^3 - (n - 1)^3 = 6n^2 + 2 lattice points on its
        // surface, so n = 2 gives 26. Zero steps collapse the cube to one point, which the formula
        // would count as 2.
        if (subdivisions == 0)
        {
            return 1;
        }
        return 6 * subdivisions * subdivisions + 2;
    }

    /// <summary>
    /// Computes a key for an integral point on the cube surface.
    /// </summary>
    [HotPath]
    public static long VectorToFaceKey(Edge point, int size = DefaultSize)
    {
        return CoordsToFaceKey(point.X, point.Y, point.Z, size);
    }

    /// <summary>
    /// Computes a key for an integral point on the cube surface.
    /// </summary>
    [HotPath]
    public static long CoordsToFaceKey(int x, int y, int z, int size = DefaultSize)
    {
        // Uses the same face order as IntPointToCubeCoord, but builds the key from the raw cube
        // components lying in the face plane (y and z for the X faces, x and z for Y, x and y for
        // Z). It does not use the mirrored u and v, so on NegX, NegY and PosZ a point's key
        // differs from one made from its CubeCoord.
        if (x == size)
        {
            return FaceCoordKey(y, z, Orientation.PosX);
        }
        if (x == 0)
        {
            return FaceCoordKey(y, z, Orientation.NegX);
        }
        if (y == size)
        {
            return FaceCoordKey(x, z, Orientation.PosY);
        }
        if (y == 0)
        {
            return FaceCoordKey(x, z, Orientation.NegY);
        }
        if (z == size)
        {
            return FaceCoordKey(x, y, Orientation.PosZ);
        }
        if (z == 0)
        {
            return FaceCoordKey(x, y, Orientation.NegZ);
        }
        // Points off the surface get 0.
        return 0L;
    }

    /// <summary>
    /// Computes a key for a coordinate on the given face.
    /// </summary>
    [HotPath]
    public static long FaceCoordKey(int u, int v, Orientation face)
    {
        // u shifted left 30 bits is ORed with u itself, v is added, and the sum is multiplied by 6
        // so that the face's integer value fills the lowest slot. With u 1 and v 2: (2^30 | 1) + 2
        // = 1073741827, times 6 is 6442450962, plus the face value. The cast to long keeps the
        // shift from overflowing int.
        return ((((long)u << 30) | u) + v) * 6L + (int)face;
    }

    /// <summary>
    /// Gets the face on which both points lie.
    /// </summary>
    [HotPath]
    public static Orientation FaceOfTwoVectors(Edge first, Edge second, int size = DefaultSize)
    {
        // Planes are checked in the order NegZ, NegX, NegY, PosX, PosY, PosZ, which differs from
        // IntPointToCubeCoord. Two points on a shared edge therefore take the first face in this
        // order: with size 8, (0, 0, 0) and (0, 4, 0) lie on both NegX and NegZ and give NegZ.
        if (first.Z == 0 && second.Z == 0)
        {
            return Orientation.NegZ;
        }
        if (first.X == 0 && second.X == 0)
        {
            return Orientation.NegX;
        }
        if (first.Y == 0 && second.Y == 0)
        {
            return Orientation.NegY;
        }
        if (first.X == size && second.X == size)
        {
            return Orientation.PosX;
        }
        if (first.Y == size && second.Y == size)
        {
            return Orientation.PosY;
        }
        if (first.Z == size && second.Z == size)
        {
            return Orientation.PosZ;
        }
        // Points with no plane in common, or points off the surface, give None.
        return Orientation.None;
    }

    /// <summary>
    /// Gets the face on which all three points lie.
    /// </summary>
    [HotPath]
    public static Orientation FaceOfThreeVectors(Edge first, Edge second, Edge third, int size = DefaultSize)
    {
        // Same order and tie-breaking as FaceOfTwoVectors, with all three points required on one
        // plane. A triangle straddling an edge gives None.
        if (first.Z == 0 && second.Z == 0 && third.Z == 0)
        {
            return Orientation.NegZ;
        }
        if (first.X == 0 && second.X == 0 && third.X == 0)
        {
            return Orientation.NegX;
        }
        if (first.Y == 0 && second.Y == 0 && third.Y == 0)
        {
            return Orientation.NegY;
        }
        if (first.X == size && second.X == size && third.X == size)
        {
            return Orientation.PosX;
        }
        if (first.Y == size && second.Y == size && third.Y == size)
        {
            return Orientation.PosY;
        }
        if (first.Z == size && second.Z == size && third.Z == size)
        {
            return Orientation.PosZ;
        }
        return Orientation.None;
    }

    /// <summary>
    /// Gets the face on which all three points lie.
    /// </summary>
    [HotPath]
    public static Orientation FaceOfThreeDirections(Vector3 first, Vector3 second, Vector3 third, int size = DefaultSize)
    {
        // Floating-point twin of FaceOfThreeVectors. The equality tests are exact, so a point a
        // rounding error off a plane makes that plane fail.
        if (first.Z == 0d && second.Z == 0d && third.Z == 0d)
        {
            return Orientation.NegZ;
        }
        if (first.X == 0d && second.X == 0d && third.X == 0d)
        {
            return Orientation.NegX;
        }
        if (first.Y == 0d && second.Y == 0d && third.Y == 0d)
        {
            return Orientation.NegY;
        }
        if (first.X == size && second.X == size && third.X == size)
        {
            return Orientation.PosX;
        }
        if (first.Y == size && second.Y == size && third.Y == size)
        {
            return Orientation.PosY;
        }
        if (first.Z == size && second.Z == size && third.Z == size)
        {
            return Orientation.PosZ;
        }
        return Orientation.None;
    }

    /// <summary>
    /// Gets the offset and the axes that span the given face.
    /// </summary>
    public static void DecomposeFace(Orientation face, int size, out Size2 offset, out Edge axisU, out Edge axisV)
    {
        // The results agree with IntPointToFaceCoord when u is taken as offset.X plus the point's
        // dot product with axisU, and v as offset.Y plus its dot product with axisV. On NegX with
        // size 8, z 2 gives u = 8 + (-2) = 6.
        switch (face)
        {
            case Orientation.PosX:
                axisU = new Edge(0, 0, 1);
                axisV = new Edge(0, 1, 0);
                offset = new Size2(0, 0);
                return;
            case Orientation.NegX:
                axisU = new Edge(0, 0, -1);
                axisV = new Edge(0, 1, 0);
                offset = new Size2(size, 0);
                return;
            case Orientation.PosY:
                axisU = new Edge(1, 0, 0);
                axisV = new Edge(0, 0, 1);
                offset = new Size2(0, 0);
                return;
            case Orientation.NegY:
                axisU = new Edge(1, 0, 0);
                axisV = new Edge(0, 0, -1);
                offset = new Size2(0, size);
                return;
            case Orientation.PosZ:
                axisU = new Edge(-1, 0, 0);
                axisV = new Edge(0, 1, 0);
                offset = new Size2(size, 0);
                return;
            case Orientation.NegZ:
                axisU = new Edge(1, 0, 0);
                axisV = new Edge(0, 1, 0);
                offset = new Size2(0, 0);
                return;
            default:
                // Unknown faces are reported. If the report returns, all three outputs are zeroed
                // so that every out parameter is assigned, as the language requires.
                TinmanException.ReportUnknownItem("Cubemap.ToFaceDecompose", "CubemapFace", (int)face);
                axisU = default(Edge);
                axisV = default(Edge);
                offset = default(Size2);
                return;
        }
    }

    /// <summary>
    /// Maps a direction to the point on the cube surface it points at.
    /// </summary>
    [HotPath]
    public static Vector3 DirectionToFaceVector(double x, double y, double z, int size = DefaultSize)
    {
        // The axis with the largest absolute component picks the face. Ties go to x over y and z,
        // and to y over z. A zero component counts as positive, since only values below zero flip
        // the sign.
        int half = size >> 1;

        int signX = x < 0d ? -1 : 1;
        double absX = x < 0d ? -x : x;
        int signY = y < 0d ? -1 : 1;
        double absY = y < 0d ? -y : y;
        int signZ = z < 0d ? -1 : 1;
        double absZ = z < 0d ? -z : z;

        if (absX >= absY)
        {
            if (absX >= absZ)
            {
                // The dominant axis goes to 0 or size through (sign + 1) * half. Each other
                // component is divided by the dominant one to give a value from -1 to 1, shifted
                // to 0 to 2, unwarped on a face of size 2 and scaled by half into 0 to size. (1,
                // 0, 0) gives (size, half, half).
                return new Vector3(
                    (signX + 1) * half,
                    RemoveCubicWarp(signY * absY / absX + 1d, 2) * half,
                    RemoveCubicWarp(signZ * absZ / absX + 1d, 2) * half);
            }
        }
        else if (absY >= absZ)
        {
            return new Vector3(
                RemoveCubicWarp(signX * absX / absY + 1d, 2) * half,
                (signY + 1) * half,
                RemoveCubicWarp(signZ * absZ / absY + 1d, 2) * half);
        }

        // Reached when z dominates, including the case where x beats y but not z.
        return new Vector3(
            RemoveCubicWarp(signX * absX / absZ + 1d, 2) * half,
            RemoveCubicWarp(signY * absY / absZ + 1d, 2) * half,
            (signZ + 1) * half);
    }

    /// <summary>
    /// Distance by which value lies outside 0 to size, and 0 inside: with size 8, both -3 and 11
    /// give 3. The Wrap* methods compare the overshoot of u and v to decide which edge a point
    /// crossed.
    /// </summary>
    static int Overshoot(int value, int size)
    {
        return value < 0 ? -value : value > size ? value - size : 0;
    }

    static double Overshoot(double value, int size)
    {
        return value < 0d ? -value : value > size ? value - size : 0d;
    }

    /// <summary>
    /// Flips u into the cube's z first. The axis that overshoots more picks the neighbouring face,
    /// with v winning ties. If the overshoot is no deeper than one face and the other coordinate is
    /// in range, the point is placed on the neighbour directly; otherwise it is passed to that
    /// neighbour's Wrap* in the neighbour's frame. With size 8, u 3 and v -2 become z 5 and depth
    /// 2, giving (2, 0, 5) on NegY.
    /// </summary>
    static Edge WrapNegX(int u, int v, int size)
    {
        u = size - u;
        if (Overshoot(v, size) >= Overshoot(u, size))
        {
            bool outside = u < 0 || u > size;
            if (v < 0)
            {
                int depth = -v;
                return depth > size || outside ? WrapNegY(depth, size - u, size) : new Edge(depth, 0, u);
            }
            if (v > size)
            {
                int depth = v - size;
                return depth > size || outside ? WrapPosY(depth, u, size) : new Edge(depth, size, u);
            }
        }
        else
        {
            bool outside = v < 0 || v > size;
            if (u < 0)
            {
                int depth = -u;
                return depth > size || outside ? WrapNegZ(depth, v, size) : new Edge(depth, v, 0);
            }
            if (u > size)
            {
                int depth = u - size;
                return depth > size || outside ? WrapPosZ(size - depth, v, size) : new Edge(depth, v, size);
            }
        }
        // Both coordinates are in range, so the point stays on NegX with the flipped u as z.
        return new Edge(0, v, u);
    }

    /// <summary>
    /// Same logic as the integer WrapNegX, in doubles, for the floating-point FaceToCube.
    /// </summary>
    static Vector3 WrapNegX(double u, double v, int size)
    {
        u = size - u;
        if (Overshoot(v, size) >= Overshoot(u, size))
        {
            bool outside = u < 0d || u > size;
            if (v < 0d)
            {
                double depth = -v;
                return depth > size || outside ? WrapNegY(depth, size - u, size) : new Vector3(depth, 0d, u);
            }
            if (v > size)
            {
                double depth = v - size;
                return depth > size || outside ? WrapPosY(depth, u, size) : new Vector3(depth, size, u);
            }
        }
        else
        {
            bool outside = v < 0d || v > size;
            if (u < 0d)
            {
                double depth = -u;
                return depth > size || outside ? WrapNegZ(depth, v, size) : new Vector3(depth, v, 0d);
            }
            if (u > size)
            {
                double depth = u - size;
                return depth > size || outside ? WrapPosZ(size - depth, v, size) : new Vector3(depth, v, size);
            }
        }
        return new Vector3(0d, v, u);
    }

    /// <summary>
    /// Flips v into the cube's z, then works like WrapNegX but with u winning ties. With size 8, u
    /// -1 and v 3 give z 5 and depth 1, so the point lands at (0, 1, 5) on NegX.
    /// </summary>
    static Edge WrapNegY(int u, int v, int size)
    {
        v = size - v;
        if (Overshoot(u, size) >= Overshoot(v, size))
        {
            bool outside = v < 0 || v > size;
            if (u < 0)
            {
                int depth = -u;
                return depth > size || outside ? WrapNegX(size - v, depth, size) : new Edge(0, depth, v);
            }
            if (u > size)
            {
                int depth = u - size;
                return depth > size || outside ? WrapPosX(v, depth, size) : new Edge(size, depth, v);
            }
        }
        else
        {
            bool outside = u < 0 || u > size;
            if (v < 0)
            {
                int depth = -v;
                return depth > size || outside ? WrapNegZ(u, depth, size) : new Edge(u, depth, 0);
            }
            if (v > size)
            {
                int depth = v - size;
                return depth > size || outside ? WrapPosZ(size - u, depth, size) : new Edge(u, depth, size);
            }
        }
        return new Edge(u, 0, v);
    }

    /// <summary>
    /// Floating-point twin of the integer WrapNegY.
    /// </summary>
    static Vector3 WrapNegY(double u, double v, int size)
    {
        v = size - v;
        if (Overshoot(u, size) >= Overshoot(v, size))
        {
            bool outside = v < 0d || v > size;
            if (u < 0d)
            {
                double depth = -u;
                return depth > size || outside ? WrapNegX(size - v, depth, size) : new Vector3(0d, depth, v);
            }
            if (u > size)
            {
                double depth = u - size;
                return depth > size || outside ? WrapPosX(v, depth, size) : new Vector3(size, depth, v);
            }
        }
        else
        {
            bool outside = u < 0d || u > size;
            if (v < 0d)
            {
                double depth = -v;
                return depth > size || outside ? WrapNegZ(u, depth, size) : new Vector3(u, depth, 0d);
            }
            if (v > size)
            {
                double depth = v - size;
                return depth > size || outside ? WrapPosZ(size - u, depth, size) : new Vector3(u, depth, size);
            }
        }
        return new Vector3(u, 0d, v);
    }

    /// <summary>
    /// No flip is needed, since NegZ's u and v are the cube's x and y. With size 8, u 10 and v 4
    /// overshoot by 2 along u, giving (8, 4, 2) on PosX.
    /// </summary>
    static Edge WrapNegZ(int u, int v, int size)
    {
        if (Overshoot(u, size) >= Overshoot(v, size))
        {
            bool outside = v < 0 || v > size;
            if (u < 0)
            {
                int depth = -u;
                return depth > size || outside ? WrapNegX(size - depth, v, size) : new Edge(0, v, depth);
            }
            if (u > size)
            {
                int depth = u - size;
                return depth > size || outside ? WrapPosX(depth, v, size) : new Edge(size, v, depth);
            }
        }
        else
        {
            bool outside = u < 0 || u > size;
            if (v < 0)
            {
                int depth = -v;
                return depth > size || outside ? WrapNegY(u, size - depth, size) : new Edge(u, 0, depth);
            }
            if (v > size)
            {
                int depth = v - size;
                return depth > size || outside ? WrapPosY(u, depth, size) : new Edge(u, size, depth);
            }
        }
        // Both coordinates are in range, so the point stays on the z = 0 plane.
        return new Edge(u, v, 0);
    }

    /// <summary>
    /// Floating-point twin of the integer WrapNegZ.
    /// </summary>
    static Vector3 WrapNegZ(double u, double v, int size)
    {
        if (Overshoot(u, size) >= Overshoot(v, size))
        {
            bool outside = v < 0d || v > size;
            if (u < 0d)
            {
                double depth = -u;
                return depth > size || outside ? WrapNegX(size - depth, v, size) : new Vector3(0d, v, depth);
            }
            if (u > size)
            {
                double depth = u - size;
                return depth > size || outside ? WrapPosX(depth, v, size) : new Vector3(size, v, depth);
            }
        }
        else
        {
            bool outside = u < 0d || u > size;
            if (v < 0d)
            {
                double depth = -v;
                return depth > size || outside ? WrapNegY(u, size - depth, size) : new Vector3(u, 0d, depth);
            }
            if (v > size)
            {
                double depth = v - size;
                return depth > size || outside ? WrapPosY(u, depth, size) : new Vector3(u, size, depth);
            }
        }
        return new Vector3(u, v, 0d);
    }

    /// <summary>
    /// On the positive faces depth is counted back from size: size + v below 0 and 2 * size - v
    /// above size. Depth therefore turns negative only after the point crosses the whole neighbour.
    /// With size 8, u 4 and v -3 give depth 5 and the point (5, 0, 4) on NegY.
    /// </summary>
    static Edge WrapPosX(int u, int v, int size)
    {
        if (Overshoot(v, size) >= Overshoot(u, size))
        {
            bool outside = u < 0 || u > size;
            if (v < 0)
            {
                int depth = size + v;
                return depth < 0 || outside ? WrapNegY(depth, size - u, size) : new Edge(depth, 0, u);
            }
            if (v > size)
            {
                int depth = size + (size - v);
                return depth < 0 || outside ? WrapPosY(depth, u, size) : new Edge(depth, size, u);
            }
        }
        else
        {
            bool outside = v < 0 || v > size;
            if (u < 0)
            {
                int depth = size + u;
                return depth < 0 || outside ? WrapNegZ(depth, v, size) : new Edge(depth, v, 0);
            }
            if (u > size)
            {
                int depth = size + (size - u);
                return depth < 0 || outside ? WrapPosZ(size - depth, v, size) : new Edge(depth, v, size);
            }
        }
        return new Edge(size, v, u);
    }

    /// <summary>
    /// Floating-point twin of the integer WrapPosX.
    /// </summary>
    static Vector3 WrapPosX(double u, double v, int size)
    {
        if (Overshoot(v, size) >= Overshoot(u, size))
        {
            bool outside = u < 0d || u > size;
            if (v < 0d)
            {
                double depth = size + v;
                return depth < 0d || outside ? WrapNegY(depth, size - u, size) : new Vector3(depth, 0d, u);
            }
            if (v > size)
            {
                double depth = size + (size - v);
                return depth < 0d || outside ? WrapPosY(depth, u, size) : new Vector3(depth, size, u);
            }
        }
        else
        {
            bool outside = v < 0d || v > size;
            if (u < 0d)
            {
                double depth = size + u;
                return depth < 0d || outside ? WrapNegZ(depth, v, size) : new Vector3(depth, v, 0d);
            }
            if (u > size)
            {
                double depth = size + (size - u);
                return depth < 0d || outside ? WrapPosZ(size - depth, v, size) : new Vector3(depth, v, size);
            }
        }
        return new Vector3(size, v, u);
    }

    /// <summary>
    /// Works like WrapPosX with the roles of u and v swapped and u winning ties. With size 8, u 10
    /// and v 4 give depth 6 and the point (8, 6, 4) on PosX.
    /// </summary>
    static Edge WrapPosY(int u, int v, int size)
    {
        if (Overshoot(u, size) >= Overshoot(v, size))
        {
            bool outside = v < 0 || v > size;
            if (u < 0)
            {
                int depth = size + u;
                return depth < 0 || outside ? WrapNegX(size - v, depth, size) : new Edge(0, depth, v);
            }
            if (u > size)
            {
                int depth = size + (size - u);
                return depth < 0 || outside ? WrapPosX(v, depth, size) : new Edge(size, depth, v);
            }
        }
        else
        {
            bool outside = u < 0 || u > size;
            if (v < 0)
            {
                int depth = size + v;
                return depth < 0 || outside ? WrapNegZ(u, depth, size) : new Edge(u, depth, 0);
            }
            if (v > size)
            {
                int depth = size + (size - v);
                return depth < 0 || outside ? WrapPosZ(size - u, depth, size) : new Edge(u, depth, size);
            }
        }
        return new Edge(u, size, v);
    }

    /// <summary>
    /// Floating-point twin of the integer WrapPosY.
    /// </summary>
    static Vector3 WrapPosY(double u, double v, int size)
    {
        if (Overshoot(u, size) >= Overshoot(v, size))
        {
            bool outside = v < 0d || v > size;
            if (u < 0d)
            {
                double depth = size + u;
                return depth < 0d || outside ? WrapNegX(size - v, depth, size) : new Vector3(0d, depth, v);
            }
            if (u > size)
            {
                double depth = size + (size - u);
                return depth < 0d || outside ? WrapPosX(v, depth, size) : new Vector3(size, depth, v);
            }
        }
        else
        {
            bool outside = u < 0d || u > size;
            if (v < 0d)
            {
                double depth = size + v;
                return depth < 0d || outside ? WrapNegZ(u, depth, size) : new Vector3(u, depth, 0d);
            }
            if (v > size)
            {
                double depth = size + (size - v);
                return depth < 0d || outside ? WrapPosZ(size - u, depth, size) : new Vector3(u, depth, size);
            }
        }
        return new Vector3(u, size, v);
    }

    /// <summary>
    /// Flips u as WrapNegX does, then counts depth from size as the other positive faces do. With
    /// size 8, u 4 and v 10 keep u at 4 and give depth 6, placing the point at (4, 8, 6) on PosY.
    /// </summary>
    static Edge WrapPosZ(int u, int v, int size)
    {
        u = size - u;
        if (Overshoot(u, size) >= Overshoot(v, size))
        {
            bool outside = v < 0 || v > size;
            if (u < 0)
            {
                int depth = size + u;
                return depth < 0 || outside ? WrapNegX(size - depth, v, size) : new Edge(0, v, depth);
            }
            if (u > size)
            {
                int depth = size + (size - u);
                return depth < 0 || outside ? WrapPosX(depth, v, size) : new Edge(size, v, depth);
            }
        }
        else
        {
            bool outside = u < 0 || u > size;
            if (v < 0)
            {
                int depth = size + v;
                return depth < 0 || outside ? WrapNegY(u, size - depth, size) : new Edge(u, 0, depth);
            }
            if (v > size)
            {
                int depth = size + (size - v);
                return depth < 0 || outside ? WrapPosY(u, depth, size) : new Edge(u, size, depth);
            }
        }
        // Both coordinates are in range, so the flipped u becomes x on the z = size plane.
        return new Edge(u, v, size);
    }

    /// <summary>
    /// Floating-point twin of the integer WrapPosZ.
    /// </summary>
    static Vector3 WrapPosZ(double u, double v, int size)
    {
        u = size - u;
        if (Overshoot(u, size) >= Overshoot(v, size))
        {
            bool outside = v < 0d || v > size;
            if (u < 0d)
            {
                double depth = size + u;
                return depth < 0d || outside ? WrapNegX(size - depth, v, size) : new Vector3(0d, v, depth);
            }
            if (u > size)
            {
                double depth = size + (size - u);
                return depth < 0d || outside ? WrapPosX(depth, v, size) : new Vector3(size, v, depth);
            }
        }
        else
        {
            bool outside = u < 0d || u > size;
            if (v < 0d)
            {
                double depth = size + v;
                return depth < 0d || outside ? WrapNegY(u, size - depth, size) : new Vector3(u, 0d, depth);
            }
            if (v > size)
            {
                double depth = size + (size - v);
                return depth < 0d || outside ? WrapPosY(u, depth, size) : new Vector3(u, size, depth);
            }
        }
        return new Vector3(u, v, size);
    }

    [HotPath]
    internal static double ApplyCubicWarp(double value, int size)
    {
        // Centres value to c between -0.5 and 0.5, then returns c * sqrt(2c^2 + 0.5) + 0.5
        // rescaled by size. The ends and the middle stay put, since c = ±0.5 gives sqrt(1) = 1,
        // while other points move toward the middle: 0.75 * size becomes about 0.698 * size.
        double centered = value / size - 0.5;
        return (centered * MathUtil.Sqrt(2d * centered * centered + 0.5) + 0.5) * size;
    }

    [HotPath]
    internal static double RemoveCubicWarp(double value, int size)
    {
        double centered = value / size - 0.5;
        // Solves w = c * sqrt(2c^2 + 0.5) for c. Squaring gives 2c^4 + 0.5c^2 = w^2, whose
        // positive root is c^2 = sqrt(0.015625 + w^2 / 2) - 0.125. The outer square root gives
        // |c|, and the branch below restores the sign of w. w 0.1976 gives back c 0.25, undoing
        // the ApplyCubicWarp example.
        double offset = MathUtil.Sqrt(MathUtil.Sqrt(0.015625 + centered * centered / 2d) - 0.125);
        if (centered < 0d)
        {
            return (0.5 - offset) * size;
        }
        return (offset + 0.5) * size;
    }
}
