/// <summary>
/// Stores a heightmap as keyed square blocks in a level-of-detail quadtree and serves reads and
/// writes against them. Sampling and tile reads turn coordinates into block keys and fetch blocks
/// through the abstract GetBlock, and a missing block reads as empty. Writes split a rectangle into
/// parts, copy into or clear each block, then keep a per-key count where 8 means Full and 1 means
/// Mixed, passing changes on through SplitBlock. Coverage queries walk the quadtree using those
/// counts, and per-block coverage is cached in LRU slots. Every public path brackets its work with
/// BeginAccess and EndAccess, which subclasses can turn into locking.
/// </summary>
internal abstract class HeightmapLodPartition : BaseLayer, IPagedStorage, CacheObject
{
	/// <summary>
	/// Maps block keys to slots in contextCoveragesCache; on a hit Fetch returns the slot, and on a
	/// miss it returns a negative value that encodes the slot assigned to the key.
	/// </summary>
	private LongKeyLruCache slotBlocks;

	/// <summary>
	/// Holds the coverage measured for each block, indexed by the slot from slotBlocks, so the two
	/// must keep matching sizes.
	/// </summary>
	private MirrorMode[] contextCoveragesCache;

	/// <summary>
	/// Passed to every coverage measurement, both on the source and on stored blocks.
	/// </summary>
	private readonly bool anchored;

	/// <summary>
	/// Holds the regions registered by ReleaseRegion; a new registration waits until none of these
	/// overlaps it.
	/// </summary>
	private IIndexedList<CubeBounds> readLockedBlocks;

	/// <summary>
	/// Reuses the part lists built by Partition; a list comes back here only after a full pass over
	/// its parts.
	/// </summary>
	private SimplePool<LodPartList> partListPool;

	[MemberTag]
	protected internal abstract int BlockCount(long lodBlockKey);

	[MemberTag]
	protected abstract int BlockCount(long lodBlockKey, int deltaCount);

	[MemberTag]
	protected abstract HeightmapRegion GetBlock(long lodBlockKey);

	[MemberTag]
	protected abstract void SetBlock(long lodBlockKey, HeightmapRegion value);

	/// <summary>
	/// Empty here. Every read and write path brackets its work with this pair, so an override can
	/// add locking.
	/// </summary>
	[Hook]
	public override void BeginAccess()
	{
	}

	[Hook]
	public override void EndAccess()
	{
	}

	/// <summary>
	/// Reads four horizontal neighbours, columns x-1 to x+2 on row y, each through LodBlockFilter.
	/// </summary>
	public sealed override void SampleRow(int x, int y, Orientation lod, out Sample first, out Sample second, out Sample third, out Sample fourth)
	{
		BeginAccess();
		try
		{
			first = LodBlockFilter(GetBlockCoords(x - 1, y, lod));
			second = LodBlockFilter(GetBlockCoords(x, y, lod));
			third = LodBlockFilter(GetBlockCoords(x + 1, y, lod));
			fourth = LodBlockFilter(GetBlockCoords(x + 2, y, lod));
		}
		finally
		{
			EndAccess();
		}
	}

	/// <summary>
	/// Reads four vertical neighbours, rows y-1 to y+2 in column x.
	/// </summary>
	public sealed override void SampleColumn(int x, int y, Orientation lod, out Sample first, out Sample second, out Sample third, out Sample fourth)
	{
		BeginAccess();
		try
		{
			first = LodBlockFilter(GetBlockCoords(x, y - 1, lod));
			second = LodBlockFilter(GetBlockCoords(x, y, lod));
			third = LodBlockFilter(GetBlockCoords(x, y + 1, lod));
			fourth = LodBlockFilter(GetBlockCoords(x, y + 2, lod));
		}
		finally
		{
			EndAccess();
		}
	}

