/*
 * Defines the configuration schemas for pixel pyramids and turns config values of those types into
 * pyramid objects. The constructor builds an abstract root type, whose computed "info" field
 * FillInfo fills from a live pyramid, plus one concrete type for each kind of pyramid. Deserialize
 * compares a value's type against these schemas, runs the matching branch and otherwise falls back
 * to the base configurator. Dataset values go through LoadDataset, which opens or creates a
 * dataset file and checks its layout; Apply reuses it with validation on to report problems.
 */
using System;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

internal sealed class PyramidNodeSchema : ConfiguratorObject<PyramidSourceData>
{
    #region Objects

    /// <summary>
    /// Each schema is created once in the constructor. Deserialize and Apply identify the kind of a
    /// value by comparing its ValueType with these fields.
    /// </summary>
    internal readonly ClassType CachedSchema;
    internal readonly ClassType CombineSchema;
    internal readonly ClassType ConstantSchema;
    internal readonly ClassType DatasetSchema;
    private readonly ClassType decodeSchema;
    internal readonly ClassType SizeSchema;
    internal readonly ClassType GsdSchema;
    internal readonly ClassType WrapSchema;
    internal readonly ClassType MemorySchema;
    internal readonly ClassType RegionSchema;
    internal readonly ClassType MapShapesSchema;
    internal readonly ClassType SliceSchema;
    internal readonly ClassType PadSchema;
    internal readonly ClassType TileSchema;
    /// <summary>
    /// Abstract root returned by Schema; every pyramid kind built below derives from it, either
    /// directly or through the shared builder type.
    /// </summary>
    private readonly ClassType pyramidSchema;
    internal readonly ClassType UnprojectSchema;
    internal readonly ClassType UrlSchema;

    #endregion

    public override ConfigType Schema
    {
        get { return pyramidSchema; }
    }

    public override void Apply(ConfigValue value, ErrorCollector errors)
    {
        // The URL template is compiled only to surface syntax errors; a ParseException becomes an
        // Invalid message on the "url" field.
        if (value.ValueType == UrlSchema)
        {
            try
            {
                UrlTemplate.Compile(value.GetString("url", false));
            }
            catch (ParseException e)
            {
                errors.AddField("url", ConfigMessageFactory.Create(e.Message, ConfigMessageKind.Invalid), (ExpressionNode) value);
            }
        }

        // Datasets are checked by LoadDataset with validate set, which writes problems into
        // errors. A TinmanException thrown during the check is added as an Invalid message instead
        // of propagating.
        if (value.ValueType == DatasetSchema)
        {
            PixelPyramidDataset p;

            try
            {
                p = LoadDataset(value, errors, true);
            }
            catch (TinmanException e)
            {
                p = null;

                errors.Add(ConfigMessageFactory.Create(e.Message, ConfigMessageKind.Invalid));
            }

            if (p != null)
                p.Dispose();
        }
    }

