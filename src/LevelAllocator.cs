/// <summary>Allocates rectangular regions of fixed block shapes in a Morton-ordered range.</summary>
internal sealed class LevelAllocator : FreeRangeAllocator<Size2, Size2, Rect>
{

	#region Static Buddy helpers

	#region [ Sizes / Buddys ]
#pragma warning disable 414
	[Allocated] internal static int[] MaskTableA;

	/// <summary>
	/// Per level, counts of scaled cells that GetLevelRect adds to a block's start to reach its
	/// first and last corner in Morton order.
	/// </summary>
	private static readonly int[] FirstCornerOffsets = new int[] { 0, 0, 0, 0, 1, 1, 3 };

	private static readonly int[] LastCornerOffsets = new int[] { 0, 1, 2, 3, 4, 8, 10 };

	/// <summary>
	/// Block shape of each of the seven levels in cells; a block covers width times height cells,
	/// each side scaled by 1 &lt;&lt; shift.
	/// </summary>
	private static readonly int[] LevelWidths = new int[] { 1, 1, 1, 1, 2, 2, 3 };

	private static readonly int[] LevelHeights = new int[] { 1, 2, 3, 4, 3, 5, 4 };

	[Allocated] internal static int[] MaskTableB;

	[Allocated] internal static int[] MaskTableC;

	[Allocated] internal static int[] MaskTableD;

	[Allocated] internal static int[] MaskTableE;

	[Allocated] internal static int[] MaskTableF;
#pragma warning restore 414
	#endregion

	/// <summary>
	/// Takes the larger of ceil(y / height) and ceil(x / width) and passes it through
	/// MathUtil.Pow10; FindBestLevel calls it with x as minor and y as major and uses the result as
	/// the level's shift.
	/// </summary>
	[HotPath]
	internal static int CeilBlockCount(int width, int height, int x, int y) => (int)MathUtil.Pow10(MathUtil.Max((y + height - 1) / height, (x + width - 1) / width));

	/// <summary>
	/// Area after scaling both sides by 1 &lt;&lt; shift; e.g. 2 × 3 with shift 1 is 4 × 6 = 24.
	/// </summary>
	[HotPath]
	private static int ScaledArea(int width, int height, int shift) => (width << shift) * (height << shift);

	/// <summary>Computes the rectangle covered by a block at the given offset.</summary>
	[HotPath]
	private static Rect GetLevelRect(int offset, int level, int shift)
	{
		// A cell at this shift spans 4^shift Morton codes, so corner offsets are scaled by 2 ·
		// shift bits.
		int y = shift << 1;

		Size2 first;
		Size2 last;

		Size2 firstCorner = MortonCodec.Decode((long)(offset + (FirstCornerOffsets[level] << y)));
		// Shifting right then left rounds the decoded corner down to a multiple of 1 << shift.
		first = firstCorner.ShiftRight(shift);
		first = first.ShiftLeft(shift);

		Size2 lastCorner = MortonCodec.Decode((long)(offset + (LastCornerOffsets[level] << y)));
		last = lastCorner.ShiftRight(shift);
		last = last.ShiftLeft(shift);

		int width, height;
		y = 1 << shift;
		// Width and height span both corners' cells inclusive, so if both corners decode to the
		// same cell each side equals 1 << shift.
		width = MathUtil.Abs(first.X - last.X) + y;
		height = MathUtil.Abs(first.Y - last.Y) + y;

		return Rect.FromSize(MathUtil.Min(first.X, last.X), MathUtil.Min(first.Y, last.Y), width, height);
	}

	[HotPath]
	private static int ClampDelta(int minDelta, int value, int candidate) => candidate - value is int delta && delta >= 0 && delta <= minDelta ? delta : minDelta;

