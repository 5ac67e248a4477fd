/*
 * Sends element writes to a native resource by one of two routes, chosen per call. When usage is
 * not Static and MapNative returns an address, bytes go straight into mapped memory and are
 * released through UnmapNative. Otherwise they collect in a CPU staging buffer and reach the
 * resource through WriteNative. A write session runs BeginWrite, then Clear for each region to
 * fill, then Flush, while WriteRange and WriteIndices write one block in a single call. BeginWrite
 * disposes whichever of the two buffers its chosen route does not use.
 */
using System;
using System.Runtime.InteropServices;

internal abstract partial class BufferBase : ResourceBase, IGridBuffer, IAllocator, INativeHandleOwner
{
	private ValueKind usage;

	[Borrowed]
	[Skip]
	private ByteBuffer mapped;

	/// <summary>
	/// Byte range touched through Clear since the last mapped BeginWrite; if it is empty, Flush
	/// unmaps the whole buffer.
	/// </summary>
	private Point dirtyRange;

	private readonly int elementCount;

	private readonly int elementStride;

	/// <summary>
	/// Element count from the last BeginWrite, used as the default limit for Clear.
	/// </summary>
	private int writeCount;

	private readonly int elementBytes;

	[Borrowed]
	private ByteBuffer staging;

	/// <summary>
	/// Byte offset in the resource where the pending staging bytes belong; stagingLength says how
	/// many bytes are pending.
	/// </summary>
	private int stagingOffset;

	private int stagingLength;

	public abstract IntPtr NativeHandle { get; }

	public sealed override ValueKind Usage
	{
		get
		{
			return usage;
		}
	}

	public int ElementCount
	{
		get
		{
			return elementCount;
		}
	}

	public int ElementStride
	{
		get
		{
			return elementStride;
		}
	}

	public sealed override long ByteSize
	{
		get
		{
			return elementCount * elementBytes;
		}
	}

	public ByteBuffer BeginWrite(Anchor anchor, int count = -1)
	{
		if (count < 0)
		{
			count = elementCount;
		}
		writeCount = count;

		IntPtr address;
		// Short-circuit evaluation means MapNative is only tried for non-Static usage, and a zero
		// address falls back to staging.
		if (Usage == ValueKind.Static || (address = MapNative(anchor)) == IntPtr.Zero)
		{
			if (mapped != null)
			{
				mapped.Dispose();
				mapped = null;
			}

			// Staging holds at least the next power of two above the square root of the element
			// count: 100 elements and count 8 give max(8, 16) = 16 elements.
			int size = elementBytes * MathUtil.Max(count, (int)MathUtil.NextPowerOfTwo((int)MathUtil.Sqrt((float)elementCount)));
			if (staging == null || staging.Capacity < size)
			{
				if (staging != null)
				{
					staging.Dispose();
					staging = null;
				}
				staging = ByteBuffer.Allocate(size);
			}
			stagingOffset = stagingLength = 0;
			return staging.SetWindow(0, 0);
		}

		if (staging != null)
		{
			staging.Dispose();
			staging = null;
		}
		dirtyRange = Point.Empty;
		if (mapped == null)
		{
			// The wrapper spans the whole buffer and is created only once; later sessions just
			// repoint its address.
			mapped = ByteBuffer.AllocateNative(elementCount * elementBytes, IntPtr.Zero);
		}
		mapped.Address = address;
		return mapped.SetWindow(0, 0);
	}

	public void Clear(int first = 0, int count = -1)
	{
		if (count < 0)
		{
			// Defaults to the rest of the buffer, capped by the count given to BeginWrite.
			count = MathUtil.Min(elementCount - first, writeCount);
		}

		int offset = first * elementBytes;
		int length = count * elementBytes;
		if (mapped != null)
		{
			dirtyRange = dirtyRange.Union(Point.FromRange(offset, offset + length));
			mapped.SetWindow(offset, length);
			return;
		}

		// A region that starts where the pending data ends is appended: with 0..64 pending, a
		// 32-byte region at 64 gets the window at 64 and leaves 96 pending, if capacity allows.
		if (stagingOffset + stagingLength == offset && stagingLength + length <= staging.Capacity)
		{
			staging.SetWindow(stagingLength, length);
			stagingLength += length;
			return;
		}

		// A gap or an overflow sends the pending bytes first, then restarts staging at its
		// beginning.
		FlushPending();
		stagingOffset = offset;
		stagingLength = length;
		staging.SetWindow(0, length);
	}

