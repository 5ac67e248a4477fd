/// <summary>
/// Holds a tetrahedral mesh as an indexed vertex list plus a queue of tetrahedra, and clips it
/// against planes. AddCube or BuildFromCube splits a box into five tetrahedra. Subdivide cuts each
/// tetrahedron that straddles a plane and keeps the part on the non-negative side, dropping
/// tetrahedra that lie wholly on the negative side. Cut points are shared per plane through
/// splitVertices, and a per-vertex reference count tracks how many tetrahedra use each vertex,
/// which UsedVertices reads. Edges, Faces and UsedVertices are cached lists rebuilt on read after
/// any mutating call sets their dirty flag.
/// </summary>
internal sealed class MarchingTetrahedra {
    #region Fields
    private Bounds32 settings;

    private readonly ArrayList<Size2> edges;

    /// <summary>
    /// Set by every mutating method; the matching property rebuilds its list on the next read and
    /// clears the flag.
    /// </summary>
    private bool edgesDirty;

    private readonly ArrayList<Edge> faces;

    private bool facesDirty;

    private readonly ArrayList<Vector3> usedVertices;

    private bool usedVerticesDirty;
    #endregion

    #region ZGeometry
    /// <summary>
    /// Maps an ordered pair of vertex indices to the index of the cut vertex on that edge; cleared
    /// at the start of each Subdivide.
    /// </summary>
    private readonly LongIntHashTable splitVertices;

    private readonly Deque<Tetrahedron> tetrahedra;

    private readonly ArrayList<Vector3> vertices;

    /// <summary>
    /// Cached backing arrays of vertices and references, refreshed after every Add because Add may
    /// replace them; index i in both describes the same vertex.
    /// </summary>
    private Vector3[] vertexItems;

    private readonly ArrayList<int> references;

    private int[] referenceItems;
    #endregion
    #region ZProperties
    #region Edges
    /// <summary>
    /// Lists each flagged edge once per tetrahedron that flags it, so an edge flagged by two
    /// tetrahedra appears twice.
    /// </summary>
    public IReadOnlyArray<Size2> Edges {
        get {
            if (this.edgesDirty) {
                this.edgesDirty = false;

                this.edges.Reset();

                for (int i = 0; i < this.tetrahedra.Count; i++) {
                    this.tetrahedra.GetAt(i).AddEdges(this.edges);
                }
            }

            return this.edges;
        }
    }
    #endregion
    #region Faces
    /// <summary>
    /// Uses the triangle overload of Tetrahedron.AddEdges, which reads the face bits instead of the
    /// edge bits.
    /// </summary>
    public IReadOnlyArray<Edge> Faces {
        get {
            if (this.facesDirty) {
                this.facesDirty = false;

                this.faces.Reset();

                for (int i = 0; i < this.tetrahedra.Count; i++) {
                    this.tetrahedra.GetAt(i).AddEdges(this.faces);
                }
            }

            return this.faces;
        }
    }
    #endregion
    #region Settings
    public Bounds32 Settings {
        set {
            this.settings = value;
        }
    }
    #endregion
    #region UsedVertices
    /// <summary>
    /// Lists vertices still used by at least one tetrahedron, in index order; cut vertices and
    /// corners of dropped tetrahedra drop out once their count reaches zero.
    /// </summary>
    public IReadOnlyArray<Vector3> UsedVertices {
        get {
            if (this.usedVerticesDirty) {
                this.usedVerticesDirty = false;

                this.usedVertices.Reset();

                for (int count = this.vertices.Count, i = 0; i < count; i++) {
                    if (this.referenceItems[i] > 0) {
                        this.usedVertices.Add(this.vertexItems[i]);
                    }
                }
            }

            return this.usedVertices;
        }
    }
    #endregion
    #region Vertices
    public IReadOnlyArray<Vector3> Vertices {
        get {
            return this.vertices;
        }
    }
    #endregion
    #endregion
    #region ZInit
    public MarchingTetrahedra() {
        this.settings = Bounds32.Empty;

        this.edges = new ArrayList<Size2>(12);
        this.faces = new ArrayList<Edge>(12);

        this.splitVertices = new LongIntHashTable(0);

        this.tetrahedra = new Deque<Tetrahedron>(12);

        this.vertices = new ArrayList<Vector3>(12);

        this.references = new ArrayList<int>(12);

        this.usedVertices = new ArrayList<Vector3>(12);
    }
    #endregion

