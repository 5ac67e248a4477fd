/*
 * Describes and builds configurable heightmap canvases. The constructor registers an abstract
 * heightmap schema type and one concrete ClassType per operation, and Deserialize matches a
 * value's type against those fields to build an ILayerCanvas, recursing through FromValue for
 * nested heightmaps. CreateConstant, CreateMemory, CreateMapShapes and OpenDataset share the same
 * width/height/size validation and report problems into an ErrorCollector. Deserialize turns any
 * collected error into an exception after disposing the partial result. Apply only re-validates
 * dataset values without keeping a dataset open, and DescribeInfo fills the read-back "info" field
 * from an existing canvas.
 */
using System;

/// <summary>
/// Acts as both the configuration schema and the factory for heightmaps; Schema hands out the
/// abstract root type, and every concrete type below extends it except ProceduralMaterialOp.
/// </summary>
internal sealed class HeightmapFactory : ConfiguratorObject<ILayerCanvas>
{
    /// <summary>
    /// Each ClassType field is assigned once in the constructor, and Deserialize compares
    /// value.ValueType against these exact instances with ==, so they must not be rebuilt or
    /// replaced elsewhere.
    /// </summary>
    internal readonly ClassType BorderOp;
    internal readonly ClassType ClipOp;
    internal readonly ClassType RampOp;
    internal readonly ClassType CombineOp;
    internal readonly ClassType ConstantOp;
    internal readonly ClassType DatasetOp;
    internal readonly ClassType MaterialOp;
    internal readonly ClassType MemoryOp;
    internal readonly ClassType MergeOp;
    internal readonly ClassType ProceduralOp;
    /// <summary>
    /// Describes one element of the Procedural "material" array (a material index from 0 to 255
    /// plus an optional weight function); it is not itself a heightmap type.
    /// </summary>
    internal readonly ClassType ProceduralMaterialOp;
    internal readonly ClassType RandomOp;
    internal readonly ClassType RangeOp;
    /// <summary>
    /// Enumeration type with two entries, Add and Sub, used as the type of the Combine operation's
    /// "scalarOp" field, whose default is Add.
    /// </summary>
    internal readonly IBuilder<ScalarOperation> ScalarOps;
    internal readonly ClassType ScaleOp;
    internal readonly ClassType MapShapesOp;
    internal readonly ClassType SplitOp;
    internal readonly ClassType SwizzleOp;
    internal readonly ClassType TestOp;

    /// <summary>
    /// Abstract root of all heightmap types; it is resolved through this factory and carries the
    /// computed "info" field filled by DescribeInfo.
    /// </summary>
    private readonly ClassType heightmapType;

    public override ConfigType Schema
    {
        get { return heightmapType; }
    }

    /// <summary>
    /// Only dataset values get extra checking here; other heightmap types are left to the schema's
    /// own field constraints. OpenDataset is called in validate-only mode, which returns null on
    /// every path, so its collected errors are the real output.
    /// </summary>
    public override void Apply(ConfigValue value, ErrorCollector errors)
    {
        if (value.ValueType == DatasetOp)
        {
            ISurfaceCanvas dataset;
            try
            {
                dataset = OpenDataset(value, errors, true);
            }
            catch (TinmanException ex)
            {
                dataset = null;
                errors.Add(ConfigMessageFactory.Create(ex.Message, ConfigMessageKind.Error));
            }
            dataset?.Dispose();
        }
    }

