internal sealed partial class LodSelector : BatchedElementBase<RegionPatch>, IHasTertiary, IGridView, IFlagB, RangeTarget, IHasPrimary
{
	private ViewFrame viewSource;

	/// <summary>
	/// Integer corner coordinates for each vertex, cached by Attach. Visit builds patch keys from
	/// them, and CreatePatch compares orientations against them.
	/// </summary>
	private IntVec3 corners;

	private double zoom;

	/// <summary>
	/// Always the square of zoom, kept in step by the Zoom setter for the culling test in Visit.
	/// </summary>
	private double zoomFactor;

	/// <summary>
	/// When false, Visit still emits patches that have a parent slot or a slot of their own, and
	/// Select skips its whole-cell fallback.
	/// </summary>
	private bool allowEmit;

	/// <summary>
	/// The deepest level Visit descends to, one less than the bound tree level's Height.
	/// </summary>
	private int maxLevel;

	private float sharpness;

	/// <summary>
	/// When true, a node without resident data is handed back to its parent to draw. When false, it
	/// counts as covered and nothing is drawn for it.
	/// </summary>
	private bool detailed;

	private DoubleVec3 positions;

	/// <summary>
	/// Percentage of visited nodes that were not missing in the last ValidateState pass, rounded
	/// down.
	/// </summary>
	private int progress;

	/// <summary>
	/// Per-pass counters reset by ValidateState. missing counts slots of -1 or -2, and visited
	/// counts every node Visit reached within maxLevel.
	/// </summary>
	private int missing;

	private int visited;

	private float[] radii;

	private int emitted;

	/// <summary>
	/// During traversal this is a sum. After ValidateState it is the mean, over emitted patches, of
	/// each patch's mean corner error divided by its distance.
	/// </summary>
	private float averageError;

	private ITree tree;

	/// <summary>
	/// The level index within the tree, passed to every Request call.
	/// </summary>
	private int lodLevel;

	/// <summary>
	/// Scale and offset that turn error/distance into a 0..1 weight. CreatePatch also bakes them
	/// into the patch coefficients.
	/// </summary>
	private float sharpnessScale;

	private float sharpnessOffset;

	/// <summary>
	/// Border texels on each side of a tree level. innerSize and the patch UV scale exclude them.
	/// </summary>
	private int margin;

	/// <summary>
	/// Keys to request after traversal. requestOrder holds their indices and requestPriority their
	/// sort keys, and Visit grows the three lists in lockstep.
	/// </summary>
	private readonly ArrayList<PatchKey> requests;

	private double innerSize;

	private readonly ArrayList<int> requestOrder;

	private readonly ArrayList<float> requestPriority;

	/// <summary>
	/// Forces the outside flag that Visit passes to Normalize for every node.
	/// </summary>
	private bool forceDetail;

	private CameraSettings filter;

	public ViewFrame ViewSource
	{
		get { return this.viewSource; }
		set { this.viewSource = value; }
	}

	public double Zoom
	{
		get { return this.zoom; }
		// Zoom 2 gives a factor of 4, so a node at distance 10 with radius 30 scores 40 - 30 = 10
		// > 2 and is culled in Visit.
		set { this.zoom = value; this.zoomFactor = MathUtil.Sqr(this.zoom); }
	}

	public bool AllowEmit
	{
		set { this.allowEmit = value; }
	}

	public float Sharpness
	{
		set
		{
			if (this.sharpness == value)
			{
				return;
			}
			this.sharpness = value; this.UpdateSharpness();
		}
	}

	public bool Detailed
	{
		get { return this.detailed; }
		set { this.detailed = value; }
	}

	public int Progress
	{
		get { return this.progress; }
	}

	public ITree Tree
	{
		get { return this.tree; }
	}

	public int LodLevel
	{
		get { return this.lodLevel; }
	}

	public bool ForceDetail
	{
		set { this.forceDetail = value; }
	}

	public CameraSettings Filter
	{
		get { return this.filter; }
		set { this.filter = value; }
	}

	public LodSelector()
	{
		this.requests = new ArrayList<PatchKey>(32);
		this.requestPriority = new ArrayList<float>(32);
		this.requestOrder = new ArrayList<int>(32);
		this.detailed = true;
		this.allowEmit = true;
		// Runs once so the weight scale and offset are valid before any Sharpness is set.
		// sharpness is 0 here, which gives thresholds 2 and 2.2.
		this.UpdateSharpness();
	}

