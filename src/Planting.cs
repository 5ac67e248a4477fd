/*
 * Scatters instances over a hierarchical surface mesh and caches the results per grid slot.
 * SectorPlanter.Select walks cells, culls them by material mask, slope window, material value
 * range and distance from the view frame, and picks the cell at which a whole subtree is planted.
 * PlantSector and PlantCell write one chunk per instance into a stream, and Select copies that
 * output into up to eight grid blocks, with a version and an expiry time per slot. Attach must run
 * before Configure, because Configure reads which optional attributes exist, and Grid must be set
 * before Select. PendingSector, PlantTransform, ScatterFilter and CanopyFilter read these results,
 * interpolate per-triangle attributes, or mark edges during other traversals.
 */
using System;

internal sealed partial class SectorPlanter : IndexedElementBase<PendingSector>, IHasPrimary, IFlushable, ICountable, IScatterTarget, IProgressReporter, IPathHolder
{
	/// <summary>
	/// Stream PlantCell writes instance chunks into; it is set only for the duration of
	/// PlantSector.
	/// </summary>
	private MemoryDataStream output;

	private PendingSector[] pendingSectors;

	/// <summary>
	/// Per-slot arrays below are all sized to grid.Capacity and indexed by the slot that
	/// Grid.FindSlot returns.
	/// </summary>
	internal PlantResult[] sectorResults;

	private int[] expiryTimes;

	private int[] versions;

	private ViewFrame viewFrame;

	/// <summary>
	/// Collects cube corners of planted instances relative to origin; PlantSector turns them into
	/// the result bounds.
	/// </summary>
	private readonly WeightedColorSet boundsAccumulator;

	/// <summary>
	/// Three integer grid coordinates per vertex, read at 3*index.
	/// </summary>
	private int[] gridCoords;

	/// <summary>
	/// Right shift applied to grid coordinates before the model is sampled in SampleDirection.
	/// </summary>
	private int coordShift;

	/// <summary>
	/// Cells with a radius below this are leaves planted directly by PlantCell; larger cells are
	/// split.
	/// </summary>
	private float halfScale;

	private float maxHeight;

	private float minHeight;

	private float[] slopes;

	private float maxSlope;

	private float minSlope;

	/// <summary>
	/// Two floats per vertex: the minimum at 2*index and the maximum at 2*index+1.
	/// </summary>
	private float[] slopeRanges;

	private int seed;

	private bool isActive;

	private Grid grid;

	private long currentTag;

	private Vector32 currentDirection;

	private long[] materials;

	/// <summary>
	/// Single bit for channelIndex, tested against materialMasks; 0 disables the mask test.
	/// </summary>
	private long materialMaskBit;

	private int channelIndex;

	private long[] materialMasks;

	private int[] materialRanges;

	private FloatVec3 normals;

	private PlantSettings settings;

	private Vector3 origin;

	private IComputeKernel kernel;

	private double[] positions;

	private int density;

	private float[] radii;

	private long seedHash;

	private float strength;

	private MemoryDataStream buffer;

	private long[] tags;

	private int refreshInterval;

	private int[] versionIds;

	private int maxValue;

	private int minValue;

	public ViewFrame Primary
	{
		get { return viewFrame; }
		set { viewFrame = value; }
	}

	public bool IsActive
	{
		get { return isActive; }
	}

	public Grid Grid
	{
		set
		{
			// Assigning the same grid keeps all cached slots; any other value discards the
			// per-slot state.
			if (ReferenceEquals(grid, value))
				return;

			grid = value;

			if (grid == null)
			{
				pendingSectors = null;
				expiryTimes = null;
				versions = null;
				return;
			}

			pendingSectors = new PendingSector[grid.Capacity];
			sectorResults = new PlantResult[grid.Capacity];
			expiryTimes = new int[grid.Capacity];
			versions = new int[grid.Capacity];
		}
	}

	public SectorPlanter()
	{
		origin = Vector3.Undefined;
		currentDirection = Vector32.Undefined;
		boundsAccumulator = new WeightedColorSet();
	}

	public override void Reset()
	{
		base.Reset();
		isActive = false;
	}

	public void Flush()
	{
		Rebuild();
	}

	public override void Attach(IDataSource source)
	{
		base.Attach(source);
		// Everything read here must exist before Configure is called, because Configure switches
		// the slope and material filters off when these arrays are null.
		coordShift = LayerSet.ToShift(source.Layout.Count);
		positions = source.Cache.GetDoubles(VertexAttribute.Position);
		gridCoords = source.Cache.GetInts(VertexAttribute.GridPosition);
		radii = source.Cache.GetFloats(VertexAttribute.Radius);
		normals = (FloatVec3)source.Cache.GetAttribute(VertexAttribute.Normal);
		versionIds = source.Cache.GetInts(VertexAttribute.Version);
		slopes = source.Cache.TryGetFloats(VertexAttribute.Slope);
		slopeRanges = source.Cache.TryGetFloats(VertexAttribute.SlopeRange);
		materials = source.Cache.TryGetLongs(VertexAttribute.Material);
		materialMasks = source.Cache.TryGetLongs(VertexAttribute.MaterialMask);
		materialRanges = source.Cache.TryGetInts(VertexAttribute.MaterialRange);
		tags = source.Cache.TryGetLongs(VertexAttribute.Tag);
		// Mask and value-range filters only make sense with material weights, so they are dropped
		// without them.
		if (materials == null)
		{
			materialMasks = null;
			materialRanges = null;
		}
		// Dropping slopeRanges makes Configure set minSlope equal to maxSlope, which turns the
		// slope window off.
		if (slopes == null)
		{
			slopeRanges = null;
		}
		// Scratch stream that Select plants into before copying the output into grid blocks.
		buffer = new MemoryDataStream(65536);
	}