	public sealed override void SampleBlock(int x, int y, Orientation lod, out Sample sample0, out Sample sample1, out Sample sample2, out Sample sample3, out Sample sample4, out Sample sample5, out Sample sample6, out Sample sample7, out Sample sample8, out Sample sample9, out Sample sample10, out Sample sample11, out Sample sample12, out Sample sample13, out Sample sample14, out Sample sample15)
	{
		BeginAccess();
		try
		{
			// y first steps back one row, so the sixteen samples cover rows y-1 to y+2 and columns
			// x-1 to x+2, filled row by row.
			y--;
			sample0 = LodBlockFilter(GetBlockCoords(x - 1, y, lod));
			sample1 = LodBlockFilter(GetBlockCoords(x, y, lod));
			sample2 = LodBlockFilter(GetBlockCoords(x + 1, y, lod));
			sample3 = LodBlockFilter(GetBlockCoords(x + 2, y, lod));
			y++;
			sample4 = LodBlockFilter(GetBlockCoords(x - 1, y, lod));
			sample5 = LodBlockFilter(GetBlockCoords(x, y, lod));
			sample6 = LodBlockFilter(GetBlockCoords(x + 1, y, lod));
			sample7 = LodBlockFilter(GetBlockCoords(x + 2, y, lod));
			y++;
			sample8 = LodBlockFilter(GetBlockCoords(x - 1, y, lod));
			sample9 = LodBlockFilter(GetBlockCoords(x, y, lod));
			sample10 = LodBlockFilter(GetBlockCoords(x + 1, y, lod));
			sample11 = LodBlockFilter(GetBlockCoords(x + 2, y, lod));
			y++;
			sample12 = LodBlockFilter(GetBlockCoords(x - 1, y, lod));
			sample13 = LodBlockFilter(GetBlockCoords(x, y, lod));
			sample14 = LodBlockFilter(GetBlockCoords(x + 1, y, lod));
			sample15 = LodBlockFilter(GetBlockCoords(x + 2, y, lod));
		}
		finally
		{
			EndAccess();
		}
	}

	[Hook]
	public virtual void NotifyChanged()
	{
	}

	[Hook]
	public virtual void ReleaseBatch(int flushSize = 50)
	{
	}

	[MemberTag]
	[Hook]
	protected virtual void ReadBlockBegin(long key)
	{
	}

	[MemberTag]
	[Hook]
	protected virtual void ReadBlockFinish(long key)
	{
	}

	/// <summary>
	/// True only when the key with its level stripped is nonzero and its cell size, shifted down by
	/// TileShift, equals 2. UpdatePartitions keeps block counts only for such keys.
	/// </summary>
	protected internal bool HasData(long key)
	{
		long strippedKey = LodCodec.StripLevel(key);
		if (strippedKey == 0L)
		{
			return false;
		}
		return LodCodec.CellSize(strippedKey) >> TileShift == 2;
	}

	protected override void ReleaseResources()
	{
		slotBlocks = null;
		contextCoveragesCache = null;
		readLockedBlocks = null;
		partListPool = null;
		base.ReleaseResources();
	}

	protected sealed override void DrawTileInto(CubemapRect rect, int level, HeightmapRegion target, int offsetX, int offsetY, int width, int height, BufferOptions options, bool intersect)
	{
		BeginAccess();
		try
		{
			// Each part carries one block key and the area to copy between that block and the
			// target.
			LodPartList parts = Partition(rect, level);
			for (int i = 0; i < parts.Count; i++)
			{
				LodPart part = parts.GetAt(i);
				ReadBlockBegin(part.Key);
				try
				{
					HeightmapRegion block = GetBlock(part.Key);
					// A missing block reads as empty, so the target area is reset instead of
					// copied.
					if (block == null)
					{
						target.ResetLayers(true, part.Flags, part.Level, options, offsetX + part.Offset, offsetY + part.Stride, part.Height);
					}
					else
					{
						block.CopyLayersFrom(target, part.Flags, part.Level, options, part.X, part.Width, offsetX + part.Offset, offsetY + part.Stride, part.Y, part.Height, ErrorCode.None);
					}
				}
				catch (ArchiveIoException)
				{
					// Every ReadBlockBegin is paired with ReadBlockFinish, so the finish call runs
					// before an archive error is rethrown.
					ReadBlockFinish(part.Key);
					throw;
				}
				ReadBlockFinish(part.Key);
			}
			partListPool.Return(parts);
		}
		finally
		{
			EndAccess();
		}
	}

	protected sealed override Sample SampleCell(int x, int y, int z)
	{
		long lodBlockKey = GetLodBlockKey(x, y, z, out var coords);
		BeginAccess();
		try
		{
			HeightmapRegion block;
			if ((block = GetBlock(lodBlockKey)) == null)
			{
				return Sample.Empty;
			}
			return block.GetCellAt(coords.X, coords.Y);
		}
		finally
		{
			EndAccess();
		}
	}