    #region Methods
    public void BuildFromCube(Bounds cube) {
        this.AddCube(
            cube.GetCorner(0), cube.GetCorner(1), cube.GetCorner(2), cube.GetCorner(3),
            cube.GetCorner(4), cube.GetCorner(5), cube.GetCorner(6), cube.GetCorner(7));
    }

    /// <summary>
    /// Stores corners in the order v0, v4, v2, v6, v1, v5, v3, v7, so on an empty mesh v1 gets
    /// index 4 and v4 gets index 1. The preset counts of 4 or 1 equal how many of the five
    /// tetrahedra from AddCubeTetrahedra use each corner, because those tetrahedra are added
    /// without AddTetrahedron's increments.
    /// </summary>
    public void AddCube(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3,
        Vector3 v4, Vector3 v5, Vector3 v6, Vector3 v7) {
        this.edgesDirty = true;

        this.facesDirty = true;

        this.usedVerticesDirty = true;

        int i0 = this.vertices.Count;

        this.vertices.Add(v0);
        this.references.Add(4);

        int i4 = this.vertices.Count;

        this.vertices.Add(v4);
        this.references.Add(1);

        int i2 = this.vertices.Count;

        this.vertices.Add(v2);
        this.references.Add(1);

        int i6 = this.vertices.Count;

        this.vertices.Add(v6);
        this.references.Add(4);

        int i1 = this.vertices.Count;

        this.vertices.Add(v1);
        this.references.Add(1);

        int i5 = this.vertices.Count;

        this.vertices.Add(v5);
        this.references.Add(4);

        int i3 = this.vertices.Count;

        this.vertices.Add(v3);
        this.references.Add(4);

        int i7 = this.vertices.Count;

        this.vertices.Add(v7);
        this.references.Add(1);

        this.vertexItems = this.vertices.Items;
        this.referenceItems = this.references.Items;

        Tetrahedron.AddCubeTetrahedra(this.tetrahedra,
            i0, i4, i2, i6, i1, i5, i3, i7);
    }

    public void Clear() {
        this.edgesDirty = true;

        this.facesDirty = true;

        this.usedVerticesDirty = true;

        this.tetrahedra.Clear();

        this.vertices.Clear();

        this.references.Clear();
    }

    /// <summary>
    /// Classifies each vertex by signed distance as negative or not. A tetrahedron with no negative
    /// vertex is requeued unchanged, and one with all four negative is dropped. The others are
    /// reordered with a WithOrder method so the negative vertices come first, then passed to the
    /// clip that keeps one, two or three vertices.
    /// </summary>
    public void Subdivide(Plane plane) {
        this.splitVertices.Clear();

        this.edgesDirty = true;

        this.facesDirty = true;

        this.usedVerticesDirty = true;

        // The loop runs once per tetrahedron present at entry, each removed from the front;
        // unchanged ones go back with AddLast.
        int remaining = this.tetrahedra.Count;

        while (remaining-- > 0) {
            var tetrahedron = this.tetrahedra.RemoveFirst();

            var p0 = this.vertexItems[tetrahedron.Vertex0];
            var p1 = this.vertexItems[tetrahedron.Vertex1];
            var p2 = this.vertexItems[tetrahedron.Vertex2];
            var p3 = this.vertexItems[tetrahedron.Vertex3];

            if (plane.Distance(p0) < 0) {
                if (plane.Distance(p1) < 0) {
                    if (plane.Distance(p2) < 0) {
                        if (plane.Distance(p3) >= 0) {
                            this.ClipKeepOne(plane, tetrahedron);
                        }
                    } else {
                        if (plane.Distance(p3) < 0) {
                            // E.g. with vertices 0, 1 and 3 negative, WithOrder0132 swaps
                            // positions 2 and 3 so the kept vertex becomes Vertex3, where
                            // ClipKeepOne expects it.
                            this.ClipKeepOne(plane, tetrahedron.WithOrder0132());
                        } else {
                            this.ClipKeepTwo(plane, tetrahedron);
                        }
                    }
                } else {
                    if (plane.Distance(p2) < 0) {
                        if (plane.Distance(p3) < 0) {
                            this.ClipKeepOne(plane, tetrahedron.WithOrder0231());
                        } else {
                            this.ClipKeepTwo(plane, tetrahedron.WithOrder0213());
                        }
                    } else {
                        if (plane.Distance(p3) < 0) {
                            this.ClipKeepTwo(plane, tetrahedron.WithOrder0312());
                        } else {
                            this.ClipKeepThree(plane, tetrahedron);
                        }
                    }
                }
            } else {
                if (plane.Distance(p1) < 0) {
                    if (plane.Distance(p2) < 0) {
                        if (plane.Distance(p3) < 0) {
                            this.ClipKeepOne(plane, tetrahedron.WithOrder1230());
                        } else {
                            this.ClipKeepTwo(plane, tetrahedron.WithOrder1203());
                        }
                    } else {
                        if (plane.Distance(p3) < 0) {
                            this.ClipKeepTwo(plane, tetrahedron.WithOrder1302());
                        } else {
                            this.ClipKeepThree(plane, tetrahedron.WithOrder1023());
                        }
                    }
                } else {
                    if (plane.Distance(p2) < 0) {
                        if (plane.Distance(p3) < 0) {
                            this.ClipKeepTwo(plane, tetrahedron.WithOrder2301());
                        } else {
                            this.ClipKeepThree(plane, tetrahedron.WithOrder2013());
                        }
                    } else {
                        if (plane.Distance(p3) < 0) {
                            this.ClipKeepThree(plane, tetrahedron.WithOrder3012());
                        } else {
                            this.tetrahedra.AddLast(tetrahedron);

                            continue;
                        }
                    }
                }
            }

            // Reached only when the tetrahedron was replaced or dropped, releasing its use of each
            // corner; the replacements have already counted their own corners.
            this.referenceItems[tetrahedron.Vertex0]--;
            this.referenceItems[tetrahedron.Vertex1]--;
            this.referenceItems[tetrahedron.Vertex2]--;
            this.referenceItems[tetrahedron.Vertex3]--;
        }
    }