	public override void Detach()
	{
		// The field is cleared before disposal, so no later call can reach a disposed stream.
		MemoryDataStream stream = buffer;
		buffer = null;
		if (stream != null)
		{
			stream.Dispose();
		}
		slopes = null;
		slopeRanges = null;
		materials = null;
		materialMasks = null;
		materialRanges = null;
		normals = null;
		positions = null;
		radii = null;
		base.Detach();
	}

	public void Configure(PlantSettings value)
	{
		settings = value;
		// Example: Scale 4 gives halfScale 2, so PlantCell recurses until a cell's radius is below
		// 2.
		halfScale = value.Scale * 0.5f;
		minHeight = MathUtil.Larger(0f, value.HeightRange.Min);
		maxHeight = MathUtil.Larger(0f, value.HeightRange.Max);
		// With no slope ranges both bounds are 0, and the minSlope != maxSlope tests in Select and
		// PlantCell skip slope filtering.
		minSlope = slopeRanges == null ? 0f : value.SlopeRange.Min;
		maxSlope = slopeRanges == null ? 0f : value.SlopeRange.Max;
		seed = value.Seed;
		// A channelIndex of -1 makes every cell weigh 255 in PlantCell.
		channelIndex = materials == null ? -1 : value.ChannelIndex;
		materialMaskBit = channelIndex < 0 || materialMasks == null ? 0L : 1L << channelIndex;
		// Density is kept in 0..1029. At 1029, density*255 is 262395, above the 18-bit hash
		// maximum 262143, so every weight-255 cell passes PlantCell's density test. At 514, about
		// half of the hash values pass.
		density = (int)MathUtil.Clamp(value.DensityScale * 1029f, 0f, 1029f);
		strength = MathUtil.Clamp(value.Strength, 0f, 1f);
		maxValue = materialRanges == null ? 255 : MathUtil.Min(255, value.ValueRange.Y);
		minValue = materialRanges == null ? 0 : MathUtil.Max(0, value.ValueRange.X);
		seedHash = seed * 91673L;
		// Inverting the slope window makes minSlope differ from maxSlope: Select rejects cells by
		// their slope ranges, or returns when these are missing, and no slope fits PlantCell's
		// window, so nothing is planted.
		if (!value.IsEnabled)
		{
			minSlope = float.MaxValue;
			maxSlope = float.MinValue;
		}
	}

	public PlantResult PlantSector(int index, MemoryDataStream stream)
	{
		// A default result has Count 0, which Select treats as an empty cell and releases its
		// slots.
		if (kernel == null || halfScale <= 0f)
			return default(PlantResult);

		int steps = kernel.Steps;
		// The cell centre becomes the origin; local positions, hashing of bounds and the returned
		// Position are all relative to it.
		origin = new Vector3(positions[index * 3], positions[index * 3 + 1], positions[index * 3 + 2]);
		boundsAccumulator.Reset();
		kernel.Prepare(settings, origin);
		// PlantCell reads output instead of taking the stream as a parameter, so it must be set
		// before the call.
		output = stream;
		long length;
		try
		{
			// Each instance writes kernel.Steps units, so the count is the bytes written divided
			// by steps; for example, 320 written with steps 32 gives 10 instances.
			length = stream.Position;
			PlantCell(index);
			length = stream.Position - length;
		}
		catch (ArchiveIoException exception)
		{
			TinmanException.ReportImpossible("Planting.PlantSector", exception);
			return default(PlantResult);
		}
		output = null;
		// Bounds were gathered relative to origin and are translated back to world space here.
		return new PlantResult(settings, boundsAccumulator.GetBounds().Transform(Matrix42.Translation(origin)), Range.FromMinMax(minHeight, maxHeight), origin, (int)(length / steps));
	}

	public override void Move(int from, int to)
	{
	}

