/// <summary>
/// Encodes a normal image into color channels, optionally packing a height map into the result.
/// Each normal is recentred, normalized, and its X and Y rescaled into red and green, with blue
/// zero and alpha at full value. When a map is present, its gray value becomes green and the
/// normal's Y moves to blue. The map is requested at the normal's size, so both rows index pixels
/// alike.
/// </summary>
internal sealed class NormalMapFilter : ChannelNode
{
	[Borrowed]
	private IMutableMeasurement map;

	[Borrowed]
	private IMutableMeasurement normal;

	private AudioChunk scratch;

	public override IMutableMeasurement CreateBlank()
	{
		normal = normal.CreateBlank();
		if (map != null)
		{
			map = map.CreateBlank();
		}
		return this;
	}

	protected override void ReleaseResources()
	{
		if (map != null)
		{
			map.Dispose();
			map = null;
		}
		if (normal != null)
		{
			normal.Dispose();
			normal = null;
		}
		scratch = null;
		base.ReleaseResources();
	}

	protected override void ReadRows(int row, AudioChunk output)
	{
		normal.IndexOf(scratch);
		for (int i = 0; i < ScanlineLength; i++)
		{
			int x = scratch.GetRed(i);
			// Empty components default so that, after recentring, the vector points straight along
			// +Z.
			if (x < 0)
			{
				x = 8388608;
			}
			int y = scratch.GetGreen(i);
			if (y < 0)
			{
				y = 8388608;
			}
			int z = scratch.GetBlue(i);
			if (z < 0)
			{
				z = 16777215;
			}
			// Example: red 16777215 minus 8388608 is 8388607; normalized components in -1..1 map
			// to 0..16777215 and are clamped.
			Vector32 vector = new Vector32(x - 8388608, y - 8388608, z - 8388608).Normalize();
			output.SetPixel(i, (int)MathUtil.Clamp((vector.X * 0.5f + 0.5f) * 1.6777215E+07f, 0f, 1.6777215E+07f), (int)MathUtil.Clamp((vector.Y * 0.5f + 0.5f) * 1.6777215E+07f, 0f, 1.6777215E+07f), 0, 16777215);
		}
		if (map != null)
		{
			map.IndexOf(scratch);
			for (int j = 0; j < ScanlineLength; j++)
			{
				// An empty height sample counts as zero.
				int height = scratch.GetGray(j);
				if (height < 0)
				{
					height = 0;
				}
				int red = output.GetRed(j);
				int green = output.GetGreen(j);
				// The result holds red=X, green=height and blue=Y.
				output.SetPixel(j, red, height, green, 16777215);
			}
			EmitRow(output);
		}
	}

	protected override void DiscardRows(int row)
	{
		normal.Resize(row);
		if (map != null)
		{
			map.Resize(row);
		}
	}

	internal NormalMapFilter(Axes axes, [Borrowed] IMutableMeasurement normal, [Borrowed] IMutableMeasurement map)
		: base(axes)
	{
		this.normal = normal;
		if (map != null)
		{
			this.map = ((ISelfFactory<IMutableMeasurement>)map).CreateGrid(normal.Count, normal.Precision, Alignment2.None);
		}
		SetSize(normal.Count, normal.Precision, RenderFlags2.Rgb);
		// scratch is only allocated when the axes include X.
		if ((axes & Axes.X) != 0)
		{
			scratch = AudioChunk.Create(normal);
		}
	}
}