    /// <summary>
    /// Copies the mesh; a cached list is copied only when the other's cache is valid, and the dirty
    /// flags are copied with it so an invalid cache is rebuilt on read.
    /// </summary>
    public void CopyFrom(MarchingTetrahedra other) {
        this.settings = other.settings;

        this.edges.Clear();

        if (!(this.edgesDirty = other.edgesDirty)) {
            this.edges.Write(other.edges.Items, 0, other.edges.Count);
        }

        this.faces.Clear();

        if (!(this.facesDirty = other.facesDirty)) {
            this.faces.Write(other.faces.Items, 0, other.faces.Count);
        }

        this.usedVertices.Clear();

        if (!(this.usedVerticesDirty = other.usedVerticesDirty)) {
            this.usedVertices.Write(other.usedVertices.Items, 0,
                other.usedVertices.Count);
        }

        this.tetrahedra.Clear();

        // Walking backwards with AddFirst keeps the other mesh's order.
        for (int i = other.tetrahedra.Count - 1; i >= 0; i--) {
            this.tetrahedra.AddFirst(other.tetrahedra.GetAt(i));
        }

        this.vertices.Clear();

        this.vertices.Write(other.vertices.Items, 0, other.vertices.Count);

        this.references.Clear();

        this.references.Write(other.references.Items, 0, other.references.Count);

        this.vertexItems = this.vertices.Items;
        this.referenceItems = this.references.Items;
    }

    /// <summary>
    /// The smaller index goes into the high 32 bits, so both directions of an edge share one cut
    /// vertex, e.g. (5, 3) and (3, 5) both give 3 &lt;&lt; 32 | 5. A new vertex starts with zero
    /// references, and AddTetrahedron counts its uses.
    /// </summary>
    private int SplitEdge(Plane plane, int from, int to) {
        var key = from < to ? 
            ((long)from << 32 | to) :
            ((long)to << 32 | from);

        int index = this.splitVertices.Get(key, -1);

        if (index >= 0) {
            return index;
        }

        this.splitVertices.Put(key, index = this.vertices.Count);

        this.vertices.Add(plane.Intersect(this.vertexItems[from], this.vertexItems[to]));
        this.references.Add(0);

        this.vertexItems = this.vertices.Items;
        this.referenceItems = this.references.Items;

        return index;
    }

    /// <summary>
    /// Queues a tetrahedron and counts one more use of each of its four vertices.
    /// </summary>
    private void AddTetrahedron(Tetrahedron tetrahedron) {
        this.tetrahedra.Add(tetrahedron);

        this.referenceItems[tetrahedron.Vertex0]++;
        this.referenceItems[tetrahedron.Vertex1]++;
        this.referenceItems[tetrahedron.Vertex2]++;
        this.referenceItems[tetrahedron.Vertex3]++;
    }