	protected sealed override void PrepareNodes(Edge[] nodes, int nodeCount, ChannelIndex channels, BufferOptions options)
	{
		// The sort arrays are cached on the channel index and replaced only when they are absent
		// or too small for nodeCount.
		SortBuffer obj = channels.Pool as SortBuffer;
		SortBuffer sortBuffer = obj;
		if (obj == null || sortBuffer.Capacity < nodeCount)
		{
			channels.Pool = sortBuffer = new SortBuffer(nodeCount);
		}
		for (int i = 0; i < nodeCount; i++)
		{
			MortonCell cell;
			Edge node = nodes[i];
			sortBuffer.Order[i] = i;
			// Node coordinates are shifted down by TileShift here and shifted back up inside
			// GetLodBlockKey, so their low bits are dropped.
			sortBuffer.Keys[i] = GetLodBlockKey(node.X >> TileShift, node.Y >> TileShift, node.Z >> TileShift, out cell);
			sortBuffer.Bounds[i] = new Size2(cell.X, cell.Y);
		}
		// Sorting by key puts nodes of the same block next to each other, so each block is fetched
		// once per run.
		ArrayUtil2<long>.Sort(sortBuffer.Keys, sortBuffer.Order, 0, nodeCount, ArrayUtil.LongComparer);
		BeginAccess();
		try
		{
			int runStart = 0;
			// previousKey starts at -1 and the value after the last node is -2. The first pass
			// therefore flushes an empty run, and the final pass flushes the last real run. Only
			// nonnegative keys trigger a fetch.
			long previousKey = -1L;
			HeightmapRegion block = null;
			for (int j = 0; j <= nodeCount; j++)
			{
				long currentKey = ((j < nodeCount) ? sortBuffer.Keys[sortBuffer.Order[j]] : (-2L));
				if (currentKey == previousKey)
				{
					continue;
				}
				// block belongs to the run that just ended. If it is missing, each of its nodes
				// gets empty channel values.
				if (block == null)
				{
					for (int k = runStart; k < j; k++)
					{
						channels.Fill(true, sortBuffer.Order[k], 1, options);
					}
				}
				else
				{
					block.WriteChannels(channels, sortBuffer.Bounds, sortBuffer.Order, runStart, j - runStart, options);
				}
				runStart = j;
				previousKey = currentKey;
				if (currentKey >= 0)
				{
					block = GetBlock(currentKey);
				}
			}
		}
		finally
		{
			EndAccess();
		}
	}

	protected sealed override MirrorMode GetRegionMode(CubemapRect rect, MirrorMode mode)
	{
		if (mode == MirrorMode.None)
		{
			return MirrorMode.None;
		}
		// The rectangle is clamped to nonnegative corners and widened so right and bottom reach at
		// least left+3, top+3 and 3, then scaled by TileShift. Example: Left 5 and Right 6 give
		// right = max(3, 8, 6) = 8.
		CubemapRect scaled = CubemapRect.FromCorners(MathUtil.Max(0, rect.Left) << TileShift, MathUtil.Max(0, rect.Top) << TileShift, MathUtil.Max(3, rect.Left + 3, rect.Right) << TileShift, MathUtil.Max(3, rect.Top + 3, rect.Bottom) << TileShift, rect.Face);
		return ComputeCoverage(scaled, 1 << TileShift, LodCodec.LevelBase(3), 0, 0, int.MaxValue, int.MaxValue, mode);
	}