	public override void Reset()
	{
		base.Reset();
		// The three request lists must be cleared together, because requestOrder holds indices
		// into requests.
		this.requests.Clear();
		this.requestPriority.Clear();
		this.requestOrder.Clear();
		this.progress = 0;
		this.averageError = 0f;
	}

	public override void Attach(IDataSource source)
	{
		base.Attach(source);
		// Attribute arrays are cached per source and released in Detach before the base detaches.
		this.corners = (IntVec3)this.materialSource.GetAttribute(VertexAttribute.Corners);
		this.positions = (DoubleVec3)this.materialSource.GetAttribute(VertexAttribute.Positions);
		this.radii = this.materialSource.GetFloats(VertexAttribute.Radii);
	}

	public override void Detach()
	{
		this.corners = null;
		this.positions = null;
		this.radii = null;
		base.Detach();
	}

	public void Bind(ITree a, int index = 0)
	{
		TreeLevel level;
		// A null tree or an index with no level unbinds the selector. Reset still runs, so no
		// stale requests survive.
		if (a == null || (level = a.GetLevel(index)) == null)
		{
			this.tree = null;
			this.lodLevel = 0;
			this.Reset();
			return;
		}
		this.tree = a;
		this.lodLevel = index;
		// With Resolution 260 and a Left margin of 2, innerSize is 256.
		this.maxLevel = level.Height - 1;
		this.margin = level.Left;
		this.innerSize = this.tree.Resolution - 2 * this.margin;
		this.Reset();
	}

	public override void Move(int cell, int edge)
	{
	}

	public override void Select(int cell)
	{
		// Visit returns false when the root could not be drawn from tree data. In detailed mode
		// the whole cell is then emitted once, with mask 15, zero errors and no slot.
		if (this.Visit(0, cell, -1, -1) || !this.detailed)
		{
			return;
		}
		if (this.allowEmit)
		{
			this.Add(this.CreatePatch(new PatchKey(this.currentEdge, 0, 0, 0), cell, -1, cell, -1, 15, FloatVector4.Zero));
			this.chunkData.SetMarks(cell);
		}
	}

	protected override void ValidateState()
	{
		// Traversal needs a started tree, a view and camera settings. Otherwise the previous
		// results stand.
		if (this.tree == null || !StateExtensions.IsStarted(this.tree) || this.viewSource == null || this.filter == null)
		{
			return;
		}
		// Counters are reset before Apply, so progress and averageError describe this pass only.
		this.averageError = 0f;
		this.emitted = 0;
		this.visited = 0;
		this.missing = 0;
		this.Apply(Orientation.All);
		// Visited 8 and missing 3 give (300 + 7) / 8 = 38, so progress is 62. With nothing visited
		// it reads 100.
		this.progress = this.visited == 0 ? 100 : 100 - (100 * this.missing + this.visited - 1) / this.visited;
		if (this.emitted > 0)
		{
			this.averageError /= this.emitted;
		}
		// Priorities are negated weights, so the ascending sort moves the most important keys to
		// the front of requestOrder, and requests are issued in that order.
		ArrayUtil2<float>.Sort(this.requestPriority.Items, this.requestOrder.Items, 0, this.requests.Count, ArrayUtil.FloatComparer);
		for (int i = 0; i < this.requests.Count; i++)
		{
			this.tree.Request(this.lodLevel, this.requests.Get(this.requestOrder.Get(i)), false);
		}
	}

	internal static void SolveBilinear(Vector2f c00, Vector2f c10, Vector2f c01, Vector2f c11, Vector2f axisU, Vector2f axisV, out FloatVector4 first, out FloatVector4 second)
	{
		// The matrix encodes the affine change of variables given by axisU and axisV, each holding
		// a scale in X and an offset in Y. Transforming the bilinear coefficients (c00, c10 - c00,
		// c01 - c00, c00 - c10 - c01 + c11) by its inverse gives first for the X parts and second
		// for the Y parts.
		BlendMode matrix = new BlendMode(
			1f, 0f, 0f, 0f,
			axisU.Y, axisU.X, 0f, 0f,
			axisV.Y, 0f, axisV.X, 0f,
			axisU.Y * axisV.Y, axisU.X * axisV.Y, axisU.Y * axisV.X, axisU.X * axisV.X);
		matrix = matrix.Inverse;
		first = matrix.Transform(new FloatVector4(c00.X, c10.X - c00.X, c01.X - c00.X, c00.X - c10.X - c01.X + c11.X));
		second = matrix.Transform(new FloatVector4(c00.Y, c10.Y - c00.Y, c01.Y - c00.Y, c00.Y - c10.Y - c01.Y + c11.Y));
	}