	public override void Select(int index)
	{
		// The filters below match those at the start of PlantCell, so a cell culled here would
		// also produce nothing there.
		if (materialMaskBit != 0L && (materialMasks[index] & materialMaskBit) == 0L)
			return;

		// offset is 2*index for the slope pairs; adding index later makes it 3*index for
		// positions.
		int offset = index << 1;
		if (minSlope != maxSlope)
		{
			if (slopeRanges == null)
				return;
			if (slopeRanges[offset] > maxSlope)
				return;
			if (slopeRanges[offset | 1] < minSlope)
				return;
		}

		// Applied only when the value window is narrower than 0..255: cells whose spread is below
		// minValue or whose low byte exceeds maxValue are skipped.
		if (minValue > 0 && MaterialMath.GetSpread(materialRanges[index]) < minValue)
			return;
		if (maxValue < 255 && MaterialMath.GetLowByte(materialRanges[index]) > maxValue)
			return;

		float radius = radii[index];
		offset += index;
		float distance = (float)viewFrame.Distance(positions[offset], positions[offset + 1], positions[offset + 2]);
		// The cell's bounding sphere must overlap the height band. For example, with maxHeight
		// 100, distance 150 and radius 30 give 120 > 100, so the cell is skipped.
		if (distance - radius > maxHeight)
			return;
		if (distance + radius < minHeight)
			return;

		// Leaves of children 0 and 2 give the four cells to recurse into; -2 marks a missing one.
		int child, first, second, third, fourth;
		if ((child = chunkData.GetChild(index, 0)) >= 0)
		{
			first = chunkData.GetLeaf(child, 0);
			second = chunkData.GetLeaf(child, 1);
		}
		else
		{
			first = second = -2;
		}

		if ((child = chunkData.GetChild(index, 2)) >= 0)
		{
			third = chunkData.GetLeaf(child, 0);
			fourth = chunkData.GetLeaf(child, 1);
		}
		else
		{
			third = fourth = -2;
		}

		// At full density 1029 the factor is 0.5, so load grows from 0 to 0.5 as radius approaches
		// halfScale.
		float load = 0.00048590865f * density * MathUtil.Saturate(radius / halfScale);
		// A cell with a missing grandchild cannot be split further: it is skipped when its load
		// exceeds 16 blocks, otherwise it is forced to be planted here.
		if (first == -2 || second == -2 || third == -2 || fourth == -2)
		{
			if (load > grid.BlockSize * 16)
				return;
			load = 0f;
		}

		// The whole subtree is planted at this cell when its load fits one block; otherwise the
		// recursion at the end handles the grandchildren.
		if (load < grid.BlockSize)
		{
			long key = GetKey(index, 0);
			// A non-negative slot is an existing entry for the key; a negative value encodes a
			// free slot as -2 - slot.
			int slot = grid.FindSlot(key, true);
			int version = versionIds[index];
			int now = PlatformInfo.ElapsedMilliseconds;
			if (slot >= 0)
			{
				// A cached entry is reused while its version matches or it has not yet expired. A
				// stale but unexpired hit sets isActive, so a refresh is still pending.
				bool current = version == versions[slot];
				if (current || now < expiryTimes[slot])
				{
					if (pendingSectors[slot].Count <= 0)
						return;

					isActive |= !current;
					Add(pendingSectors[slot]);
					// Continuation blocks live under keys with levels 1 to 7; the walk stops at
					// the first missing or empty one.
					for (int level = 1; level < 8; level++)
					{
						slot = grid.FindSlot(GetKey(index, level), false);
						if (slot < 0 || pendingSectors[slot].Count <= 0)
							return;
						Add(pendingSectors[slot]);
					}
					return;
				}
			}

			if (slot < 0)
				slot = -2 - slot;

			versions[slot] = version;
			// The multiplier is 0.7071 plus up to 255 times 0.00277, which ranges from about 0.707
			// to 1.414 times refreshInterval, so entries filled together expire at different
			// times.
			expiryTimes[slot] = (int)(now + refreshInterval * (0.7071067811865476 + 0.00277296776935901 * (HashCodeCombiner.CombineLong(key, now) & 255)));
			buffer.EnsureCapacity(0);
			PlantResult result = PlantSector(index, buffer);
			int remaining = result.Count;
			// Releasing all eight levels leaves no continuation blocks from an earlier, larger
			// result.
			if (remaining == 0)
			{
				for (int level = 0; level < 8; level++)
				{
					grid.Release(GetKey(index, level));
				}
				return;
			}

			// Output is split into blocks of BlockSize. For example, 150 instances with BlockSize
			// 64 become parts of 64, 64 and 22, and levels 3 to 7 are released.
			int part = 0;
			while (true)
			{
				int count = MathUtil.Min(remaining, grid.BlockSize);
				remaining -= count;
				ByteBuffer block = grid.Allocate(slot, count);
				try
				{
					if (part == 0)
					{
						// The buffer switches to reading once; later parts continue from where the
						// previous ReadInto stopped.
						buffer.SwitchToRead();
					}
					buffer.ReadInto(block);
				}
				catch (ArchiveIoException exception)
				{
					TinmanException.ReportImpossible("Planting.VisitSector", exception);
					return;
				}

				// Every part's slot stores the same PlantResult, so any block can report the
				// sector's bounds.
				sectorResults[slot] = result;
				pendingSectors[slot] = new PendingSector(seed, key, slot, count);
				if (pendingSectors[slot].Count > 0)
				{
					Add(pendingSectors[slot]);
				}

				// At most eight blocks, that is 8*BlockSize instances, are stored per cell.
				if (++part > 7)
					return;

				if (remaining == 0)
				{
					for (int rest = part; rest < 8; rest++)
					{
						grid.Release(GetKey(index, rest));
					}
					return;
				}

				key = GetKey(index, part);
				slot = grid.FindSlot(key, true);
				if (slot < 0)
					slot = -2 - slot;
			}
		}

		// Reached only when the load is too large for one block, so each existing grandchild is
		// tried on its own.
		if (first >= 0)
			Select(first);
		if (second >= 0)
			Select(second);
		if (third >= 0)
			Select(third);
		if (fourth >= 0)
			Select(fourth);
	}

	/// <summary>
	/// Packs level, sector index and seed into one grid key. The seed fills only the low 32 bits,
	/// so it never touches the level and index bits.
	/// </summary>
	private long GetKey(int index, int level = 0)
	{
		// Level must be 0 to 7 to fit bits 61 to 63, which PendingSector.Level reads back, and
		// index must fit in 29 bits to stay clear of the level.
		return (long)level << 61 | (long)index << 32 | (seed & 0xFFFFFFFFL);
	}