	protected sealed override void UpdatePartitions(CubemapRect rect, HeightmapRegion source, int offsetX, int offsetY, BufferOptions options)
	{
		BeginAccess();
		try
		{
			LodPartList parts = Partition(rect, 1);
			for (int i = parts.Count - 1; i >= 0; i--)
			{
				LodPart part = parts.GetAt(i);
				// Read before the block is changed, so the count logic below sees the earlier
				// state.
				bool hasData = HasData(part.Key);
				ReadBlockBegin(part.Key);
				try
				{
					LodTile layout = LodCodec.DecodeTile(LodCodec.StripLevel(part.Key), LimitX, LimitY);
					MirrorMode sourceMode;
					// Without the Coverage option the source counts as covering every part fully.
					if ((options & BufferOptions.Coverage) == 0)
					{
						sourceMode = MirrorMode.Full;
					}
					else
					{
						sourceMode = source.MeasureCoverage(offsetX + part.Offset, offsetY + part.Stride, part.Flags, part.Level, part.Height, anchored);
					}
					int count;
					Size2 size = new Size2(layout.Extent, layout.Depth);
					HeightmapRegion block;
					MirrorMode blockMode;
					bool changed = false;
					if ((block = GetBlock(part.Key)) == null)
					{
						// An empty source needs nothing written into a missing block, so the part
						// is skipped.
						if (sourceMode == MirrorMode.Empty)
						{
							ReadBlockFinish(part.Key);
							continue;
						}
						// A new 256 by 256 block starts with its coverage cleared and counts as
						// Empty.
						block = HeightmapRegion.Create(256, 256, Flags, false);
						block.ResetLayers(true, block.Width, block.Height, BufferOptions.Coverage, 0, 0, 1);
						blockMode = MirrorMode.Empty;
					}
					else
					{
						blockMode = GetCoverage(part.Key, block, size.Width, size.Height, false);
					}
					if (sourceMode == MirrorMode.Empty)
					{
						// An empty source clears every layer of this part inside the block.
						if (blockMode != MirrorMode.Empty)
						{
							block.ResetLayers(true, part.Flags, part.Level, BufferOptions.Coverage | BufferOptions.Elevation | BufferOptions.Normal | BufferOptions.Material | BufferOptions.Displacement, part.X, part.Width, part.Y);
							changed = true;
						}
					}
					else
					{
						source.CopyLayersFrom(block, part.Flags, part.Level, options, offsetX + part.Offset, offsetY + part.Stride, part.X, part.Width, part.Height, part.Y, ErrorCode.None);
						// When coverage is not taken from the source, any allocated heights of the
						// part are filled with a fixed value.
						if ((options & BufferOptions.Coverage) == 0 && block.HeightsIfAllocated != null)
						{
							block.HeightsIfAllocated.FillValue(1073741823, part.X, part.Width, part.Flags, part.Level, part.Y);
						}
						// changed stays false only when block and source were both already Full.
						if (blockMode != MirrorMode.Full || sourceMode != MirrorMode.Full)
						{
							changed = true;
						}
					}
					// After a change the coverage is measured again. A block that becomes empty is
					// dropped. For a counted key its count goes to zero and SplitBlock gets -2 if
					// the count was 8, otherwise -1.
					if (changed && blockMode != MirrorMode.Empty)
					{
						blockMode = GetCoverage(part.Key, block, size.Width, size.Height, true);
						if (blockMode == MirrorMode.Empty)
						{
							if (hasData)
							{
								count = BlockCount(part.Key);
								BlockCount(part.Key, -count);
								SplitBlock(part.Key, (count == 8) ? (-2) : (-1));
							}
							else
							{
								SetBlock(part.Key, null);
							}
							ReadBlockFinish(part.Key);
							continue;
						}
					}
					int parentDelta = 0;
					if (hasData)
					{
						if (changed)
						{
							blockMode = GetCoverage(part.Key, block, size.Width, size.Height, true);
						}
						count = BlockCount(part.Key);
						// A negative count means none exists yet. An empty block is then dropped;
						// otherwise the count starts at 0 and parentDelta gains one.
						if (count < 0)
						{
							if (blockMode == MirrorMode.Empty)
							{
								SetBlock(part.Key, null);
								ReadBlockFinish(part.Key);
								continue;
							}
							parentDelta++;
							count = 0;
						}
						// The target count is 8 for Full, 1 for Mixed and 0 otherwise. Example:
						// count 1 turning Full gives delta 7 and reaches 8, so parentDelta rises
						// by 1. Count 8 turning Mixed gives delta -7, so parentDelta falls by 1.
						int delta = ((blockMode == MirrorMode.Full) ? 8 : ((blockMode == MirrorMode.Mixed) ? 1 : 0)) - count;
						if (delta != 0)
						{
							BlockCount(part.Key, delta);
							if (count == 8)
							{
								parentDelta--;
							}
							else if (count + delta == 8)
							{
								parentDelta++;
							}
						}
					}
					else if (changed)
					{
						// For a key without a count, the cached coverage slot of a changed block
						// is discarded.
						slotBlocks.Remove(part.Key);
					}
					if (parentDelta != 0)
					{
						SplitBlock(part.Key, parentDelta);
					}
					SetBlock(part.Key, block);
				}
				catch (ArchiveIoException)
				{
					ReadBlockFinish(part.Key);
					throw;
				}
				ReadBlockFinish(part.Key);
			}
			partListPool.Return(parts);
		}
		finally
		{
			EndAccess();
		}
	}