	private double ComputeWeight(float error, double distance)
	{
		// This equals (error / distance - low) / 0.2, clamped to 0..1. With sharpness 2, low is
		// 3.7, so a ratio of 3.8 gives 0.5.
		return MathUtil.Clamp(this.sharpnessScale * error / distance + this.sharpnessOffset, 0d, 1d);
	}

	private void UpdateSharpness()
	{
		// Both thresholds are held at 2 or above and are always 0.2 apart, so the scale stays
		// finite.
		float value = this.sharpness * 2f;
		float low = (float)MathUtil.Max(2d, value - 0.3);
		float high = low + 0.2f;
		this.sharpnessScale = 1f / (high - low);
		this.sharpnessOffset = -low * this.sharpnessScale;
	}

	private FloatVector4 ComputeErrors(int node, IntVector4 b, bool outside)
	{
		// flipped, read from the first corner, swaps the neighbor directions asked of
		// FindVisibleNeighbor. HasLink on the node picks which pair of adjacency directions to
		// walk.
		bool flipped = this.chunkData.HasLink(b.X);
		Vector3 p0 = this.positions.GetVector(b.X);
		Vector3 p1 = this.positions.GetVector(b.Y);
		Vector3 p2 = this.positions.GetVector(b.Z);
		Vector3 p3 = this.positions.GetVector(b.W);
		Vector3 n0, n1, n2, n3, n4, n5, n6, n7;
		double e0, e1, e2, e3;
		int k;
		// Gathers eight neighboring positions n0..n7 around the quad. Whenever a lookup returns a
		// negative index, a quad corner is used in its place.
		if (this.chunkData.HasLink(node))
		{
			int adjacent0 = this.chunkData.GetAdjacent(b.X, 1);
			int adjacent1 = this.chunkData.GetAdjacent(b.Y, 0);
			k = this.chunkData.FindVisibleNeighbor(adjacent1, flipped ? 3 : 1);
			n0 = this.positions.GetVector(k >= 0 ? k : b.X);
			n1 = this.positions.GetVector(adjacent1 < 0 ? b.Z : adjacent1);
			k = this.chunkData.FindVisibleNeighbor(adjacent0, flipped ? 2 : 0);
			n2 = this.positions.GetVector(k >= 0 ? k : b.Y);
			k = this.chunkData.GetAdjacent(b.Y, 2);
			n3 = this.positions.GetVector(k < 0 ? b.W : k);
			n4 = this.positions.GetVector(adjacent0 < 0 ? b.Z : adjacent0);
			k = this.chunkData.FindVisibleNeighbor(b.Z, flipped ? 2 : 0);
			n5 = this.positions.GetVector(k >= 0 ? k : b.X);
			k = this.chunkData.GetAdjacent(b.X, 2);
			n6 = this.positions.GetVector(k < 0 ? b.W : k);
			k = this.chunkData.FindVisibleNeighbor(b.Z, flipped ? 3 : 1);
			n7 = this.positions.GetVector(k >= 0 ? k : b.Y);
		}
		else
		{
			int adjacent0 = this.chunkData.GetAdjacent(b.X, 0);
			int adjacent1 = this.chunkData.GetAdjacent(b.Y, 1);
			k = this.chunkData.FindVisibleNeighbor(adjacent1, flipped ? 0 : 2);
			n0 = this.positions.GetVector(k >= 0 ? k : b.X);
			n1 = this.positions.GetVector(adjacent1 < 0 ? b.Z : adjacent1);
			k = this.chunkData.FindVisibleNeighbor(adjacent0, flipped ? 3 : 1);
			n2 = this.positions.GetVector(k >= 0 ? k : b.Y);
			k = this.chunkData.GetAdjacent(b.Y, 3);
			n3 = this.positions.GetVector(k < 0 ? b.W : k);
			n4 = this.positions.GetVector(adjacent0 < 0 ? b.Z : adjacent0);
			k = this.chunkData.FindVisibleNeighbor(b.Z, flipped ? 1 : 3);
			n5 = this.positions.GetVector(k >= 0 ? k : b.X);
			k = this.chunkData.GetAdjacent(b.X, 3);
			n6 = this.positions.GetVector(k < 0 ? b.W : k);
			k = this.chunkData.FindVisibleNeighbor(b.Z, flipped ? 2 : 0);
			n7 = this.positions.GetVector(k >= 0 ? k : b.Y);
		}
		// Each corner's error is the mean distance to four vertices: two quad corners and two
		// neighbors.
		e0 = (p3.Subtract(p0).Length + n4.Subtract(p0).Length + p2.Subtract(p0).Length + n6.Subtract(p0).Length) / 4d;
		e1 = (n1.Subtract(p1).Length + p3.Subtract(p1).Length + n3.Subtract(p1).Length + p2.Subtract(p1).Length) / 4d;
		e2 = (p1.Subtract(p2).Length + p0.Subtract(p2).Length + n5.Subtract(p2).Length + n7.Subtract(p2).Length) / 4d;
		e3 = (n0.Subtract(p3).Length + n2.Subtract(p3).Length + p1.Subtract(p3).Length + p0.Subtract(p3).Length) / 4d;
		// Normalize converts each raw length against innerSize, using the outside flag from Visit.
		e3 = this.filter.Normalize(e3, this.innerSize, outside);
		e2 = this.filter.Normalize(e2, this.innerSize, outside);
		e0 = this.filter.Normalize(e0, this.innerSize, outside);
		e1 = this.filter.Normalize(e1, this.innerSize, outside);
		return new FloatVector4((float)e0, (float)e1, (float)e2, (float)e3);
	}