	private void PlantCell(int index)
	{
		if (materialMaskBit != 0L && (materialMasks[index] & materialMaskBit) == 0L)
			return;

		int offset = index << 1;
		float slope;
		if (minSlope != maxSlope)
		{
			if (slopeRanges == null)
				return;
			// slopes is non-null here, because Attach drops slopeRanges whenever slopes is
			// missing.
			slope = slopes[index];
			if (slopeRanges[offset] > maxSlope)
				return;
			if (slopeRanges[offset | 1] < minSlope)
				return;
		}
		else
		{
			slope = 0f;
		}

		if (minValue > 0 && MaterialMath.GetSpread(materialRanges[index]) < minValue)
			return;
		if (maxValue < 255 && MaterialMath.GetLowByte(materialRanges[index]) > maxValue)
			return;

		// Leaf cell: at most one instance is placed, and the cell is not split further.
		if (radii[index] < halfScale)
		{
			if (slope >= minSlope && slope <= maxSlope)
			{
				int weight = channelIndex < 0 ? 255 : MaterialMath.FindChannelIndex(materials[index], channelIndex);
				if (weight >= minValue && weight <= maxValue)
				{
					offset += index;
					// The hash depends only on the seed and integer grid coordinates, so the same
					// cell gets the same placement on every rebuild.
					int hash = HashCoords(gridCoords[offset], gridCoords[offset + 1], gridCoords[offset + 2]);
					// The low 18 bits (0 to 262143) set the acceptance threshold; higher density
					// or channel weight accepts more cells.
					if (density * weight >= (hash & 262143))
					{
						IntVector4 corners = chunkData.GetCorners(index);
						Vector32 center = GetLocalPosition(index);
						Vector32 cornerX = GetLocalPosition(corners.X);
						Vector32 cornerY = GetLocalPosition(corners.Y);
						Vector32 cornerZ = GetLocalPosition(corners.Z);
						Vector32 cornerW = GetLocalPosition(corners.W);
						Vector32 normal = normals.GetVec3(index);
						Vector32 normalX = normals.GetVec3(corners.X);
						Vector32 normalY = normals.GetVec3(corners.Y);
						Vector32 normalZ = normals.GetVec3(corners.Z);
						Vector32 normalW = normals.GetVec3(corners.W);

						Vector32 sum = normalX.Add(normalY);
						sum = sum.Add(normalZ);
						sum = sum.Add(normalW);
						sum = sum.Add(normal);
						Vector32 averageNormal = sum.Normalize();
						// spread is the largest angle between the averaged normal and any of the
						// five normals, which tells the kernel how curved the cell is.
						float spread = averageNormal.AngleTo(normal);
						spread = MathUtil.Max(spread, averageNormal.AngleTo(normalX));
						spread = MathUtil.Max(spread, averageNormal.AngleTo(normalY));
						spread = MathUtil.Max(spread, averageNormal.AngleTo(normalZ));
						spread = MathUtil.Max(spread, averageNormal.AngleTo(normalW));

						// u and v run from 0 to 2, since 65535 / 32767.5 is 2. The diagonals u = v
						// and u + v = 2 split the cell into four triangles, each joining the
						// centre and two adjacent corners. For example, u 0.5 and v 1.5 select X
						// and Z with centerWeight 0.5 and weightA 0.75.
						float u = (hash & 65535) / 32767.5f;
						float v = (hash >> 16 & 65535) / 32767.5f;
						Vector32 cornerA, normalA, cornerB, normalB;
						float centerWeight, weightA, weightB;
						if (u < v)
						{
							if (u < 2f - v)
							{
								cornerA = cornerW;
								normalA = normalW;
								cornerB = cornerX;
								normalB = normalX;
								centerWeight = u;
								weightA = (2f - v) / 2f;
							}
							else
							{
								cornerA = cornerX;
								normalA = normalX;
								cornerB = cornerZ;
								normalB = normalZ;
								centerWeight = 2f - v;
								weightA = (2f - u) / 2f;
							}
						}
						else if (u < 2f - v)
						{
							cornerA = cornerY;
							normalA = normalY;
							cornerB = cornerW;
							normalB = normalW;
							centerWeight = v;
							weightA = u / 2f;
						}
						else
						{
							cornerA = cornerZ;
							normalA = normalZ;
							cornerB = cornerY;
							normalB = normalY;
							centerWeight = 2f - u;
							weightA = v / 2f;
						}

						// Strength 0 keeps centerWeight at 1, placing the instance exactly at the
						// centre; strength 1 uses the full jitter.
						centerWeight = 1f + strength * (centerWeight - 1f);
						// The remainder 1 - centerWeight is shared between A and B. Continuing the
						// example, 0.5 remaining gives weightA 0.375 and weightB 0.125, for a
						// total of 1.
						weightB = (1f - weightA) * (1f - centerWeight);
						weightA *= 1f - centerWeight;

						Vector3 position = origin.Offset(
							(double)(center.X * centerWeight + cornerA.X * weightA + cornerB.X * weightB),
							(double)(center.Y * centerWeight + cornerA.Y * weightA + cornerB.Y * weightB),
							(double)(center.Z * centerWeight + cornerA.Z * weightA + cornerB.Z * weightB));
						Vector32 blended = new Vector32(
							normal.X * centerWeight + normalA.X * weightA + normalB.X * weightB,
							normal.Y * centerWeight + normalA.Y * weightA + normalB.Y * weightB,
							normal.Z * centerWeight + normalA.Z * weightA + normalB.Z * weightB);
						Vector32 surfaceNormal = blended.Normalize();
						Vector32 sampleDirection = SampleDirection(index);
						Vector32 direction = cornerZ.Subtract(cornerW);
						// The direction runs along the W-to-Z edge, the weight is scaled to 0..1
						// by 1/255, and a tag of -1 means there are no tags. A negative size adds
						// nothing to the bounds.
						float size = kernel.Plant(position, surfaceNormal, spread, sampleDirection, direction.Normalize(), weight * 0.003921569f, hash, tags == null ? -1L : tags[index], output.WriteChunk(kernel.Steps));
						if (size >= 0f)
						{
							AddToBounds(position, size);
						}
					}
				}
			}
			return;
		}

		// Bits 1 and 2 mark missing grandchildren under child 0, and bits 4 and 8 those under
		// child 2; existing grandchildren recurse instead.
		int missing = 0;
		int child, grandchild;
		if ((child = chunkData.GetChild(index, 0)) >= 0)
		{
			if ((grandchild = chunkData.GetChild(child, 0)) >= 0)
				PlantCell(grandchild);
			else
				missing |= 1;

			if ((grandchild = chunkData.GetChild(child, 1)) >= 0)
				PlantCell(grandchild);
			else
				missing |= 2;
		}
		else
		{
			missing |= 3;
		}

		if ((child = chunkData.GetChild(index, 2)) >= 0)
		{
			if ((grandchild = chunkData.GetChild(child, 0)) >= 0)
				PlantCell(grandchild);
			else
				missing |= 4;

			if ((grandchild = chunkData.GetChild(child, 1)) >= 0)
				PlantCell(grandchild);
			else
				missing |= 8;
		}
		else
		{
			missing |= 12;
		}

		if (missing != 0)
		{
			currentTag = tags == null ? 0L : tags[index];
			currentDirection = SampleDirection(index);
			IntVector4 corners = chunkData.GetCorners(index);
			PlantSample center = GetSample(index);
			PlantSample sampleX = GetSample(corners.X);
			PlantSample sampleY = GetSample(corners.Y);
			PlantSample sampleZ = GetSample(corners.Z);
			PlantSample sampleW = GetSample(corners.W);

			// Each edge sample comes from the edge's child when one exists, otherwise from the
			// midpoint of its two corners.
			PlantSample edge0;
			if ((child = chunkData.GetChild(index, 0)) >= 0)
				edge0 = GetSample(child);
			else
				edge0 = sampleX.Midpoint(sampleZ);

			PlantSample edge1;
			if ((child = chunkData.GetChild(index, 1)) >= 0)
				edge1 = GetSample(child);
			else
				edge1 = sampleX.Midpoint(sampleW);

			PlantSample edge2;
			if ((child = chunkData.GetChild(index, 2)) >= 0)
				edge2 = GetSample(child);
			else
				edge2 = sampleY.Midpoint(sampleW);

			PlantSample edge3;
			if ((child = chunkData.GetChild(index, 3)) >= 0)
				edge3 = GetSample(child);
			else
				edge3 = sampleY.Midpoint(sampleZ);

			// depth is log2 of 2^30 divided by the largest axis span between corners W and Z,
			// minus 1. For example, a span of 2^20 gives log2(1024) - 1 = 9.
			int depth = MathUtil.Log2((long)(1073741824 / MathUtil.Max(
				MathUtil.Abs(gridCoords[corners.W * 3] - gridCoords[corners.Z * 3]),
				MathUtil.Abs(gridCoords[corners.W * 3 + 1] - gridCoords[corners.Z * 3 + 1]),
				MathUtil.Abs(gridCoords[corners.W * 3 + 2] - gridCoords[corners.Z * 3 + 2])))) - 1;

			// Each missing bit plants the matching quadrant from two edge samples, the centre and
			// one corner.
			if ((missing & 1) != 0)
				PlantEdge(depth, edge0, edge1, center, sampleX);
			if ((missing & 2) != 0)
				PlantEdge(depth, edge3, edge0, center, sampleZ);
			if ((missing & 4) != 0)
				PlantEdge(depth, edge2, edge3, center, sampleY);
			if ((missing & 8) != 0)
				PlantEdge(depth, edge1, edge2, center, sampleW);
		}
	}

