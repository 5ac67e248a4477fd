/*
 * Immutable tetrahedron of four vertex indices plus an int of flag bits that select which of its
 * six edges and four faces AddEdges reports. The flag constructor maps edges 01, 02, 03, 12, 13
 * and 23 to bits 1, 8, 32, 64, 256 and 512, and faces 012, 013, 023 and 123 to bits 2, 4, 16 and
 * 128. The WithOrder methods relabel the vertices and move each bit along with its edge or face.
 * This lets MarchingTetrahedra bring the vertices that a clip case needs into fixed positions.
 */
using System;

[Tag]
[Flag]
internal struct Tetrahedron : IEquatable<Tetrahedron> {
    #region Methods
    /// <summary>
    /// Each name lists the old positions in their new order; e.g. WithOrder0132 swaps Vertex2 and
    /// Vertex3, so the new edge 02 takes the old edge 03 bit (32) and the new face 013 takes the
    /// old face 012 bit (2).
    /// </summary>
    public Tetrahedron WithOrder0132() {
        return new Tetrahedron(
            this.Vertex0, this.Vertex1, this.Vertex3, this.Vertex2,
            (this.EdgeMask & 1) != 0, (this.EdgeMask & 32) != 0,
            (this.EdgeMask & 8) != 0, (this.EdgeMask & 256) != 0,
            (this.EdgeMask & 64) != 0, (this.EdgeMask & 512) != 0,
            (this.EdgeMask & 4) != 0, (this.EdgeMask & 2) != 0,
            (this.EdgeMask & 16) != 0, (this.EdgeMask & 128) != 0);
    }

    public Tetrahedron WithOrder0213() {
        return new Tetrahedron(
            this.Vertex0, this.Vertex2, this.Vertex1, this.Vertex3,
            (this.EdgeMask & 8) != 0, (this.EdgeMask & 1) != 0,
            (this.EdgeMask & 32) != 0, (this.EdgeMask & 64) != 0,
            (this.EdgeMask & 512) != 0, (this.EdgeMask & 256) != 0,
            (this.EdgeMask & 2) != 0, (this.EdgeMask & 16) != 0,
            (this.EdgeMask & 4) != 0, (this.EdgeMask & 128) != 0);
    }

    public Tetrahedron WithOrder0231() {
        return new Tetrahedron(
            this.Vertex0, this.Vertex2, this.Vertex3, this.Vertex1,
            (this.EdgeMask & 8) != 0, (this.EdgeMask & 32) != 0,
            (this.EdgeMask & 1) != 0, (this.EdgeMask & 512) != 0,
            (this.EdgeMask & 64) != 0, (this.EdgeMask & 256) != 0,
            (this.EdgeMask & 16) != 0, (this.EdgeMask & 2) != 0,
            (this.EdgeMask & 4) != 0, (this.EdgeMask & 128) != 0);
    }

    public Tetrahedron WithOrder0312() {
        return new Tetrahedron(
            this.Vertex0, this.Vertex3, this.Vertex1, this.Vertex2,
            (this.EdgeMask & 32) != 0, (this.EdgeMask & 1) != 0,
            (this.EdgeMask & 8) != 0, (this.EdgeMask & 256) != 0,
            (this.EdgeMask & 512) != 0, (this.EdgeMask & 64) != 0,
            (this.EdgeMask & 4) != 0,
            (this.EdgeMask & 16) != 0, (this.EdgeMask & 2) != 0,
            (this.EdgeMask & 128) != 0);
    }

    public Tetrahedron WithOrder1023() {
        return new Tetrahedron(
            this.Vertex1, this.Vertex0, this.Vertex2, this.Vertex3,
            (this.EdgeMask & 1) != 0, (this.EdgeMask & 64) != 0,
            (this.EdgeMask & 256) != 0, (this.EdgeMask & 8) != 0,
            (this.EdgeMask & 32) != 0, (this.EdgeMask & 512) != 0,
            (this.EdgeMask & 2) != 0, (this.EdgeMask & 4) != 0,
            (this.EdgeMask & 128) != 0, (this.EdgeMask & 16) != 0);
    }

    public Tetrahedron WithOrder1203() {
        return new Tetrahedron(
            this.Vertex1, this.Vertex2, this.Vertex0, this.Vertex3,
            (this.EdgeMask & 64) != 0, (this.EdgeMask & 1) != 0,
            (this.EdgeMask & 256) != 0, (this.EdgeMask & 8) != 0,
            (this.EdgeMask & 512) != 0, (this.EdgeMask & 32) != 0,
            (this.EdgeMask & 2) != 0,
            (this.EdgeMask & 128) != 0, (this.EdgeMask & 4) != 0,
            (this.EdgeMask & 16) != 0);
    }

