/// <summary>
/// Produces an image one pixel larger than its source in each direction. Each output pixel is the
/// rounded average of the 2x2 source block around it, so the grid shifts by half a pixel. Two
/// cached source rows, tracked by slot index and row number, supply the upper and lower rows. A
/// slot is refilled only when its needed row changes, and the slots swap after every output row.
/// Rows clamp at the top and bottom; columns off either end repeat the edge pixel, or wrap when
/// wrap is set. An empty neighbor makes the output pixel empty.
/// </summary>
internal sealed class DownsampleFilter : ChannelNode
{
	/// <summary>
	/// Slot in rows and rowNumbers holding the lower source row; it trades places with upperSlot
	/// after each output row.
	/// </summary>
	private int lowerSlot;

	private int upperSlot;

	[Borrowed]
	private IMutableMeasurement source;

	private AudioChunk[] rows;

	/// <summary>
	/// Source row number held in each slot; -1 means the slot is empty.
	/// </summary>
	private int[] rowNumbers;

	private readonly bool wrap;

	public override IMutableMeasurement CreateBlank()
	{
		source = source.CreateBlank();
		return this;
	}

	protected override void ReleaseResources()
	{
		if (source != null)
		{
			source.Dispose();
			source = null;
		}
		rows = null;
		rowNumbers = null;
		base.ReleaseResources();
	}