	[HotPath]
	private Vector32 GetLocalPosition(int index)
	{
		index *= 3;
		// The subtraction is done in double before narrowing, so large world coordinates keep
		// float precision near the origin.
		return new Vector32((float)(positions[index] - origin.X), (float)(positions[index + 1] - origin.Y), (float)(positions[index + 2] - origin.Z));
	}

	[HotPath]
	private int HashCoords(int x, int y, int z)
	{
		// The seed is folded in first, then x, y and z, each mixed with the same multiplier.
		return HashCodeCombiner.CombineLong(((seedHash ^ x) * 91673L ^ y) * 91673L ^ z, 0);
	}

	[HotPath]
	private Vector32 SampleDirection(int index)
	{
		// Grid coordinates are coarsened by coordShift before the model is sampled.
		return Converter.ToFloat(job.Model.Sample(gridCoords[index * 3] >> coordShift, gridCoords[index * 3 + 1] >> coordShift, gridCoords[index * 3 + 2] >> coordShift));
	}

	private void AddToBounds(Vector3 position, float radius)
	{
		// A positive radius adds the eight corners of a cube with half-size radius; otherwise only
		// the point is added.
		Vector3 local = position.Subtract(origin);
		if (radius > 0f)
		{
			boundsAccumulator.AddSampleXyz(local.X + radius, local.Y + radius, local.Z + radius, 1d);
			boundsAccumulator.AddSampleXyz(local.X + radius, local.Y + radius, local.Z - radius, 1d);
			boundsAccumulator.AddSampleXyz(local.X + radius, local.Y - radius, local.Z + radius, 1d);
			boundsAccumulator.AddSampleXyz(local.X + radius, local.Y - radius, local.Z - radius, 1d);
			boundsAccumulator.AddSampleXyz(local.X - radius, local.Y + radius, local.Z + radius, 1d);
			boundsAccumulator.AddSampleXyz(local.X - radius, local.Y + radius, local.Z - radius, 1d);
			boundsAccumulator.AddSampleXyz(local.X - radius, local.Y - radius, local.Z + radius, 1d);
			boundsAccumulator.AddSampleXyz(local.X - radius, local.Y - radius, local.Z - radius, 1d);
			return;
		}
		boundsAccumulator.AddSample(local, 1d);
	}