    public Tetrahedron WithOrder1230() {
        return new Tetrahedron(
            this.Vertex1, this.Vertex2, this.Vertex3, this.Vertex0,
            (this.EdgeMask & 64) != 0, (this.EdgeMask & 256) != 0,
            (this.EdgeMask & 1) != 0, (this.EdgeMask & 512) != 0,
            (this.EdgeMask & 8) != 0, (this.EdgeMask & 32) != 0,
            (this.EdgeMask & 128) != 0,
            (this.EdgeMask & 2) != 0, (this.EdgeMask & 4) != 0,
            (this.EdgeMask & 16) != 0);
    }

    public Tetrahedron WithOrder1302() {
        return new Tetrahedron(
            this.Vertex1, this.Vertex3, this.Vertex0, this.Vertex2,
            (this.EdgeMask & 256) != 0, (this.EdgeMask & 1) != 0,
            (this.EdgeMask & 64) != 0, (this.EdgeMask & 32) != 0,
            (this.EdgeMask & 512) != 0, (this.EdgeMask & 8) != 0,
            (this.EdgeMask & 4) != 0, (this.EdgeMask & 128) != 0,
            (this.EdgeMask & 2) != 0, (this.EdgeMask & 16) != 0);
    }

    public Tetrahedron WithOrder2013() {
        return new Tetrahedron(
            this.Vertex2, this.Vertex0, this.Vertex1, this.Vertex3,
            (this.EdgeMask & 8) != 0, (this.EdgeMask & 64) != 0,
            (this.EdgeMask & 512) != 0, (this.EdgeMask & 1) != 0,
            (this.EdgeMask & 32) != 0, (this.EdgeMask & 256) != 0,
            (this.EdgeMask & 2) != 0, (this.EdgeMask & 16) != 0,
            (this.EdgeMask & 128) != 0, (this.EdgeMask & 4) != 0);
    }

    public Tetrahedron WithOrder2301() {
        return new Tetrahedron(
            this.Vertex2, this.Vertex3, this.Vertex0, this.Vertex1,
            (this.EdgeMask & 512) != 0, (this.EdgeMask & 8) != 0,
            (this.EdgeMask & 64) != 0, (this.EdgeMask & 32) != 0,
            (this.EdgeMask & 256) != 0, (this.EdgeMask & 1) != 0,
            (this.EdgeMask & 16) != 0,
            (this.EdgeMask & 128) != 0, (this.EdgeMask & 2) != 0,
            (this.EdgeMask & 4) != 0);
    }

    public Tetrahedron WithOrder3012() {
        return new Tetrahedron(
            this.Vertex3, this.Vertex0, this.Vertex1, this.Vertex2,
            (this.EdgeMask & 32) != 0, (this.EdgeMask & 256) != 0,
            (this.EdgeMask & 512) != 0, (this.EdgeMask & 1) != 0,
            (this.EdgeMask & 8) != 0, (this.EdgeMask & 64) != 0,
            (this.EdgeMask & 4) != 0, (this.EdgeMask & 16) != 0,
            (this.EdgeMask & 128) != 0, (this.EdgeMask & 2) != 0);
    }

    #region Testable
    /// <summary>
    /// Compares indices position by position, so the same vertices in another order are not equal;
    /// the whole mask is compared, including bits above 512.
    /// </summary>
    [Skip]
    public bool Equals(Tetrahedron other) {
        return
            this.Vertex0 == other.Vertex0 &&
            this.Vertex1 == other.Vertex1 &&
            this.Vertex2 == other.Vertex2 &&
            this.Vertex3 == other.Vertex3 &&
            this.EdgeMask == other.EdgeMask;
    }
    #endregion
    #endregion
    #region ZInit
    /// <summary>
    /// Takes a raw mask, which AddCubeTetrahedra uses for values that include bits above the ten
    /// the flag constructor sets.
    /// </summary>
    internal Tetrahedron(int v0, int v1, int v2, int v3, int edgeMask) {
        this.Vertex0 = v0;
        this.Vertex1 = v1;
        this.Vertex2 = v2;
        this.Vertex3 = v3;

        this.EdgeMask = edgeMask;
    }

