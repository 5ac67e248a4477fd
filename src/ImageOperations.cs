/// <summary>
/// Maps configuration values onto image objects. The constructor builds one class type per image
/// operation, each extending a single abstract image type. Deserialize tests an element's type
/// against those class types in turn and makes the matching factory call with the fields that type
/// declares. Apply adds a parse check for function expressions and reports failures to the error
/// collector instead of throwing. Image classes reach the class types through the static Factory to
/// write themselves back as configuration, so field names and numeric encodings must stay in step
/// in both directions.
/// </summary>
sealed class ImageOperations:ConfiguratorObject<IUnitValue>
{
	/// <summary>
	/// Each class type is assigned once in the constructor, and Deserialize uses it to recognise an
	/// element's kind. The internal ones are also read by image classes, such as ConstantImage and
	/// CoverageImage, when they build their configuration form.
	/// </summary>
	internal readonly ClassType AdjustOp;
	internal readonly ClassType AlphaToCoverageOp;
	internal readonly ClassType IntensityFromOp;
	internal readonly ClassType ClipOp;
	internal readonly ClassType BinaryOp;
	internal readonly ClassType CombineOp;
	internal readonly ClassType ConstantOp;
	internal readonly ClassType CoverageOp;
	internal readonly ClassType CropOp;
	internal readonly ClassType EncodeNormalsOp;
	internal readonly ClassType FileOp;
	internal readonly ClassType FunctionOp;
	internal readonly ClassType GammaOp;
	internal readonly ClassType GeorefOp;
	internal readonly ClassType GridOp;
	internal readonly ClassType HeightmapRegionOp;
	internal readonly ClassType IntensityToOp;
	internal readonly ClassType InvertOp;
	internal readonly ClassType LayerOp;
	internal readonly ClassType NoDataOp;
	internal readonly ClassType PadOp;
	internal readonly ClassType ProceduralColorOp;
	internal readonly ClassType ProceduralScalarOp;
	internal readonly ClassType ProceduralVectorOp;
	internal readonly ClassType PyramidRegionOp;
	internal readonly ClassType RandomOp;
	internal readonly ClassType RangeOp;
	internal readonly ClassType RawOp;
	internal readonly ClassType ScaleOp;
	internal readonly ClassType SharpenOp;
	internal readonly ClassType SmoothOp;
	/// <summary>
	/// Abstract root that every operation type extends, directly or through the procedural base; it
	/// is also what Schema returns.
	/// </summary>
	readonly ClassType ImageType;
	internal readonly ClassType ValuesOp;
	readonly ClassType VerticalOp;

	public override ConfigType Schema=>ImageType;

	/// <summary>
	/// Only Function elements get an extra check here. The text is parsed against the tone-curve
	/// parameter scope and the resulting transform is discarded, so the call matters only for the
	/// ParseException it may raise. That exception becomes an error on the "function" field at the
	/// value's origin, and every other element type passes through unchecked.
	/// </summary>
	public override void Apply(ConfigValue Value,ErrorCollector Errors)
	{
		if(Value.ValueType==FunctionOp)
		{
			VariableScope scope=ToneCurve.CreateCurveParameters();
			try
			{
				var text=Value.GetString("function",false);
				ToneCurve.CreateTransform((IResolver)scope,text);
			}
			catch(ParseException ex)
			{
				Errors.Add("function",(Diagnostic2)ConfigMessageFactory.Create(ex.Message,ConfigMessageKind.Error),(ExpressionNode)Value.OriginInfo);
			}
		}
	}