    protected override PyramidSourceData Deserialize(ConfigValue value)
    {
        var t = value.ValueType;

        // Without a cache, the source saves itself; otherwise it saves into the given cache under
        // id, which the schema limits to 0 through 1023.
        if (t == this.CachedSchema)
        {
            var source   = this.Read(value, "source");
            var cache    = PyramidCache.Configurator.Read(value, "cache");
            var id       = value.GetInt("id");

            if (cache == null)
                return source.Save();
            else
                return source.SaveWith(cache, id);
        }

        if (t == this.CombineSchema)
        {
            var first  = this.Read(value, "first");
            var second = this.Read(value, "second");
            var op     = PackedColor.ColorOperations.Read(value, "op");
            var union  = value.GetBool("union");
            var scale  = value.GetInt("scale");

            // The union flag, false by default, chooses Toggle.Union over Toggle.Intersect.
            return PyramidExtensions.Blend(first, second, op, union ? Toggle.Union : Toggle.Intersect, scale);
        }

        if (t == this.ConstantSchema)
        {
            var full = ProjectionMath.ClampLevel(value.GetInt("size"), 0, 256);
            var cube = value.GetBool("cube");
            var tile = ProjectionMath.ClampLevel(value.GetInt("tile"), 0, 1);
            var pad  = value.GetInt("pad");
            var source = PackedColor.BaseColors.Read(value, "color");
            var second = PackedColor.BaseColors.Read(value, "second");
            var geo      = Raster.TypeInfo.Read(value, "georef");

            // A transparent second colour means one colour for all faces; ConstantPyramid writes a
            // matching pair back as 0L, the schema default for "second".
            if (PackedColor.IsTransparent(second))
                second = source;

            return PixelPyramidBase.Create(null)
                .FullSize    (full)
                .Tile        (tile)
                .Pad         (pad)
                .MapType     (cube ? SwitchState.Cube : SwitchState.Flat)
                .GeoReference(geo)
                .Constant    (source, second);
        }

        if (t == this.DatasetSchema)
        {
            // A fresh collector is used so that any message from LoadDataset causes the dataset to
            // be disposed and an exception thrown instead of returning it. This includes a georef
            // or metadata update refused on a read-only dataset.
            var error = new ErrorCollector();
            var p = LoadDataset(value, error, false);

            if (error.HasErrors || p == null)
            {
                if (p != null)
                    p.Dispose();

                var state = error.State;

                throw state.ToException("PixelPyramid_Config.DoFromValue", null);
            }

            return p;
        }

        // Decode reads its source through the texture configurator, whose type the constructor
        // refers to only by name.
        if (t == this.decodeSchema)
            return TextureBase.Configurator.Read(value, "source").Decode();

        if (t == this.SizeSchema)
        {
            var source = this.Read(value, "source");
            var shape  = ProjectionMath.ClampLevel(value.GetInt("size"), 0, 256);

            // Size, Pad and Tile values delegate to the source's Clip, Rotate and Scale. These may
            // return a new object and dispose the source, as ConstantPyramid does.
            return source.Clip(shape);
        }

        if (t == this.WrapSchema)
        {
            var source = BaseLayer.Configurator.Read(value, "source");
            var layer  = PixelNodeBase.Catalog.Read(value, "layer");
            var tile   = ProjectionMath.ClampLevel(value.GetInt("tile"), 0, 1);
            var pad    = value.GetInt("pad");
            var levels = value.GetInt  ("levels");
            var flags  = PyramidOptions.Flags.Read(value, "flags");

            return ((ICanvasOps) source).Build(tile, pad, levels, layer, flags, null, null);
        }

        if (t == this.GsdSchema)
        {
            var source = this.Read(value, "source");
            var gsd    = Intervals.Configurator.Read(value, "gsd");

            return PyramidExtensions.Reproject(source, gsd);
        }

        if (t == this.MemorySchema)
        {
            var shape  = ProjectionMath.ClampLevel(value.GetInt("size"), 0, 256);
            var cube   = value.GetBool("cube");
            var tile   = ProjectionMath.ClampLevel(value.GetInt("tile"), 0, 1);
            var pad    = value.GetInt("pad");
            var flags  = PyramidOptions.Flags.Read(value, "flags");
            var geo    = Raster.TypeInfo.Read(value, "georef");

            return PixelPyramidBase.Create(null)
                .FullSize    (shape)
                .Tile        (tile)
                .Pad         (pad)
                .MapType     (cube ? SwitchState.Cube : SwitchState.Flat)
                .GeoReference(geo)
                .Memory      (flags);
        }

        if (t == this.RegionSchema)
        {
            var cube   = value.GetBool("cube");
            var layers = value.GetChild("layer", false).Elements;
            // Each element of the "layer" array is a Region.Highlight value, and its source layer
            // and colour are added to the region in array order.
            var region = new CachedTilePyramid(cube ? SwitchState.Cube : SwitchState.Flat);

            for (var i = 0; i < layers.Count; i++)
            {
                var ch = layers.GetAt(i);
                var chart  = BaseLayer.Configurator.Read(ch, "source");
                var color  = PackedColor.BaseColors.Read(ch, "color");
                
                region.AddTile(chart, color);
            }

            return region;
        }

        if (t == this.MapShapesSchema)
        {
            var shape  = ProjectionMath.ClampLevel(value.GetInt("size"), 0, 256);
            var cube   = value.GetBool("cube");
            var tile   = ProjectionMath.ClampLevel(value.GetInt("tile"), 0, 1);
            var pad    = value.GetInt("pad");
            var geo    = Raster.TypeInfo.Read(value, "georef");
            var accuracy = value.GetNumber("accuracy");

            var shapes = MapShape.Instance.ReadArray(value.GetChild("shapes", false));
            var pyramid = PixelPyramidBase.Create(null)
                                  .FullSize (shape)
                                  .Tile (tile)
                                  .Pad  (pad)
                                  .MapType(cube ? SwitchState.Cube : SwitchState.Flat)
                                  .GeoReference(geo)
                                  .MapShapes();

            // Weight receives the accuracy, 0 by default, before any shape is stored.
            pyramid.Weight = accuracy;

            foreach (var shape2 in shapes)
                ((IItemCache<MapShape>) pyramid).Store(shape2, false);

            return pyramid;
        }

        if (t == this.SliceSchema)
        {
            var source = this.Read(value, "source");
            var levels = Intervals.Configurator.Read(value, "levels");

            // Both interval ends are raised to at least 0 and cast to int. For example, levels
            // from -2.5 to 7.9 become the point (0, 7).
            return PyramidExtensions.ReprojectTo(source, Point.Create((int) MathUtil.Max(levels.Min, 0), (int) MathUtil.Max(levels.Max, 0)));
        }

        if (t == this.PadSchema)
        {
            var source = this.Read(value, "source");
            var pad    = value.GetInt("pad");

            return source.Rotate(pad);
        }

        if (t == this.TileSchema)
        {
            var source = this.Read(value, "source");
            var tile   = ProjectionMath.ClampLevel(value.GetInt("tile"), 0, 1);

            return source.Scale(tile);
        }

        if (t == this.UnprojectSchema)
        {
            var source   = this.Read(value, "source");
            var tile     = ProjectionMath.ClampLevel(value.GetInt("tile"), 0, 1);
            var pad   = value.GetInt("pad");
            var minify   = value.GetBool("minify");
            var magnify  = value.GetBool("magnify");
            var levels   = value.GetInt("levels");

            try
            {
                return PyramidExtensions.Unproject(source, tile, pad, minify, magnify, levels);
            }
            catch (GeorefException e)
            {
                throw ConfigMessageFactory.Create(e.Message, ConfigMessageKind.Invalid).ToException("PixelPyramid_Config.DoFromValue");
            }
        }

        if (t == this.UrlSchema)
        {
            // The template is compiled again here; the compile in Apply only reported errors and
            // kept nothing.
            var uri    = UrlTemplate.Compile(value.GetString("url", false));
            var tile   = ProjectionMath.ClampLevel(value.GetInt("tile"), 0, 1);
            var levels = value.GetInt("levels");
            var mode   = PyramidOptions.Modes.Read(value, "mode");
            var flags  = PyramidOptions.Flags.Read(value, "flags");
            var geo    = Raster.TypeInfo.Read(value, "georef");

            return new UrlTilePyramid(uri, tile, levels, mode, flags, geo, null, true);
        }

        return base.Deserialize(value);
    }