    /// <summary>
    /// Vertex0 is the only negative vertex: the three edges leaving it are cut and the kept part is
    /// split into three tetrahedra. Their flags are taken from the source's bits, and the face
    /// lying in the cutting plane (s01, s02, s03) is flagged true.
    /// </summary>
    private void ClipKeepThree(
        Plane plane,
        Tetrahedron source) {
        int s01 = this.SplitEdge(plane, source.Vertex0, source.Vertex1),
            s02 = this.SplitEdge(plane, source.Vertex0, source.Vertex2),
            s03 = this.SplitEdge(plane, source.Vertex0, source.Vertex3);

        this.AddTetrahedron(new Tetrahedron(
            s03, source.Vertex1, source.Vertex2, source.Vertex3,
            false, false,
            (source.EdgeMask & 32) != 0, (source.EdgeMask & 64) != 0,
            (source.EdgeMask & 256) != 0, (source.EdgeMask & 512) != 0,
            false, (source.EdgeMask & 4) != 0, (source.EdgeMask & 16) != 0,
            (source.EdgeMask & 128) != 0));

        this.AddTetrahedron(new Tetrahedron(
            s01, s03, source.Vertex1, source.Vertex2,
            (source.EdgeMask & 4) != 0, (source.EdgeMask & 1) != 0,
            false, false, false, false,
            (source.EdgeMask & 4) != 0, false, (source.EdgeMask & 2) != 0,
            false));

        this.AddTetrahedron(new Tetrahedron(
            s01, s02, s03, source.Vertex2,
            (source.EdgeMask & 2) != 0, false, false,
            (source.EdgeMask & 16) != 0, (source.EdgeMask & 8) != 0,
            false, true,
            (source.EdgeMask & 2) != 0, false, (source.EdgeMask & 16) != 0));
    }

    /// <summary>
    /// Vertices 0 and 1 are negative: the four edges running to vertices 2 and 3 are cut and the
    /// kept part is split into three tetrahedra. The two that touch the cut have their first face,
    /// which lies in the plane, flagged true.
    /// </summary>
    private void ClipKeepTwo(
        Plane plane,
        Tetrahedron source) {
        int s02 = this.SplitEdge(plane, source.Vertex0, source.Vertex2),
            s03 = this.SplitEdge(plane, source.Vertex0, source.Vertex3),
            s12 = this.SplitEdge(plane, source.Vertex1, source.Vertex2),
            s13 = this.SplitEdge(plane, source.Vertex1, source.Vertex3);

        this.AddTetrahedron(new Tetrahedron(
            s03, s13, s12, source.Vertex3,
            (source.EdgeMask & 4) != 0, false,
            (source.EdgeMask & 32) != 0,
            (source.EdgeMask & 128) != 0,
            (source.EdgeMask & 256) != 0, false, true,
            (source.EdgeMask & 4) != 0, false, (source.EdgeMask & 128) != 0));

        this.AddTetrahedron(new Tetrahedron(
            s03, s12, s02, source.Vertex3,
            false, (source.EdgeMask & 16) != 0, false,
            (source.EdgeMask & 2) != 0, false, false,
            true, false, (source.EdgeMask & 16) != 0, false));

        this.AddTetrahedron(new Tetrahedron(
            s02, s12, source.Vertex3, source.Vertex2,
            false, false, (source.EdgeMask & 8) != 0,
            false, (source.EdgeMask & 64) != 0,
            (source.EdgeMask & 512) != 0, false,
            (source.EdgeMask & 2) != 0, (source.EdgeMask & 16) != 0,
            (source.EdgeMask & 128) != 0));
    }

    /// <summary>
    /// Only Vertex3 is kept: the three edges to it are cut, and the single smaller tetrahedron has
    /// its first face, which lies in the cutting plane, flagged true.
    /// </summary>
    private void ClipKeepOne(
        Plane plane,
        Tetrahedron source) {
        int s03 = this.SplitEdge(plane, source.Vertex0, source.Vertex3),
            s13 = this.SplitEdge(plane, source.Vertex1, source.Vertex3),
            s23 = this.SplitEdge(plane, source.Vertex2, source.Vertex3);

        this.AddTetrahedron(new Tetrahedron(
            s03, s13, s23, source.Vertex3,
            (source.EdgeMask & 4) != 0, (source.EdgeMask & 16) != 0,
            (source.EdgeMask & 32) != 0,
            (source.EdgeMask & 128) != 0,
            (source.EdgeMask & 256) != 0,
            (source.EdgeMask & 512) != 0,
            true, (source.EdgeMask & 4) != 0, (source.EdgeMask & 16) != 0,
            (source.EdgeMask & 128) != 0));
    }
    #endregion
}
