/*
 * Builds image nodes and row readers for a graph in which each node describes an image, and its
 * CreateReader call normalizes the parent images and wraps them in a matching reader. Readers
 * derive from ChannelNode. Each one fills one output row per ReadRows call, skips rows through
 * DiscardRows, and disposes the sources it borrowed in ReleaseResources. Covered here: mosaics of
 * overlapping blocks, channel inversion, two-image arithmetic and alpha compositing, edge padding,
 * function rasters and seeded noise. Import and project operations run child operations to write
 * an image to a file or onto a layer, and Definition classes register their config schemas and
 * rebuild them from config values. Channel values are ints in which a negative value marks a void
 * sample and 16777215 is full scale.
 */
using System;

/// <summary>
/// Reads a grid of blocks as one image, _BlocksAcross blocks per row of blocks, with neighbouring
/// blocks sharing _Overlap pixels in both directions. Only the blocks of the current block row are
/// kept open at a time.
/// </summary>
internal sealed class TileCacheReader : ChannelNode
{
	/// <summary>
	/// Set by CreateBlank, and read by OpenBlock so that blocks opened afterwards are also made
	/// blank. Blocks that are already open are left as they are.
	/// </summary>
	private bool _CacheEnabled;
	private readonly int _BlockHeight;
	private readonly int _BlockWidth;
	private readonly int _BlocksAcross;
	/// <summary>
	/// Index of the block row whose surfaces are open in _BlockedSurfaces. The constructor sets it
	/// to -1 so that the first read or skip always opens a block row.
	/// </summary>
	private int _CurrentBlock;
	[Borrowed]
	private IMutableMeasurement[] _BlockedSurfaces;
	private readonly int _Overlap;
	private readonly int _BlocksDown;
	[Borrowed]
	private IMutableMeasurement[] _Blocks;

	public override IMutableMeasurement CreateBlank()
	{
		_CacheEnabled = true;
		return this;
	}

	protected override void ReleaseResources()
	{
		if (_BlockedSurfaces != null)
		{
			DisposableHelper<IMutableMeasurement>.DisposeArray(_BlockedSurfaces);
			_BlockedSurfaces = null;
		}
		if (_Blocks != null)
		{
			DisposableHelper<IMutableMeasurement>.DisposeArray(_Blocks);
			_Blocks = null;
		}
		base.ReleaseResources();
	}

	protected override void ReadRows(int y, AudioChunk row)
	{
		// Map the absolute scanline to the current lock block being accessed.
		int lockBlock = y / (_BlockHeight - _Overlap);
		// The last block row is read for its full height, so rows past the last step boundary are
		// clamped to it. Example: 3 block rows of 256 with overlap 16 make 736 rows, and y = 735
		// gives 3, which becomes 2.
		if (lockBlock >= _BlocksDown)
		{
			lockBlock = _BlocksDown - 1;
		}
		// Detect whether we need to re-query the cache for the current lock block.
		if (_CurrentBlock != lockBlock)
		{
			_CurrentBlock = lockBlock;
			for (int j = 0; j < _BlocksAcross; j++)
			{
				if (_BlockedSurfaces[j] != null)
				{
					_BlockedSurfaces[j].Dispose();
				}
				int index = lockBlock * _BlocksAcross + j;
				// Indices past the end of _Blocks occur only in a partial last block row. Those
				// slots stay null and read as holes.
				if (index < _Blocks.Length)
				{
					_BlockedSurfaces[j] = OpenBlock(index);
				}
				else
				{
					_BlockedSurfaces[j] = null;
				}
			}
		}
		// Start on the final lock block and work our way upwards
		for (int i = _BlocksAcross - 1; i >= 0; i--)
		{
			// Each block is first read into the start of the row and then moved to its x position.
			// Working from the right keeps the next read, which writes only the first _BlockWidth
			// pixels, clear of blocks already placed. Example: with width 256 and overlap 16,
			// block 1 lands at 256 and up, out of reach of block 0's read.
			int currentX = i * (_BlockWidth - _Overlap);
			// A surface whose IsValid is true is handled like a missing block: its span is filled
			// with void pixels and it is closed.
			if (_BlockedSurfaces[i] != null && !_BlockedSurfaces[i].IsValid)
			{
				_BlockedSurfaces[i].IndexOf(row);
				// A block narrower than _BlockWidth leaves its remaining pixels void, so stale
				// data from an earlier block is not copied along with it.
				for (int j = _BlockedSurfaces[i].Count; j < _BlockWidth; j++)
				{
					row.SetVoid(j);
				}
				// Block 0 already sits at x = 0. Other blocks drop their first _Overlap columns,
				// which the block to their left supplies. Example: width 256, overlap 16, block 2
				// gives currentX 480, so pixels 16..255 move to 496..735.
				if (i > 0)
				{
					row.CopyTo(_Overlap, row, currentX + _Overlap, _BlockWidth - _Overlap);
				}
			}
			else
			{
				// In the case of a hole, just fill the buffer
				for (int j = 0; j < _BlockWidth; j++)
				{
					// The void fill covers the block's full width including its overlap, and the
					// block to the left later overwrites the overlap part.
					row.SetVoid(currentX + j);
				}
				if (_BlockedSurfaces[i] != null)
				{
					// Dispose the lock block surface and make
					// sure we don't get a cache hit.
					_BlockedSurfaces[i].Dispose();
					_BlockedSurfaces[i] = null;
				}
			}
		}
		this.CompleteScanline(row);
	}

