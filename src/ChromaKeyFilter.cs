/// <summary>
/// Clears a key color from each row, working inward from both ends. From the left, empty or key
/// pixels are skipped or cleared. A pixel followed within radius steps by an empty or key pixel is
/// cleared together with everything up to it. The scan stops at the first pixel with no such pixel
/// in reach. The right end is then handled the same way, never crossing the left stop, and the
/// edited row is emitted.
/// </summary>
internal sealed class ChromaKeyFilter : ChannelNode
{
	private readonly long keyColor;

	[Borrowed]
	private IMutableMeasurement source;

	private readonly int radius;

	public override IMutableMeasurement CreateBlank()
	{
		// The source is swapped for what its CreateBlank returns, and this node itself is
		// returned.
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
		base.ReleaseResources();
	}

	protected override void ReadRows(int row, AudioChunk output)
	{
		// output is filled from the source and then edited in place.
		source.IndexOf(output);
		int left = -1;
		while (++left < ScanlineLength)
		{
			if (output.IsEmpty(left))
			{
				continue;
			}
			if (output.GetPixel(left, -1L) == keyColor)
			{
				output.Clear(left);
				continue;
			}
			int step = 1;
			int ahead;
			while ((ahead = left + step) < ScanlineLength && step <= radius)
			{
				if (output.IsEmpty(ahead) || output.GetPixel(ahead, -1L) == keyColor)
				{
					while (left < ahead)
					{
						output.Clear(left++);
					}
					// Step back one so the outer ++left lands on the empty or key pixel that ended
					// the run.
					left--;
					// Sentinel telling the check below that a run was cleared and the left scan
					// should go on.
					ahead = int.MinValue;
					break;
				}
				step++;
			}
			// No empty or key pixel within radius: this pixel is kept and the left scan ends here.
			if (ahead != int.MinValue)
			{
				break;
			}
		}
		int right = ScanlineLength;
		// Stops above the left scan's final position, so the two scans never touch the same pixel.
		while (--right > left)
		{
			if (output.IsEmpty(right))
			{
				continue;
			}
			if (output.GetPixel(right, -1L) == keyColor)
			{
				output.Clear(right);
				continue;
			}
			int step = 1;
			int behind;
			while ((behind = right - step) >= 0 && step <= radius)
			{
				if (output.IsEmpty(behind) || output.GetPixel(behind, -1L) == keyColor)
				{
					while (right > behind)
					{
						output.Clear(right--);
					}
					// Step forward one so the outer --right lands on the pixel that ended the run.
					right++;
					behind = int.MinValue;
					break;
				}
				step++;
			}
			if (behind != int.MinValue)
			{
				break;
			}
		}
		EmitRow(output);
	}

	protected override void DiscardRows(int row)
	{
		// Skipped rows are passed straight on to the source.
		source.Resize(row);
	}

	internal ChromaKeyFilter(Axes axes, [Borrowed] IMutableMeasurement source, long keyColor, int radius)
		: base(axes)
	{
		this.source = source;
		this.keyColor = keyColor;
		this.radius = radius;
		InheritGeometry(source, null);
		InheritColor(source, null);
		InheritMetadata(source, null);
		SetMode(source.Mode);
		SetSize(source.Count, source.Precision, source.Render);
		SourceName = source.Name;
	}
}