    /// <summary>
    /// Tests the value's type against each operation field in turn and returns on the first match;
    /// nested heightmaps are built recursively, so a failure deep in the tree surfaces from the
    /// outer call. Types not matched here fall through to the base implementation.
    /// </summary>
    protected override ILayerCanvas Deserialize(ConfigValue value)
    {
        ConfigType type = value.ValueType;
        if (type == BorderOp)
        {
            // The nested heightmap here comes from BaseLayer.CanvasSerializer instead of
            // FromValue, unlike the other single-input operations.
            ILayerCanvas heightmap = BaseLayer.CanvasSerializer.GetValue(value, "heightmap");
            Sample sample = Sample.Serializer.GetValue(value, "sample");
            int falloff = value.GetInt("falloff");
            return heightmap.Fill(sample, falloff);
        }
        if (type == ClipOp)
        {
            // GetChild is called with false for both inputs, and the schema requires both to be
            // non-null before this runs.
            ILayerCanvas first = FromValue(value.GetChild("first", false));
            ILayerCanvas second = FromValue(value.GetChild("second", false));
            bool inverse = value.GetBool("inverse");
            return first.Clip(second, inverse);
        }
        if (type == RampOp)
        {
            ILayerCanvas heightmap = FromValue(value.GetChild("heightmap", false));
            INumber ramp = ColorRamp.Descriptor.GetValue(value, "ramp");
            return heightmap.ApplyBit(ramp);
        }
        if (type == CombineOp)
        {
            ILayerCanvas first = FromValue(value.GetChild("first", false));
            ILayerCanvas second = FromValue(value.GetChild("second", false));
            // Both operations come with schema defaults (Replace for the texture, Add for the
            // scalar), so an omitted field still yields a defined blend.
            ColorOperation textureOp = PackedColor.ColorOperations.GetValue(value, "textureOp");
            ScalarOperation scalarOp = ScalarOps.GetValue(value, "scalarOp");
            return first.Blend(second, textureOp, scalarOp);
        }
        if (type == ConstantOp)
        {
            // Each builder helper reports into a fresh collector; on any error the possibly null
            // partial canvas is disposed before throwing, so nothing half-built leaks to the
            // caller.
            ErrorCollector errors = new ErrorCollector();
            ILayerCanvas heightmap = CreateConstant(value, errors);
            if (errors.HasErrors)
            {
                heightmap?.Dispose();
                throw errors.Errors.ToException("Heightmap_Config.DoFromValue", null);
            }
            return heightmap;
        }
        if (type == DatasetOp)
        {
            ErrorCollector errors = new ErrorCollector();
            ISurfaceCanvas dataset = OpenDataset(value, errors, false);
            // The null test also throws when OpenDataset returned nothing, even if no message was
            // collected.
            if (errors.HasErrors || dataset == null)
            {
                dataset?.Dispose();
                throw errors.Errors.ToException("Heightmap_Config.DoFromValue", null);
            }
            return dataset;
        }
        if (type == MaterialOp)
        {
            // Unlike its neighbours, this reads the nested heightmap through GetValue rather than
            // FromValue(GetChild(...)).
            ILayerCanvas heightmap = GetValue(value, "heightmap");
            MaterialPalette material = MaterialPalette.Descriptor.GetValue(value, "material");
            return CellInfoFactory.WithPalette(heightmap, material);
        }
        if (type == MemoryOp)
        {
            ErrorCollector errors = new ErrorCollector();
            ILayerCanvas heightmap = CreateMemory(value, errors);
            if (errors.HasErrors)
            {
                heightmap?.Dispose();
                throw errors.Errors.ToException("Heightmap_Config.DoFromValue", null);
            }
            return heightmap;
        }
        if (type == MergeOp)
        {
            // Both children are required by the schema; the second is passed to Invert on the
            // first.
            ILayerCanvas first = FromValue(value.GetChild("first", false));
            ILayerCanvas map = FromValue(value.GetChild("second", false));
            return first.Invert(map);
        }
        if (type == ProceduralOp)
        {
            // The schema requires width > 0 and defaults height to 0, so the height test picks
            // between two layouts.
            int width = value.GetInt("width");
            int height = value.GetInt("height");
            // Declared as an integer field with default 1 but read as a number, so 1 becomes 1.0
            // here.
            double scale = value.GetNumber("scale");
            Vector3 seed = Converter.Descriptor.GetValue(value, "seed");
            Raster georef = Raster.TypeInfo.GetValue(value, "georef");
            VerticalRange range = VerticalRange.Descriptor.GetValue(value, "range");
            RasterGridPosition position;
            // With height 0 the position comes from CountCells(width, 0) minus one; any positive
            // height instead gives a width-by-height region, for example width 256 and height 128
            // give a 256×128 region.
            if (height <= 0)
            {
                position = RasterGridPosition.CreateDefault(LayerSet.CountCells(width, 0) - 1, Visibility.Visible);
            }
            else
            {
                position = RasterGridPosition.CreateRegion(width, height, Visibility.Visible);
            }
            ProceduralBuilder builder = BaseLayer.Create(position).Georef(georef).Range(range).Procedural(scale, seed);
            // Each function field is optional; a null result skips its setter so the builder keeps
            // its own default for that channel.
            IScalarFunction function = ScalarNodeBase.NodeRegistry.GetValue(value, "coverage");
            if (function != null)
            {
                builder.SetCoverage(function);
            }
            function = ScalarNodeBase.NodeRegistry.GetValue(value, "elevation");
            if (function != null)
            {
                builder.SetElevation(function);
            }
            function = ScalarNodeBase.NodeRegistry.GetValue(value, "displacement");
            if (function != null)
            {
                builder.SetDisplacement(function);
            }
            IColorFunction texture = ColorFunctionBase.Schema2.GetValue(value, "texture");
            if (texture != null)
            {
                builder.SetTexture(texture);
            }
            // Each array element adds one material in array order; the weight function may be null
            // and is passed on unchanged.
            ConfigValue materials = value.GetChild("material", false);
            if (!materials.IsNull)
            {
                ConfigList elements = materials.Elements;
                for (int i = 0; i < elements.Count; i++)
                {
                    materials = elements.GetItem(i);
                    int material = materials.GetInt("material");
                    function = ScalarNodeBase.NodeRegistry.GetValue(materials, "weight");
                    builder.AddMaterial(material, function);
                }
            }
            return builder.Build();
        }
        if (type == RandomOp)
        {
            int width = value.GetInt("width");
            int height = value.GetInt("height");
            BufferOptions layers = LayerSet.Descriptor.GetValue(value, "layers");
            // The schema's default height of 0 selects the width-only NoiseLayer constructor; only
            // a positive height selects the two-dimensional one.
            if (height > 0)
            {
                return new NoiseLayer(width, height, layers);
            }
            return new NoiseLayer(width, layers);
        }
        if (type == RangeOp)
        {
            ILayerCanvas heightmap = FromValue(value.GetChild("heightmap", false));
            VerticalRange range = VerticalRange.Descriptor.GetValue(value, "range");
            UnitOfMeasure unit = UnitOfMeasure.Descriptor.GetValue(value, "unit");
            bool reinterpret = value.GetBool("reinterpret");
            return heightmap.Restrict(range, unit, reinterpret);
        }
        if (type == ScaleOp)
        {
            ILayerCanvas heightmap = FromValue(value.GetChild("heightmap", false));
            // The raw size is converted through LayerSet.CountCells(size, 0) before Repeat, just
            // as the size-based builders convert it.
            int size = LayerSet.CountCells(value.GetInt("size"), 0);
            return heightmap.Repeat(size);
        }
        if (type == MapShapesOp)
        {
            ErrorCollector errors = new ErrorCollector();
            ILayerCanvas heightmap = CreateMapShapes(value, errors);
            if (errors.HasErrors)
            {
                heightmap?.Dispose();
                throw errors.Errors.ToException("Heightmap_Config.DoFromValue", null);
            }
            return heightmap;
        }
        if (type == SplitOp)
        {
            ILayerCanvas heightmap = FromValue(value.GetChild("heightmap", false));
            BufferOptions layers = LayerSet.Descriptor.GetValue(value, "layers");
            return heightmap.WithOptions(layers);
        }
        if (type == TestOp)
        {
            // The flag is inverted: rectangular true gives SwitchState.Off and false gives On,
            // matching DescribeInfo, which reports rectangular as Shape == Off.
            return new GraticuleLayer(value.GetBool("rectangular") ? SwitchState.Off : SwitchState.On);
        }
        if (type == SwizzleOp)
        {
            ILayerCanvas heightmap = FromValue(value.GetChild("heightmap", false));
            // Both indices are forced into -1..255 before Crop; for example 300 becomes 255 and -5
            // becomes -1.
            int first = MathUtil.Clamp(value.GetInt("first"), -1, 255);
            int second = MathUtil.Clamp(value.GetInt("second"), -1, 255);
            bool mode = value.GetBool("mode");
            return heightmap.Crop(first, second, mode);
        }
        return base.Deserialize(value);
    }