    [Constructor]
    public PyramidNodeSchema()
    {
        ClassType info, builder, highlight;

        // flags and format are default values reused by several of the schemas below.
        var flags  = PyramidOptions.Flags.ToValue(Fit.None);
        var format = ErrorFactory.Formats.ToValue(RenderFlags2.Unknown);

        // Info describes a live pyramid. It is not a pyramid kind itself, only the type of the
        // root's "info" field.
        info = ClassType.NewBuilder("Tinman.Pyramid.Info", TerrainCacheConfig.Instance)
            .Field("levels", ConfigType.Number, (string) null)
            .Field("tile", ConfigType.Number, (string) null)
            .Field("size", ConfigType.Number, (string) null)
            .Field("georef", (INamed) Raster.TypeInfo, (ConfigValue) null, (string) null)
            .Field("flags", (INamed) PyramidOptions.Flags, flags, (string) null)
            .Field("format", (INamed) ErrorFactory.Formats, format, (string) null)
            .Field("pad", ConfigType.Number, ConfigValue.ZeroValue, (string) null)
            .Field("resolution", (ConfigType) ConfigType.Number.MakeArray(), (ConfigValue) null, (string) null)
            .Build();

        // The "info" field has FillInfo as its handler and no default, so its content comes from
        // the pyramid object being described.
        pyramidSchema = ClassType.NewBuilder("Tinman.Pyramid", TerrainCacheConfig.Instance)
            .Abstract()
            .Factory(this)
            .Field("info", (ConfigType) info, new Handler(FillInfo), (ConfigValue) null)
            .Build();

        // Shared abstract base for Constant, Memory and MapShapes. Size is required and positive,
        // cube defaults to true, tile to 256 and pad to 0.
        builder = ClassType.NewBuilder("Tinman.Pyramid.Builder", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Abstract()
            .Field("size", ConfigType.Number, "# > 0")
            .Field("cube", ConfigType.Bool, ConfigValue.TrueValue, (string) null)
            .Field("tile", ConfigType.Number, ConfigValue.NewNumber(256), "# > 0")
            .Field("pad", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Field("georef", (INamed) Raster.TypeInfo, (ConfigValue) null, (string) null)
            .Build();

        CachedSchema = ClassType.NewBuilder("Tinman.Pyramid.Cached", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", (ConfigType) pyramidSchema, "# != null")
            .Field("cache", (INamed) PyramidCache.Configurator, (ConfigValue) null, (string) null)
            .Field("id", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0 && # <= 1023")
            .Build();

        CombineSchema = ClassType.NewBuilder("Tinman.Pyramid.Combine", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("first", (ConfigType) pyramidSchema, "# != null")
            .Field("second", (ConfigType) pyramidSchema, "# != null")
            .Field("op", (INamed) PackedColor.ColorOperations, PackedColor.ColorOperations.ToValue(ColorOperation.Replace), (string) null)
            .Field("union", ConfigType.Bool, ConfigValue.FalseValue, (string) null)
            .Field("scale", ConfigType.Number, ConfigValue.ZeroValue, (string) null)
            .Build();

        // Constant adds the two colours to the builder layout; "color" has no default, and
        // "second" defaults to 0L.
        ConstantSchema = ClassType.NewBuilder("Tinman.Pyramid.Constant", TerrainCacheConfig.Instance)
            .Base(builder)
            .Field("color", (INamed) PackedColor.BaseColors, (string) null)
            .Field("second", (INamed) PackedColor.BaseColors, PackedColor.BaseColors.ToValue(0L), (string) null)
            .Build();

        // Dataset repeats the layout fields instead of deriving from the builder. Here size may be
        // 0, and mode defaults to Open.
        DatasetSchema = ClassType.NewBuilder("Tinman.Pyramid.Dataset", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("path", ConfigType.Path, "# != null")
            .Field("mode", (INamed) ModeCatalog.Modes, ModeCatalog.Modes.ToValue(Severity.Open), (string) null)
            .Field("cube", ConfigType.Bool, ConfigValue.TrueValue, (string) null)
            .Field("size", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Field("tile", ConfigType.Number, ConfigValue.NewNumber(256), "# > 0")
            .Field("pad", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Field("flags", (INamed) PyramidOptions.Flags, flags, (string) null)
            .Field("georef", (INamed) Raster.TypeInfo, (ConfigValue) null, (string) null)
            .Field("metadata", (INamed) DatasetInfo.Serializer, (ConfigValue) null, (string) null)
            .Field("format", (INamed) ErrorFactory.Formats, format, (string) null)
            .Build();

        // The source field type is named through CreateDeferred rather than referenced directly.
        decodeSchema = ClassType.NewBuilder("Tinman.Pyramid.Decode", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", ConfigType.CreateDeferred("Tinman.Pyramid.Texture"), (string) null)
            .Build();

        SizeSchema = ClassType.NewBuilder("Tinman.Pyramid.Size", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", (ConfigType) pyramidSchema, "# != null")
            .Field("size", ConfigType.Number, "# > 0")
            .Build();

        WrapSchema = ClassType.NewBuilder("Tinman.Pyramid.Wrap", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", (INamed) BaseLayer.Configurator, "# != null")
            .Field("layer", (INamed) PixelNodeBase.Catalog, (string) null)
            .Field("tile", ConfigType.Number, ConfigValue.NewNumber(256), "# > 0")
            .Field("pad", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Field("levels", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Field("flags", (INamed) PyramidOptions.Flags, flags, (string) null)
            .Build();

        GsdSchema = ClassType.NewBuilder("Tinman.Pyramid.Gsd", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", (ConfigType) pyramidSchema, "# != null")
            .Field("gsd", (INamed) Intervals.Configurator, (string) null)
            .Build();

        MemorySchema = ClassType.NewBuilder("Tinman.Pyramid.Memory", TerrainCacheConfig.Instance)
            .Base(builder)
            .Field("flags", (INamed) PyramidOptions.Flags, flags, (string) null)
            .Field("format", (INamed) ErrorFactory.Formats, format, (string) null)
            .Build();

        // Highlight serves only as the element type of Region's "layer" array and does not derive
        // from the pyramid root.
        highlight = ClassType.NewBuilder("Tinman.Pyramid.Region.Highlight", TerrainCacheConfig.Instance)
            .Field("source", (INamed) BaseLayer.Configurator, "# != null")
            .Field("color", (INamed) PackedColor.BaseColors, (string) null)
            .Build();

        RegionSchema = ClassType.NewBuilder("Tinman.Pyramid.Region", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("layer", (ConfigType) highlight.MakeArray(), "# != null")
            .Field("cube", ConfigType.Bool, ConfigValue.TrueValue, (string) null)
            .Build();

        // MapShapes requires a shapes array; accuracy defaults to 0 and must not be negative.
        MapShapesSchema = ClassType.NewBuilder("Tinman.Pyramid.MapShapes", TerrainCacheConfig.Instance)
            .Base(builder)
            .Field("shapes", (ConfigType) MapShape.Instance.Name.MakeArray(), "# != null")
            .Field("accuracy", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Build();

        SliceSchema = ClassType.NewBuilder("Tinman.Pyramid.Slice", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", (ConfigType) pyramidSchema, "# != null")
            .Field("levels", (INamed) Intervals.Configurator, (string) null)
            .Build();

        PadSchema = ClassType.NewBuilder("Tinman.Pyramid.Pad", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", (ConfigType) pyramidSchema, "# != null")
            .Field("pad", ConfigType.Number, (string) null)
            .Build();

        TileSchema = ClassType.NewBuilder("Tinman.Pyramid.Tile", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", (ConfigType) pyramidSchema, "# != null")
            .Field("tile", ConfigType.Number, (string) null)
            .Build();

        // Unproject's minify and magnify both default to true, and levels defaults to 0.
        UnprojectSchema = ClassType.NewBuilder("Tinman.Pyramid.Unproject", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("source", (ConfigType) pyramidSchema, "# != null")
            .Field("tile", ConfigType.Number, ConfigValue.NewNumber(256), "# > 0")
            .Field("pad", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Field("minify", ConfigType.Bool, ConfigValue.TrueValue, (string) null)
            .Field("magnify", ConfigType.Bool, ConfigValue.TrueValue, (string) null)
            .Field("levels", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")
            .Build();

        // Url has no pad field, and its mode defaults to null, which Deserialize passes to
        // UrlTilePyramid as it is.
        UrlSchema = ClassType.NewBuilder("Tinman.Pyramid.Url", TerrainCacheConfig.Instance)
            .Base(pyramidSchema)
            .Field("url", ConfigType.String, "# != null")
            .Field("levels", ConfigType.Number, "# > null")
            .Field("tile", ConfigType.Number, ConfigValue.NewNumber(256), (string) null)
            .Field("georef", (INamed) Raster.TypeInfo, (ConfigValue) null, (string) null)
            .Field("mode", (INamed) PyramidOptions.Modes, (ConfigValue) null, (string) null)
            .Field("flags", (INamed) PyramidOptions.Flags, flags, (string) null)
            .Build();
    }

    /// <summary>
    /// Opens, checks or creates the dataset that value describes, writing problems into errors.
    /// With validate set, it never returns a dataset: every path ends in null, and any dataset it
    /// opened is disposed. Otherwise it returns a dataset owned by the caller, or null after
    /// reporting a problem.
    /// </summary>
    [Configure]
    private static PixelPyramidDataset LoadDataset(ConfigValue value, ErrorCollector errors, bool validate)
    {
        // Layout values are read up front even though Open mode ignores them, because Create and
        // the other modes compare against them or create from them.
        var path   = value.GetPath ("path", false);
        var mode   = ModeCatalog.Modes.Read(value, "mode");
        var size   = ProjectionMath.ClampLevel(value.GetInt("size"), 0, 256);
        var cube   = value.GetBool("cube");
        var tile   = ProjectionMath.ClampLevel(value.GetInt("tile"), 0, 1);
        var pad    = value.GetInt("pad");
        var geo    = Raster.TypeInfo.Read(value, "georef");
        var meta   = DatasetInfo.Serializer.Read(value, "metadata");
        var flags  = PyramidOptions.Flags.Read(value, "flags");
        var format = ErrorFactory.Formats.Read(value, "format");
        var status = false;

        // An empty path is reported on the "path" field and ends the call whether or not validate
        // is set.
        if (path.IsEmpty)
        {
            errors.AddField("path", ConfigMessageFactory.Create("Unknown file path.", ConfigMessageKind.Invalid), null);

            return null;
        }

        PixelPyramidDataset dataset;
        bool changed;

        // Create mode skips opening; the dataset is built fresh further down.
        if (mode == Severity.Create)
        {
            dataset = null;
            changed = false;
        }
        else
        {
            // When validating in Open mode, HTTP paths and directories are accepted without
            // opening them; any other path is opened below.
            if (validate && mode == Severity.Open)
            {
                if (path.GetFileSystem() is HttpFileSystem)
                    return null;

                if (PathExtensions.IsDirectory(path))
                    return null;
            }

            try
            {
                // changed marks that an existing dataset was opened and still has to be checked
                // against the config.
                dataset = (PixelPyramidDataset)PixelPyramidBase.DatasetCache.Open(path, mode == Severity.Open || validate, null);
                changed = true;
            }
            catch (ArchiveIoException e)
            {
                // ErrorKind None skips the classification below and is handled like a missing
                // file.
                if (e.ErrorKind != FileErrorCode.None)
                {
                    // Outside validation only a missing file keeps its kind, so the dataset may then be
                    // created; any other error is treated as Other, which is reported and returns null.
                    var err = validate || e.ErrorKind == FileErrorCode.FileNotFound ||
                        e.ErrorKind == FileErrorCode.DirectoryNotFound ? e.ErrorKind : FileErrorCode.Other;

                    if (err != FileErrorCode.FileNotFound && err != FileErrorCode.DirectoryNotFound &&
                        err != FileErrorCode.InvalidFormat && err != FileErrorCode.UnsupportedVersion && err != FileErrorCode.Corrupted)
                    {
                        errors.Add(ConfigMessageFactory.Create(e.Message, ConfigMessageKind.Error));

                        return null;
                    }
                }

                // Errors not reported above reach here, and the file is treated as absent: Open
                // mode reports this later, and other modes create the file when not validating.
                // Example: outside validation, a Corrupted file becomes Other and is reported.
                // During validation it falls through to this point instead.
                dataset = null;
                changed = false;
            }
        }

        if (changed)
        {
            // Open mode accepts whatever layout the file has. Other modes require its full size,
            // map type, tile size, pad, flags and format to match the config, or a mismatch is
            // reported on the "mode" field.
            if (mode != Severity.Open)
            {
                if (dataset.Width != size || dataset.Layer.MapType != (cube ? SwitchState.Cube : SwitchState.Flat) || 
					dataset.Top != tile || dataset.Left != pad || 
					dataset.Surface != flags || dataset.Palette != format)
                {
                    // The mismatched dataset is disposed at once, so nothing stays open when the
                    // config is rejected.
                    dataset.Dispose();
                    dataset = null;

                    if (mode != Severity.Create)
                    {
                        errors.AddField("mode", ConfigMessageFactory.Create("Need 'Create' to change dataset map type, full size, tile size, tile pad, flags or format.", ConfigMessageKind.Invalid), null);

                        status = true;
                    }
                    else
                        changed = false;
                }
            }
        }

        if (!changed)
        {
            // Open mode needs an existing, readable file, so a missing or unusable one is reported
            // against its path.
            if (mode == Severity.Open)
            {
                errors.Add(ConfigMessageFactory.ForPath(path, ConfigMessageKind.Error));

                status = true;
            }

            if (status || validate)
                return null;

            // Reached only outside validation with no error so far, so a missing file in a mode
            // other than Open is created with the configured layout.
            dataset = PixelPyramidBase.Create(null)
                .FullSize(size)
                .Tile(tile)
                .Pad(pad)
                .MapType(cube ? SwitchState.Cube : SwitchState.Flat)
                .FileFormat(format)
                .CreateDataset(path, flags, 0);
        }

        // Covers a dataset opened during validation, and also a layout mismatch where status is
        // set and dataset is already null.
        if (status || validate)
        {
            if (dataset != null)
                dataset.Dispose();

            return null;
        }

        // A differing georef is written only to a dataset whose IsVisible is true. Otherwise an
        // error is recorded, but the dataset is still returned.
        if (geo != null && !EqualityHelper<INamedItem>.AreEqual((INamedItem) geo, (INamedItem) ZoomLevelExtensions.GetFullResolutionView((ISourced) dataset)))
        {
            if (dataset.IsVisible)
                dataset.Attach(geo);
            else
                errors.AddField("georef", ConfigMessageFactory.Create("Cannot update geo-reference, dataset is read-only.", ConfigMessageKind.Invalid), null);
        }

        // Metadata follows the same rule as the georef above.
        if (meta != null && !EqualityHelper<INameLookup>.AreEqual(meta, dataset.Metadata))
        {
            if (dataset.IsVisible)
                dataset.UpdateMetadata(meta);
            else
                errors.AddField("metadata", ConfigMessageFactory.Create("Cannot update metadata, dataset is read-only.", ConfigMessageKind.Invalid), null);
        }

        return dataset;
    }

    /// <summary>
    /// Fills the computed "info" field for any configured object, and objects that are not
    /// IRenderTarget get a null value. Levels, tile, pad and size come from Height, Top, Left and
    /// Width.
    /// </summary>
    private static void FillInfo(IFactory value, string prefix, ConfigValue cv)
    {
        var pyramid = value as IRenderTarget;

        if (pyramid == null)
        {    
            cv.CopyFrom(ConfigValue.NullValue);

            return;
        }

        cv.NewInstance();
        cv.SetLong("levels", pyramid.Height);
        cv.SetLong("tile", pyramid.Top);
        cv.SetLong("pad", pyramid.Left);
        cv.SetLong("size", pyramid.Width);
        cv.SetConfigured("georef", (IFactory) ZoomLevelExtensions.GetFullResolutionView((ISourced) pyramid));
        cv.SetChild("flags", PyramidOptions.Flags.ToValue(pyramid.Surface));
        cv.SetChild("format", ErrorFactory.Formats.ToValue(pyramid.Palette));

        // resolution stays a freshly created array value without NewInstance unless Source is set
        // and its distortion scale is valid.
        var resolution = ConfigType.Number.MakeArray().NewValue();

        if (pyramid.Source != null)
        {
            double size;

            // The scale is taken at the point whose two coordinates are each half of the
            // 1073741824 factor used below.
            if (MathUtil.IsValid(size = pyramid.Source.ToExtent().CalculateDistortion(new Point2(536870912.0, 536870912.0), null).Scale))
            {
                resolution.NewInstance();

                for (var level = 0; level < pyramid.Height; level++)
                {
                    // Each level gets size * 1073741824 / level width. For example, a scale of 2
                    // and a level 4096 wide give 524288.
                    var gsd = size * 1073741824.0 / PyramidInfoExtensions.GetLevelWidth(pyramid, level);

                    resolution.Elements.Append().AsNumber = gsd;
                }
            }
        }

        cv.SetChild("resolution", resolution);
    }

    /// <summary>
    /// Shared instance; ConstantPyramid.ToConfig reaches ConstantSchema through it.
    /// </summary>
    internal static readonly SingletonBase<PyramidNodeSchema> Instance = new DefaultSingleton<PyramidNodeSchema>();
}