	protected override void ReadRows(int row, AudioChunk output)
	{
		int last = ScanlineLength - 1;
		// Example: output row 0 needs source rows -1 and 0, both clamped to 0; the last output
		// row, equal to Precision, needs row Precision-1 twice.
		int upper = MathUtil.Clamp(row - 1, 0, source.Precision - 1);
		int lower = MathUtil.Clamp(row, 0, source.Precision - 1);
		// Needed rows only grow, so a slot is refilled only when it falls behind, copying from the
		// other slot if that one already holds the row.
		if (upper > rowNumbers[upperSlot])
		{
			if (upper == rowNumbers[lowerSlot])
			{
				rows[lowerSlot].CopyTo(0, rows[upperSlot], 0, last);
			}
			else
			{
				// Move the source forward by the gap from its current Rank, then read the row.
				source.Resize(upper - source.Rank);
				source.IndexOf(rows[upperSlot]);
			}
			rowNumbers[upperSlot] = upper;
		}
		if (lower > rowNumbers[lowerSlot])
		{
			if (lower == rowNumbers[upperSlot])
			{
				rows[upperSlot].CopyTo(0, rows[lowerSlot], 0, last);
			}
			else
			{
				source.Resize(lower - source.Rank);
				source.IndexOf(rows[lowerSlot]);
			}
			rowNumbers[lowerSlot] = lower;
		}
		int[] top = rows[upperSlot].Values;
		int[] bottom = rows[lowerSlot].Values;
		int tl0, tr0, bl0, br0;
		tr0 = top[0];
		br0 = bottom[0];
		int tl1, tr1, bl1, br1;
		tr1 = top[1];
		br1 = bottom[1];
		int tl2, tr2, bl2, br2;
		tr2 = top[2];
		br2 = bottom[2];
		int tl3, tr3, bl3, br3;
		tr3 = top[3];
		br3 = bottom[3];
		int index;
		if (wrap)
		{
			// Four ints per pixel, so (last-1)*4 is the final source pixel, which becomes the left
			// neighbor of output pixel 0.
			index = last - 1 << 2;
			tl0 = top[index];
			bl0 = bottom[index++];
			tl1 = top[index];
			bl1 = bottom[index++];
			tl2 = top[index];
			bl2 = bottom[index++];
			tl3 = top[index];
			bl3 = bottom[index];
		}
		else
		{
			tl0 = tr0;
			tl1 = tr1;
			tl2 = tr2;
			tl3 = tr3;
			bl0 = br0;
			bl1 = br1;
			bl2 = br2;
			bl3 = br3;
		}
		if (tl0 < 0 || tr0 < 0 || bl0 < 0 || br0 < 0)
		{
			output.Clear(0);
		}
		else
		{
			// Adding 2 before >> 2 rounds the four-way sum: 1+2+2+2 = 7, and (7+2) >> 2 = 2.
			output.SetPixel(0, tl0 + tr0 + bl0 + br0 + 2 >> 2, tl1 + tr1 + bl1 + br1 + 2 >> 2, tl2 + tr2 + bl2 + br2 + 2 >> 2, tl3 + tr3 + bl3 + br3 + 2 >> 2);
		}
		// Slide the window: this column's right pair becomes the next column's left pair.
		tl0 = tr0;
		tl1 = tr1;
		tl2 = tr2;
		tl3 = tr3;
		bl0 = br0;
		bl1 = br1;
		bl2 = br2;
		bl3 = br3;
		index = 4;
		for (int i = 1; i < last; i++)
		{
			tr0 = top[index];
			br0 = bottom[index++];
			tr1 = top[index];
			br1 = bottom[index++];
			tr2 = top[index];
			br2 = bottom[index++];
			tr3 = top[index];
			br3 = bottom[index++];
			if (tl0 < 0 || tr0 < 0 || bl0 < 0 || br0 < 0)
			{
				output.Clear(i);
			}
			else
			{
				output.SetPixel(i, tl0 + tr0 + bl0 + br0 + 2 >> 2, tl1 + tr1 + bl1 + br1 + 2 >> 2, tl2 + tr2 + bl2 + br2 + 2 >> 2, tl3 + tr3 + bl3 + br3 + 2 >> 2);
			}
			tl0 = tr0;
			tl1 = tr1;
			tl2 = tr2;
			tl3 = tr3;
			bl0 = br0;
			bl1 = br1;
			bl2 = br2;
			bl3 = br3;
		}
		if (wrap)
		{
			tr0 = top[0];
			tr1 = top[1];
			tr2 = top[2];
			tr3 = top[3];
			br0 = bottom[0];
			br1 = bottom[1];
			br2 = bottom[2];
			br3 = bottom[3];
		}
		else
		{
			tr0 = tl0;
			tr1 = tl1;
			tr2 = tl2;
			tr3 = tl3;
			br0 = bl0;
			br1 = bl1;
			br2 = bl2;
			br3 = bl3;
		}
		if (tl0 < 0 || tr0 < 0 || bl0 < 0 || br0 < 0)
		{
			output.Clear(last);
		}
		else
		{
			output.SetPixel(last, tl0 + tr0 + bl0 + br0 + 2 >> 2, tl1 + tr1 + bl1 + br1 + 2 >> 2, tl2 + tr2 + bl2 + br2 + 2 >> 2, tl3 + tr3 + bl3 + br3 + 2 >> 2);
		}
		// XOR swap of the slot indices, so this call's lower row is the next call's upper row and
		// needs no reload.
		lowerSlot ^= upperSlot;
		upperSlot ^= lowerSlot;
		lowerSlot ^= upperSlot;
		EmitRow(output);
	}

	/// <summary>
	/// The row caches catch up by row number inside ReadRows, so nothing is done here.
	/// </summary>
	protected override void DiscardRows(int row)
	{
	}

	internal DownsampleFilter(Axes axes, [Borrowed] IMutableMeasurement source, bool wrap)
		: base(axes)
	{
		this.source = source;
		this.wrap = wrap;
		InheritGeometry(source, null);
		InheritColor(source, null);
		InheritMetadata(source, null);
		SetMode(source.Mode);
		SetVisibility(Visibility.Visible);
		lowerSlot = 1;
		if (Transform != null)
		{
			// Output pixel centers fall between source pixels, so the transform is offset by half
			// a pixel.
			Transform = Transform.Translate(0.5, 0.5);
		}
		SetSize(source.Count + 1, source.Precision + 1, source.Render | RenderFlags2.Filtered);
		if (NeedsBuffer)
		{
			rows = new AudioChunk[2]
			{
				AudioChunk.Create(source),
				AudioChunk.Create(source)
			};
			// -1 is below any clamped row, so the first call fills both slots.
			rowNumbers = new int[2] { -1, -1 };
		}
	}
}