	/// <summary>
	/// The branches run in a fixed order and the first type match returns. Optional image fields
	/// declared with a null default can arrive as null, which some branches test for and others
	/// pass straight on.
	/// </summary>
	protected override IUnitValue Deserialize(ConfigValue Element)
	{
		var kind=Element.ValueType;
		if(kind==AdjustOp)
		{
			var image=Get(Element,"image");
			// Brightness and saturation are clamped to the same -1000..1000 range that the field
			// rule states, so 1500 would reach CreateFromCount as 1000.
			var brightness=MathUtil.Clamp(Element.GetInt("brightness"),-1000,1000);
			var saturation=MathUtil.Clamp(Element.GetInt("saturation"),-1000,1000);
			return ((ISelfFactory<IUnitValue>)image).CreateFromCount(brightness,saturation);
		}
		if(kind==AlphaToCoverageOp)
		{
			return Get(Element,"image").CreateDefault();
		}
		if(kind==ClipOp)
		{
			var image=Get(Element,"image");
			var x=(int)Element.GetNumber("x");
			var y=(int)Element.GetNumber("y");
			var width=(int)Element.GetNumber("width");
			var height=(int)Element.GetNumber("height");
			return image.CreateRect(x,y,width,height);
		}
		if(kind==IntensityToOp)
		{
			var second=Get(Element,"second");
			var channel=ErrorFactory.ChannelType.Get(Element,"channel");
			var first=Get(Element,"first");
			// "first" is declared with a null default, so leaving it out selects the one-argument
			// IntensityTo overload rather than passing null.
			if(first==null)
			{
				return ((ISelfFactory<IUnitValue>)second).IntensityTo(channel);
			}
			return ((ISelfFactory<IUnitValue>)second).IntensityTo(channel,first);
		}
		if(kind==IntensityFromOp)
		{
			var image=Get(Element,"image");
			var channel=ErrorFactory.ChannelType.Get(Element,"channel");
			return image.IntensityFrom(channel);
		}
		if(kind==CombineOp)
		{
			var image=Get(Element,"image");
			var intensity=Get(Element,"intensity");
			var red=Get(Element,"red");
			var green=Get(Element,"green");
			var blue=Get(Element,"blue");
			var alpha=Get(Element,"alpha");
			// Every Combine input is optional, so any of these may be null when handed
			// positionally to ImageSource.Combine.
			var void2=Get(Element,"void");
			return ImageSource.Combine(image,intensity,red,green,blue,alpha,void2);
		}
		if(kind==ConstantOp)
		{
			int width=(int)Element.GetNumber("width");
			int height=(int)Element.GetNumber("height");
			long color=PackedColor.BaseColors.Get(Element,"color");
			return ImageSource.Constant(width,height,color);
		}
		if(kind==CropOp)
		{
			var image=Get(Element,"image");
			long color=PackedColor.BaseColors.Get(Element,"color");
			var amount=Element.GetInt("width");
			return ((ISelfFactory<IUnitValue>)image).CreateFromTicks(color,amount);
		}
		if(kind==EncodeNormalsOp)
		{
			var normal=Get(Element,"normal");
			var map=Get(Element,"map");
			return ImageSource.EncodeNormals(normal,map);
		}
		if(kind==CoverageOp)
		{
			var image=Get(Element,"image");
			var coverage=ErrorFactory.CoverageType.Get(Element,"coverage");
			var op=Element.GetInt("op");
			// The CoverageOp enum lists Reinterpret, Resample and ResampleWrapX in that order. Op
			// 0 tags the image directly. Op 1 calls CreateTaggedOrDefault with wrap false, and op
			// 2 with wrap true, because op!=1 holds. CoverageImage.ToConfig writes 1 or 2 back, so
			// this mapping must not change on its own.
			if(op==0)
			{
				return image.CreateTagged(coverage);
			}
			return ((ISelfFactory<IUnitValue>)image).CreateTaggedOrDefault(coverage,op!=1);
		}
		if(kind==FileOp)
		{
			var data=DataSource.Schema.Get(Element,"data");
			// The format string defaults to the key of ImageDefaults.Default when the field is
			// absent and is turned into a format by ImageDefaults.Parse.
			var format=ImageDefaults.Parse(Element.GetString("format",false));
			return ImageSource.FromFile(data,format);
		}
		if(kind==FunctionOp)
		{
			var image=Get(Element,"image");
			var function=Element.GetString("function",false);
			var channel=ErrorFactory.ChannelType.Get(Element,"channel");
			return ((ISelfFactory<IUnitValue>)image).CreateFromName(function,channel);
		}
		if(kind==GeorefOp)
		{
			var georef=Raster.TypeInfo.Get(Element,"georef");
			return Get(Element,"image").CreateFromSource(georef);
		}
		if(kind==GridOp)
		{
			var columns=(int)Element.GetNumber("columns");
			var overlap=(int)Element.GetNumber("overlap");
			var images=GetArray(Element.GetChild("images",false));
			return ImageSource.Grid(columns,overlap,images);
		}
		if(kind==HeightmapRegionOp)
		{
			var heightmap=BaseLayer.Descriptor.Get(Element,"heightmap");
			var layer=LayerSet.Descriptor.Get(Element,"layer");
			var region=CubemapRect.Descriptor.Get(Element,"region");
			// Stride is clamped to 1..1073741824 before rounding, so zero or a negative value such
			// as -5 becomes 1. The rounding therefore never sees a value below 1 or above that
			// bound.
			var stride=MathUtil.RoundUpToPowerOfTwo(MathUtil.Clamp(Element.GetInt("stride"),1,1073741824));
			return CellInfoFactory.CreateRegion(heightmap,layer,region,stride);
		}
		if(kind==LayerOp)
		{
			var image=Get(Element,"image");
			var layer=LayerSet.Descriptor.Get(Element,"layer");
			var format=ErrorFactory.FormatType.Get(Element,"format");
			return ((ISelfFactory<IUnitValue>)image).CreateWithFlags(layer,format);
		}
		if(kind==RangeOp)
		{
			var image=Get(Element,"image");
			var range=ColorMapping.Descriptor.Get(Element,"range");
			var reinterpret=Element.GetBool("reinterpret");
			return ((ISelfFactory<IUnitValue>)image).WithRange(range,reinterpret);
		}
		if(kind==NoDataOp)
		{
			var image=Get(Element,"image");
			var nodata=Element.GetNumber("nodata");
			return image.CreateFromRatio(nodata);
		}
		if(kind==GammaOp)
		{
			var image=Get(Element,"image");
			var gamma=Element.GetNumber("gamma");
			return image.CreateFromScale(gamma);
		}
		if(kind==PadOp)
		{
			var image=Get(Element,"image");
			var amount=Element.GetInt("amount");
			return ((ISelfFactory<IUnitValue>)image).CreateSized(amount);
		}
		if(kind==PyramidRegionOp)
		{
			var pyramid=PixelPyramidBase.SharedCache.Get(Element,"pyramid");
			var level=Element.GetInt("level");
			var region=CubemapRect.Descriptor.Get(Element,"region");
			return PyramidExtensions.CreateTransform(pyramid,level,region);
		}
		if(kind==RandomOp)
		{
			var width=Element.GetInt("width");
			var height=Element.GetInt("height");
			// The void share is clamped to 0..100 to match the field rule.
			var void2=MathUtil.Clamp(Element.GetInt("void"),0,100);
			// The seed field defaults to zero, so every Random element without a seed passes the
			// same value.
			return ImageSource.Random(width,height,void2,Element.GetInt("seed"));
		}
		if(kind==RawOp)
		{
			var data=DataSource.Schema.Get(Element,"data");
			var offset=(long)Element.GetNumber("offset");
			var width=Element.GetInt("width");
			var height=Element.GetInt("height");
			var layout=PixelLayout.Descriptor.Get(Element,"layout");
			var stride=Element.GetInt("stride");
			// Offset is read as a long and passed after layout, matching ImageSource.Raw's
			// parameter order rather than the order the fields are read in.
			return ImageSource.Raw(data,width,height,layout,offset,stride);
		}
		if(kind==ScaleOp)
		{
			var image=Get(Element,"image");
			var width=(int)Element.GetNumber("width");
			var height=(int)Element.GetNumber("height");
			var mode=ErrorFactory.ScaleModeType.Get(Element,"mode");
			// Both sizes zero returns the input itself with no resize wrapper, and the mode is
			// ignored. If only one side is zero, ImageResizeSource receives it as given.
			if(width==0&&height==0)
			{
				return image;
			}
			return new ImageResizeSource(image,width,height,mode);
		}
		if(kind==SharpenOp)
		{
			var original=Get(Element,"original");
			var detail=Get(Element,"detail");
			var scale=(float)Element.GetNumber("scale");
			var downsample=Element.GetInt("downsample");
			return new UnsharpMaskSource(original,detail,scale,downsample);
		}
		if(kind==InvertOp)
		{
			var image=Get(Element,"image");
			var channel=ErrorFactory.ChannelType.Get(Element,"channel");
			return image.CreateFromKind(channel);
		}
		if(kind==BinaryOp)
		{
			var first=Get(Element,"first");
			var op=PackedColor.ColorOperations.Get(Element,"op");
			var second=Get(Element,"second");
			return first.Merge(second,op);
		}
		if(kind==SmoothOp)
		{
			return Get(Element,"image").CreateNew();
		}
		if(kind==VerticalOp)
		{
			var image=Get(Element,"image");
			var unit=UnitOfMeasure.Descriptor.Get(Element,"unit");
			var datum=VerticalDatum.Descriptor.Get(Element,"datum");
			// A GeorefException from the spatial info lookup is treated like a null source, and
			// the image is returned unchanged. Otherwise the source raster is reprojected to the
			// optional unit and datum, both null by default, and reattached with CreateFromSource.
			Raster georef;
			try
			{
				georef=image.GetInfo(Axes.Spatial).Source;
			}
			catch(GeorefException)
			{
				georef=null;
			}
			if(georef!=null)
			{
				georef=georef.Reproject(unit,datum);
				return image.CreateFromSource(georef);
			}
			return image;
		}
		if(kind==ValuesOp)
		{
			var image=Get(Element,"image");
			var values=Element.GetChild("values",false);
			// A missing "values" field yields an image built from Interval.Empty; otherwise
			// ValueList.Descriptor decodes the child.
			if(values.IsNull)
			{
				return image.CreateFromUnit(Interval.Empty);
			}
			else
			{
				return image.CreateFromUnit(ValueList.Descriptor.FromValue(values));
			}
		}
		if(kind==ProceduralColorOp)
		{
			// The three procedural branches differ only in which registry decodes "function". All
			// of them share CreateProcedural for the fields inherited from the procedural base.
			return CreateProcedural(Element,(IValueMarker)ColorFunctionBase.Schema2.Get(Element,"function"));
		}
		if(kind==ProceduralScalarOp)
		{
			return CreateProcedural(Element,(IValueMarker)ScalarNodeBase.NodeRegistry.Get(Element,"function"));
		}
		if(kind==ProceduralVectorOp)
		{
			return CreateProcedural(Element,(IValueMarker)VectorFunction.Registry.Get(Element,"function"));
		}
		// Any type not matched above falls through to the base implementation.
		return base.Deserialize(Element);
	}