    /// <summary>
    /// Build order matters: ScalarOps must exist before Combine uses it as a field type, the info
    /// type before the root type, the root type before every Extends, and ProceduralMaterialOp
    /// before Procedural turns it into an array field.
    /// </summary>
    [Constructor]
    public HeightmapFactory()
    {
        IBuilder<ScalarOperation> scalarOps = EnumFactory<ScalarOperation>.Create("Tinman.Heightmap.ScalarOp", (TinmanModule)TerrainCacheConfig.Instance, null, null, false);
        scalarOps.Add("Add", ScalarOperation.Add, null);
        scalarOps.Add("Sub", ScalarOperation.Sub, null);
        ScalarOps = scalarOps.Build(false, false);
        // Read-back description of an existing canvas; none of these fields drives construction,
        // and DescribeInfo is what fills them.
        ClassType info = ClassType.NewBuilder("Tinman.Heightmap.Info", (TinmanModule)TerrainCacheConfig.Instance).Field("width", ConfigType.Integer, null).Field("height", ConfigType.Integer, null).Field("size", ConfigType.Integer, null)
            .Field("layers", LayerSet.Descriptor, null).Field("georef", Raster.TypeInfo, null, null).Field("range", VerticalRange.Descriptor, VerticalRange.Descriptor.ToValue(VerticalRange.Empty), null)
            .Field("rectangular", ConfigType.Boolean, null).Field("coverage", ErrorFactory.Descriptor, null).Field("resolution", ConfigType.Integer, null, null).Build();
        // Abstract, and ResolvedBy(this) routes deserialization of every subtype back to this
        // factory.
        heightmapType = ClassType.NewBuilder("Tinman.Heightmap", (TinmanModule)TerrainCacheConfig.Instance).Implements(ModeCatalog.Serializer).Abstract().ResolvedBy(this)
            .Field("info", info, new Handler(DescribeInfo), null).Build();
        // Strings such as "# != null" and "# >= 0" are constraints on the field's own value,
        // checked by the schema before Deserialize reads the field.
        BorderOp = ClassType.NewBuilder("Tinman.Heightmap.Border", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("heightmap", heightmapType, "# != null").Field("falloff", ConfigType.Integer, "# >= 0").Field("sample", Sample.Serializer, null, null).Build();
        ClipOp = ClassType.NewBuilder("Tinman.Heightmap.Clip", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("first", heightmapType, "# != null").Field("second", heightmapType, "# != null")
            .Field("inverse", ConfigType.Boolean, ConfigValue.FalseValue, null).Build();
        RampOp = ClassType.NewBuilder("Tinman.Heightmap.Ramp", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("heightmap", heightmapType, "# != null").Field("ramp", ColorRamp.Descriptor, "# != null").Build();
        CombineOp = ClassType.NewBuilder("Tinman.Heightmap.Combine", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("first", heightmapType, "# != null").Field("second", heightmapType, "# != null").Field("textureOp", PackedColor.ColorOperations, PackedColor.ColorOperations.ToValue(ColorOperation.Replace), null)
            .Field("scalarOp", ScalarOps, ScalarOps.ToValue(ScalarOperation.Add), null).Build();
        // Width, height and size all default to 0, which the builder helpers read as "not given";
        // layers default to BufferOptions.None here, unlike Memory and MapShapes.
        ConstantOp = ClassType.NewBuilder("Tinman.Heightmap.Constant", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("sample", Sample.Serializer, null)
            .Field("width", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Field("height", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Field("size", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0")
            .Field("layers", LayerSet.Descriptor, LayerSet.Descriptor.ToValue(BufferOptions.None), null).Field("coverage", ErrorFactory.Descriptor, ErrorFactory.Descriptor.ToValue(Visibility.Visible), null)
            .Field("range", VerticalRange.Descriptor, null, null).Field("georef", Raster.TypeInfo, null, null).Build();
        // Mode defaults to Open, so a dataset value without a mode only opens an existing file and
        // never creates one.
        DatasetOp = ClassType.NewBuilder("Tinman.Heightmap.Dataset", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("path", ConfigType.Path, "# != null")
            .Field("mode", ModeCatalog.Modes, ModeCatalog.Modes.ToValue(Severity.Open), null).Field("width", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Field("height", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0")
            .Field("size", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Field("format", HeightmapFormat.Registry, null, null).Field("coverage", ErrorFactory.Descriptor, ErrorFactory.Descriptor.ToValue(Visibility.Visible), null)
            .Field("range", VerticalRange.Descriptor, null, null).Field("georef", Raster.TypeInfo, null, null).Field("metadata", DatasetInfo.Serializer, null, null).Build();
        MaterialOp = ClassType.NewBuilder("Tinman.Heightmap.Material", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("heightmap", heightmapType, "# != null")
            .Field("material", MaterialPalette.Descriptor, "# != null").Build();
        MemoryOp = ClassType.NewBuilder("Tinman.Heightmap.Memory", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("width", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0")
            .Field("height", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Field("size", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Field("layers", LayerSet.Descriptor, LayerSet.Descriptor.ToValue(BufferOptions.Default), null)
            .Field("coverage", ErrorFactory.Descriptor, ErrorFactory.Descriptor.ToValue(Visibility.Visible), null).Field("range", VerticalRange.Descriptor, null, null).Field("georef", Raster.TypeInfo, null, null).Build();
        MergeOp = ClassType.NewBuilder("Tinman.Heightmap.Merge", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("first", heightmapType, "# != null").Field("second", heightmapType, "# != null").Build();
        // The material index is limited to 0..255; weight has no constraint and may be absent.
        ProceduralMaterialOp = ClassType.NewBuilder("Tinman.Heightmap.Procedural.Material", (TinmanModule)TerrainCacheConfig.Instance).Field("material", ConfigType.Integer, "# >= 0 && # <= 255").Field("weight", ScalarNodeBase.NodeRegistry, null).Build();
        ProceduralOp = ClassType.NewBuilder("Tinman.Heightmap.Procedural", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("width", ConfigType.Integer, "# > 0").Field("height", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0")
            .Field("coverage", ScalarNodeBase.NodeRegistry, null, null)
            .Field("elevation", ScalarNodeBase.NodeRegistry, null, null).Field("displacement", ScalarNodeBase.NodeRegistry, null, null).Field("texture", ColorFunctionBase.Schema2, null, null)
            .Field("material", ProceduralMaterialOp.MakeArray(), null, null).Field("scale", ConfigType.Integer, ConfigValue.OneValue, null)
            .Field("seed", Converter.Descriptor, Converter.Descriptor.ToValue(Vector3.Zero), null).Field("range", VerticalRange.Descriptor, null, null)
            .Field("georef", Raster.TypeInfo, null, null).Build();
        RandomOp = ClassType.NewBuilder("Tinman.Heightmap.Random", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType)
            .Field("layers", LayerSet.Descriptor, null).Field("width", ConfigType.Integer, "# > 0").Field("height", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Build();
        RangeOp = ClassType.NewBuilder("Tinman.Heightmap.Range", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("heightmap", heightmapType, "# != null")
            .Field("range", VerticalRange.Descriptor, "# != null").Field("unit", UnitOfMeasure.Descriptor, null, null).Field("reinterpret", ConfigType.Boolean, ConfigValue.FalseValue, null).Build();
        ScaleOp = ClassType.NewBuilder("Tinman.Heightmap.Scale", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType)
            .Field("heightmap", heightmapType, "# != null").Field("size", ConfigType.Integer, "# > 0").Build();
        MapShapesOp = ClassType.NewBuilder("Tinman.Heightmap.MapShapes", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("shapes", Shape.Type.Name.MakeArray(), "# != null")
            .Field("width", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Field("height", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Field("size", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0")
            .Field("layers", LayerSet.Descriptor, LayerSet.Descriptor.ToValue(BufferOptions.Default), null).Field("range", VerticalRange.Descriptor, null, null)
            .Field("georef", Raster.TypeInfo, null, null).Field("accuracy", ConfigType.Integer, ConfigValue.ZeroValue, "# >= 0").Build();
        SplitOp = ClassType.NewBuilder("Tinman.Heightmap.Split", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("heightmap", heightmapType, "# != null").Field("layers", LayerSet.Descriptor, "# != null").Build();
        TestOp = ClassType.NewBuilder("Tinman.Heightmap.Test", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("rectangular", ConfigType.Boolean, null, null).Build();
        SwizzleOp = ClassType.NewBuilder("Tinman.Heightmap.Swizzle", (TinmanModule)TerrainCacheConfig.Instance).Extends(heightmapType).Field("heightmap", heightmapType, "# != null")
            .Field("first", ConfigType.Integer, null).Field("second", ConfigType.Integer, null).Field("mode", ConfigType.Boolean, null).Build();
    }

    /// <summary>
    /// Sizing rule: either both width and height are positive, with an optional size that must then
    /// match CountCells(width, height), or width and height are both 0 and size is positive. Width
    /// 5 with height 0 flags "height"; all three at 0 gives the "No heightmap size" error. When
    /// both forms are valid, size wins.
    /// </summary>
    [Configure]
    private static ILayerCanvas CreateConstant(ConfigValue value, ErrorCollector errors)
    {
        Sample sample = Sample.Serializer.GetValue(value, "sample");
        int width = value.GetInt("width");
        int height = value.GetInt("height");
        int size = value.GetInt("size");
        BufferOptions layers = LayerSet.Descriptor.GetValue(value, "layers");
        Visibility coverage = ErrorFactory.Descriptor.GetValue(value, "coverage");
        Raster georef = Raster.TypeInfo.GetValue(value, "georef");
        VerticalRange range = VerticalRange.Descriptor.GetValue(value, "range");
        // One positive dimension is enough to enter the dimension branch, which then insists on
        // both.
        bool hasDimensions = width > 0 || height > 0;
        bool hasSize = size > 0;
        // Computed even when size is 0; it is only used when size is given or compared against the
        // dimensions.
        int cellCount = LayerSet.CountCells(size, 0);
        if (hasDimensions)
        {
            bool failed = false;
            if (width == 0)
            {
                errors.AddForField("width", ConfigMessageFactory.Create(), null);
                failed = true;
            }
            if (height == 0)
            {
                errors.AddForField("height", ConfigMessageFactory.Create(), null);
                failed = true;
            }
            if (width > 0 && height > 0 && size != 0 && cellCount != LayerSet.CountCells(width, height))
            {
                errors.AddForField("size", ConfigMessageFactory.Create(), null);
                failed = true;
            }
            if (failed)
            {
                return null;
            }
        }
        else
        {
            if (!hasSize)
            {
                errors.Add(ConfigMessageFactory.Create("No heightmap size has been specified.", ConfigMessageKind.Error));
                return null;
            }
        }
        LayerBuilder builder;
        if (hasSize)
        {
            // When a matching size accompanies width and height, this size-based branch is still
            // taken, so the coverage value is not used.
            builder = BaseLayer.Create(cellCount);
        }
        else
        {
            builder = BaseLayer.Create(width, height, coverage);
        }
        builder.Georef(georef);
        // An empty range leaves the builder's range unset instead of applying an empty one.
        if (!range.Equals(VerticalRange.Empty))
        {
            builder.Range(range);
        }
        return builder.Constant(sample, layers);
    }

    /// <summary>
    /// Opens, checks, creates or updates a dataset file from a Dataset config value. Create mode
    /// skips opening and builds a new dataset; other modes open the file and reject it if its kind,
    /// cell count or dimensions differ from the config. In validateOnly mode every path returns
    /// null and problems go only into errors. An opened dataset whose georef, metadata, format or
    /// range differ is updated in place when it is visible, otherwise a per-field error is added.
    /// </summary>
    [Configure]
    private static ISurfaceCanvas OpenDataset(ConfigValue value, ErrorCollector errors, bool validateOnly)
    {
        FilePath path = value.GetPath("path", false);
        Severity mode = ModeCatalog.Modes.GetValue(value, "mode");
        int width = value.GetInt("width");
        int height = value.GetInt("height");
        int size = value.GetInt("size");
        Visibility coverage = ErrorFactory.Descriptor.GetValue(value, "coverage");
        ISurface format = HeightmapFormat.Registry.GetValue(value, "format");
        Raster georef = Raster.TypeInfo.GetValue(value, "georef");
        VerticalRange range = VerticalRange.Descriptor.GetValue(value, "range");
        INameLookup metadata = DatasetInfo.Serializer.GetValue(value, "metadata");
        bool hasDimensions = width > 0 || height > 0;
        bool hasSize = size > 0;
        bool failed = false;
        int cellCount = LayerSet.CountCells(size, 0);
        // An empty path ends processing before anything is opened or created.
        if (path.IsEmpty)
        {
            errors.AddForField("path", ConfigMessageFactory.Create("Unknown file path.", ConfigMessageKind.Error), null);
            return null;
        }
        ISurfaceCanvas dataset;
        bool opened;
        if (mode == Severity.Create)
        {
            dataset = null;
            opened = false;
        }
        else
        {
            // A validate-only Open with no size information does not touch the file: paths on an
            // HttpFileSystem or directories return with no message, and any other path gets a
            // FileNotFound error.
            if (validateOnly && mode == Severity.Open && !hasDimensions && !hasSize)
            {
                if (path.GetFileSystem() is HttpFileSystem)
                {
                    return null;
                }
                if (PathExtensions.IsDirectory(path))
                {
                    return null;
                }
                errors.Add(ConfigMessageFactory.CreateInvalid(path, ConfigMessageKind.FileNotFound));
                return null;
            }
            try
            {
                // The second argument is true in Open mode and in every validate-only call.
                dataset = BaseLayer.Datasets.Open(path, mode == Severity.Open | validateOnly, null);
                opened = true;
            }
            catch (ArchiveIoException ex)
            {
                // A missing file is rethrown in a real Open or Create, but tolerated in Update or
                // validate-only, falling through to the "not opened" path where Update creates the
                // dataset.
                if (ex.ErrorKind == FileErrorCode.NotFound)
                {
                    if (!validateOnly && mode != Severity.Update)
                    {
                        throw;
                    }
                }
                else
                {
                    // Outside validation the code is forced to IoError, which is not in the list,
                    // so every other open failure adds the exception message and returns null.
                    // During validation, access, sharing, format, version and corruption errors
                    // fall through as "not opened" instead.
                    FileErrorCode code = validateOnly ? ex.ErrorKind : FileErrorCode.IoError;
                    if (code != FileErrorCode.AccessDenied && code != FileErrorCode.SharingViolation &&
                        code != FileErrorCode.InvalidFormat && code != FileErrorCode.UnsupportedVersion && code != FileErrorCode.Corrupted)
                    {
                        errors.Add(ConfigMessageFactory.Create(ex.Message, ConfigMessageKind.Error));
                        return null;
                    }
                }
                dataset = null;
                opened = false;
            }
        }
        if (opened)
        {
            // Because && binds tighter than ||, coverage is compared only outside Open mode, while
            // the size check (State On with an equal Count) and the dimension check (State Off,
            // width against Depth, height against Width) apply in every mode.
            if (mode != Severity.Open && dataset.Layer.Kind != coverage || (hasSize && (dataset.State != SwitchState.On || cellCount != dataset.Count) ||
                hasDimensions && (dataset.State != SwitchState.Off || width != dataset.Depth || height != dataset.Width)))
            {
                // The mismatched dataset is always released; in Open or Update mode this becomes
                // an error on "mode", as changing the shape needs Create.
                dataset.Dispose();
                dataset = null;
                if (mode != Severity.Create)
                {
                    errors.AddForField("mode", ConfigMessageFactory.Create("Need 'Create' to change dataset type, size or coverage.", ConfigMessageKind.Error), null);
                    failed = true;
                }
                else
                {
                    opened = false;
                }
            }
        }
        if (!opened)
        {
            // In Open mode a dataset that was not opened is an error; other modes validate sizing
            // with the same rules as CreateConstant and require a format before creating.
            if (mode == Severity.Open)
            {
                errors.Add(ConfigMessageFactory.CreateInvalid(path, ConfigMessageKind.FileNotFound));
                failed = true;
            }
            else if (hasDimensions)
            {
                if (width == 0)
                {
                    errors.AddForField("width", ConfigMessageFactory.Create(), null);
                    failed = true;
                }
                if (height == 0)
                {
                    errors.AddForField("height", ConfigMessageFactory.Create(), null);
                    failed = true;
                }
                if (width > 0 && height > 0 && size != 0 && cellCount != LayerSet.CountCells(width, height))
                {
                    errors.AddForField("size", ConfigMessageFactory.Create(), null);
                    failed = true;
                }
            }
            else if (!hasSize)
            {
                errors.Add(ConfigMessageFactory.Create("No dataset size has been specified.", ConfigMessageKind.Error));
                failed = true;
            }
            if (format == null && mode != Severity.Open)
            {
                errors.AddForField("format", ConfigMessageFactory.CreateInvalid(), null);
                failed = true;
            }
            // Validation stops here, so a validate-only call never creates a file.
            if (failed || validateOnly)
            {
                return null;
            }
            // As in the other builders, a positive size takes precedence over width and height.
            if (hasSize)
            {
                dataset = BaseLayer.Create(cellCount).Dataset(path, format, 0);
            }
            else
            {
                dataset = BaseLayer.Create(width, height, coverage).Dataset(path, format, 0);
            }
        }
        // Reached with an opened or newly created dataset; in validate-only mode it is disposed so
        // nothing stays open.
        if (failed || validateOnly)
        {
            dataset?.Dispose();
            return null;
        }
        // Each of the four updates is applied only when the configured value is set and differs
        // from the dataset's current one. A non-visible dataset gets a field error instead, and
        // the dataset is still returned, but that error makes Deserialize dispose it and throw.
        if (georef != null && !EqualityHelper<INamedItem>.AreEqual(georef, ZoomLevelExtensions.GetFullResolutionView(dataset)))
        {
            if (dataset.IsVisible)
            {
                dataset.Attach(georef);
            }
            else
            {
                errors.AddForField("georef", ConfigMessageFactory.Create("Cannot update geo-reference, dataset is read-only.", ConfigMessageKind.Error), null);
            }
        }
        if (metadata != null && !EqualityHelper<INameLookup>.AreEqual(metadata, dataset.Registry))
        {
            if (dataset.IsVisible)
            {
                dataset.Register(metadata);
            }
            else
            {
                errors.AddForField("metadata", ConfigMessageFactory.Create("Cannot update metadata, dataset is read-only.", ConfigMessageKind.Error), null);
            }
        }
        // The configured format is normalized before comparison, so differently spelled but
        // equivalent formats do not trigger an update.
        if (format != null && !EqualityHelper<ISurface>.AreEqual(HeightmapFormat.Normalized(format), dataset.Surface))
        {
            if (dataset.IsVisible)
            {
                dataset.Attach(format);
            }
            else
            {
                errors.AddForField("format", ConfigMessageFactory.Create("Cannot update sample format, dataset is read-only.", ConfigMessageKind.Error), null);
            }
        }
        // An empty range means "keep the dataset's range", so only a non-empty, different range is
        // written.
        if (!range.Equals(VerticalRange.Empty) && !range.Equals(dataset.Range))
        {
            if (dataset.IsVisible)
            {
                dataset.SetLayer(range);
            }
            else
            {
                errors.AddForField("range", ConfigMessageFactory.Create("Cannot update sample range, dataset is read-only.", ConfigMessageKind.Error), null);
            }
        }
        return dataset;
    }

    /// <summary>
    /// Uses the same sizing rule as CreateConstant and also rejects BufferOptions.None layers.
    /// Coverage is fixed to Visible, and each shape is stored in array order into the returned
    /// source.
    /// </summary>
    [Configure]
    private static ILayerCanvas CreateMapShapes(ConfigValue value, ErrorCollector errors)
    {
        Shape[] shapes = Shape.Type.GetArray(value.GetChild("shapes", false));
        // Declared as an integer field with default 0 but read as a number, then used as the
        // source's Weight.
        double accuracy = value.GetNumber("accuracy");
        int width = value.GetInt("width");
        int height = value.GetInt("height");
        int size = value.GetInt("size");
        BufferOptions layers = LayerSet.Descriptor.GetValue(value, "layers");
        Raster georef = Raster.TypeInfo.GetValue(value, "georef");
        VerticalRange range = VerticalRange.Descriptor.GetValue(value, "range");
        bool hasDimensions = width > 0 || height > 0;
        bool hasSize = size > 0;
        bool failed = false;
        int cellCount = LayerSet.CountCells(size, 0);
        if (hasDimensions)
        {
            if (width == 0)
            {
                errors.AddForField("width", ConfigMessageFactory.Create(), null);
                failed = true;
            }
            if (height == 0)
            {
                errors.AddForField("height", ConfigMessageFactory.Create(), null);
                failed = true;
            }
            if (width > 0 && height > 0 && size != 0 && cellCount != LayerSet.CountCells(width, height))
            {
                errors.AddForField("size", ConfigMessageFactory.Create(), null);
                failed = true;
            }
        }
        else if (!hasSize)
        {
            errors.Add(ConfigMessageFactory.Create("No heightmap size has been specified.", ConfigMessageKind.Error));
            failed = true;
        }
        // All sizing and layer errors are collected before returning, so one call reports every
        // bad field at once.
        if (layers == BufferOptions.None)
        {
            errors.AddForField("layers", ConfigMessageFactory.CreateInvalid(), null);
            failed = true;
        }
        if (failed)
        {
            return null;
        }
        LayerBuilder builder;
        if (hasSize)
        {
            builder = BaseLayer.Create(cellCount);
        }
        else
        {
            builder = BaseLayer.Create(width, height, Visibility.Visible);
        }
        builder.Georef(georef);
        if (!range.Equals(VerticalRange.Empty))
        {
            builder.Range(range);
        }
        IShapeSource source = builder.Shapes(layers);
        source.Weight = accuracy;
        // Shapes are stored after Weight is set, each with the flag false.
        foreach (Shape shape in shapes)
        {
            source.Store(shape, false);
        }
        return source;
    }

    /// <summary>
    /// Same validation as CreateMapShapes, but honours the configured coverage when sizing by width
    /// and height and ends in an in-memory canvas instead of a shape source.
    /// </summary>
    [Configure]
    private static ILayerCanvas CreateMemory(ConfigValue value, ErrorCollector errors)
    {
        int width = value.GetInt("width");
        int height = value.GetInt("height");
        int size = value.GetInt("size");
        BufferOptions layers = LayerSet.Descriptor.GetValue(value, "layers");
        Visibility coverage = ErrorFactory.Descriptor.GetValue(value, "coverage");
        Raster georef = Raster.TypeInfo.GetValue(value, "georef");
        VerticalRange range = VerticalRange.Descriptor.GetValue(value, "range");
        bool hasDimensions = width > 0 || height > 0;
        bool hasSize = size > 0;
        bool failed = false;
        int cellCount = LayerSet.CountCells(size, 0);
        if (hasDimensions)
        {
            if (width == 0)
            {
                errors.AddForField("width", ConfigMessageFactory.Create(), null);
                failed = true;
            }
            if (height == 0)
            {
                errors.AddForField("height", ConfigMessageFactory.Create(), null);
                failed = true;
            }
            if (width > 0 && height > 0 && size != 0 && cellCount != LayerSet.CountCells(width, height))
            {
                errors.AddForField("size", ConfigMessageFactory.Create(), null);
                failed = true;
            }
        }
        else if (!hasSize)
        {
            errors.Add(ConfigMessageFactory.Create("No heightmap size has been specified.", ConfigMessageKind.Error));
            failed = true;
        }
        // An explicit None is rejected; the schema default for this type is BufferOptions.Default.
        if (layers == BufferOptions.None)
        {
            errors.AddForField("layers", ConfigMessageFactory.CreateInvalid(), null);
            failed = true;
        }
        if (failed)
        {
            return null;
        }
        LayerBuilder builder;
        if (hasSize)
        {
            builder = BaseLayer.Create(cellCount);
        }
        else
        {
            builder = BaseLayer.Create(width, height, coverage);
        }
        builder.Georef(georef);
        if (!range.Equals(VerticalRange.Empty))
        {
            builder.Range(range);
        }
        return builder.Memory(layers);
    }

    /// <summary>
    /// Handler for the computed "info" field: anything that is not an ILayerCanvas yields a null
    /// value, otherwise a new instance is filled from the canvas. Width is read from Depth and
    /// height from Width, the same pairing OpenDataset uses when comparing sizes.
    /// </summary>
    private static void DescribeInfo(IFactory factory, string name, ConfigValue target)
    {
        ILayerCanvas canvas;
        if ((canvas = factory as ILayerCanvas) == null)
        {
            target.CopyFrom(ConfigValue.NullValue);
            return;
        }
        target.NewInstance();
        target.SetLong("width", (long)canvas.Depth);
        target.SetLong("height", (long)canvas.Width);
        target.SetLong("size", (long)canvas.Count);
        target.SetChild("layers", LayerSet.Descriptor.ToValue(canvas.Options));
        target.SetConfigured("georef", ZoomLevelExtensions.GetFullResolutionView(canvas));
        target.SetChild("range", VerticalRange.Descriptor.ToValue(CellInfoFactory.FromCanvas(canvas)));
        target.SetBool("rectangular", canvas.Layer.Shape == SwitchState.Off);
        target.SetChild("coverage", ErrorFactory.Descriptor.ToValue(canvas.Layer.Kind));
        // Resolution is reported only for canvases with a Source, measured at the layer's centre,
        // for example X 1024 and Y 512 give the point (512, 256); a non-finite scale leaves the
        // field unset.
        if (canvas.Source != null)
        {
            double resolution;
            if (MathUtil.IsFinite(resolution = canvas.Source.ToExtent().CalculateDistortion(new Point2((double)canvas.Layer.X / 2.0, (double)canvas.Layer.Y / 2.0), null).Scale))
            {
                target.SetNumber("resolution", resolution);
            }
        }
    }

    /// <summary>
    /// Shared instance of this factory; its constructor registers all the schema types above.
    /// </summary>
    internal static readonly SingletonBase<HeightmapFactory> Serializer = new DefaultSingleton<HeightmapFactory>();
}