	private RegionPatch CreatePatch(PatchKey key, int level, int x, int y, int slot, int mask, FloatVector4 errors)
	{
		// Visit passes its parent node, parent slot, own node and own slot as level, x, y and
		// slot, so y is the node whose corners are compared and whose MeshJob is built.
		int flips = MeshTree.CompareCorners(this.chunkData.GetCorners(y), this.corners, this.currentEdge);
		// Each corner holds (scale * error, offset). Errors W, Y, X and Z land on c00, c10, c01
		// and c11.
		Vector2f c00 = new Vector2f(this.sharpnessScale * errors.W, this.sharpnessOffset);
		Vector2f c10 = new Vector2f(this.sharpnessScale * errors.Y, this.sharpnessOffset);
		Vector2f c01 = new Vector2f(this.sharpnessScale * errors.X, this.sharpnessOffset);
		Vector2f c11 = new Vector2f(this.sharpnessScale * errors.Z, this.sharpnessOffset);
		Vector2f swap;
		// Applied in order, as reported by CompareCorners: bit 1 transposes the corners, bit 2
		// flips the second index, and bit 4 flips the first.
		if ((flips & 1) != 0)
		{
			swap = c10;
			c10 = c01;
			c01 = swap;
		}
		if ((flips & 2) != 0)
		{
			swap = c00;
			c00 = c01;
			c01 = swap;
			swap = c10;
			c10 = c11;
			c11 = swap;
		}
		if ((flips & 4) != 0)
		{
			swap = c00;
			c00 = c10;
			c10 = swap;
			swap = c01;
			c01 = c11;
			c11 = swap;
		}
		Rect rect = this.tree.GetRect(slot);
		int size = this.tree.Size;
		int resolution = this.tree.Resolution;
		// With Size 256, Resolution 260 and margin 2, scale is 1. Each axis offset is -(rect
		// minimum + margin) * scale / size.
		float scale = size / (resolution - 2f * this.margin);
		FloatVector4 first;
		FloatVector4 second;
		LodSelector.SolveBilinear(c00, c10, c01, c11, new Vector2f(scale, -(rect.MinX + this.margin) * scale / size), new Vector2f(scale, -(rect.MinY + this.margin) * scale / size), out first, out second);
		// With no parent slot (x of -1), the patch's own slot fills that argument.
		return new RegionPatch(new MeshJob(y, mask, key.Face), key, this.tree, level, x == -1 ? slot : x, slot, first, second);
	}