	protected override void ReleaseRegion(CubeBounds region)
	{
		BeginAccess();
		try
		{
			// ReleaseBatch is called again and again until no registered region overlaps, and only
			// then is this one added.
			while (IsOverlapping(region))
			{
				ReleaseBatch();
			}
			readLockedBlocks.Add(region);
		}
		finally
		{
			EndAccess();
		}
	}

	protected override void TrackRegion(CubeBounds region)
	{
		BeginAccess();
		try
		{
			// Unregisters the region, then calls NotifyChanged.
			readLockedBlocks.Remove(region);
			NotifyChanged();
		}
		finally
		{
			EndAccess();
		}
	}

	internal HeightmapLodPartition(bool anchored)
	{
		this.anchored = anchored;
		// Holds 8192 keys with -1 as the empty key; the coverage array is sized from the cache's
		// Capacity3.
		slotBlocks = new LongKeyLruCache(8192, -1L);
		contextCoveragesCache = new MirrorMode[slotBlocks.Capacity3];
		readLockedBlocks = new ArrayList<CubeBounds>(new Equality<CubeBounds>(DefaultEquality<CubeBounds>.Default), 12);
		partListPool = new SimplePool<LodPartList>(DefaultPoolPolicy<LodPartList>.Instance, 16);
	}

	/// <summary>
	/// Finds the grid cells of layout that the rectangle touches. The result is None when no cell
	/// is touched, or when only one column or row is touched and the rectangle's edge does not sit
	/// on a step boundary. Otherwise it is Empty, or Mixed when partial is set, and every caller
	/// here passes true.
	/// </summary>
	private static MirrorMode MeasureCell(CubemapRect rect, LodTile layout, bool partial)
	{
		int firstColumn = MathUtil.Max(0, MathUtil.FloorDiv(rect.Left - layout.OriginX, layout.Step));
		int firstRow = MathUtil.Max(0, MathUtil.FloorDiv(rect.Top - layout.OriginY, layout.Step));
		int lastColumn = MathUtil.Min(layout.Extent - 1, MathUtil.CeilDiv(rect.Right - layout.OriginX, layout.Step));
		int lastRow = MathUtil.Min(layout.Depth - 1, MathUtil.CeilDiv(rect.Bottom - layout.OriginY, layout.Step));
		if (firstColumn > lastColumn || firstRow > lastRow)
		{
			return MirrorMode.None;
		}
		if (firstColumn == lastColumn && (rect.Left - layout.OriginX) % layout.Step != 0)
		{
			return MirrorMode.None;
		}
		if (firstRow == lastRow && (rect.Top - layout.OriginY) % layout.Step != 0)
		{
			return MirrorMode.None;
		}
		if (!partial)
		{
			return MirrorMode.Empty;
		}
		return MirrorMode.Mixed;
	}

	[MemberTag]
	internal int ComputeLod(long key)
	{
		LodTile layout;
		int coveredBlocks = BlockCount(key);
		// Counts of 8 and below 2 are returned as they are. Otherwise the neighbours that fall
		// outside the layer are added, and the result is promoted to 8 if that makes the total 8.
		if (coveredBlocks == 8 || coveredBlocks < 2)
		{
			return coveredBlocks;
		}
		layout = LodCodec.DecodeTile(LodCodec.StripLevel(key), LimitX, LimitY);
		int num;
		if (layout.OriginX == 0 && layout.OriginY == 0)
		{
			num = 2;
		}
		else
		{
			num = 4;
			if (layout.ColumnAt(128) > LimitX)
			{
				num >>= 1;
			}
			if (layout.RowAt(128) > LimitY)
			{
				num >>= 1;
			}
			// This parses as (4 - num) << 1. With all four neighbours in range it gives 0, with
			// one axis past its limit 4, and with both axes past their limits 6. A tile at origin
			// 0,0 uses 2.
			num = 4 - num << 1;
		}
		if (coveredBlocks + num == 8)
		{
			return 8;
		}
		return coveredBlocks;
	}