	private PlantSample GetSample(int index)
	{
		int offset = index * 3;
		// Density is the channel weight scaled to 0..1, or 1 without a channel; the last value is
		// the slope, or 0 when there are no slopes.
		return new PlantSample(
			new Edge(gridCoords[offset], gridCoords[offset + 1], gridCoords[offset + 2]),
			GetLocalPosition(index),
			normals.GetVec3(index),
			channelIndex < 0 ? 1f : MaterialMath.FindChannelIndex(materials[index], channelIndex) / 255f,
			slopes == null ? 0f : slopes[index]);
	}
}

[Tag]
[Flag]
[Inline]
internal partial struct PendingSector : IOrderedValue<PendingSector>, IComparable<PendingSector>, IEquatable<PendingSector>
{
	public static readonly PendingSector Empty;

	/// <summary>
	/// SectorPlanter passes its seed as this value.
	/// </summary>
	public readonly int Sector;

	private readonly long key;

	private readonly int slot;

	internal readonly int Count;

	public Orientation Kind
	{
		get { return Orientation.None; }
	}

	public int Level
	{
		// Reads the level bits that SectorPlanter.GetKey stores in bits 61 to 63.
		get { return (int)(key >> 61 & 7L); }
	}

	public bool IsNull
	{
		// Depth returns 0, so this is true for every value.
		get { return Depth == 0 || Kind == Orientation.None; }
	}

	public int Depth
	{
		get { return 0; }
	}

	public int Priority
	{
		get { return -1; }
	}

	public void ApplyTo(SectorPlanter planter, MarchingTetrahedra tetrahedra)
	{
		tetrahedra.BuildFromCube(planter.sectorResults[slot].Bounds);
	}

	public PlantResult GetResult(SectorPlanter planter)
	{
		return planter.sectorResults[slot];
	}

	/// <summary>
	/// Orders by Sector, then slot; unlike Equals, Count and key are ignored.
	/// </summary>
	public int CompareTo(PendingSector other)
	{
		int result;
		if ((result = ArrayUtil.Compare(Sector, other.Sector)) != 0)
			return result;
		if ((result = ArrayUtil.Compare(slot, other.slot)) != 0)
			return result;
		return 0;
	}

	public bool Equals(PendingSector other)
	{
		return Sector == other.Sector && slot == other.slot && Count == other.Count && key == other.key;
	}

	public Point GetRange(Grid grid)
	{
		// The range is valid only while the slot still holds this key; a slot reused for another
		// key yields Point.Empty. For example, slot 3 with BlockSize 64 and Count 22 gives 192 to
		// 214.
		if (Count == 0 || grid == null || grid.GetKey(slot) != key)
			return Point.Empty;

		int start = slot * grid.BlockSize;
		return Point.FromRange(start, start + Count);
	}

	internal PendingSector(int sector, long key, int slot, int count)
	{
		Sector = sector;
		this.key = key;
		this.slot = slot;
		Count = count;
	}
}

[Flag]
[Inline]
internal struct PlantResult
{
	public readonly Bounds Bounds;

	/// <summary>
	/// Holds the height band used when the sector was planted.
	/// </summary>
	public readonly Range Range;

	public readonly int Count;

	public readonly PlantSettings Settings;

	public readonly Vector3 Position;

	internal PlantResult(PlantSettings settings, Bounds bounds, Range range, Vector3 position, int count)
	{
		Settings = settings;
		Bounds = bounds;
		Range = range;
		Position = position;
		Count = count;
	}
}

internal class PlantSettings
{
	private float scale;

	private Range heightRange;

	private Range slopeRange;

	private int seed;

	private int channelIndex;

	private float densityScale;

	private float strength;

	private Point valueRange;

	public virtual bool IsEnabled
	{
		// Planting needs a positive scale and a positive density; Configure inverts the slope
		// window when this is false.
		get { return scale > 0f && densityScale > 0f; }
	}

	public float Scale
	{
		get { return scale; }
	}

	public Range HeightRange
	{
		get { return heightRange; }
	}

	public Range SlopeRange
	{
		get { return slopeRange; }
	}

	public int Seed
	{
		get { return seed; }
	}

	public int ChannelIndex
	{
		get { return channelIndex; }
	}

	public float DensityScale
	{
		get { return densityScale; }
	}

	public float Strength
	{
		get { return strength; }
	}

	public Point ValueRange
	{
		get { return valueRange; }
	}

	public PlantSettings()
	{
		scale = 1f;
		heightRange = Range.NonNegative;
		slopeRange = Range.Unbounded;
		channelIndex = -1;
		densityScale = 1f;
		strength = 1f;
		valueRange = Point.Create(0, 255);
	}
}

[Tag]
[Flag]
internal partial struct PlantSample
{
	public readonly Edge Corners;

	public readonly float Height;

	public readonly Vector32 Normal;

	public readonly Vector32 Position;

	public readonly float Density;

	public float DistanceFrom(Vector32 other)
	{
		return GeometryUtil.Length(Position.X - other.X, Position.Y - other.Y, Position.Z - other.Z);
	}

	internal PlantSample(Edge corners, Vector32 position, Vector32 normal, float density, float height)
	{
		Corners = corners;
		Position = position;
		Normal = normal;
		Density = density;
		Height = height;
	}
}

internal sealed class PlantTransform
{
	private float weight;

	private Orientation kind;

	/// <summary>
	/// Records which fields hold valid values; Evaluate computes only those fields whose bit is
	/// clear.
	/// </summary>
	private Flags3 flags;

	private Vector3 position;

	private Vector32 normal;

	private Vector3 direction;

	private int group;

	private Edge indices;

	private Vector3 scale;

	public float Weight
	{
		set
		{
			// A non-finite weight is stored as 0 and left unset, so a later Evaluate can recompute
			// it.
			if (!MathUtil.IsFinite(weight = value))
			{
				weight = 0f;
				flags &= ~Flags3.Weight;
				return;
			}
			flags |= Flags3.Weight;
		}
	}