	private bool Visit(int level, int node, int x, int y)
	{
		// Returns true when the node is covered (drawn here, drawn by descendants, or culled).
		// Returns false when the caller must draw this quadrant itself.
		if (level > this.maxLevel)
		{
			return false;
		}
		this.visited++;
		int slot;
		PatchKey key;
		Vector3 relative;
		float radius;
		double distance;
		FloatVector4 errors;
		double weight, maxWeight, minWeight;
		int mask;
		bool detail;
		IntVector4 corner = this.chunkData.GetCorners(node);
		Vector3 p0 = this.positions.GetVector(corner.X);
		Vector3 p1 = this.positions.GetVector(corner.Y);
		Vector3 p2 = this.positions.GetVector(corner.Z);
		Vector3 p3 = this.positions.GetVector(corner.W);
		Vector3 center = this.positions.GetVector(node);
		relative = this.viewSource.ToRelative(center);
		distance = relative.Length;
		radius = this.radii[node];
		// A culled node returns true, so its parent treats it as covered and draws nothing for it.
		if (this.zoomFactor * distance - radius > this.zoom)
		{
			return true;
		}
		relative = relative.Multiply(1d / distance);
		detail = this.forceDetail || this.filter.CullingEnabled && !this.filter.IsVisible(relative.X, relative.Y, relative.Z, (double)radius);
		errors = this.ComputeErrors(node, corner, detail);
		// The minimum and maximum weights over the four corners, each corner using its own
		// distance to the view.
		maxWeight = minWeight = this.ComputeWeight(errors.X, this.viewSource.Distance(p0));
		weight = this.ComputeWeight(errors.Y, this.viewSource.Distance(p1));
		if (weight > maxWeight)
		{
			maxWeight = weight;
		}
		if (weight < minWeight)
		{
			minWeight = weight;
		}
		weight = this.ComputeWeight(errors.Z, this.viewSource.Distance(p2));
		if (weight > maxWeight)
		{
			maxWeight = weight;
		}
		if (weight < minWeight)
		{
			minWeight = weight;
		}
		weight = this.ComputeWeight(errors.W, this.viewSource.Distance(p3));
		if (weight > maxWeight)
		{
			maxWeight = weight;
		}
		if (weight < minWeight)
		{
			minWeight = weight;
		}
		// y is -1 only at the root. Any other node whose corners all weigh 0 is coarse enough for
		// its parent to draw.
		if (y != -1 && maxWeight <= 0d)
		{
			return false;
		}
		key = PatchKey.Create(this.corners.GetVec3(node), 1073741825);
		// Negative slots are status codes. -1 queues a prioritized request and -2 counts as
		// missing, and both hand the quadrant back. -3 continues without data. -4 either hands
		// back (detailed) or stops subdivision here.
		slot = this.tree.Request(this.lodLevel, key, true);
		switch (slot)
		{
			case -1:
				this.requests.Add(key);
				this.requestOrder.Add(this.requestOrder.Count);
				// Priority is the clamped maximum weight times radius, normalized against distance
				// and negated for the ascending sort.
				this.requestPriority.Add((float)(-this.filter.Normalize(MathUtil.Clamp(maxWeight, 0d, 1d) * radius, distance, detail)));
				this.missing++;
				return false;
			case -2:
				this.missing++;
				return false;
			case -3:
				slot = -2;
				break;
			case -4:
				if (this.detailed)
				{
					return false;
				}
				slot = -2;
				level = this.maxLevel;
				break;
		}
		// At the deepest level with no data, a node that is already fully sharp, or the root
		// itself, cannot improve. Detailed mode hands it back; otherwise it counts as covered.
		if (level == this.maxLevel && slot < 0)
		{
			if (minWeight >= 1d)
			{
				return !this.detailed;
			}
			if (y < 0)
			{
				return !this.detailed;
			}
		}
		if (level < this.maxLevel)
		{
			level++;
			mask = 0;
			for (int i = 0; i < 4; i++)
			{
				int child;
				// A FindNeighbor result of -1 means no child in that direction. Any other negative
				// value, or a child that is not covered, sets the quadrant bit so this node draws
				// it.
				if ((child = this.chunkData.FindNeighbor(node, i)) != -1)
				{
					if (child < 0 || !this.Visit(level, child, node, slot))
					{
						mask |= 1 << i;
					}
				}
			}
			// All children are covered, so nothing is drawn at this level.
			if (mask == 0)
			{
				return true;
			}
		}
		else
		{
			mask = 15;
		}
		// Corner errors averaging 2 at distance 50 add 0.04 here.
		this.averageError += (float)(errors.Dot(1f, 1f, 1f, 1f) / 4f / distance);
		this.emitted++;
		// A patch with neither a parent slot nor a slot of its own needs allowEmit. Patches with
		// either are always emitted.
		if (this.allowEmit || y >= 0 || slot >= 0)
		{
			this.Add(this.CreatePatch(key, x, y, node, slot, mask, errors));
			this.chunkData.SetMarks(node);
		}
		return true;
	}
}
