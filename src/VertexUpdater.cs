internal sealed partial class VertexUpdater : TileSearchBase, IFloatScalar, IPathHolder, IHasPrimary, IHasTertiary, IFilter
{
	/// <summary>
	/// Error values for each node with a stride of two, read at node &lt;&lt; 1.
	/// </summary>
	private float[] errors;

	private MarchingTetrahedra mesher;

	private Bounds32 bounds;

	private ViewFrame viewSource;

	private float[] heights;

	/// <summary>
	/// Height range for each node: index 2n holds the bottom and 2n + 1 the top.
	/// </summary>
	private float[] ranges;

	/// <summary>
	/// Null disables clip testing in Search. When it is set, Flush subdivides at each of its
	/// positions.
	/// </summary>
	private ICursor cursor;

	private IMathModel model;

	private IntVec3 corners;

	private float viewRadius;

	private float viewDistance;

	private float viewDistanceSquared;

	private float minDistance;

	private float minDistanceSquared;

	private DoubleVec3 positions;

	private float[] radii;

	/// <summary>
	/// Right shift applied to integer corner coordinates before the math model evaluates them.
	/// </summary>
	private int shift;

	private CameraSettings quality;

	public ViewFrame ViewSource
	{
		get { return this.viewSource; }
		set { this.viewSource = value; }
	}

	public float ViewRadius
	{
		get { return this.viewRadius; }
		set { this.viewRadius = value; }
	}

	public float ViewDistance
	{
		get { return this.viewDistance; }
		set { this.viewDistance = value; this.viewDistanceSquared = this.viewDistance * this.viewDistance; }
	}

	public float MinDistance
	{
		set { this.minDistance = value; this.minDistanceSquared = this.minDistance * this.minDistance; }
	}

	public CameraSettings Quality
	{
		get { return this.quality; }
		set { this.quality = value; }
	}

	public VertexUpdater()
	{
		this.bounds = Bounds32.Default;
		this.ViewDistance = 256f;
		this.MinDistance = 16f;
	}

	public void Flush(VisitorAction action = null)
	{
		if (this.mesher == null)
		{
			return;
		}

		// The traversal needs a job, a view and camera settings. The action and the cursor
		// subdivision run either way.
		if (this.HasJob)
		{
			this.mesher.Settings = this.bounds;
			if (this.viewSource != null && this.quality != null)
			{
				this.Apply(Orientation.All);
			}
		}
		if (action != null)
		{
			action(this.cursor, this.mesher);
		}

		if (this.cursor == null)
		{
			return;
		}
		for (int i = 0; i < this.cursor.Position; i++)
		{
			this.mesher.Subdivide(this.cursor.Seek(i));
		}
	}

	public override void Detach()
	{
		this.model = null;
		this.positions = null;
		this.radii = null;
		this.corners = null;
		this.heights = null;
		this.ranges = null;
		this.errors = null;
		base.Detach();
	}

	public override void Move(int cell, int edge)
	{
		IntVector4 corner;
		// GetCollapse fills in the cell's corners and returns bits for corners collapsed toward
		// their neighbor.
		int collapse = this.heightSource.GetCollapse(cell, edge, out corner);

		Vector3 p0 = this.positions.GetVector(corner.X);
		Vector3 p1 = this.positions.GetVector(corner.Y);
		Vector3 p2 = this.positions.GetVector(corner.Z);
		Vector3 p3 = this.positions.GetVector(corner.W);

		float h0 = this.heights[corner.X];
		float h1 = this.heights[corner.Y];
		float h2 = this.heights[corner.Z];
		float h3 = this.heights[corner.W];
		// Bit 1 moves corner Y to the midpoint of X and Y, and bit 2 moves W to the midpoint of X
		// and W. Heights are averaged the same way.
		if ((collapse & 1) != 0)
		{
			p1 = p0.Add(p1).Divide(2d);
			h1 = (h0 + h1) / 2f;
		}
		if ((collapse & 2) != 0)
		{
			p3 = p0.Add(p3).Divide(2d);
			h3 = (h0 + h3) / 2f;
		}

		double distance;

		// Padding uses the mean of the four corners' squared distances. A minDistance of 0 adds no
		// padding.
		if (this.minDistanceSquared > 0f)
		{
			distance = this.viewSource.SquaredDistance(p0);
			distance += this.viewSource.SquaredDistance(p1);
			distance += this.viewSource.SquaredDistance(p2);
			distance += this.viewSource.SquaredDistance(p3);
			distance = MathUtil.Sqrt(this.quality.GetThreshold(this.minDistanceSquared, distance / 4d, false));
		}
		else
		{
			distance = 0d;
		}
		// Each corner is raised along the surface direction by top minus its own height. The
		// bottom face stays at the corners themselves.
		float top = (float)(this.ranges[cell << 1 | 1] + distance);
		Vector3 direction = MathModelExtensions.DirectionAt(this.model, this.corners.GetVec3(cell).ShiftRight(this.shift));
		Vector3 p0Top = p0.Add(direction.Multiply((double)(top - h0)));
		Vector3 p1Top = p1.Add(direction.Multiply((double)(top - h1)));
		Vector3 p2Top = p2.Add(direction.Multiply((double)(top - h2)));
		Vector3 p3Top = p3.Add(direction.Multiply((double)(top - h3)));
		this.mesher.AddCube(p0, p0Top, p3, p3Top, p2, p2Top, p1, p1Top);
	}

	public override void Select(int cell)
	{
		// int.MaxValue marks that no clip testing is done.
		this.Search(cell, this.cursor == null ? int.MaxValue : 0);
	}

	private void Search(int node, int skipMask)
	{
		Vector3 position = this.positions.GetVector(node);
		float radius = this.radii[node];
		double distance;
		if (skipMask != int.MaxValue)
		{
			// offset is 2n for the range lookup, then becomes 3n to index the x, y, z coordinate
			// triple.
			int offset = node << 1;
			double height = this.ranges[offset | 1] - this.heights[node];
			offset += node;
			Vector3 up = this.model.Evaluate(this.corners.Data[offset] >> this.shift, this.corners.Data[offset + 1] >> this.shift, this.corners.Data[offset + 2] >> this.shift);
			// The mask comes from the node's sphere and its upward extent. A negative result clips
			// the node away together with its subtree.
			skipMask = ClipMaskExtensions.ComputeMask(this.cursor, position, (double)radius, up.Multiply(height), skipMask);
		}
		if (skipMask < 0)
		{
			return;
		}
		distance = this.viewSource.SquaredDistance(position);
		// A node is boxed whole when its radius is under viewRadius or its screen error is below
		// the squared view distance. Otherwise its children are searched.
		if (radius < this.viewRadius || this.quality.GetScreenError(this.errors[node << 1], distance, true) < this.viewDistanceSquared)
		{
			double extra;
			if (this.minDistanceSquared > 0f)
			{
				extra = MathUtil.Sqrt(this.quality.GetThreshold(this.minDistanceSquared, distance, false));
			}
			else
			{
				extra = 0d;
			}
			float bottom = this.ranges[node << 1];
			float top = (float)(this.ranges[node << 1 | 1] + extra);
			IntVector4 corner = this.chunkData.GetCorners(node);
			Vector3 direction = MathModelExtensions.DirectionAt(this.model, this.corners.GetVec3(node).ShiftRight(this.shift));
			// Each corner is moved along the direction down to the bottom of the range, and its
			// top copy lies top - bottom above it.
			Vector3 p0 = this.positions.GetVector(corner.X).Add(direction.Multiply((double)(bottom - this.heights[corner.X])));
			Vector3 p0Top = p0.Add(direction.Multiply((double)(top - bottom)));
			Vector3 p1 = this.positions.GetVector(corner.Y).Add(direction.Multiply((double)(bottom - this.heights[corner.Y])));
			Vector3 p1Top = p1.Add(direction.Multiply((double)(top - bottom)));
			Vector3 p2 = this.positions.GetVector(corner.Z).Add(direction.Multiply((double)(bottom - this.heights[corner.Z])));
			Vector3 p2Top = p2.Add(direction.Multiply((double)(top - bottom)));
			Vector3 p3 = this.positions.GetVector(corner.W).Add(direction.Multiply((double)(bottom - this.heights[corner.W])));
			Vector3 p3Top = p3.Add(direction.Multiply((double)(top - bottom)));
			this.mesher.AddCube(p0, p0Top, p3, p3Top, p2, p2Top, p1, p1Top);
			return;
		}
		for (int i = 0; i < 4; i++)
		{
			int child;
			if ((child = this.chunkData.FindNeighbor(node, i)) >= 0)
			{
				this.Search(child, skipMask);
			}
			else if (child == -2)
			{
				this.Move(node, i);
			}
		}
	}
}