	[MemberTag]
	internal void SplitBlock(long key, int deltaCount)
	{
		// Stops on a zero delta or when Normalize gives a negative key; otherwise the walk
		// continues on the normalized key.
		if (deltaCount == 0 || (key = LodCodec.Normalize(key)) < 0L)
		{
			return;
		}
		ReadBlockBegin(key);
		try
		{
			int blockCount = BlockCount(key, deltaCount);
			// Counts outside -9..8 are reported and the walk stops.
			if (blockCount < -9 || blockCount > 8)
			{
				TinmanException.Report("Heightmap_LodPartition.BlockCountParent", null);
				return;
			}
			if (blockCount < 0)
			{
				// A negative result means the count did not exist before; -9 means it now holds 8,
				// so 2 is passed on, otherwise 1.
				deltaCount = ((blockCount == -9) ? 2 : 1);
				SplitBlock(key, deltaCount);
			}
			else
			{
				// The next delta is -1 if the count was 8 before, a further -1 if it is now 0, and
				// +1 if it is now 8. Example: 7 plus 1 gives 8, so +1 is passed on; 8 minus 1
				// gives 7, so -1.
				deltaCount = ((blockCount - deltaCount == 8) ? (-1) : 0);
				if (blockCount == 0)
				{
					deltaCount--;
				}
				if (blockCount == 8)
				{
					deltaCount++;
				}
				SplitBlock(key, deltaCount);
			}
		}
		catch (ArchiveIoException)
		{
			ReadBlockFinish(key);
			throw;
		}
		ReadBlockFinish(key);
	}

	private MirrorMode ComputeCoverage(CubemapRect rect, int scale, long key, int originX, int originY, int minCoordsX, int minCoordsY, MirrorMode parentCoverage)
	{
		if (key < 0L || parentCoverage == MirrorMode.None)
		{
			return MirrorMode.None;
		}
		MirrorMode contextCoverage;
		LodTile layout;
		// The rectangle is clipped to this node's span from origin to minCoords and to the layer
		// limits, and a node outside it gives None.
		int maxX = MathUtil.Min(minCoordsX, LimitX);
		int maxY = MathUtil.Min(minCoordsY, LimitY);
		int left = rect.Left;
		int top = rect.Top;
		int right = rect.Right;
		int bottom = rect.Bottom;
		if (left > maxX || top > maxY || right < originX || bottom < originY)
		{
			return MirrorMode.None;
		}
		left = MathUtil.Max(left, originX);
		top = MathUtil.Max(top, originY);
		right = MathUtil.Min(right, minCoordsX);
		bottom = MathUtil.Min(bottom, minCoordsY);
		CubemapRect clipped = CubemapRect.FromCorners(left, top, right, bottom, rect.Face);
		// Decoded without the layer limits that other decodes here use.
		layout = LodCodec.DecodeTile(key, 1073741824, 1073741824);
		// Recursion stops once the node's step is no coarser than scale; when the step is exactly
		// twice scale this is the last level.
		if (layout.Step <= scale)
		{
			return MirrorMode.None;
		}
		bool lastLevel = layout.Step / scale == 2;
		long key2 = LodCodec.WithLevel(key, clipped.Face);
		BeginAccess();
		try
		{
			// With no count, or a count of 0 or less, the node checks the neighbour key at a fixed
			// offset on each edge it lies on, and either neighbour being full makes the result
			// Full.
			int result = ComputeLod(key2);
			if (result <= 0)
			{
				bool sharesLeftEdge = originX == maxX && originX == layout.OriginX - layout.Step / 2;
				bool sharesTopEdge = originY == maxY && originY == layout.OriginY - layout.Step / 2;
				if (sharesLeftEdge && ComputeLod(key2 - 17592186044416L) == 8)
				{
					return MirrorMode.Full;
				}
				if (sharesTopEdge && ComputeLod(key2 - 35184372088832L) == 8)
				{
					return MirrorMode.Full;
				}
				return (sharesLeftEdge & sharesTopEdge) ? MirrorMode.None : MirrorMode.Empty;
			}
			if (result == 8)
			{
				return MirrorMode.Full;
			}
			// A node lying fully inside the rectangle with a partial count is Mixed, with no
			// further descent.
			if (originX >= left && originY >= top && maxX <= right && maxY <= bottom)
			{
				return MirrorMode.Mixed;
			}
			if (lastLevel)
			{
				// At the last level the cell and its two offset neighbours are measured, stopping
				// as soon as the bits found cover parentCoverage.
				contextCoverage = MeasureCell(clipped, layout, true);
				if ((contextCoverage & parentCoverage) == parentCoverage)
				{
					return contextCoverage;
				}
				contextCoverage |= MeasureCell(clipped, LodCodec.DecodeTile(key - 17592186044416L, 1073741824, 1073741824), true);
				if ((contextCoverage & parentCoverage) == parentCoverage)
				{
					return contextCoverage;
				}
				contextCoverage |= MeasureCell(clipped, LodCodec.DecodeTile(key - 35184372088832L, 1073741824, 1073741824), true);
				return contextCoverage;
			}
		}
		finally
		{
			EndAccess();
		}
		// The sums are taken in long because the first call passes int.MaxValue limits: origin 0
		// and int.MaxValue give 1073741823.
		maxX = (int)((long)originX + (long)minCoordsX >> 1);
		maxY = (int)((long)originY + (long)minCoordsY >> 1);
		// The four children are visited in order, each asked only for bits not found yet, and the
		// walk stops once all requested bits are present.
		contextCoverage = ComputeCoverage(clipped, scale, LodCodec.ParentKey(key, 0), originX, originY, maxX, maxY, parentCoverage);
		if ((contextCoverage & parentCoverage) == parentCoverage)
		{
			return contextCoverage;
		}
		contextCoverage |= ComputeCoverage(clipped, scale, LodCodec.ParentKey(key, 1), maxX + 1, originY, minCoordsX, maxY, parentCoverage & ~contextCoverage);
		if ((contextCoverage & parentCoverage) == parentCoverage)
		{
			return contextCoverage;
		}
		contextCoverage |= ComputeCoverage(clipped, scale, LodCodec.ParentKey(key, 2), originX, maxY + 1, maxX, minCoordsY, parentCoverage & ~contextCoverage);
		if ((contextCoverage & parentCoverage) == parentCoverage)
		{
			return contextCoverage;
		}
		contextCoverage |= ComputeCoverage(clipped, scale, LodCodec.ParentKey(key, 3), maxX + 1, maxY + 1, minCoordsX, minCoordsY, parentCoverage & ~contextCoverage);
		return contextCoverage;
	}

