/*
 * Tracks which parts of a linear range from 0 to TotalLength are used or free in a sorted table of
 * slots. Each slot stores the end offset of one run: a positive end marks a used block and a
 * negated end marks a free run. A slot starts at the absolute end of the slot before it, or at 0
 * for slot 0. Allocate walks the table first-fit and splits a free run into a gap, the block and a
 * tail, while Free merges the released block with free neighbours. FindSlot maps an offset to its
 * slot, and subclasses adjust alignment through RoundSize and keep side data in step through the
 * slot-writing hooks.
 */
using System.Runtime.CompilerServices;

/// <summary>Keeps a sorted list of used and free ranges in a linear address space.</summary>
internal abstract class FreeRangeAllocator<T0, T1, T2> : IMapper<T0, T1, T2>, IAllocator
	where T0 : struct
	where T1 : struct
	where T2 : struct
{
	#region Integers
	/// <summary>
	/// Number of live slots in runLengths; entries at or past it are not part of the table.
	/// </summary>
	protected int usedCount;

	#region [ Pointers ]
	protected int[] runLengths;

	protected readonly int maxSlots;
	private readonly int totalLength;
	private readonly int blockMask;

	/// <summary>
	/// Sum of free run lengths, lowered by Allocate and raised by Free, so Allocate can reject
	/// sizes that cannot fit anywhere.
	/// </summary>
	private int freeLength;
	#endregion
	#endregion

	#region Abstract
	public abstract int EncodeRegion(T0 region);

	public abstract T2 GetRect(int offset);

	public abstract int PackCoord(T1 coord);

	public abstract T1 UnpackCoord(int code);
	#endregion

	public int TotalLength => totalLength;

	public int BlockCount => maxSlots;

	/// <summary>Gets the size of the used block that contains the offset, or 0.</summary>
	public int GetBlockSize(int offset)
	{
		int slot;
		if ((slot = FindSlot(offset)) < 0) return 0;

		int result;
		if ((result = runLengths[slot]) <= 0) return 0;

		// The slot starts at the previous slot's end, so subtracting that end turns the stored end
		// into a length; e.g. slots [8, 20] give 12 for an offset in 8..19.
		if (slot > 0) result -= MathUtil.Abs(runLengths[slot - 1]);
		return result;
	}

	/// <summary>Gets the start of the used block that contains the offset, or -1.</summary>
	public int GetBlockOffset(int offset)
	{
		int slot;
		if ((slot = FindSlot(offset)) < 0) return -1;

		if (runLengths[slot] <= 0) return -1;

		return slot > 0 ? MathUtil.Abs(runLengths[slot - 1]) : 0;
	}

	/// <summary>
	/// The argument is located with FindSlot, so any offset inside a used block frees the whole
	/// block.
	/// </summary>
	public bool Free(int size)
	{
		int i;
		if ((i = FindSlot(size)) < 0) return false;

		int bk;
		if ((bk = runLengths[i]) <= 0) return false;

		if (i > 0) bk -= MathUtil.Abs(runLengths[i - 1]);

		freeLength += bk;

		bool blockFreeLeftSide = i > 0 && runLengths[i - 1] < 0;
		bool blockFreeRightSide = i < usedCount - 1 && runLengths[i + 1] < 0;

		if (!blockFreeLeftSide && !blockFreeRightSide)
		{
			SetSlot(i, -runLengths[i]);
		}
		else
		{
			if (blockFreeLeftSide && blockFreeRightSide)
			{
				// Both neighbours free: moving slots from i+1 down to i-1 drops the left run and
				// the block, and the right run's end now covers all three, so two slots leave the
				// table.
				ShiftSlots(i + 1, i - 1);
				SetSlot(--usedCount, 0);
			}
			else
			{
				// Left only: the left run is extended to the block's end. In both one-sided cases
				// the block's slot is then dropped, so a free right run now starts where the block
				// started.
				if (blockFreeLeftSide)
					SetSlot(i - 1, -runLengths[i]);

				ShiftSlots(i + 1, i);
			}

			SetSlot(--usedCount, 0);
		}

		return true;
	}

	/// <summary>Marks the whole range as free.</summary>
	public virtual void Reset()
	{
		ArrayUtil.Fill(runLengths, 0, -1);
		// Slot 0 becomes one free run ending at totalLength.
		runLengths[0] = -(freeLength = totalLength); usedCount = 1;
	}

	[Hook]
	protected virtual int RoundSize(int size) => size;

	/// <summary>Searches for the first free range that can hold the specified size.</summary>
	public int Allocate(int size)
	{
		if (size < 1 || size > freeLength)
			return -1;

		int minBlockSize = MathUtil.Max(0, blockMask + 1 - size);
		int start = 0, aligned = -1;
		for (int i = 0; i < usedCount; i++)
		{
			int c = runLengths[i];
			int end = c;
			// Only free slots pass, because a used slot's end is above its start while a negated
			// end is below it.
			if (c < start && -end > aligned)
			{
				if (aligned < start)
				{
					// The run's start is rounded up through RoundSize, and that candidate is kept
					// while later runs still end beyond it.
					aligned = RoundSize(start);
				}

				int remaining;
				if (size <= (remaining = (end = -end) - aligned) && (aligned & blockMask) <= minBlockSize)
				{
					freeLength -= size;
					if (aligned > start)
					{
						// A gap before the aligned start stays a free run of its own.
						InsertSlots(i, 1);
						SetSlot(i, -aligned);
						i++;
					}

					// Any tail after the block stays free under the copy of the old negated end
					// that InsertSlots leaves in the next slot.
					if (size < remaining)
					{
						InsertSlots(i, 1);
					}

					SetAllocatedSlot(i, aligned, size);
					return aligned;
				}
			}

			// When the free-run branch ran, end was negated above, so start becomes the positive
			// offset where the next slot begins.
			start = end;
		}

		return -1;
	}

	protected virtual void SetSlot(int index, int value) => runLengths[index] = value;

	protected virtual void SetAllocatedSlot(int index, int offset, int size) => runLengths[index] = offset + size;

	protected virtual void InsertSlots(int index, int count)
	{
		// The slots from index on are copied up, leaving their old values at index..index+count-1
		// for the caller to overwrite.
		if (usedCount == runLengths.Length)
			runLengths = ArrayUtil2<int>.Grow(runLengths, usedCount, usedCount + count);

		usedCount += count;

		for (int i = usedCount - 1; i >= index + count; i--)
			runLengths[i] = runLengths[i - count];
	}

	/// <summary>
	/// Copies slots down without changing usedCount; callers decrement it and clear the stale tail.
	/// </summary>
	protected virtual void ShiftSlots(int from, int to)
	{
		while (from < usedCount)
		{
			runLengths[to] = runLengths[from];
			from++;
			to++;
		}
	}

	#region Helpers

	#region -MAPPING_CALLS-

	[HotPath]
	protected int FindSlot(int offset)
	{
		if (offset < 0 || offset >= totalLength) return -1;

		return BinarySearch(offset);
	}

	/// <summary>Finds the slot whose range contains the offset.</summary>
	[HotPath]
	private int BinarySearch(int offset)
	{
		int low = 0, high = usedCount - 1;
		while (low <= high)
		{
			// Shift binds after addition, so this is (low + high) / 2.
			int mid = low + high >> 1;
			int tmp = ArrayUtil.IntCompare(offset, MathUtil.Abs(runLengths[mid]));

			if (tmp < 0) high = mid - 1;
			else if (tmp > 0) low = mid + 1;
			else
			{
				// An offset equal to a slot's end starts the next slot; the loop also skips later
				// slots with the same end.
				do mid++;
				while (mid < usedCount && MathUtil.Abs(runLengths[mid]) == offset);
				return mid;
			}
		}

		// With no exact match, low is the first slot whose end exceeds offset, which is the slot
		// containing it.
		return low;
	}
	#endregion
	#endregion
}