	/// <summary>
	/// Moves through skipped rows the same way ReadRows does, starting from Channels, without
	/// producing pixels. Each row selects its block row, then each open block is advanced by one
	/// row with Resize(1), and blocks that then report IsValid are closed.
	/// </summary>
	protected override void DiscardRows(int count)
	{
		int y = Channels;
		while (count-- > 0)
		{
			// Map the absolute scanline to the current lock block being accessed.
			int lockBlock = y++ / (_BlockHeight - _Overlap);
			if (lockBlock >= _BlocksDown)
			{
				lockBlock = _BlocksDown - 1;
			}
			if (_CurrentBlock != lockBlock)
			{
				_CurrentBlock = lockBlock;
				for (int i = 0; i < _BlocksAcross; i++)
				{
					if (_BlockedSurfaces[i] != null)
					{
						_BlockedSurfaces[i].Dispose();
					}
					int index = lockBlock * _BlocksAcross + i;
					if (index < _Blocks.Length)
					{
						_BlockedSurfaces[i] = OpenBlock(index);
					}
					else
					{
						_BlockedSurfaces[i] = null;
					}
				}
			}
			for (int i = 0; i < _BlocksAcross; i++)
			{
				if (_BlockedSurfaces[i] != null)
				{
					_BlockedSurfaces[i].Resize(1);
					if (_BlockedSurfaces[i].IsValid)
					{
						_BlockedSurfaces[i].Dispose();
						_BlockedSurfaces[i] = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Lays out blocks in rows of blocksAcross and derives the block row count by rounding up.
	/// Example: 5 sources, 2 across gives 3 block rows. Total width is blocksAcross * blockWidth -
	/// (blocksAcross - 1) * overlap, so 2 blocks of 256 with overlap 16 give 496. Height is
	/// computed the same way.
	/// </summary>
	internal TileCacheReader(Axes axes, int blocksAcross, int blockWidth, int blockHeight, int overlap, IUnitValue[] sources)
		: base(axes)
	{
		try
		{
			_BlocksAcross = blocksAcross;
			_BlockWidth = blockWidth;
			_BlockHeight = blockHeight;
			_Overlap = overlap;
			_BlocksDown = (sources.Length + blocksAcross - 1) / blocksAcross;
			_CurrentBlock = -1;
			this.SetDimensions(blocksAcross * blockWidth - (blocksAcross - 1) * overlap, _BlocksDown * blockHeight - (_BlocksDown - 1) * overlap, RenderFlags2.Standard);
			// When no pixel buffer is needed, the reader stops after setting its size and opens no
			// sources. _Blocks and _BlockedSurfaces then stay null, and ReleaseResources skips
			// them.
			if (!NeedsBuffer)
			{
				return;
			}
			_Blocks = new IMutableMeasurement[sources.Length];
			// RenderValue starts at None and is combined with every block's Render value.
			RenderValue = RenderFlags2.None;
			for (int i = 0; i < sources.Length; i++)
			{
				_Blocks[i] = sources[i].Normalize();
				RenderValue = ErrorFactory.Combine(RenderValue, _Blocks[i].Render);
			}
			// The first defined mapping among the blocks is adopted. Any later block whose mapping
			// is not equal to it makes the result Undefined.
			ColorMapping mapping = ColorMapping.Undefined;
			foreach (IMutableMeasurement block in _Blocks)
			{
				ColorMapping next = block.Mode;
				if (mapping.IsUndefined)
				{
					mapping = next;
				}
				else if (!mapping.Equals(next))
				{
					mapping = ColorMapping.Undefined;
					break;
				}
			}
			this.SetMapping(mapping);
			// None counts as unset: the first block's flags are adopted, and any block with
			// different flags sets the format back to None.
			BufferOptions format = BufferOptions.None;
			foreach (IMutableMeasurement block in _Blocks)
			{
				BufferOptions next = block.Flags;
				if (format == BufferOptions.None)
				{
					format = next;
				}
				else if (format != next)
				{
					format = BufferOptions.None;
					break;
				}
			}
			this.SetFormat(format, RenderFlags2.None);
			_BlockedSurfaces = new IMutableMeasurement[blocksAcross];
		}
		catch (Exception)
		{
			Dispose();
			throw;
		}
	}

	/// <summary>
	/// Materializes the block, applies Coverage, and requests a _BlockWidth by _BlockHeight grid,
	/// so the pixel offsets in ReadRows hold for every block.
	/// </summary>
	[Configure]
	private IMutableMeasurement OpenBlock(int index)
	{
		IMutableMeasurement surface = _Blocks[index].Materialize();
		surface = ((ISelfFactory<IMutableMeasurement>)((ISelfFactory<IMutableMeasurement>)surface).CreateTaggedOrDefault(Coverage, false)).CreateGrid(_BlockWidth, _BlockHeight, Alignment2.None);
		if (_CacheEnabled)
		{
			surface = surface.CreateBlank();
		}
		return surface;
	}
}

/// <summary>
/// Writes one image to a file. Formatted images go through an ImportPixelsOperation, and
/// unformatted ones through a ColorBuffer file.
/// </summary>
internal sealed class ImageImportOperation : Operation
{
	internal IUnitValue Input;
	[Borrowed]
	private Drawing _Import;
	internal FilePath Output;

	public static IBinder<Drawing> Provider
	{
		get
		{
			return ImageImportDefinition.Provider.GetInstance();
		}
	}

	public override ConfigValue ToConfig()
	{
		return ImageImportDefinition.Provider.GetInstance().Schema.CreateValue().NewInstance().SetConfigured("input", (IFactory)Input).SetPath("output", Output).Resolve(this);
	}

	public override string Name
	{
		get
		{
			return "Image.Import";
		}
	}

	public override int Priority
	{
		get
		{
			return 10;
		}
	}

	public override void Cancel()
	{
		base.Cancel();
		// Reads the field into a local once, so the null check and the Cancel call act on the same
		// object even if RunCore clears the field in between.
		Drawing import;
		if ((import = _Import) == null)
		{
			return;
		}
		import.Cancel();
	}

	protected override void ReleaseResources()
	{
		if (_Import != null)
		{
			_Import.Dispose();
			_Import = null;
		}
		Input = null;
		Output = null;
		base.ReleaseResources();
	}

	protected override void RunCore(IProgress progress)
	{
		progress.Begin(1L);
		IMutableMeasurement image = Input.Normalize(Axes.Data | Axes.Coordinates);
		try
		{
			FilePath output = Output;
			BufferOptions format = image.Flags;
			// Without an explicit output, the path is the image's SourcePath with its last '.'
			// suffix replaced: "pxb" when the format is None, otherwise "hgt". Example:
			// "maps/a.tif" with a format becomes "maps/a.hgt".
			if (output == null)
			{
				output = image.SourcePath;
				if (output != null)
				{
					output = output.WithoutSuffix('.').AppendSuffix('.', format == BufferOptions.None ? "pxb" : "hgt");
				}
			}
			else if (output.EndsWith(".pxb", true))
			{
				format = BufferOptions.None;
			}
			// Fails when there is neither an explicit path nor a source path to derive one from.
			if (output == null)
			{
				throw TinmanException.Create("Image_Import.DoRun", "No output path!", null);
			}
			if (format != BufferOptions.None)
			{
				// The child is disposed and cleared right after it runs, so ReleaseResources only
				// finds it if Execute threw.
				_Import = new ImportPixelsOperation(null, output, Input, image, false, CubeCoord.Zero, ErrorCode.None, IntVector4.Zero);
				_Import.Execute(progress);
				_Import.Dispose();
				_Import = null;
			}
			else
			{
				ColorBuffer.FromImage(image).WriteFile(output);
			}
		}
		finally
		{
			// The normalized image is disposed on both success and failure, but progress is
			// completed only when no exception occurred.
			image.Dispose();
		}
		progress.Report(1L);
	}

	internal ImageImportOperation(IUnitValue input, FilePath output)
	{
		Input = input;
		Output = output;
	}
}

internal sealed class ImageImportDefinition : ConfiguratorObject<Drawing>
{
	private readonly ClassType _Signature;

	public override ConfigType Schema
	{
		get
		{
			return _Signature;
		}
	}

	protected override Drawing Deserialize(ConfigValue value)
	{
		// Only values whose type is this exact schema object are rebuilt here; any other value
		// goes to the base class.
		if (ReferenceEquals(value.ValueType, _Signature))
		{
			IUnitValue input = ImageNode.Descriptor.ReadArgument(value, "input");
			FilePath output = value.GetPath("output", false);
			return ImageNodeExtensions.Import(input, output);
		}
		return base.Deserialize(value);
	}

	[Constructor]
	public ImageImportDefinition()
	{
		// Registers "Tinman.Image.Import" as an Operation with a required image input and an
		// optional output path, and uses this object as the factory.
		_Signature = ClassType.NewBuilder("Tinman.Image.Import", (TinmanModule)TerrainCacheConfig.Instance)
			.Inherit((INamed)Operation.Registry)
			.Parameter("input", (INamed)ImageNode.Descriptor, (string)null)
			.Parameter("output", ConfigType.Path, (ConfigValue)null, (string)null)
			.Factory((IResolverFactory)this)
			.Build();
	}

	internal static readonly SingletonBase<ImageImportDefinition> Provider = new DefaultSingleton<ImageImportDefinition>();
}

/// <summary>
/// Image node that inverts a chosen set of channels of its parent. It is equal to another node only
/// when all four flags and the parent match.
/// </summary>
internal sealed class InvertChannelsOperation : ImageFilterNode
{
	private bool _InvertAlpha;
	private bool _InvertBlue;
	private bool _InvertGreen;
	private bool _InvertRed;

	public override int GetHashCode()
	{
		return HashCodeCombiner.MixInt(base.GetHashCode(), 1924837159);
	}

	/// <summary>
	/// Toggles flags on this instance, so asking twice for the same channel undoes it. Color
	/// toggles red, green and blue but not alpha, and other kinds change nothing. When no flag is
	/// left set, Parent is returned so that the no-op node drops out of the graph.
	/// </summary>
	public override IUnitValue CreateFromKind(ElementKind channel)
	{
		switch (channel)
		{
			case ElementKind.Color:
				_InvertRed = !_InvertRed;
				_InvertGreen = !_InvertGreen;
				_InvertBlue = !_InvertBlue;
				break;
			case ElementKind.Red:
				_InvertRed = !_InvertRed;
				break;
			case ElementKind.Green:
				_InvertGreen = !_InvertGreen;
				break;
			case ElementKind.Blue:
				_InvertBlue = !_InvertBlue;
				break;
			case ElementKind.Alpha:
				_InvertAlpha = !_InvertAlpha;
				break;
		}
		if (!_InvertRed && !_InvertGreen && !_InvertBlue && !_InvertAlpha)
		{
			return Parent;
		}
		return this;
	}

	protected override bool IsEqualTo(ImageNode other)
	{
		InvertChannelsOperation filter;
		if ((filter = other as InvertChannelsOperation) == null)
		{
			return false;
		}
		return _InvertAlpha == filter._InvertAlpha
			&& _InvertBlue == filter._InvertBlue
			&& _InvertGreen == filter._InvertGreen
			&& _InvertRed == filter._InvertRed
			&& base.IsEqualTo(other);
	}

	protected override IMutableMeasurement CreateReader(Axes axes)
	{
		return new InvertChannelsReader(axes, Parent.Normalize(axes), _InvertRed, _InvertGreen, _InvertBlue, _InvertAlpha);
	}

	protected override ConfigValue CreateConfigValue()
	{
		// Rebuilds the config as nested invert values around the parent's config. All three colour
		// flags together become a single Color entry, and alpha is always wrapped last, which
		// makes it the outermost.
		ConfigValue result = Parent.ToConfigValue();
		if (_InvertRed && _InvertGreen && _InvertBlue)
		{
			result = WithInvert(result, ElementKind.Color);
		}
		else
		{
			if (_InvertRed)
			{
				result = WithInvert(result, ElementKind.Red);
			}
			if (_InvertGreen)
			{
				result = WithInvert(result, ElementKind.Green);
			}
			if (_InvertBlue)
			{
				result = WithInvert(result, ElementKind.Blue);
			}
		}
		if (_InvertAlpha)
		{
			result = WithInvert(result, ElementKind.Alpha);
		}
		return result;
	}

	internal InvertChannelsOperation(IUnitValue parent, bool invertRed, bool invertGreen, bool invertBlue, bool invertAlpha)
		: base(parent)
	{
		_InvertRed = invertRed;
		_InvertGreen = invertGreen;
		_InvertBlue = invertBlue;
		_InvertAlpha = invertAlpha;
	}

	private static ConfigValue WithInvert(ConfigValue image, ElementKind channel)
	{
		// Wraps one image config in an invert value naming a single channel.
		return ImageOperations.Factory.GetInstance().InvertOp.CreateValue().NewInstance().SetChild("image", image).SetChild("channel", ErrorFactory.KindConfig.ToValue(channel));
	}
}

/// <summary>
/// Reads its source row by row and inverts the selected channels in place.
/// </summary>
internal sealed class InvertChannelsReader : ChannelNode
{
	private bool _InvertAlpha;
	private bool _InvertBlue;
	private bool _InvertGreen;
	[Borrowed]
	private IMutableMeasurement _Source;
	private bool _InvertRed;

	public override IMutableMeasurement CreateBlank()
	{
		// Replaces the source with its blank form and keeps the channel settings.
		_Source = _Source.CreateBlank();
		return this;
	}

	/// <summary>
	/// Toggles the same way as the node, but always returns this reader, even when no channel is
	/// left inverted.
	/// </summary>
	public override IMutableMeasurement CreateFromKind(ElementKind channel)
	{
		switch (channel)
		{
			case ElementKind.Color:
				_InvertRed = !_InvertRed;
				_InvertGreen = !_InvertGreen;
				_InvertBlue = !_InvertBlue;
				break;
			case ElementKind.Red:
				_InvertRed = !_InvertRed;
				break;
			case ElementKind.Green:
				_InvertGreen = !_InvertGreen;
				break;
			case ElementKind.Blue:
				_InvertBlue = !_InvertBlue;
				break;
			case ElementKind.Alpha:
				_InvertAlpha = !_InvertAlpha;
				break;
		}
		return this;
	}

	protected override void ReleaseResources()
	{
		if (_Source != null)
		{
			_Source.Dispose();
			_Source = null;
		}
		base.ReleaseResources();
	}

	protected override void ReadRows(int y, AudioChunk row)
	{
		_Source.IndexOf(row);
		// With no flag set, the source row passes through untouched.
		if (_InvertRed || _InvertGreen || _InvertBlue || _InvertAlpha)
		{
			// Each pixel is four ints in red, green, blue, alpha order. The three inner increments
			// plus the loop's own increment advance i by four per pass. Negative values are void
			// and stay as they are. Example: red 16777215 inverts to 0.
			for (int count = PixelWidth << 2, i = 0; i < count; i++)
			{
				int value;
				if (_InvertRed)
				{
					if ((value = row.Data[i]) >= 0)
					{
						row.Data[i] = AudioChunk.MaxChannel - value;
					}
				}
				i++;
				if (_InvertGreen)
				{
					if ((value = row.Data[i]) >= 0)
					{
						row.Data[i] = AudioChunk.MaxChannel - value;
					}
				}
				i++;
				if (_InvertBlue)
				{
					if ((value = row.Data[i]) >= 0)
					{
						row.Data[i] = AudioChunk.MaxChannel - value;
					}
				}
				i++;
				if (_InvertAlpha)
				{
					if ((value = row.Data[i]) >= 0)
					{
						row.Data[i] = 16777215 - value;
					}
				}
			}
		}
		this.CompleteScanline(row);
	}

	protected override void DiscardRows(int count)
	{
		// Skipping needs no per-row state here, so it is forwarded directly to the source.
		_Source.Resize(count);
	}

	internal InvertChannelsReader(Axes axes, [Borrowed] IMutableMeasurement source, bool invertRed, bool invertGreen, bool invertBlue, bool invertAlpha)
		: base(axes)
	{
		_Source = source;
		_InvertRed = invertRed;
		_InvertGreen = invertGreen;
		_InvertBlue = invertBlue;
		_InvertAlpha = invertAlpha;
		// Takes extent, transform, attributes, layer, mapping and size from the source, so
		// inversion changes no geometry.
		this.InheritExtent(source, null);
		InheritTransform(source, null);
		InheritAttributes(source, null);
		this.InheritLayer(source);
		this.SetMapping(source.Mode);
		this.SetDimensions(source.Count, source.Precision, source.Render);
		this.SetMapping(source.Mode, true);
	}
}

/// <summary>
/// Image node that combines its parent (first) with _Second channel by channel using a
/// ColorOperation.
/// </summary>
internal sealed class BlendOperation : ImageFilterNode
{
	private readonly ColorOperation _Mode;
	private readonly IUnitValue _Second;

	public override int GetHashCode()
	{
		return HashCodeCombiner.MixInt(base.GetHashCode(), 642864025);
	}

	protected override bool IsEqualTo(ImageNode other)
	{
		BlendOperation operation;
		if ((operation = other as BlendOperation) == null)
		{
			return false;
		}
		return _Mode == operation._Mode && _Second.Equals(operation._Second) && base.IsEqualTo(other);
	}

	protected override IMutableMeasurement CreateReader(Axes axes)
	{
		// Both inputs are normalized with the same axes, so their readers describe the same kind
		// of data.
		IMutableMeasurement first = Parent.Normalize(axes);
		IMutableMeasurement second = _Second.Normalize(axes);
		return new BlendReader(axes, first, second, _Mode);
	}

	protected override ConfigValue CreateConfigValue()
	{
		// Config form: the first and second images plus the operation, stored as "op".
		return ImageOperations.Factory.GetInstance().BinaryOp.CreateValue().NewInstance().SetConfigured("first", (IFactory)Parent).SetConfigured("second", (IFactory)_Second).SetChild("op", PackedColor.ColorOperations.ToValue(_Mode));
	}

	internal BlendOperation(IUnitValue first, IUnitValue second, ColorOperation mode)
		: base(first)
	{
		_Second = second;
		_Mode = mode;
	}
}

/// <summary>
/// Reads one row from each of two images and combines them. The first image is the source operand
/// and the second is the target, which is written over.
/// </summary>
internal sealed class BlendReader : ChannelNode
{
	private readonly ColorOperation _Mode;
	[Borrowed]
	private IMutableMeasurement _First;
	/// <summary>
	/// Holds the first image's current row. The second image's row is read straight into the output
	/// row, which then receives the result.
	/// </summary>
	private AudioChunk _Buffer;
	[Borrowed]
	private IMutableMeasurement _Second;

	public override IMutableMeasurement CreateBlank()
	{
		_First = _First.CreateBlank();
		_Second = _Second.CreateBlank();
		return this;
	}

	protected override void ReleaseResources()
	{
		if (_First != null)
		{
			_First.Dispose();
			_First = null;
		}
		if (_Second != null)
		{
			_Second.Dispose();
			_Second = null;
		}
		_Buffer = null;
		base.ReleaseResources();
	}

	protected override void ReadRows(int y, AudioChunk row)
	{
		// Both rows are read before any mode is applied, so Subtract gives first minus second and
		// Blend places the second image over the first.
		_First.IndexOf(_Buffer);
		_Second.IndexOf(row);
		int[] source = _Buffer.Data;
		int[] target = row.Data;
		int count = PixelWidth << 2;
		switch (_Mode)
		{
			// Per channel, including alpha: the sum is capped at 16777215, and the result is void
			// if either value is void.
			case ColorOperation.Add:
				for (int i = 0; i < count; i++)
				{
					target[i] = Add(source[i], target[i]);
					i++;
					target[i] = Add(source[i], target[i]);
					i++;
					target[i] = Add(source[i], target[i]);
					i++;
					target[i] = Add(source[i], target[i]);
				}
				break;
			case ColorOperation.Subtract:
				for (int i = 0; i < count; i++)
				{
					target[i] = Subtract(source[i], target[i]);
					i++;
					target[i] = Subtract(source[i], target[i]);
					i++;
					target[i] = Subtract(source[i], target[i]);
					i++;
					target[i] = Subtract(source[i], target[i]);
				}
				break;
			// Per channel: (a * b + 8388607) / 16777215, which rounds to nearest. Example:
			// 16777215 times 8388608 gives 8388608.
			case ColorOperation.Multiply:
				for (int i = 0; i < count; i++)
				{
					target[i] = Multiply(source[i], target[i]);
					i++;
					target[i] = Multiply(source[i], target[i]);
					i++;
					target[i] = Multiply(source[i], target[i]);
					i++;
					target[i] = Multiply(source[i], target[i]);
				}
				break;
			// Composites the second image over the first using the second image's alpha. Fully
			// opaque pixels are kept, fully transparent ones take the first image, and void alpha
			// makes the whole pixel void.
			case ColorOperation.Blend:
				{
					int i = 0;
					while (i < count)
					{
						int targetAlpha = target[i | 3];
						if (targetAlpha == 16777215)
						{
							i += 4;
						}
						else if (targetAlpha == 0)
						{
							target[i] = source[i];
							i++;
							target[i] = source[i];
							i++;
							target[i] = source[i];
							i++;
							target[i] = source[i];
							i++;
						}
						else if (targetAlpha < 0)
						{
							target[i++] = -1;
							target[i++] = -1;
							target[i++] = -1;
							target[i++] = -1;
						}
						else
						{
							int sourceAlpha = source[i | 3];
							// Both weights carry a squared scale. sourceWeight is the first alpha
							// times the transparency of the second, and targetWeight is the second
							// alpha times full scale. Their sum is the combined coverage.
							long sourceWeight = sourceAlpha * (16777215L - targetAlpha);
							long targetWeight = targetAlpha * 16777215L;
							long total = sourceWeight + targetWeight;
							// Dividing by 585 with rounding shrinks values near 2^48 to about
							// 2^39, so multiplying by 16777215 afterwards stays within a long.
							long scaledSource = (sourceWeight + 292L) / 585L;
							targetWeight = (targetWeight + 292L) / 585L;
							total = (total + 292L) / 585L;
							// The two factors are normalized so they add up to about 16777215.
							// Example: second alpha at half over an opaque first gives about half
							// each.
							long sourceFactor = scaledSource * 16777215L / total;
							targetWeight = targetWeight * 16777215L / total;
							// 585 * 28679 is 16777215, so this completes dividing the coverage by
							// full scale, giving the output alpha in channel units.
							total = (total + 14339L) / 28679L;
							sourceAlpha = (int)sourceFactor;
							targetAlpha = (int)targetWeight;
							target[i] = Blend(source[i], target[i], sourceAlpha, targetAlpha);
							i++;
							target[i] = Blend(source[i], target[i], sourceAlpha, targetAlpha);
							i++;
							target[i] = Blend(source[i], target[i], sourceAlpha, targetAlpha);
							i++;
							target[i] = (int)total;
							i++;
						}
					}
					break;
				}
			default:
				// An unknown mode is reported, and the row then holds the second image's pixels
				// unchanged.
				TinmanException.ReportUnknownItem("Image_Op_Reader.DoReadScanline", "ColorOp", (int)_Mode);
				break;
		}
		this.CompleteScanline(row);
	}

	protected override void DiscardRows(int count)
	{
		_First.Resize(count);
		_Second.Resize(count);
	}

	internal BlendReader(Axes axes, [Borrowed] IMutableMeasurement first, [Borrowed] IMutableMeasurement second, ColorOperation mode)
		: base(axes)
	{
		_First = first;
		_Second = second;
		_Mode = mode;
		// Origin merges both inputs' paths, and extent, transform and attributes are taken from
		// both.
		Origin = FilePath.Merge(FilePath.Of((ErrorContext)first), FilePath.Of((ErrorContext)second));
		this.InheritExtent(first, second);
		InheritTransform(first, second);
		InheritAttributes(first, second);
		_First = ((ISelfFactory<IMutableMeasurement>)_First).CreateTaggedOrDefault(Coverage, false);
		_Second = ((ISelfFactory<IMutableMeasurement>)_Second).CreateTaggedOrDefault(Coverage, false);
		// Both inputs are brought to the larger width and the larger height, so that the two rows
		// line up pixel for pixel.
		int width = MathUtil.Max(_First.Count, _Second.Count);
		int height = MathUtil.Max(_First.Precision, _Second.Precision);
		_First = ((ISelfFactory<IMutableMeasurement>)_First).CreateGrid(width, height, Alignment2.None);
		_Second = ((ISelfFactory<IMutableMeasurement>)_Second).CreateGrid(width, height, Alignment2.None);
		this.SetDimensions(width, height, ErrorFactory.Combine(first.Render, second.Render));
		// The first-row buffer is created after SetDimensions, so it takes the reader's final
		// size.
		_Buffer = AudioChunk.Create(this);
	}

	private static int Add(int a, int b)
	{
		if (a >= 0 && b >= 0)
		{
			return MathUtil.Min(16777215, a + b);
		}
		return -1;
	}

	private static int Blend(int a, int b, int weightA, int weightB)
	{
		if (a >= 0 && b >= 0)
		{
			// Weighted sum, rounded to nearest and divided by full scale. The weights come from
			// the normalized factors above, so the result stays within range.
			return (int)(((long)a * weightA + (long)b * weightB + 8388607L) / 16777215L);
		}
		return -1;
	}

	private static int Multiply(int a, int b)
	{
		if (a >= 0 && b >= 0)
		{
			return (int)(((long)a * b + 8388607L) / 16777215L);
		}
		return -1;
	}

	private static int Subtract(int a, int b)
	{
		if (a >= 0 && b >= 0)
		{
			// The difference is floored at 0. Void in either input makes the result void.
			return MathUtil.Max(0, a - b);
		}
		return -1;
	}
}

/// <summary>
/// Image node that adds a border of _Amount pixels on every side of its parent, using PadReader.
/// </summary>
internal sealed class BrightnessOperation : ImageFilterNode
{
	private readonly int _Amount;

	public override int GetHashCode()
	{
		return HashCodeCombiner.MixInt(base.GetHashCode(), 559228231);
	}

	/// <summary>
	/// A count of 0 returns this node unchanged. Otherwise the parent is asked for a single padding
	/// of _Amount + count, which folds nested paddings into one. Example: amount 2 with count 3
	/// pads the parent by 5.
	/// </summary>
	public override IUnitValue CreateSized(int count = 1)
	{
		if (count == 0)
		{
			return this;
		}
		return ((ISelfFactory<IUnitValue>)Parent).CreateSized(_Amount + count);
	}

	protected override bool IsEqualTo(ImageNode other)
	{
		BrightnessOperation operation;
		if ((operation = other as BrightnessOperation) == null)
		{
			return false;
		}
		return _Amount == operation._Amount && base.IsEqualTo(other);
	}

	protected override IMutableMeasurement CreateReader(Axes axes)
	{
		return new PadReader(axes, Parent.Normalize(axes), _Amount);
	}

	protected override ConfigValue CreateConfigValue()
	{
		return ImageOperations.Factory.GetInstance().PadOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)Parent).SetLong("amount", (long)_Amount);
	}

	internal BrightnessOperation(IUnitValue parent, int amount)
		: base(parent)
	{
		_Amount = amount;
	}
}

/// <summary>
/// Extends its source by _Amount pixels on each side by repeating the edge rows and edge columns.
/// </summary>
internal sealed class PadReader : ChannelNode
{
	private readonly int _Amount;
	[Borrowed]
	private IMutableMeasurement _Source;
	/// <summary>
	/// Last source row read, with _RowIndex as its source row number, -1 before the first read.
	/// </summary>
	private AudioChunk _Row;
	private int _RowIndex;

	public override IMutableMeasurement CreateBlank()
	{
		_Source = _Source.CreateBlank();
		return this;
	}

	/// <summary>
	/// Replaces this reader with a new one from the materialized source, padded by _Amount + count,
	/// and disposes this reader. The caller must use only the returned reader afterwards.
	/// </summary>
	public override IMutableMeasurement CreateSized(int count = 1)
	{
		if (count == 0)
		{
			return this;
		}
		IMutableMeasurement result = ((ISelfFactory<IMutableMeasurement>)_Source.Materialize()).CreateSized(_Amount + count);
		Dispose();
		return result;
	}

	protected override void ReleaseResources()
	{
		if (_Source != null)
		{
			_Source.Dispose();
			_Source = null;
		}
		_Row = null;
		base.ReleaseResources();
	}

	protected override void ReadRows(int y, AudioChunk row)
	{
		// Output row y takes source row y - _Amount, clamped to the source. Example: amount 2,
		// source height 10: output rows 0 to 2 use source row 0, and row 13 uses row 9.
		y = MathUtil.Clamp(y - _Amount, 0, _Source.Precision - 1);
		int step;
		// A jump of more than one row skips the rows in between, then reads one. A step of 1 reads
		// the next row. A step of 0 reuses the cached row, which is how top and bottom edge rows
		// repeat.
		if ((step = y - _RowIndex) > 1)
		{
			_Source.Resize(step - 1);
			step = 1;
		}
		if (step == 1)
		{
			_Source.IndexOf(_Row);
			_RowIndex = y;
		}
		// Left margin pixels copy the first source pixel and right margin pixels copy the last
		// one, and the source row is then placed between them at _Amount.
		for (int i = 0; i < _Amount; i++)
		{
			_Row.CopyTo(0, row, i, 1);
			_Row.CopyTo(_Source.Count - 1, row, PixelWidth - 1 - i, 1);
		}
		_Row.CopyTo(0, row, _Amount, _Source.Count);
		this.CompleteScanline(row);
	}

	/// <summary>
	/// ReadRows works out its source position from y and skips source rows itself, so there is
	/// nothing to advance here.
	/// </summary>
	protected override void DiscardRows(int count)
	{
	}

	internal PadReader(Axes axes, [Borrowed] IMutableMeasurement source, int amount)
		: base(axes)
	{
		_Source = source;
		_Amount = amount;
		this.InheritExtent(source, null);
		InheritTransform(source, null);
		InheritAttributes(source, null);
		this.SetMapping(source.Mode);
		if (Transform != null)
		{
			// The transform is shifted by -amount in both axes, so georeferenced positions follow
			// the pixels moved by the margin.
			Transform = Transform.Offset(-amount, -amount);
		}
		this.SetDimensions(source.Count + amount * 2, source.Precision + amount * 2, source.Render);
		if (!NeedsBuffer)
		{
			return;
		}
		_Row = AudioChunk.Create(source);
		_RowIndex = -1;
	}
}

/// <summary>
/// Image node that rasterizes a function over a width by height grid, with the format and render
/// flags given.
/// </summary>
internal sealed class TileLayout : ImageNode
{
	private readonly RenderFlags2 _Render;
	private readonly IValueMarker _Function;
	private readonly int _Height;
	private readonly BufferOptions _Format;
	private readonly Matrix3 _Transform;
	private readonly int _Width;

	public override int GetHashCode()
	{
		return HashCodeCombiner.MixInt(base.GetHashCode(), 489281134);
	}

	protected override IMutableMeasurement CreateReader(Axes axes)
	{
		return new TileReader(axes, _Function, _Width, _Height, _Transform, _Format, _Render);
	}

	private Matrix3 DefaultTransform
	{
		get
		{
			// Combines a scale by 1/_Width and 1/_Height with a half-pixel translation through
			// Multiply.
			return Matrix3.Scale(1d / _Width, 1d / _Height, 1d).Multiply(Matrix3.Translation(0.5, 0.5));
		}
	}

	internal TileLayout(IValueMarker function, int width, int height, Matrix3 transform, BufferOptions format, RenderFlags2 render)
	{
		_Render = render;
		_Function = function;
		_Height = height;
		_Format = format;
		_Width = width;
		// An identity transform is replaced by DefaultTransform. Any other transform is used as it
		// is.
		_Transform = transform.Equals(Matrix3.Identity) ? DefaultTransform : transform;
	}
}

internal sealed class TileReader : ChannelNode
{
	private IColorFunction _Raster;
	private IScalarFunction _Scalar;
	private readonly Matrix3 _Transform;
	private IVectorFunction _Vector;

	protected override void ReleaseResources()
	{
		_Raster = null;
		_Scalar = null;
		_Vector = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// Evaluates the function at each pixel of the row, the pixel mapped through the transform:
	/// colours as they are, scalars as gray, vectors from -1..1 to 0..1 in red, green and blue.
	/// </summary>
	protected override void ReadRows(int row, AudioChunk output)
	{
		for (int x = 0; x < PixelWidth; x++)
		{
			Point2 p = _Transform.TransformPoint(x, row, 1d);
			if (_Raster != null)
			{
				output.Set(x, _Raster.Evaluate(p.X, p.Y, 0d));
			}
			else if (_Scalar != null)
			{
				output.SetValue(x, ToFixed(_Scalar.Evaluate(p.X, p.Y, 0d)));
			}
			else if (_Vector != null)
			{
				Vector3 v = _Vector.Evaluate(p.X, p.Y, 0d);
				output.SetPixel(x, ToFixed(v.X * 0.5 + 0.5), ToFixed(v.Y * 0.5 + 0.5), ToFixed(v.Z * 0.5 + 0.5), AudioChunk.MaxChannel);
			}
			else
			{
				output.Clear(x);
			}
		}
		EmitRow(output);
	}

	/// <summary>
	/// Each pixel depends only on its row and column, so skipped rows need no work.
	/// </summary>
	protected override void DiscardRows(int count)
	{
	}

	/// <summary>
	/// The function is cast to each of the three interfaces. ReadRows uses the first match in
	/// colour, scalar, vector order, so a function implementing several is always read as colour.
	/// With no match, every pixel is cleared.
	/// </summary>
	internal TileReader(Axes axes, IValueMarker function, int width, int height, Matrix3 transform, BufferOptions format, RenderFlags2 render)
		: base(axes)
	{
		_Transform = transform;
		_Raster = function as IColorFunction;
		_Scalar = function as IScalarFunction;
		_Vector = function as IVectorFunction;
		this.SetVisibility(Visibility.Visible);
		this.SetScale(1d);
		this.SetFormat(format, RenderFlags2.None);
		this.SetDimensions(width, height, render);
	}
}

/// <summary>
/// Puts an image onto a layer in two child stages. The image is first imported into a temporary
/// heightmap canvas, and that canvas is then projected onto Output with an optional projection and
/// datum.
/// </summary>
internal sealed class ImageProjectOperation : Operation, IRenderOptions
{
	internal IUnitValue Input;
	[Borrowed]
	private Drawing _Pending;
	[Borrowed]
	internal ILayerCanvas Output;
	internal ITransformSource Projection;
	internal ICopyable Datum;

	public static IBinder<Drawing> Provider
	{
		get
		{
			return ImageProjectDefinition.Provider.GetInstance();
		}
	}

	public override ConfigValue ToConfig()
	{
		return ImageProjectDefinition.Provider.GetInstance().Schema.CreateValue().NewInstance().SetConfigured("input", (IFactory)Input).SetConfigured("output", (IFactory)Output).SetConfigured("projection", (IFactory)Projection).SetConfigured("datum", (IFactory)Datum).Resolve(this);
	}

	public override string Name
	{
		get
		{
			return "Image.Project";
		}
	}

	public override void Cancel()
	{
		base.Cancel();
		Drawing pending;
		if ((pending = _Pending) == null)
		{
			return;
		}
		pending.Cancel();
	}

	/// <summary>
	/// Fluent setter used by deserialization. It sets Datum and returns this operation.
	/// </summary>
	public IRenderOptions WithMatrix(ICopyable datum)
	{
		Datum = datum;
		return this;
	}

	public IRenderOptions WithSource(ITransformSource projection)
	{
		Projection = projection;
		return this;
	}

	/// <summary>
	/// Reports problems to the collector instead of throwing. Without a Projection, both Output and
	/// the input must carry a geo-reference. With one, the projection must compose between the
	/// input and output layers.
	/// </summary>
	public override void Accept(ErrorCollector errors)
	{
		if (Projection == null && Output.Source == null)
		{
			errors.Report("output", (Diagnostic2)ConfigMessageFactory.Create("Output has no geo-reference.", ConfigMessageKind.Error), null);
		}
		IMeasurement info;
		try
		{
			// Coordinates are requested only when no Projection is given, because only then does
			// the input's own geo-reference matter.
			info = Input.GetInfo(Projection == null ? Axes.Coordinates : Axes.None);
		}
		catch (ArchiveIoException ex)
		{
			errors.Report("input", (Diagnostic2)ConfigMessageFactory.Create(ex.Message, ConfigMessageKind.Error), null);
			return;
		}
		catch (GeorefException ex)
		{
			errors.Report("input", (Diagnostic2)ConfigMessageFactory.Create(ex.Message, ConfigMessageKind.Error), null);
			return;
		}
		catch (ParseException ex)
		{
			// Parse errors are appended under "input". Leave sits in a finally so the nesting
			// stays balanced if Append throws.
			errors.Enter("input", null);
			try
			{
				errors.Append(ex.Errors);
			}
			finally
			{
				errors.Leave();
			}
			return;
		}
		if (Projection == null)
		{
			if (info.Source == null)
			{
				errors.Report("input", (Diagnostic2)ConfigMessageFactory.Create("Input has no geo-reference.", ConfigMessageKind.Error), null);
				return;
			}
		}
		else
		{
			try
			{
				Projection.Compose(info.Layer, Output.Layer, false, false);
			}
			catch (GeorefException ex)
			{
				errors.Report("projection", (Diagnostic2)ConfigMessageFactory.Create(ex.Message, ConfigMessageKind.Error), null);
			}
		}
	}

	protected override void ReleaseResources()
	{
		if (_Pending != null)
		{
			_Pending.Dispose();
			_Pending = null;
		}
		if (Output != null)
		{
			Output.Dispose();
			Output = null;
		}
		Input = null;
		Projection = null;
		Datum = null;
		base.ReleaseResources();
	}

	protected override void RunCore(IProgress progress)
	{
		// Progress is 200000 units, split as 100000 for each child stage through Repeat.
		progress.Begin(200000L);
		IMutableMeasurement image = Input.Normalize(Projection == null ? Axes.Data | Axes.Coordinates : Axes.Data);
		try
		{
			if (IsCancelled)
			{
				return;
			}
			// The temporary canvas matches the image's size, unit and reference, takes its
			// vertical range from the mapping's minimum and maximum, and uses a temp "hgt" file
			// whose format comes from the image's flags and render value.
			ISurfaceCanvas canvas = BaseLayer.Create(image.Count, image.Precision, image.Unit)
				.WithReference(image.Source)
				.WithRange(new VerticalRange(image.Mode.Minimum, image.Mode.Maximum))
				.WithFile(LocalFileSystem.CreateTempFile("hgt", true), HeightmapFormat.ForKind(image.Flags, image.Render));
			try
			{
				_Pending = new ImportPixelsOperation(canvas.Materialize(), null, Input, null, false, CubeCoord.Zero, ErrorCode.None, IntVector4.Zero);
				ModelLoader.Check((IDescribable)_Pending, "Image_Project.DoRun", null, null, null);
				_Pending.Execute(OperationRepeatExtensions.Repeat(progress, 100000));
				_Pending.Dispose();
				_Pending = null;
				// Stops between the stages when cancellation was requested, and the canvas is
				// still disposed.
				if (progress.IsCancellationRequested || IsCancelled)
				{
					return;
				}
				// The second stage reads the filled canvas and writes into the materialized
				// Output.
				_Pending = CellInfoFactory.Project((ILayerCanvas)canvas, Output.Materialize()).WithSource(Projection).WithMatrix(Datum);
				ModelLoader.Check((IDescribable)_Pending, "Image_Project.DoRun", null, null, null);
				_Pending.Execute(OperationRepeatExtensions.Repeat(progress, 100000));
				_Pending.Dispose();
				_Pending = null;
			}
			finally
			{
				canvas.Dispose();
			}
		}
		finally
		{
			image.Dispose();
		}
	}

	/// <summary>
	/// Output is borrowed: ReleaseResources disposes it along with any pending child.
	/// </summary>
	internal ImageProjectOperation(IUnitValue input, [Borrowed] ILayerCanvas output)
	{
		Input = input;
		Output = output;
	}
}

internal sealed class ImageProjectDefinition : ConfiguratorObject<Drawing>
{
	private readonly ClassType _Signature;

	public override ConfigType Schema
	{
		get
		{
			return _Signature;
		}
	}

	protected override Drawing Deserialize(ConfigValue value)
	{
		// Only values of this exact schema are rebuilt here. Projection and datum are applied
		// through the fluent setters.
		if (ReferenceEquals(value.ValueType, _Signature))
		{
			IUnitValue input = ImageNode.Descriptor.ReadArgument(value, "input");
			ILayerCanvas output = BaseLayer.Descriptor.ReadArgument(value, "output");
			ITransformSource projection = MapProjectionBase.Descriptor.ReadArgument(value, "projection");
			ICopyable datum = ProjectionFactory.Descriptor.ReadArgument(value, "datum");
			return ImageNodeExtensions.Project(input, output).WithSource(projection).WithMatrix(datum);
		}
		return base.Deserialize(value);
	}

	[Constructor]
	public ImageProjectDefinition()
	{
		// Registers "Tinman.Image.Project" with input and output, optional projection and datum,
		// and a computed "conversion" value produced by WriteConversion.
		_Signature = ClassType.NewBuilder("Tinman.Image.Project", (TinmanModule)TerrainCacheConfig.Instance)
			.Inherit((INamed)Operation.Registry)
			.Parameter("input", (INamed)ImageNode.Descriptor, (string)null)
			.Parameter("output", (INamed)BaseLayer.Descriptor, (string)null)
			.Parameter("projection", (INamed)MapProjectionBase.Descriptor, (ConfigValue)null, (string)null)
			.Parameter("datum", (INamed)ProjectionFactory.Descriptor, (ConfigValue)null, (string)null)
			.Computed("conversion", MapProjectionBase.Descriptor.Name, new Handler(WriteConversion), (ConfigValue)null)
			.Factory((IResolverFactory)this)
			.Build();
	}

	/// <summary>
	/// Writes the projection the operation would use. When none is set, one is built from the
	/// input's coordinate info, the output and the datum.
	/// </summary>
	private static void WriteConversion(IFactory owner, string name, ConfigValue target)
	{
		ImageProjectOperation operation = (ImageProjectOperation)owner;
		ITransformSource projection = operation.Projection;
		if (projection == null)
		{
			projection = GeorefUtil.CreateProjection((ISourced)operation.Input.GetInfo(Axes.Coordinates), (ISourced)operation.Output, operation.Datum);
		}
		projection.Metadata = projection.Metadata;
		target.CopyFrom(projection.ToConfig());
	}

	internal static readonly SingletonBase<ImageProjectDefinition> Provider = new DefaultSingleton<ImageProjectDefinition>();
}

/// <summary>
/// Image node that describes a seeded noise image. Equality compares all four settings and does not
/// consult the base class.
/// </summary>
internal sealed class DitherOperation : ImageNode
{
	private readonly int _Height;
	private readonly int _Seed;
	private readonly int _VoidPercent;
	private readonly int _Width;

	protected override bool IsEqualTo(ImageNode other)
	{
		DitherOperation operation;
		if ((operation = other as DitherOperation) == null)
		{
			return false;
		}
		return _Height == operation._Height && _Seed == operation._Seed && _VoidPercent == operation._VoidPercent && _Width == operation._Width;
	}

	protected override IMutableMeasurement CreateReader(Axes axes)
	{
		return new DitherReader(axes, _Width, _Height, _VoidPercent, _Seed);
	}

	protected override ConfigValue CreateConfigValue()
	{
		return ImageOperations.Factory.GetInstance().RandomOp.CreateValue().NewInstance().SetLong("width", (long)_Width).SetLong("height", (long)_Height).SetLong("void", (long)_VoidPercent).SetLong("seed", (long)_Seed);
	}

	internal DitherOperation(int seed, int width, int height, int voidPercent = 0)
	{
		_Width = width;
		_Height = height;
		_VoidPercent = voidPercent;
		_Seed = seed;
	}
}

internal sealed class DitherReader : ChannelNode
{
	/// <summary>
	/// Running hash updated by state = state * 37 + value with int wraparound. Each row mixes in y
	/// and then every x. Pixel values therefore depend on every row read before, which is why
	/// DiscardRows applies the same updates.
	/// </summary>
	private int _State;
	private readonly int _VoidThreshold;

	protected override void ReadRows(int y, AudioChunk row)
	{
		_State = _State * 37 + y;
		for (int x = 0; x < PixelWidth; x++)
		{
			_State = _State * 37 + x;
			// The low 8 bits below the threshold make a pixel void. Example: voidPercent 50 gives
			// threshold 127, so 127 of 256 values are void, about 49.6 percent.
			if ((_State & 255) < _VoidThreshold)
			{
				row.SetVoid(x);
			}
			else
			{
				row.SetValue(x, _State);
			}
		}
		this.CompleteScanline(row);
	}

	protected override void DiscardRows(int count)
	{
		// Replays the same updates as ReadRows for each skipped row, starting from Channels, so
		// later rows match a full read.
		int y = Channels;
		while (count-- > 0)
		{
			_State = _State * 37 + y;
			y++;
			for (int x = 0; x < PixelWidth; x++)
			{
				_State = _State * 37 + x;
			}
		}
	}

	internal DitherReader(Axes axes, int width, int height, int voidPercent, int seed)
		: base(axes)
	{
		_State = seed;
		// Integer division maps 0 to 100 onto 0 to 255. Example: 10 percent gives 25.
		_VoidThreshold = voidPercent * 255 / 100;
		SetGamma(-2.2);
		this.SetMapping(ColorMapping.Linear);
		this.SetDimensions(width, height, RenderFlags2.Standard);
	}
}