	public void Flush()
	{
		if (mapped == null)
		{
			FlushPending();
			return;
		}
		// A zero address means the buffer is already unmapped, so a second Flush does nothing.
		if (mapped.Address == IntPtr.Zero)
		{
			return;
		}
		UnmapNative(mapped.Address, dirtyRange.IsEmpty ? Point.Full : dirtyRange);
		mapped.Address = IntPtr.Zero;
	}

	public void WriteRange(int first, ByteBuffer data, int offset, int count, Anchor anchor = default(Anchor))
	{
		if (first + count > elementCount)
		{
			count = elementCount - first;
		}
		if (count <= 0)
		{
			return;
		}

		first *= elementBytes;
		count *= elementBytes;

		IntPtr address;
		if (Usage == ValueKind.Static || (address = MapNative(anchor)) == IntPtr.Zero)
		{
			// Writes straight from the caller's data without staging; the source offset is counted
			// in elements.
			WriteNative(PlatformInfo.OffsetPointer(data.Address, offset, elementBytes), first, count);
			return;
		}

		if (mapped == null)
		{
			mapped = ByteBuffer.AllocateNative(elementCount * elementBytes, IntPtr.Zero);
		}
		mapped.Address = address;
		data.CopyRange(offset * elementBytes, mapped, first, count);
		// Unmaps at once and reports only the bytes just copied: first 2, count 3 and 16-byte
		// elements give 32..80.
		UnmapNative(address, Point.FromRange(first, first + count));
	}

	public void WriteIndices(int first, [ArrayParam] int[] indices, int offset, int count, Anchor anchor = default(Anchor))
	{
		if (elementStride != 4)
		{
			return;
		}
		if (first + count > elementCount)
		{
			count = elementCount - first;
		}
		if (count <= 0)
		{
			return;
		}

		// The shifts turn 4-byte element counts into bytes; Marshal.Copy below shifts back to a
		// count of ints.
		first <<= 2;
		count <<= 2;

		IntPtr address;
		if (Usage == ValueKind.Static || (address = MapNative(anchor)) == IntPtr.Zero)
		{
			// Pinning keeps the array from moving while WriteNative reads it, and finally releases
			// the pin even if WriteNative throws.
			GCHandle handle = GCHandle.Alloc(indices, GCHandleType.Pinned);
			try
			{
				WriteNative(Marshal.UnsafeAddrOfPinnedArrayElement<int>(indices, offset), first, count);
			}
			finally
			{
				handle.Free();
			}
			return;
		}

		IntPtr target = PlatformInfo.OffsetPointer(address, first, 1);
		Marshal.Copy(indices, offset, target, count >> 2);
		UnmapNative(address, Point.FromRange(first, first + count));
	}

	protected override void ReleaseResources()
	{
		if (mapped != null)
		{
			mapped.Dispose();
			mapped = null;
		}
		if (staging != null)
		{
			staging.Dispose();
			staging = null;
		}
		base.ReleaseResources();
	}

	[Hook]
	protected virtual IntPtr MapNative(Anchor anchor)
	{
		// With this default, every write takes the staging or WriteNative route.
		return IntPtr.Zero;
	}

	[Hook]
	protected virtual void UnmapNative(IntPtr address, Point range)
	{
	}

	[Hook]
	protected virtual void WriteNative(IntPtr data, int offset, int length)
	{
	}

	private void FlushPending()
	{
		if (stagingLength > 0)
		{
			// stagingOffset is left unchanged because the next Clear sets it.
			WriteNative(staging.Address, stagingOffset, stagingLength);
			stagingLength = 0;
		}
	}
}
