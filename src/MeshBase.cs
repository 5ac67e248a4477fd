internal abstract partial class MeshBase : DisposableBase, IPlaybackSource, IDataSource, Disposable, IDisposableResource, System.IDisposable, ConfigBase, IMatchTest<CubemapRect>, ITypedChangeHandler<RegionChange>
{
	public bool IsEnabled
	{
		get
		{
			return this.isEnabled;
		}
		set
		{
			// Only a real change does anything. Disabling calls Reset so the mesh is requeued,
			// while enabling just stores the flag.
			if (this.isEnabled == value)
			{
				return;
			}
			this.isEnabled = value;
			if (!this.isEnabled)
			{
				this.Reset();
			}
			return;
		}
	}

	public MeshBuffer Context
	{
		get
		{
			return this.context;
		}
	}

	public IMathModel Bounds
	{
		get
		{
			return this.model;
		}
	}

	public ILayerCanvas Surface
	{
		get
		{
			return this.canvas;
		}
	}

	public bool IsReady
	{
		get
		{
			return this.isReady;
		}
	}

	public double Coverage
	{
		get
		{
			return this.coverage;
		}
	}

	public int Level
	{
		get
		{
			return this.level;
		}
	}

	public double TargetSize
	{
		get
		{
			// The value is read under the same sync lock that the setter holds, so a read cannot
			// interleave with a change that triggers Reset.
			this.sync.Enter();
			double result;
			try
			{
				result = this.targetSize;
			}
			finally
			{
				this.sync.Exit();
			}
			return result;
		}
		set
		{
			this.sync.Enter();
			try
			{
				// An equal value is ignored. A new one calls Reset, which enters sync again while
				// this setter still holds it.
				if (this.targetSize != value)
				{
					this.targetSize = value;
					this.Reset();
				}
			}
			finally
			{
				this.sync.Exit();
			}
			return;
		}
	}

	public LineStyle Status
	{
		get
		{
			return this.status;
		}
	}

	public IContext Settings
	{
		get
		{
			return this.context.Options;
		}
	}

	public MeshTree Buffers
	{
		get
		{
			return this.buffers;
		}
	}

	public Triangulator3 Pool
	{
		get
		{
			return this.context.Pool;
		}
	}

	public int Version
	{
		get
		{
			return this.version;
		}
		set { this.version = value; }
	}

	public Mesh Materials
	{
		get
		{
			return this.context.Materials;
		}
	}

	public IVector Geometry
	{
		get
		{
			this.sync.Enter();
			IVector result;
			try
			{
				// A staged value wins over the current one, so callers see a newly assigned
				// geometry before RefreshScale swaps it in.
				if (this.pendingGeometry != null)
				{
					result = this.pendingGeometry;
				}
				else
				{
					result = this.geometry;
				}
			}
			finally
			{
				this.sync.Exit();
			}
			return result;
		}
		set
		{
			this.sync.Enter();
			try
			{
				// Assignment only stages the geometry. RefreshScale later moves it into the
				// current geometry and visits the materials.
				this.pendingGeometry = value;
			}
			finally
			{
				this.sync.Exit();
			}
			return;
		}
	}

	public int VertexCount
	{
		get
		{
			return this.vertexCount;
		}
	}

	public int Resolution
	{
		get
		{
			this.sync.Enter();
			int result;
			try
			{
				result = this.resolution;
			}
			finally
			{
				this.sync.Exit();
			}
			return result;
		}
		set
		{
			this.sync.Enter();
			try
			{
				// This follows the same pattern as TargetSize: it only resets on an actual change,
				// with the check and the write both under the lock.
				if (this.resolution != value)
				{
					this.resolution = value;
					this.Reset();
				}
			}
			finally
			{
				this.sync.Exit();
			}
			return;
		}
	}

	public void Invalidate(int minX, int maxX, int minY, int maxY, int minZ = 0, int maxZ = 0)
	{
		// Bounds are inclusive, so a range like minX == maxX still counts. Any reversed range
		// makes the call a no-op, and the default Z range of 0..0 passes.
		if (maxX >= minX && maxY >= minY && maxZ >= minZ)
		{
			// If nothing can be acquired, the invalidation is dropped. The acquired source is
			// disposed in the outer finally even if projection throws.
			IDataSource source = this.TryAcquire() as IDataSource;
			if (source != null)
			{
				try
				{
					this.sync.Enter();
					try
					{
						if (this.dirtyCoverage == null)
						{
							// The dirty coverage is created lazily on the first invalidation and
							// later handed out and cleared by GetCoverage.
							this.dirtyCoverage = TileCoverage.Create(this.canvas);
						}
						CubeBounds bounds = CubeBounds.FromMinMax(minX, minY, minZ, maxX, maxY, maxZ);
						bool changed = false;
						// The box is projected onto each of the six cube faces. Only faces it
						// actually touches add a rectangle, and changed records whether any Add
						// grew the coverage.
						for (Orientation face = 0; (int)face <= 5; face++)
						{
							CubemapRect rect = CubemapMath.ProjectBoundsToFace(bounds, face, this.faceSize);
							if (!rect.IsEmpty)
							{
								changed |= this.dirtyCoverage.Add(rect);
							}
						}
						// Reset runs only when the coverage really grew, so repeating an already
						// covered region does not requeue the mesh.
						if (changed)
						{
							this.Reset();
						}
					}
					finally
					{
						this.sync.Exit();
					}
				}
				finally
				{
					source.Dispose();
				}
			}
		}
	}

	public void NotifyTyped(RegionChange change)
	{
		object source = change.Source;
		ILayerCanvas layerCanvas = this.canvas;
		// This is a reference comparison. Changes raised by any other canvas are ignored.
		if (source != layerCanvas)
		{
			return;
		}
		// The whole changed face is invalidated, expanded to its full cube-space bounds.
		CubeBounds bounds = CubemapMath.FaceBounds(change.Face, this.faceSize);
		this.Invalidate(bounds.MinX, bounds.MaxX, bounds.MinY, bounds.MaxY, bounds.MinZ, bounds.MaxZ);
	}

	public void Reset()
	{
		this.sync.Enter();
		try
		{
			// A queued mesh that is still in the active set is moved to the pending queue, gets
			// its status cleared and level set to 99, and waiters on sync are signalled.
			if (this.isQueued && this.context.ActiveMeshes.Remove(this))
			{
				this.context.PendingMeshes.Enqueue(this);
				this.isQueued = false;
				this.level = 99;
				this.status = LineStyle.None;
				this.sync.Signal();
			}
			else
			{
				// Otherwise only resetPending is recorded, and the queues are left untouched.
				this.resetPending = true;
			}
		}
		finally
		{
			this.sync.Exit();
		}
	}

	protected override void ReleaseResources()
	{
		if (this.canvas != null)
		{
			// The handler is unsubscribed before the canvas is disposed, so no further NotifyTyped
			// calls arrive. The base release runs last.
			this.canvas.Changes.Remove(this);
			this.canvas.Dispose();
			this.canvas = null;
		}
		this.model = null;
		this.context = null;
		this.dirtyCoverage = null;
		this.faceRoots = null;
		this.buffers = null;
		this.sync = null;
		this.geometry = null;
		this.pendingGeometry = null;
		this.snapshot = null;
		this.qualityFilter = null;
		this.dirtyTiles = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// changeCount advances only on a real clean-to-dirty flip, and ClearDirty does the same on the
	/// reverse flip. For example, Mark, Mark, Clear adds 2.
	/// </summary>
	protected void MarkDirty()
	{
		if (this.isDirty)
		{
			return;
		}
		this.isDirty = true;
		this.changeCount++;
	}

	internal void MarkTileDirty(int sample)
	{
		this.sampleCount++;
		// Samples group into tiles of 256 (samples 0–255 form tile 0, sample 300 falls in tile 1).
		// Every sample is counted, but each tile only once.
		int tile = sample >> 8;
		if (this.dirtyTiles[tile])
		{
			return;
		}
		this.dirtyTiles[tile] = true;
		this.dirtyTileCount++;
	}

	internal void ClearDirty()
	{
		if (!this.isDirty)
		{
			return;
		}
		this.isDirty = false;
		this.changeCount++;
	}

	internal void CommitSnapshot()
	{
		// This publishes the counters gathered in UpdateQuality, so version and coverage change
		// together here.
		this.version = this.changeCount;
		this.coverage = this.pendingCoverage;
	}

	internal virtual TileCoverage GetCoverage()
	{
		TileCoverage result;
		// Coverage is handed over only when the mesh is ready, and it is cleared, so each region
		// is returned once. Otherwise the result is null.
		if (this.isReady && this.dirtyCoverage != null)
		{
			TileCoverage coverage = this.dirtyCoverage;
			this.dirtyCoverage = null;
			result = coverage;
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal bool UpdateQuality()
	{
		// The first successful call only initializes and still returns false; real work starts on
		// the next call.
		if (!this.isInitialized)
		{
			if (!this.TryInitialize())
			{
				return false;
			}
			this.isInitialized = true;
			return false;
		}
		if (!this.isReady)
		{
			// A mesh that is not ready asks to be retried 100000 microseconds later.
			this.nextUpdateTime = PlatformInfo.ElapsedMicroseconds + 100000L;
			return false;
		}
		// The pass counts as converged when ProcessPending reports nothing left.
		bool converged = !this.ProcessPending();
		this.testedCount = 0;
		this.failedCount = 0;
		this.skippedCount = 0;
		this.nextUpdateTime = 0L;
		// Counters and tile flags are cleared before ApplyConstraints, so the constraint pass
		// starts from zero.
		ArrayUtil2<bool>.Clear(this.dirtyTiles, 0, -1);
		this.dirtyTileCount = 0;
		this.sampleCount = 0;
		this.ApplyConstraints(this.maxDepth);
		// This is dirty tiles times 256 over samples. For example, 3 tiles and 1536 samples give
		// 768/1536 = 0.5.
		this.pendingCoverage = (double)(this.dirtyTileCount << 8) / (double)this.sampleCount;
		converged &= (this.failedCount == 0 && this.skippedCount == 0);
		bool complete = this.isEnabled && converged;
		// Complete needs both enabled and converged, Stable needs converged only, and anything
		// else is None.
		LineStyle status = complete ? LineStyle.Complete : (converged ? LineStyle.Stable : LineStyle.None);
		int percent;
		// With nothing tested the percent is 0, and a converged pass with tests is 100. Partial
		// results go through the filter and are clamped to 1..99, so they never read as 0 or 100.
		if (this.testedCount != 0 && converged)
		{
			percent = 100;
			this.qualityFilter.Reset(100.0);
		}
		else if (this.testedCount == 0)
		{
			percent = 0;
			this.qualityFilter.Reset(0.0);
		}
		else
		{
			// The pass rate is fed into the filter. For example, 20 tested with 5 failed or
			// skipped feeds 75.
			this.qualityFilter.Average(100.0 - 100.0 * (double)(this.skippedCount + this.failedCount) / (double)this.testedCount);
			percent = (int)MathUtil.Clamp(this.qualityFilter.Average() + 0.5, 1.0, 99.0);
		}
		// A status update is queued only when something moved or the pass has not converged, and
		// only if the context grants a budget of 4; otherwise it is skipped this pass.
		if (!converged || status != this.status || percent != this.level)
		{
			if (this.context.TakeBudget(4))
			{
				this.context.QueueVertexAttribute(this, status, percent);
			}
		}
		int delay;
		if (this.testedCount > 0)
		{
			// Failures delay the next pass less. If the eased failure ratio is at most 0.1,
			// quality is 1 and the delay is the full 100000; at 0.5 or more, (0.5-0.1)*2.5 = 1
			// makes the delay 0.
			double quality = 1.0 - MathUtil.Clamp((MathUtil.Ease((double)(this.failedCount + this.skippedCount) / (double)this.testedCount) - 0.1) * 2.5, 0.0, 1.0);
			delay = (int)(100000.0 * quality);
		}
		else
		{
			delay = 0;
		}
		this.nextUpdateTime = PlatformInfo.ElapsedMicroseconds + (long)delay;
		return complete;
	}

	internal void RefreshScale()
	{
		if (this.resolution > 0)
		{
			// The target is scale*vertexCount/resolution, clamped to [targetSize, 10*targetSize].
			// For example, scale 2, 300 vertices, resolution 200 and targetSize 1 give a target of
			// 3.
			double target = MathUtil.Clamp(this.scale * this.vertexCount / this.resolution, this.targetSize, this.targetSize * 10.0);
			if (MathUtil.Abs(target / this.scale - 1.0) > 0.001)
			{
				// The scale moves halfway toward the target whenever it is off by more than 0.1%.
				// In the example, 2 becomes 2.5.
				this.scale = 0.5 * (this.scale + target);
			}
		}
		else
		{
			// With a resolution of zero or less, the scale falls straight back to targetSize.
			this.scale = this.targetSize;
		}
		this.scaleSquared = this.scale * this.scale;
		// Materials are visited only when staged geometry is swapped in, but Update runs on every
		// call.
		if (this.pendingGeometry != null)
		{
			this.geometry = this.pendingGeometry;
			this.pendingGeometry = null;
			this.geometry.Visit(this.context.Materials);
		}
		this.geometry.Update();
	}

	static MeshBase()
	{
		MeshBase.logName = LogFactory.GetName("Tinman.Terrain.Kernel.Mesh_Base");
	}

	private static readonly LogChannel logName;
}