	/// <summary>
	/// Each group of MaskTableA entries is compared against a wider low-bit mask of size, ending
	/// with the whole value. best carries across groups, so an exact match in any group returns
	/// size unchanged and otherwise the smallest gap found anywhere is added.
	/// </summary>
	[HotPath]
	internal static int RoundToFitA(int size)
	{
		// Starting at int.MaxValue lets the first entry at or above the masked bits set best.
		int best = int.MaxValue;
		int masked = size & 0xF;

		for (int y = 0; y < 3; y++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[y])) is 0) return size;
		masked = size & 0x3F;
		for (int z = 3; z < 7; z++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[z])) is 0) return size;
		masked = size & 0xFF;
		for (int d = 7; d < 9; d++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[d])) is 0) return size;
		masked = size & 0x3FF;
		for (int e = 9; e < 13; e++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[e])) is 0) return size;
		masked = size & 0xFFF;
		for (int f = 13; f < 15; f++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[f])) is 0) return size;
		masked = size & 0x3FFF;
		for (int g = 15; g < 19; g++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[g])) is 0) return size;
		masked = size & 0xFFFF;
		for (int h = 19; h < 21; h++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[h])) is 0) return size;
		masked = size & 0x3FFFF;
		for (int i = 21; i < 25; i++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[i])) is 0) return size;
		masked = size & 0xFFFFF;
		for (int j = 25; j < 27; j++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[j])) is 0) return size;
		masked = size & 0x3FFFFF;
		for (int k = 27; k < 31; k++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[k])) is 0) return size;
		masked = size & 0xFFFFFF;
		for (int l = 31; l < 33; l++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[l])) is 0) return size;
		masked = size & 0x3FFFFFF;
		for (int m = 33; m < 37; m++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[m])) is 0) return size;
		masked = size;
		for (int v = 37; v < 40; v++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableA[v])) is 0) return size;

		// The gap is measured on masked bits but added to the full size; e.g. masked bits 5 and a
		// nearest entry 2 above give size + 2.
		return size + best;
	}

	/// <summary>
	/// Same search as RoundToFitA over MaskTableB, with masks of 6, 12, 16, 20 and 24 bits before
	/// the full value.
	/// </summary>
	[HotPath]
	internal static int RoundToFitB(int size)
	{
		int best = int.MaxValue;
		int masked = size & 0x3F;

		for (int y = 0; y < 2; y++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableB[y])) is 0) return size;
		masked = size & 0xFFF;
		for (int z = 2; z < 6; z++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableB[z])) is 0) return size;
		masked = size & 0xFFFF;
		for (int d = 6; d < 10; d++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableB[d])) is 0) return size;
		masked = size & 0xFFFFF;
		for (int e = 10; e < 14; e++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableB[e])) is 0) return size;
		masked = size & 0xFFFFFF;
		for (int f = 14; f < 18; f++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableB[f])) is 0) return size;
		masked = size;
		for (int g = 18; g < 22; g++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableB[g])) is 0) return size;

		return size + best;
	}

	/// <summary>
	/// Same search over MaskTableD in thirteen mask groups, from the low 4 bits up to the full
	/// value.
	/// </summary>
	[HotPath]
	internal static int RoundToFitC(int size)
	{
		int best = int.MaxValue;
		int masked = size & 0xF;

		for (int y = 0; y < 5; y++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[y])) is 0) return size;
		masked = size & 0x3F;
		for (int z = 5; z < 7; z++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[z])) is 0) return size;
		masked = size & 0xFF;
		for (int d = 7; d < 11; d++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[d])) is 0) return size;
		masked = size & 0x3FF;
		for (int e = 11; e < 13; e++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[e])) is 0) return size;
		masked = size & 0xFFF;
		for (int f = 13; f < 17; f++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[f])) is 0) return size;
		masked = size & 0x3FFF;
		for (int g = 17; g < 19; g++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[g])) is 0) return size;
		masked = size & 0xFFFF;
		for (int h = 19; h < 23; h++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[h])) is 0) return size;
		masked = size & 0x3FFFF;
		for (int i = 23; i < 25; i++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[i])) is 0) return size;
		masked = size & 0xFFFFF;
		for (int j = 25; j < 29; j++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[j])) is 0) return size;
		masked = size & 0x3FFFFF;
		for (int k = 29; k < 31; k++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[k])) is 0) return size;
		masked = size & 0xFFFFFF;
		for (int l = 31; l < 35; l++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[l])) is 0) return size;
		masked = size & 0x3FFFFFF;
		for (int m = 35; m < 37; m++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[m])) is 0) return size;
		masked = size;
		for (int v = 37; v < 42; v++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableD[v])) is 0) return size;

		return size + best;
	}

	/// <summary>
	/// Same search over MaskTableE, from the low 8 bits up to the full value, with two or three
	/// entries per mask.
	/// </summary>
	[HotPath]
	internal static int RoundToFitD(int size)
	{
		int best = int.MaxValue;
		int masked = size & 0xFF;

		for (int y = 0; y < 3; y++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableE[y])) is 0) return size;
		masked = size & 0xFFF;
		for (int z = 3; z < 5; z++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableE[z])) is 0) return size;
		masked = size & 0xFFFF;
		for (int d = 5; d < 7; d++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableE[d])) is 0) return size;
		masked = size & 0xFFFFF;
		for (int e = 7; e < 9; e++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableE[e])) is 0) return size;
		masked = size & 0xFFFFFF;
		for (int f = 9; f < 11; f++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableE[f])) is 0) return size;
		masked = size;
		for (int g = 11; g < 13; g++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableE[g])) is 0) return size;

		return size + best;
	}

	/// <summary>
	/// A single group: only the low 5 bits of size are compared against the first three MaskTableF
	/// entries.
	/// </summary>
	[HotPath]
	internal static int RoundToFitE(int size)
	{
		int best = int.MaxValue;
		int masked = size & 0x1F;

		for (int y = 0; y < 3; y++)
			if ((best = ClampDelta(minDelta: best, masked, MaskTableF[y])) is 0) return size;

		return size + best;
	}

	/// <summary>Picks the allowed block shape that covers the extent with the least waste.</summary>
	[HotPath]
	internal static Size2 FindBestLevel(int levelMask, int major, int minor)
	{
		// Level -1 comes back when levelMask has no bit set for levels 0 to 6.
		Size2 best = new Size2(-1, 0);
		int bestDelta = int.MaxValue;
		// Area of the requested extent; each level's delta is its scaled block area minus this.
		int area = ScaledArea(major, minor, 0);

		for (int level = 0; level < 7; level++)
		{
			int width = LevelWidths[level];
			int height = LevelHeights[level];

			if ((levelMask & 1 << level) is 0) continue;

			int shift;
			int delta = ScaledArea(width, height, shift = CeilBlockCount(width, height, minor, major)) - area;
			// The strict comparison keeps the lower level on a tie.
			if (delta < bestDelta) { bestDelta = delta; best = new Size2(level, shift); }
		}

		return best;
	}
	#endregion

	/// <summary>
	/// Index-aligned with runLengths: the rectangle of each used slot, and Rect.Empty for free
	/// slots.
	/// </summary>
	private Rect[] slotRects;
	/// <summary>
	/// X is the level index and Y the shift chosen by EncodeRegion; RoundSize and SetAllocatedSlot
	/// read it during Allocate.
	/// </summary>
	private Size2 currentLevel;

	public override int EncodeRegion(Size2 region)
	{
		// Each side must lie in 0..maxSlots.
		if (region.X < 0 || region.X > maxSlots || region.Y < 0 || region.Y > maxSlots) return -1;

		int major;
		int minor;
		// Shapes are compared with the longer side as major.
		if (region.X >= region.Y)
		{
			major = region.X;
			minor = region.Y;
		}
		else
		{
			major = region.Y;
			minor = region.X;
		}

		// One bit per level 0 to 6, all allowed at first.
		int levels = 127;

		do
		{
			int bitset = levels;
			int bitmask = 1;

			Size2 level;
			// currentLevel must be set before Allocate, because the RoundSize and SetAllocatedSlot
			// overrides read it.
			currentLevel = level = FindBestLevel(levels, major, minor);
			// Clearing the chosen level's bit makes the next pass try the next best shape when
			// this allocation fails.
			levels = bitset ^ (bitmask << level.X);
			// Block length in range units is the shape's cell count times 4^shift; e.g. level 4 (2
			// × 3) at shift 1 gives 6 << 2 = 24.
			int blockSize = LevelWidths[currentLevel.X] * LevelHeights[currentLevel.X] << (currentLevel.Y << 1);
			int offset;
			if ((offset = Allocate(blockSize)) >= 0) return offset;
		}
		while (levels != 0);

		// Reached once every allowed level has failed to allocate.
		return -1;
	}

	[HotPath]
	public override Rect GetRect(int offset)
	{
		int slot;
		// Out-of-range offsets and free slots give Rect.Empty.
		if ((slot = FindSlot(offset)) < 0) return Rect.Empty;
		else return runLengths[slot] > 0 ? slotRects[slot] : Rect.Empty;
	}

	public override void Reset()
	{
		base.Reset();

		// Clears every entry, including those past usedCount.
		for (int i = 0; i < slotRects.Length; i++)
			slotRects[i] = Rect.Empty;
	}

	public override int PackCoord(Size2 coord) => (int)MortonCodec.Encode(coord);

	public override Size2 UnpackCoord(int code) => MortonCodec.Decode(code);

	/// <summary>
	/// Allocate passes a free run's start here, so the result is the aligned start tried for the
	/// block.
	/// </summary>
	[HotPath]
	protected override int RoundSize(int size)
	{
		// Converts to units of 4^shift codes, rounding up; e.g. shift 1 and size 9 give (9 + 3) >>
		// 2 = 3.
		int d = currentLevel.Y << 1;
		size = size + (1 << d) - 1 >> d;

		// Levels 0 and 1 keep the unit count; levels 2 to 6 round it up through their table
		// search.
		switch (currentLevel.X)
		{
			case 2: size = RoundToFitA(size); break;
			case 3: size = RoundToFitB(size); break;
			case 4: size = RoundToFitC(size); break;
			case 5: size = RoundToFitD(size); break;
			case 6: size = RoundToFitE(size); break;
		}

		// Converts back to range units, so at shift 1 an input of 9 at level 0 gives 12, a
		// multiple of 4.
		return size << d;
	}

	protected override void SetSlot(int index, int value)
	{
		runLengths[index] = value;
		// Slots written here are free runs, gaps or cleared tail entries, so their rectangle is
		// reset.
		slotRects[index] = Rect.Empty;
	}

	protected override void SetAllocatedSlot(int index, int offset, int size)
	{
		runLengths[index] = offset + size;
		// The rectangle comes from currentLevel, so it describes the shape EncodeRegion picked.
		slotRects[index] = GetLevelRect(offset, currentLevel.X, currentLevel.Y);
	}

	protected override void InsertSlots(int index, int count)
	{
		// Both arrays grow together to stay index-aligned, and new rectangle entries start as
		// Rect.Empty.
		if (usedCount == runLengths.Length)
		{
			runLengths = ArrayUtil2<int>.Grow(runLengths, usedCount, usedCount + count);
			slotRects = ArrayUtil2<Rect>.Grow(slotRects, usedCount, usedCount + count);
			for (int i = usedCount; i < slotRects.Length; i++)
				slotRects[i] = Rect.Empty;
		}

		usedCount += count;

		for (int i = usedCount - 1; i >= index + count; i--)
		{
			runLengths[i] = runLengths[i - count];
			slotRects[i] = slotRects[i - count];
		}
	}

	/// <summary>
	/// Mirrors the base shift for slotRects so each rectangle stays with its end offset.
	/// </summary>
	protected override void ShiftSlots(int from, int to)
	{
		while (from < usedCount)
		{
			runLengths[to] = runLengths[from];
			slotRects[to] = slotRects[from];
			from++;
			to++;
		}
	}
}