    /// <summary>
    /// Builds the mask from the ten flags alone, so bits above 512 are never set here, and
    /// WithOrder results do not carry such bits from their source.
    /// </summary>
    internal Tetrahedron(int v0, int v1, int v2, int v3,
        bool edge01, bool edge02, bool edge03, bool edge12,
        bool edge13, bool edge23, bool face012, bool face013,
        bool face023, bool face123) {
        this.Vertex0 = v0;
        this.Vertex1 = v1;
        this.Vertex2 = v2;
        this.Vertex3 = v3;

        this.EdgeMask =
            (edge01 ? 1 : 0) |
            (edge02 ? 8 : 0) |
            (edge03 ? 32 : 0) |
            (edge12 ? 64 : 0) |
            (edge13 ? 256 : 0) |
            (edge23 ? 512 : 0) |
            (face012 ? 2 : 0) |
            (face013 ? 4 : 0) |
            (face023 ? 16 : 0) |
            (face123 ? 128 : 0);
    }
    #endregion
    #region ZStatic
    /// <summary>
    /// Splits a cube into four corner tetrahedra and the central one (v0, v3, v5, v6). Each corner
    /// tetrahedron flags the three edges and three faces that meet at its corner vertex (v1, v2, v4
    /// or v7). The central one sets only bits above 512, so neither AddEdges overload reports
    /// anything for it.
    /// </summary>
    internal static void AddCubeTetrahedra(Deque<Tetrahedron> tetrahedra,
        int v0, int v1, int v2, int v3, int v4, int v5, int v6, int v7) {
        tetrahedra.Add(new Tetrahedron(v0, v1, v3, v5,
            1 | 2 | 4 | 64 | 128 | 256 | 2048));

        tetrahedra.Add(new Tetrahedron(v2, v3, v0, v6,
            1 | 2 | 4 | 8 | 16 | 32 | 1024));

        tetrahedra.Add(new Tetrahedron(v4, v5, v0, v6,
            1 | 2 | 4 | 8 | 16 | 32 | 1024));

        tetrahedra.Add(new Tetrahedron(v6, v7, v5, v3,
            1 | 2 | 4 | 64 | 128 | 256 | 2048));

        tetrahedra.Add(new Tetrahedron(v0, v3, v5, v6,
            1024 | 2048 | 4096 | 8192));
    }
    #endregion
    #region ZProperties
    /// <summary>
    /// Appends one pair for each set edge bit, in the order 01, 02, 03, 12, 13, 23, with the lower
    /// vertex position first.
    /// </summary>
    internal void AddEdges(ArrayList<Size2> edges) {
        if ((this.EdgeMask & 1) != 0) {
            edges.Add(new Size2(this.Vertex0, this.Vertex1));
        }

        if ((this.EdgeMask & 8) != 0) {
            edges.Add(new Size2(this.Vertex0, this.Vertex2));
        }

        if ((this.EdgeMask & 32) != 0) {
            edges.Add(new Size2(this.Vertex0, this.Vertex3));
        }

        if ((this.EdgeMask & 64) != 0) {
            edges.Add(new Size2(this.Vertex1, this.Vertex2));
        }

        if ((this.EdgeMask & 256) != 0) {
            edges.Add(new Size2(this.Vertex1, this.Vertex3));
        }

        if ((this.EdgeMask & 512) != 0) {
            edges.Add(new Size2(this.Vertex2, this.Vertex3));
        }
    }
    #endregion
    #region ZProperties
    /// <summary>
    /// Triangle overload: appends one triple for each set face bit, in the order 012, 013, 023,
    /// 123.
    /// </summary>
    internal void AddEdges(ArrayList<Edge> faces) {
        if ((this.EdgeMask & 2) != 0) {
            faces.Add(new Edge(this.Vertex0, this.Vertex1, this.Vertex2));
        }

        if ((this.EdgeMask & 4) != 0) {
            faces.Add(new Edge(this.Vertex0, this.Vertex1, this.Vertex3));
        }

        if ((this.EdgeMask & 16) != 0) {
            faces.Add(new Edge(this.Vertex0, this.Vertex2, this.Vertex3));
        }

        if ((this.EdgeMask & 128) != 0) {
            faces.Add(new Edge(this.Vertex1, this.Vertex2, this.Vertex3));
        }
    }
    #endregion

    #region Fields

    /// <summary>
    /// Indices into MarchingTetrahedra's vertex list.
    /// </summary>
    public readonly int Vertex0, Vertex1, Vertex2, Vertex3;

    public readonly int EdgeMask;
    #endregion
}