	public Orientation Kind
	{
		get { return kind; }
	}

	public Vector3 Position
	{
		get { return position; }
		set
		{
			position = value;
			if (value.IsUndefined)
			{
				position = Vector3.Undefined;
				flags &= ~Flags3.Position;
				return;
			}
			flags |= Flags3.Position;
		}
	}

	public Vector32 Normal
	{
		get { return normal; }
		set
		{
			// The normal is normalized on assignment; an undefined result clears the flag.
			normal = value.Normalize();
			if (normal.IsUndefined)
			{
				normal = Vector32.Undefined;
				flags &= ~Flags3.Normal;
				return;
			}
			flags |= Flags3.Normal;
		}
	}

	public Vector3 Direction
	{
		get { return direction; }
		set
		{
			direction = value;
			if (value.IsUndefined)
			{
				direction = Vector3.Undefined;
				flags &= ~Flags3.Direction;
				return;
			}
			flags |= Flags3.Direction;
		}
	}

	public int Group
	{
		get { return group; }
		set
		{
			// Any negative group is stored as -1 and treated as unset.
			if ((group = value) < 0)
			{
				group = -1;
				flags &= ~Flags3.Group;
				return;
			}
			flags |= Flags3.Group;
		}
	}

	public Edge Indices
	{
		get { return indices; }
		set
		{
			indices = value;
			flags |= Flags3.Indices;
		}
	}

	public Vector3 Scale
	{
		get { return scale; }
		set
		{
			scale = value;
			if (value.IsUndefined)
			{
				scale = Vector3.Undefined;
				flags &= ~Flags3.Scale;
				return;
			}
			flags |= Flags3.Scale;
		}
	}

	public PlantTransform()
	{
		group = -1;
		position = Vector3.Undefined;
		normal = Vector32.Undefined;
		direction = Vector3.Undefined;
		indices = Edge.Empty;
		scale = Vector3.Undefined;
	}

	public void Reset()
	{
		weight = 0f;
		group = -1;
		kind = Orientation.None;
		flags = 0;
		position = Vector3.Undefined;
		normal = Vector32.Undefined;
		direction = Vector3.Undefined;
		indices = Edge.Empty;
		scale = Vector3.Undefined;
	}

	public void Evaluate(IntVec3 coordinates, FloatScalar weights, DoubleVec3 positions, FloatVec3 normals, Flags3 requested = Flags3.Position | Flags3.Direction | Flags3.Normal | Flags3.Indices | Flags3.Scale | Flags3.Weight | Flags3.Group)
	{
		// Fields already set are never recomputed; with nothing left to compute the call returns
		// at once.
		requested &= ~flags;
		if (requested == 0)
			return;

		if ((requested & Flags3.Position) != 0 && coordinates != null)
		{
			Edge a = coordinates.GetVec3(indices.A);
			Edge b = coordinates.GetVec3(indices.B);
			Edge c = coordinates.GetVec3(indices.C);
			// The three corners share one coordinate, which identifies the face they lie on; that
			// coordinate is kept and the other two are interpolated.
			if (a.A == b.A && a.A == c.A)
			{
				Position = new Vector3(a.A, scale.Interpolate(a.B, b.B, c.B), scale.Interpolate(a.C, b.C, c.C));
				kind = a.A != 0 ? Orientation.PositiveX : Orientation.NegativeX;
			}
			else if (a.B == b.B && a.B == c.B)
			{
				Position = new Vector3(scale.Interpolate(a.A, b.A, c.A), a.B, scale.Interpolate(a.C, b.C, c.C));
				kind = a.B == 0 ? Orientation.NegativeY : Orientation.PositiveY;
			}
			else
			{
				Position = new Vector3(scale.Interpolate(a.A, b.A, c.A), scale.Interpolate(a.B, b.B, c.B), a.C);
				kind = a.C == 0 ? Orientation.NegativeZ : Orientation.PositiveZ;
			}
		}

		if ((requested & Flags3.Weight) != 0 && weights != null)
		{
			Weight = (float)scale.Interpolate(weights.Data[indices.A], weights.Data[indices.B], weights.Data[indices.C]);
		}

		if ((requested & Flags3.Direction) != 0 && positions != null)
		{
			Direction = Interpolate(positions);
		}

		if ((requested & Flags3.Normal) != 0)
		{
			if (normals == null)
			{
				// Without normals, the normal is the cross product of B - A and C - A, normalized
				// by the setter.
				if (positions != null)
				{
					Vector3 first = positions.GetVector(indices.A);
					Vector3 second = positions.GetVector(indices.B);
					second = second.Subtract(first);
					Normal = Converter.ToFloat(second.Cross(positions.GetVector(indices.C).Subtract(first)));
				}
			}
			else
			{
				Normal = Interpolate(normals);
			}
		}
	}

	private Vector3 Interpolate(DoubleVec3 values)
	{
		int a = indices.A * 3;
		int b = indices.B * 3;
		int c = indices.C * 3;
		return new Vector3(
			scale.Interpolate(values.Data[a], values.Data[b], values.Data[c]),
			scale.Interpolate(values.Data[a + 1], values.Data[b + 1], values.Data[c + 1]),
			scale.Interpolate(values.Data[a + 2], values.Data[b + 2], values.Data[c + 2]));
	}

	private Vector32 Interpolate(FloatVec3 values)
	{
		int a = indices.A * 3;
		int b = indices.B * 3;
		int c = indices.C * 3;
		return new Vector32(
			(float)scale.Interpolate(values.Data[a], values.Data[b], values.Data[c]),
			(float)scale.Interpolate(values.Data[a + 1], values.Data[b + 1], values.Data[c + 1]),
			(float)scale.Interpolate(values.Data[a + 2], values.Data[b + 2], values.Data[c + 2]));
	}
}