	private MirrorMode GetCoverage(long key, HeightmapRegion block, int width, int height, bool refresh)
	{
		int slot;
		if ((slot = slotBlocks.Fetch(key)) >= 0)
		{
			if (!refresh)
			{
				return contextCoveragesCache[slot];
			}
		}
		else
		{
			// A miss is returned as -1 - slot, so flipping it gives the slot now reserved for this
			// key, which is then measured.
			slot = -1 - slot;
		}
		return contextCoveragesCache[slot] = block.MeasureCoverage(0, 0, width, height, 1, anchored);
	}

	private Sample LodBlockFilter(Edge edge)
	{
		MortonCell coords;
		HeightmapRegion block;
		if ((block = GetBlock(GetLodBlockKey(edge.X, edge.Y, edge.Z, out coords))) == null)
		{
			return Sample.Empty;
		}
		return block.GetCellAt(coords.X, coords.Y);
	}

	private LodPartList Partition(CubemapRect rect, int level = 1)
	{
		// Scales the rectangle and level by TileShift and fills a pooled list, which the caller
		// hands back to partListPool.
		return LodCodec.PartitionRegion(rect.ScaleByPowerOfTwo(TileShift), level << TileShift, partListPool.Take());
	}

	private long GetLodBlockKey(int x, int y, int z, out MortonCell coords)
	{
		// Cubemap points are mapped to face coordinates and the face goes into the key; flat maps
		// use Orientation.Flat. Coordinates are shifted up by TileShift before encoding.
		if (IsCubemap)
		{
			CubeCoord cubeCoord = CubemapMath.IntPointToCubeCoord(x, y, z, CubeSize);
			coords = LodCodec.EncodeCell(cubeCoord.X << TileShift, cubeCoord.Y << TileShift);
			return LodCodec.WithLevel(coords.Key, cubeCoord.Face);
		}
		coords = LodCodec.EncodeCell(x << TileShift, y << TileShift);
		return LodCodec.WithLevel(coords.Key, Orientation.Flat);
	}

	private bool IsOverlapping(CubeBounds region)
	{
		// After ReleaseResources the list is null, which counts as no overlap; any Relate result
		// other than -1 counts as overlap.
		if (readLockedBlocks == null)
		{
			return false;
		}
		for (int i = 0; i < readLockedBlocks.Length; i++)
		{
			if (readLockedBlocks.GetAt(i).Relate(region) != -1)
			{
				return true;
			}
		}
		return false;
	}
}