	/// <summary>
	/// ImageType is built first because every operation type extends it. Its "info" property is
	/// filled by WriteInfo, and this object serves as its resolver. The coverage enum is built
	/// before CoverageOp uses it, and the abstract procedural base before its three subtypes. Field
	/// rules are expressions over the field's value, written as #.
	/// </summary>
	[Constructor]
	public ImageOperations()
	{
		//	Base type of all image operations.
		ImageType=ClassType.NewBuilder("Tinman.Image",TerrainCacheConfig.Instance)
			.MakeAbstract()
			.Property("info",ImageNodeBase.Registry.Name,new Handler(WriteInfo),(ConfigValue)null)
			.Resolver(this)
			.Build();
		AdjustOp=ClassType.NewBuilder("Tinman.Image.Adjust",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("brightness",ConfigType.Number,ConfigValue.ZeroValue,"# >= -1000 && # <= 1000")
			.Field("saturation",ConfigType.Number,ConfigValue.ZeroValue,"# >= -1000 && # <= 1000")
			.Build();
		AlphaToCoverageOp=ClassType.NewBuilder("Tinman.Image.AlphaToCoverage",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Build();
		ClipOp=ClassType.NewBuilder("Tinman.Image.Clip",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("x",ConfigType.Number,"# >= 0")
			.Field("y",ConfigType.Number,"# >= 0")
			.Field("width",ConfigType.Number,"# >= 0")
			.Field("height",ConfigType.Number,"# >= 0")
			.Build();
		// "first" is the only optional image here, matching the null test in Deserialize.
		IntensityToOp=ClassType.NewBuilder("Tinman.Image.IntensityTo",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("second",(ConfigType)ImageType,"# != null")
			.Field("channel",(INamed)ErrorFactory.ChannelType,(string)null)
			.Field("first",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Build();
		IntensityFromOp=ClassType.NewBuilder("Tinman.Image.IntensityFrom",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("channel",(INamed)ErrorFactory.ChannelType,(string)null)
			.Build();
		CombineOp=ClassType.NewBuilder("Tinman.Image.Combine",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Field("intensity",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Field("red",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Field("green",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Field("blue",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Field("alpha",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Field("void",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Build();
		ConstantOp=ClassType.NewBuilder("Tinman.Image.Constant",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("color",PackedColor.BaseColors.Name,(string)null)
			.Field("width",ConfigType.Number,ConfigValue.OneValue,"# > 0")
			.Field("height",ConfigType.Number,ConfigValue.OneValue,"# > 0")
			.Build();
		// The enum order fixes the numbers 0, 1 and 2 that Deserialize branches on and that
		// CoverageImage.ToConfig writes.
		var coverageOp=EnumType.Create("Tinman.Image.CoverageOp",TerrainCacheConfig.Instance)
			.Add("Reinterpret",(string)null)
			.AddNext("Resample",null)
			.AddNext("ResampleWrapX",null)
			.Build();
		CoverageOp=ClassType.NewBuilder("Tinman.Image.Coverage",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("coverage",(INamed)ErrorFactory.CoverageType,(string)null)
			.Field("op",(ConfigType)coverageOp,coverageOp.DefaultValue(),(string)null)
			.Build();
		CropOp=ClassType.NewBuilder("Tinman.Image.Crop",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("color",(INamed)PackedColor.BaseColors,PackedColor.BaseColors.ToValue(-281474976710656L),(string)null)
			.Field("width",ConfigType.Number,ConfigValue.OneValue,"# >= 0")
			.Build();
		EncodeNormalsOp=ClassType.NewBuilder("Tinman.Image.EncodeNormals",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("normal",(ConfigType)ImageType,"# != null")
			.Field("map",(ConfigType)ImageType,(ConfigValue)null,(string)null)
			.Build();
		FileOp=ClassType.NewBuilder("Tinman.Image.File",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("data",DataSource.Schema.Name,"# != null")
			.Field("format",ConfigType.String,ConfigValue.NewString(ImageDefaults.Default.Key),(string)null)
			.Build();
		// This "function" text is what Apply parse-checks before Deserialize hands it to
		// CreateFromName.
		FunctionOp=ClassType.NewBuilder("Tinman.Image.Function",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("function",ConfigType.String,"# != null")
			.Field("channel",(INamed)ErrorFactory.ChannelType,ErrorFactory.ChannelType.ToValue(ElementKind.Default),(string)null)
			.Build();
		GammaOp=ClassType.NewBuilder("Tinman.Image.Gamma",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("gamma",ConfigType.Number,(string)null)
			.Build();
		GeorefOp=ClassType.NewBuilder("Tinman.Image.Georef",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("georef",(INamed)Raster.TypeInfo,(string)null)
			.Build();
		GridOp=ClassType.NewBuilder("Tinman.Image.Grid",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("images",(ConfigType)ImageType.ArrayOf(),"# != null")
			.Field("columns",ConfigType.Number,"# > 0")
			.Field("overlap",ConfigType.Number,ConfigValue.ZeroValue,"# >= 0")
			.Build();
		HeightmapRegionOp=ClassType.NewBuilder("Tinman.Image.HeightmapRegion",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("heightmap",(INamed)BaseLayer.Descriptor,"# != null")
			.Field("layer",(INamed)LayerSet.Descriptor,(string)null)
			.Field("region",(INamed)CubemapRect.Descriptor,"# != null")
			.Field("stride",ConfigType.Number,"# > 0")
			.Build();
		LayerOp=ClassType.NewBuilder("Tinman.Image.Layer",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("layer",(INamed)LayerSet.Descriptor,LayerSet.Descriptor.ToValue(BufferOptions.None),(string)null)
			.Field("format",(INamed)ErrorFactory.FormatType,ErrorFactory.FormatType.ToValue(RenderFlags2.None),(string)null)
			.Build();
		NoDataOp=ClassType.NewBuilder("Tinman.Image.NoData",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("nodata",ConfigType.Number,(string)null)
			.Build();
		PadOp=ClassType.NewBuilder("Tinman.Image.Pad",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("amount",ConfigType.Number,ConfigValue.OneValue,"# >= 0")
			.Build();
		PyramidRegionOp=ClassType.NewBuilder("Tinman.Image.PyramidRegion",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("pyramid",(INamed)PixelPyramidBase.SharedCache,"# != null")
			.Field("level",ConfigType.Number,"# >= 0")
			.Field("region",(INamed)CubemapRect.Descriptor,"# != null")
			.Build();
		RandomOp=ClassType.NewBuilder("Tinman.Image.Random",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("width",ConfigType.Number,"# > 0")
			.Field("height",ConfigType.Number,"# > 0")
			.Field("void",ConfigType.Number,ConfigValue.ZeroValue,"# >= 0 && # <= 100")
			.Field("seed",ConfigType.Number,ConfigValue.ZeroValue,(string)null)
			.Build();
		RangeOp=ClassType.NewBuilder("Tinman.Image.Range",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("range",(INamed)ColorMapping.Descriptor,(string)null)
			.Field("reinterpret",ConfigType.Bool,ConfigValue.FalseValue,(string)null)
			.Build();
		RawOp=ClassType.NewBuilder("Tinman.Image.Raw",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("data",(INamed)DataSource.Schema,"# != null")
			.Field("width",ConfigType.Number,"# > 0")
			.Field("height",ConfigType.Number,"# > 0")
			.Field("layout",(INamed)PixelLayout.Descriptor,(string)null)
			.Field("offset",ConfigType.Number,ConfigValue.ZeroValue,"# >= 0")
			.Field("stride",ConfigType.Number,ConfigValue.ZeroValue,"# >= 0")
			.Build();
		// Zero is allowed for width and height because both zero means "keep the input" in
		// Deserialize.
		ScaleOp=ClassType.NewBuilder("Tinman.Image.Scale",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("width",ConfigType.Number,"# >= 0")
			.Field("height",ConfigType.Number,"# >= 0")
			.Field("mode",(INamed)ErrorFactory.ScaleModeType,ErrorFactory.ScaleModeType.ToValue(Alignment2.Default),(string)null)
			.Build();
		SharpenOp=ClassType.NewBuilder("Tinman.Image.Sharpen",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("original",(ConfigType)ImageType,"# != null")
			.Field("detail",(ConfigType)ImageType,"# != null")
			.Field("scale",ConfigType.Number,ConfigValue.OneValue,"# > 0")
			.Field("downsample",ConfigType.Number,ConfigValue.NewNumber(4d),"# > 0")
			.Build();
		InvertOp=ClassType.NewBuilder("Tinman.Image.Invert",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("channel",(INamed)ErrorFactory.ChannelType,(string)null)
			.Build();
		BinaryOp=ClassType.NewBuilder("Tinman.Image.Op",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("first",(ConfigType)ImageType,"# != null")
			.Field("op",(INamed)PackedColor.ColorOperations,(string)null)
			.Field("second",(ConfigType)ImageType,"# != null")
			.Build();
		SmoothOp=ClassType.NewBuilder("Tinman.Image.Smooth",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Build();
		// Unit and datum default to null and are passed to Reproject exactly as read.
		VerticalOp=ClassType.NewBuilder("Tinman.Image.Vertical",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("unit",(INamed)UnitOfMeasure.Descriptor,(ConfigValue)null,(string)null)
			.Field("datum",(INamed)VerticalDatum.Descriptor,(ConfigValue)null,(string)null)
			.Build();
		ValuesOp=ClassType.NewBuilder("Tinman.Image.Values",TerrainCacheConfig.Instance)
			.Extends(ImageType)
			.Field("image",(ConfigType)ImageType,"# != null")
			.Field("values",(INamed)ValueList.Descriptor,(string)null)
			.Build();
		//	Base type for all procedural images.
		var procedural=ClassType.NewBuilder("Tinman.Image.Procedural",TerrainCacheConfig.Instance)
			.MakeAbstract()
			.Extends(ImageType)
			.Field("width",ConfigType.Number,"# > 0")
			.Field("height",ConfigType.Number,"# > 0")
			.Field("transform",(INamed)MatrixCodec.Descriptor,(ConfigValue)null,(string)null)
			.Field("format",(INamed)ErrorFactory.FormatType,ErrorFactory.FormatType.ToValue(RenderFlags2.Vector3Float),(string)null)
			.Field("layer",(INamed)LayerSet.Descriptor,LayerSet.Descriptor.ToValue(BufferOptions.None),(string)null)
			.Build();
		// The three procedural types extend the abstract base built above. They inherit width,
		// height, transform, format and layer, which CreateProcedural reads, and add only their
		// own "function" field.
		ProceduralColorOp=ClassType.NewBuilder("Tinman.Image.Procedural.Color",TerrainCacheConfig.Instance)
			.Extends(procedural)
			.Field("function",(INamed)ColorFunctionBase.Schema2,"# != null")
			.Build();
		ProceduralScalarOp=ClassType.NewBuilder("Tinman.Image.Procedural.Scalar",TerrainCacheConfig.Instance)
			.Extends(procedural)
			.Field("function",(INamed)ScalarNodeBase.NodeRegistry,"# != null")
			.Build();
		ProceduralVectorOp=ClassType.NewBuilder("Tinman.Image.Procedural.Vector",TerrainCacheConfig.Instance)
			.Extends(procedural)
			.Field("function",(INamed)VectorFunction.Registry,"# != null")
			.Build();
	}

	/// <summary>
	/// A missing "transform" becomes Matrix3.Identity, so ImageSource.Procedural always receives a
	/// matrix. Format and layer fall back to the defaults declared on the procedural base,
	/// Vector3Float and no layer options.
	/// </summary>
	static IUnitValue CreateProcedural(ConfigValue Element,IValueMarker Function)
	{
		int width=Element.GetInt("width");
		int height=Element.GetInt("height");
		Matrix3 transform;
		var value=Element.GetChild("transform",false);
		if(value.IsNull)
		{
			transform=Matrix3.Identity;
		}
		else
		{
			transform=MatrixCodec.Descriptor.FromValue(value);
		}
		var layer=LayerSet.Descriptor.Get(Element,"layer");
		var format=ErrorFactory.FormatType.Get(Element,"format");
		return ImageSource.Procedural(Function,width,height,transform,format,layer);
	}

	/// <summary>
	/// Handler for the abstract type's "info" property. It first asks for spatial info, and if that
	/// throws GeorefException it falls back to the parameterless GetInfo, so the property is still
	/// written. The result is converted by ImageNodeBase.Registry and copied into Value.
	/// </summary>
	static void WriteInfo(IFactory Obj,string Name,ConfigValue Value)
	{
		IMeasurement info;
		try
		{
			info=((IUnitValue)Obj).GetInfo(Axes.Spatial);
		}
		catch(GeorefException)
		{
			info=((IUnitValue)Obj).GetInfo();
		}
		Value.CopyFrom(ImageNodeBase.Registry.ToValue(info));
	}

	/// <summary>
	/// Shared instance through which image classes reach the class types, for example
	/// ConstantOp.DefaultValue(), when writing their configuration.
	/// </summary>
	internal static readonly SingletonBase<ImageOperations> Factory=new DefaultSingleton<ImageOperations>();
}