internal sealed partial class ScatterFilter : TileSearchBase, IFilter, IPathHolder, IFloatScalar, IHasPrimary, IHasTertiary
{
	private float[] extents;

	private ViewFrame viewFrame;

	private bool useThreshold;

	private bool useRadius;

	private bool invert;

	private float threshold;

	private float radius;

	/// <summary>
	/// Compared directly with the squared screen size, so no square root is needed per cell.
	/// </summary>
	private float radiusSquared;

	private DoubleVec3 positions;

	private float[] radii;

	private Range range;

	private VertexAttribute keys;

	private float[] values;

	private CameraSettings curve;

	public ViewFrame Primary
	{
		get { return viewFrame; }
		set
		{
			viewFrame = value;
			UpdateFlags();
		}
	}

	public float Threshold
	{
		get { return threshold; }
		set
		{
			threshold = value;
			UpdateFlags();
		}
	}

	public float Radius
	{
		get { return radius; }
		set
		{
			radius = value;
			radiusSquared = radius * radius;
			UpdateFlags();
		}
	}

	public VertexAttribute Keys
	{
		set { keys = value; }
	}

	public CameraSettings Curve
	{
		get { return curve; }
		set
		{
			curve = value;
			UpdateFlags();
		}
	}

	public ScatterFilter()
	{
		range = Range.Unbounded;
		// Set through the property, so radiusSquared and the flags are updated.
		Radius = 256f;
		Keys = VertexAttribute.SlopeRange;
	}

	public override void Attach(IDataSource source)
	{
		base.Attach(source);
		positions = (DoubleVec3)materialSource.FindAttribute(VertexAttribute.Position);
		radii = materialSource.TryGetFloats(VertexAttribute.Radius);
		extents = materialSource.TryGetFloats(VertexAttribute.Extent);
		values = materialSource.GetFloats(keys);
		UpdateFlags();
	}

	public override void Detach()
	{
		positions = null;
		radii = null;
		extents = null;
		values = null;
		UpdateFlags();
		base.Detach();
	}

	public override void Move(int from, int to)
	{
	}

	public override void Select(int index)
	{
		// Cells whose radius is below the threshold are dropped without marking any edges.
		if (useThreshold && radii[index] < threshold)
			return;

		if (useRadius)
		{
			Vector3 position = positions.GetVector(index);
			double distance = viewFrame.Distance(position);
			// Cells whose projected extent is below the radius are culled, with their whole
			// subtree.
			if (curve.ScreenSize(extents[index << 1], distance * distance, false) < radiusSquared)
				return;
		}

		// values holds a lower and upper bound per vertex. A cell outside range, or inside it when
		// invert is set, marks all four edges (mask 15) and is not descended.
		float lower = values[index << 1];
		if ((values[index << 1 | 1] < range.Min || lower > range.Max) ^ invert)
		{
			chunkData.MarkEdges(index, 15);
			return;
		}

		VisitCell(index);
	}

	private void UpdateFlags()
	{
		// The radius test runs only when extents, view frame and curve are all present.
		useThreshold = threshold > 0f && radii != null;
		useRadius = radius > 0f && extents != null && viewFrame != null && curve != null;
	}
}

internal sealed partial class CanopyFilter : TileSearchBase, IResettable, IScatterTarget, IProgressReporter, IPathHolder, IFilter
{
	private float minWeight;

	private DoubleVec3 positions;

	private float[] radii;

	private IScalar occluder;

	public bool HasClassifier
	{
		get { return occluder != null; }
	}

	public float MinWeight
	{
		get { return minWeight; }
		set { minWeight = value; }
	}

	public override void Attach(IDataSource source)
	{
		base.Attach(source);
		positions = (DoubleVec3)source.Cache.GetAttribute(VertexAttribute.Position);
		radii = source.Cache.GetFloats(VertexAttribute.Radius);
	}

	public override void Detach()
	{
		base.Detach();
		positions = null;
		radii = null;
	}

	public void Rewind()
	{
		// Without an occluder there is nothing to recompute.
		if (!HasClassifier)
			return;

		Apply(Orientation.All);
	}

	public override void Move(int from, int to)
	{
	}

	public override void Select(int index)
	{
		Visit(index);
	}

	private void Visit(int index)
	{
		float radius = radii[index];
		// A positive minWeight drops cells whose radius is below it.
		if (minWeight > 0f && radius < minWeight)
			return;

		int result = CacheExtensions.QueryOcclusion(occluder, positions.GetVector(index), radius);
		// Results of -2 and -1 mark all four edges and stop; a result of 1 returns without marking
		// anything.
		if (result == -2 || result == -1)
		{
			chunkData.MarkEdges(index, 15);
			return;
		}

		if (result == 1)
			return;

		int mask = 0;
		for (int edge = 0; edge < 4; edge++)
		{
			// Child -1 is skipped. Child -2 has its edge bounds tested, and a negative occlusion
			// result sets that edge's bit; any other child is visited recursively.
			int child = chunkData.GetEdgeChild(index, edge);
			if (child != -1)
			{
				if (child == -2)
				{
					Bounds3 bounds = ComputeBounds(index, edge);
					if (CacheExtensions.QueryOcclusion(occluder, bounds.Center, bounds.Radius) < 0)
					{
						mask |= 1 << edge;
					}
				}
				else
				{
					Visit(child);
				}
			}
		}

		// Only the edges collected above are marked for this cell.
		chunkData.MarkEdges(index, mask);
	}
}
