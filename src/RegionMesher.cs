internal sealed partial class RegionMesher : BatchedElementBase<MeshJob>, IFloatScalar, IPathHolder, IHasPrimary, IHasTertiary, ITypedChangeHandler<RegionChange>
{
	/// <summary>
	/// Error values for each node with a stride of two. Visit reads the entry at node &lt;&lt; 1 as
	/// the screen-error input.
	/// </summary>
	private float[] errors;

	/// <summary>
	/// A region must exceed this in both width and height before Visit will subdivide it.
	/// </summary>
	private int minSize;

	private ViewFrame viewpoint;

	private IntVec3 corners;

	private ILayerCanvas layer;

	/// <summary>
	/// Rectangles changed on the current layer since the last ValidateState. NotifyTyped writes it
	/// and ValidateState swaps it out, both under the storage lock.
	/// </summary>
	private TileCoverage pendingChanges;

	private ILayerCanvas requestedLayer;

	private float viewDistance;

	/// <summary>
	/// Kept as the square of viewDistance by its setter, for comparison against screen errors.
	/// </summary>
	private float viewDistanceSquared;

	private IPagedStorage storage;

	private DoubleVec3 positions;

	/// <summary>
	/// Caches classified regions. regionModes and regionFlags are parallel arrays indexed by its
	/// slot. In regionFlags, bit 0 marks a region dirty, and bit 7, which makes the sbyte negative,
	/// marks a classification in flight.
	/// </summary>
	private readonly LruCache<CubemapRect> regionCache;

	private readonly sbyte[] regionFlags;

	private readonly MirrorMode[] regionModes;

	/// <summary>
	/// Runs CheckRegion away from the traversal. Its results come back through CollectResults.
	/// </summary>
	private readonly WorkQueue<Pair<ILayerCanvas, CubemapRect>, Pair<CubemapRect, MirrorMode>> checkQueue;

	private IContext context;

	private CameraSettings quality;

	public ViewFrame Viewpoint
	{
		get { return this.viewpoint; }
		set { this.viewpoint = value; }
	}

	public ILayerCanvas RequestedLevel
	{
		set { this.requestedLayer = value; }
	}

	public float ViewDistance
	{
		get { return this.viewDistance; }
		set { this.viewDistance = value; this.viewDistanceSquared = this.viewDistance * this.viewDistance; }
	}

	public CameraSettings Quality
	{
		get { return this.quality; }
		set { this.quality = value; }
	}

	public RegionMesher()
	{
		this.ViewDistance = 256f;
		this.minSize = 512;
		// The parallel arrays are sized by Capacity2, so every cache index has a mode and a flag.
		this.regionCache = new LruCache<CubemapRect>(8192, null, CubemapRect.Empty, new Equality<CubemapRect>(DefaultEquality<CubemapRect>.AreEqual), null);
		this.regionModes = new MirrorMode[this.regionCache.Capacity2];
		this.regionFlags = new sbyte[this.regionCache.Capacity2];
		IWorkBuilder<Pair<ILayerCanvas, CubemapRect>, Pair<CubemapRect, MirrorMode>> builder = WorkFactory<Pair<ILayerCanvas, CubemapRect>, Pair<CubemapRect, MirrorMode>>.Create(new WorkCallback<Pair<ILayerCanvas, CubemapRect>, Pair<CubemapRect, MirrorMode>>(RegionMesher.CheckRegion), "CheckRegion", JobPriority.Normal, null, null, null);
		this.checkQueue = builder.Build(false, false, -1);
	}

	public override void Attach(IDataSource source)
	{
		base.Attach(source);
		this.corners = (IntVec3)this.materialSource.GetAttribute(VertexAttribute.Corners);
		this.positions = (DoubleVec3)this.materialSource.GetAttribute(VertexAttribute.Positions);
		this.errors = this.materialSource.GetFloats(VertexAttribute.Errors);
		this.context = source.Settings;
		this.storage = this.context.Storage;
		// The queue's context follows the attached source and is cleared again on Detach.
		this.checkQueue.Options.Context = this.context;
	}

	public override void Detach()
	{
		// Pending results are drained with discard first, so locked cache slots are unlocked
		// before ReleaseAll.
		this.CollectResults(true);
		this.regionCache.ReleaseAll();
		if (this.layer != null)
		{
			this.layer.Changes.Unregister(this);
			this.layer = null;
		}

		this.corners = null;
		this.positions = null;
		this.errors = null;
		this.context = null;
		this.storage = null;
		this.checkQueue.Options.Context = null;
		base.Detach();
	}

	public void NotifyTyped(RegionChange value)
	{
		if (this.storage == null)
		{
			return;
		}

		this.storage.Enter();
		try
		{
			// Changes to any layer other than the current one are ignored.
			if (value.Layer != this.layer)
			{
				return;
			}

			if (this.pendingChanges == null)
			{
				// Coverage is created lazily and accumulates rectangles until ValidateState takes
				// it.
				this.pendingChanges = TileCoverage.Create(this.layer);
			}

			this.pendingChanges.Add(value.Rect);
		}
		finally
		{
			this.storage.Exit();
		}
	}

	public override void Move(int cell, int edge)
	{
	}

	public override void Select(int cell)
	{
		this.Visit(cell, false);
	}

	protected override void ValidateState()
	{
		ILayerCanvas canvas;
		// An explicit RequestedLevel wins over the job layout. A canvas that is not started counts
		// as none.
		if ((canvas = this.requestedLayer) == null)
		{
			canvas = this.job.Layout;
		}

		if (!StateExtensions.IsStarted(canvas))
		{
			canvas = null;
		}

		TileCoverage changes;
		// Switching layers invalidates every cached classification. Old results are collected, the
		// change subscription moves to the new layer, and all cache slots, modes and flags are
		// reset.
		if (this.layer != canvas)
		{
			this.CollectResults(false);
			if (this.layer != null)
			{
				this.layer.Changes.Unregister(this);
			}

			this.layer = canvas;
			if (this.layer != null)
			{
				this.layer.Changes.Register(this);
			}

			this.regionCache.ReleaseAll();
			for (int i = 0; i < this.regionCache.Capacity2; i++)
			{
				this.regionModes[i] = MirrorMode.None;
				this.regionFlags[i] = 0;
			}
		}

		this.storage.Enter();
		try
		{
			// Taking the coverage and nulling it under the lock means changes arriving later start
			// a fresh set.
			changes = this.pendingChanges;
			this.pendingChanges = null;
		}
		finally
		{
			this.storage.Exit();
		}

		if (changes != null && this.layer != null)
		{
			// MarkDirty runs for each changed rectangle, flagging overlapping cached regions for
			// reclassification.
			changes.Bind(new Predicate2<CubemapRect>(this.MarkDirty));
		}

		// Results are collected before traversal so Visit sees the newest modes.
		this.CollectResults(false);
		this.Apply(Orientation.All);
	}

	private static Pair<CubemapRect, MirrorMode> CheckRegion(Pair<ILayerCanvas, CubemapRect> a)
	{
		// The rect is returned alongside its mode so CollectResults can find its cache slot by
		// key.
		return Pair<CubemapRect, MirrorMode>.Create(a.Value, a.Key.Classify(a.Value, MirrorMode.Partial));
	}

	/// <summary>
	/// The value discard being true means the results are discarded. Each result unlocks its slot and
	/// clears bit 7, the in-flight bit; bit 0, the dirty bit, is kept.
	/// </summary>
	private void CollectResults(bool discard)
	{
		while (this.checkQueue.HasResults)
		{
			Pair<CubemapRect, MirrorMode> result;
			MirrorMode mode;
			int index;

			try
			{
				result = this.checkQueue.Take();
			}
			catch (TaskFailedException exception)
			{
				if (global::Logger.IsError(RegionMesher.Logger))
				{
					global::Logger.Error(RegionMesher.Logger, exception);
				}

				continue;
			}

			// If the rect is no longer in the cache, the result is dropped.
			index = this.regionCache.IndexOf(result.Key, false);
			if (index >= 0)
			{
				this.regionCache.Unlock(index);
				if (!discard)
				{
					mode = result.Value;
					this.regionModes[index] = mode;
					this.regionFlags[index] &= 127;
				}
			}
		}
	}

	private bool MarkDirty(CubemapRect dirtyRect)
	{
		// Comparisons use bounds at the layer's finest level, Count - 1. Modes stay as they are
		// until the dirty region is reclassified.
		int level = this.layer.Count - 1;
		CubeBounds changed = CubemapMath.RectToBounds(dirtyRect, level);
		for (int i = 0; i < this.regionCache.Capacity2; i++)
		{
			CubemapRect rect = this.regionCache.KeyAt(i);
			if (!rect.IsEmpty)
			{
				CubeBounds bounds = CubemapMath.RectToBounds(rect, level);
				if (bounds.FindIntersection(changed) != -1)
				{
					this.regionFlags[i] |= 1;
				}
			}
		}
		return true;
	}

	private CubemapRect GetRegion(int a, int b)
	{
		Edge first = this.corners.GetVec3(a);
		Edge second = this.corners.GetVec3(b);
		// The face is chosen from both corner vectors, and both are then projected into face
		// coordinates at a scale of 1 << 30.
		Orientation face = CubemapMath.FaceOfTwoVectors(first, second, 1 << 30);
		CubeCoord min = CubemapMath.IntVectorToFaceCoord(first, face, 1 << 30);
		CubeCoord max = CubemapMath.IntVectorToFaceCoord(second, face, 1 << 30);
		// The rect is scaled down by Log2 of the layer count, for example a shift of -4 for a
		// count of 16. It is then shrunk by one in width and height.
		CubemapRect rect = CubemapRect.FromCorners(min.X, min.Y, max.X, max.Y, face).ScaleByPowerOfTwo(-LayerSet.Log2(this.layer.Count));
		rect = new CubemapRect(rect.Left, rect.Top, rect.Width - 1, rect.Height - 1, rect.Face);
		return rect;
	}

	/// <summary>
	/// The results mean: 0 is empty, so skip it; 1 is full or assumed full, so emit it whole; 2 is
	/// a check in flight, so revisit with noQueue true; 3 is partial, so subdivide. When noQueue is true no new
	/// jobs are queued.
	/// </summary>
	private int QueryRegion(CubemapRect rect, bool noQueue)
	{
		// With noQueue true, a cache miss counts as full. A cached rect that is neither full nor
		// empty counts as partial, even while in flight.
		int index = this.regionCache.IndexOf(rect, true);
		if (noQueue)
		{
			if (index >= 0)
			{
				if (this.regionModes[index] == MirrorMode.Full)
				{
					return 1;
				}
				if (this.regionModes[index] == MirrorMode.Empty)
				{
					return 0;
				}
			}
			else
			{
				return 1;
			}
		}
		else
		{
			bool flag = false;
			if (index >= 0)
			{
				// A negative flag means bit 7 is set, so a check is already running.
				if (this.regionFlags[index] < 0)
				{
					return 2;
				}
				// A dirty region is reclassified: the dirty bit is cleared, the rect is queued,
				// its slot is locked, and it is marked in flight.
				if ((this.regionFlags[index] & 1) != 0)
				{
					this.regionFlags[index] &= -2;
					flag = true;
				}
				else
				{
					switch (this.regionModes[index])
					{
						case MirrorMode.Full:
							return 1;
						case MirrorMode.Empty:
							return 0;
					}
				}
			}
			if (flag)
			{
				this.checkQueue.Enqueue(Pair<ILayerCanvas, CubemapRect>.Create(this.layer, rect));
				this.regionCache.Lock(index);
				this.regionFlags[index] |= -128;
				return 2;
			}
			// A new rect is queued and given a cache slot decoded from the Fetch return. It is
			// marked Partial and in flight, and reported as full until its result arrives.
			if (index < 0)
			{
				this.checkQueue.Enqueue(Pair<ILayerCanvas, CubemapRect>.Create(this.layer, rect));
				index = -1 - this.regionCache.Fetch(rect, WriteMode2.None, true);
				this.regionModes[index] = MirrorMode.Partial;
				this.regionFlags[index] = -128;
				return 1;
			}
		}
		// Clean cached partial regions subdivide.
		return 3;
	}

	private void Visit(int node, bool noQueue)
	{
		IntVector4 corner = this.chunkData.GetCorners(node);
		CubemapRect region = this.GetRegion(corner.Z, corner.W);
		int mask;
		int state = this.QueryRegion(region, noQueue);
		switch (state)
		{
			case 0:
				return;
			case 1:
				this.chunkData.SetMarks(node);
				this.Add(new MeshJob(node, 15, this.currentEdge));
				return;
			case 2:
				// QueryRegion with noQueue never returns 2, so this recursion goes one level deep
				// and draws from whatever the cache holds.
				this.Visit(node, true);
				return;
			default:
				mask = 15;
				// Subdivision happens only for regions larger than minSize that look too coarse at
				// the current distance. Otherwise the whole node is emitted with mask 15.
				if (region.Width > this.minSize && region.Height > this.minSize)
				{
					Vector3 position = this.positions.GetVector(node);
					double distance = this.viewpoint.SquaredDistance(position.X, position.Y, position.Z);
					if (this.quality.GetScreenError(this.errors[node << 1], distance, false) > this.viewDistanceSquared)
					{
						bool pending = false;
						mask = 0;
						for (int i = 0; i < 4; i++)
						{
							int child;
							if ((child = this.chunkData.FindNeighbor(node, i)) != -1)
							{
								// A negative child other than -1 has no node. Its quadrant joins
								// the mask and its own sub-region is queried, and any non-empty
								// answer means this node must draw it.
								if (child < 0)
								{
									mask |= 1 << i;
									int other = ArrayUtil2<int>.Pick(i, corner.X, corner.Z, corner.Y, corner.W);
									state = this.QueryRegion(this.GetRegion(node, other), noQueue);
									if (state >= 1 && state <= 3)
									{
										pending = true;
									}
								}
								else
								{
									this.Visit(child, noQueue);
								}
							}
						}
						// When no childless quadrant has content, the child nodes alone cover this
						// node.
						if (!pending)
						{
							return;
						}
					}
				}
				if (mask == 0)
				{
					return;
				}
				// Only quadrants without child nodes are drawn here.
				this.Add(new MeshJob(node, mask, this.currentEdge));
				this.chunkData.SetMarks(node);
				return;
		}
	}

	public static readonly LogChannel Logger = LogFactory.GetChannel("Tinman.Terrain.Meshing.Regions");
}
