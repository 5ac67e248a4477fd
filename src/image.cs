/// <summary>
/// Image sources and the row-producing tiles behind them. ConstantImage compares equal on size and
/// colour, writes itself as a Constant element, and yields a ConstantColorRaster that fills each
/// row with its colour. CoverageImage wraps a source with a coverage tag and wrap flag.
/// AveragingTile emits 2×2 pixel averages of its source, one pixel smaller each way.
/// </summary>
sealed class ConstantImage:ImageSource
{
	readonly long color;
	readonly int height;
	readonly int width;
	public override IUnitValue Resolve()
	{
		return this;
	}
	protected override bool IsEqualTo(ImageSource other)
	{
		if(other is ConstantImage image)
		{
			return color==image.color&&height==image.height&&width==image.width;
		}
		return false;
	}
	protected override IMutableMeasurement CreateTile(Axes axes)
	{
		return new ConstantColorRaster(axes,width,height,color);
	}
	protected override ConfigValue ToConfig()
	{
		return ImageOperations.Factory.GetInstance().ConstantOp.DefaultValue().NewInstance()
		.SetLong("width",(long)width)
		.SetLong("height",(long)height)
		.SetChild("color",PackedColor.BaseColors.ToValue(color));
	}
	internal ConstantImage(int W,int H,long Rgb)
	{
		width=W;
		height=H;
		color=Rgb;
	}
}
sealed class ConstantColorRaster:ChannelNode
{
	readonly long color;
	protected override void ReadRows(int row,AudioChunk chunk)
	{
		for(int x=0;x<Width;x++)
		{
			chunk.SetColor(x,color);
		}
		Output(chunk);
	}
	/// <summary>
	/// Nothing to skip: every row is the same colour and no source is read.
	/// </summary>
	protected override void DiscardRows(int rows)
	{
	}
	internal ConstantColorRaster(Axes axes,int width,int height,long Color):base(axes)
	{
		color=Color;
		Initialize(width,height,ErrorFactory.FormatOf(Color));
	}
}
sealed class CoverageImage:DerivedImage
{
	readonly Visibility coverage;
	readonly bool wrap;
	public override int GetHashCode()
	{
		return HashCodeCombiner.MixInt(base.GetHashCode(),2025501689);
	}
	/// <summary>
	/// Returns itself when coverage and wrap already match. Otherwise it rebuilds from the wrapped
	/// Source, so a change replaces this wrapper instead of nesting another.
	/// </summary>
	public override IUnitValue WithCoverage(Visibility requestedCoverage,bool requestedWrap=false)
	{
		if(coverage==requestedCoverage&&wrap==requestedWrap)
		{
			return this;
		}
		return ((ISelfFactory<IUnitValue>)Source).CreateTaggedOrDefault(requestedCoverage,requestedWrap);
	}
	protected override bool IsEqualTo(ImageSource other)
	{
		if(other is CoverageImage image)
		{
			return coverage==image.coverage&&wrap==image.wrap&&base.IsEqualTo(other);
		}
		return false;
	}
	protected override IMutableMeasurement CreateTile(Axes axes)
	{
		return ((ISelfFactory<IMutableMeasurement>)Source.Normalize(axes)).CreateTaggedOrDefault(coverage,wrap);
	}
	protected override ConfigValue ToConfig()
	{
		return ImageOperations.Factory.GetInstance().CoverageOp.DefaultValue().NewInstance()
		.SetConfigured("image",(IFactory)Source)
		.SetChild("coverage",ErrorFactory.CoverageType.ToValue(coverage))
		.SetLong("op",(long)(wrap?2:1));
	}
	internal CoverageImage(IUnitValue source,Visibility Coverage,bool Wrap):base(source)
	{
		coverage=Coverage;
		wrap=Wrap;
	}
}
sealed class AveragingTile:ChannelNode
{
	/// <summary>
	/// Current and previous index the two row buffers and swap on each row. Pending means the top
	/// row for the next output is not yet loaded.
	/// </summary>
	int current;
	bool pending;
	int previous;
	[Borrowed]
	IMutableMeasurement source;
	AudioChunk[] rows;
	public override IMutableMeasurement CreateBlank()
	{
		source=source.CreateBlank();
		return this;
	}
	protected override void ReleaseResources()
	{
		if(source!=null)
		{
			source.Dispose();
			source=null;
		}
		rows=null;
		base.ReleaseResources();
	}
	protected override void ReadRows(int row,AudioChunk chunk)
	{
		// When pending, both rows are read. Otherwise the last bottom row becomes the top by
		// swapping indices, and only one new row is read.
		if(pending)
		{
			pending=false;
			source.IndexOf(rows[previous]);
		}
		else
		{
			var swap=current;
			current=previous;
			previous=swap;
		}
		source.IndexOf(rows[current]);
		var top=rows[previous].Data;
		var bottom=rows[current].Data;
		int topR=top[0];
		int topG=top[1];
		int topB=top[2];
		int topA=top[3];
		int bottomR=bottom[0];
		int bottomG=bottom[1];
		int bottomB=bottom[2];
		int bottomA=bottom[3];
		// Index starts at the second pixel, four ints per pixel, so pixel x pairs with x+1.
		// Averages round to nearest: 10, 11, 12, 13 gives (46+2)>>2=12. A negative red in any of
		// the four inputs voids the output pixel.
		int index=4;
		for(int x=0;x<Width;x++)
		{
			int nextTopR=top[index];
			int nextBottomR=bottom[index++];
			int nextTopG=top[index];
			int nextBottomG=bottom[index++];
			int nextTopB=top[index];
			int nextBottomB=bottom[index++];
			int nextTopA=top[index];
			int nextBottomA=bottom[index++];
			if(topR<0||nextTopR<0||bottomR<0||nextBottomR<0)
			{
				chunk.SetVoid(x);
			}
			else
			{
				chunk.SetPixel
				(	x,
					(topR+nextTopR+bottomR+nextBottomR+2)>>2,
					(topG+nextTopG+bottomG+nextBottomG+2)>>2,
					(topB+nextTopB+bottomB+nextBottomB+2)>>2,
					(topA+nextTopA+bottomA+nextBottomA+2)>>2
				);
			}
			topR=nextTopR;
			topG=nextTopG;
			topB=nextTopB;
			topA=nextTopA;
			bottomR=nextBottomR;
			bottomG=nextBottomG;
			bottomB=nextBottomB;
			bottomA=nextBottomA;
		}
		Output(chunk);
	}
	/// <summary>
	/// Output row r needs source rows r and r+1. Without pending, the source is past the bottom
	/// row, so count-1 rows are skipped; with pending, it stands at the unread top row, so one more
	/// is skipped.
	/// </summary>
	protected override void DiscardRows(int count)
	{
		if(count==0)
		{
			return;
		}
		if(pending)
		{
			source.Resize(1);
		}
		source.Resize(count-1);
		pending=true;
	}
	/// <summary>
	/// Starting with pending set makes the first ReadRows fill both buffers, and the georeference
	/// moves by half a pixel in each axis.
	/// </summary>
	internal AveragingTile(Axes axes,[Borrowed] IMutableMeasurement Source):base(axes)
	{
		source=Source;
		InheritGeoref(Source,null);
		InheritValues(Source,null);
		InheritRange(Source,null);
		SetMode(Source.Mode);
		SetCoverage(Visibility.None);
		current=1;
		pending=true;
		if(Georef!=null)
		{
			Georef=Georef.Translate(-0.5,-0.5);
		}
		Initialize(Source.Count-1,Source.Precision-1,Source.Render|RenderFlags2.Filtered);
		if(!NeedsBuffer)
		{
			return;
		}
		rows=new AudioChunk[2];
		rows[0]=AudioChunk.Create(Source);
		rows[1]=AudioChunk.Create(Source);
	}
}
