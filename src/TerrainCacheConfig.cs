/*
 * Registers terrain, imaging, geodesy, noise, pyramid and shape types, and manages their shared
 * caches as one module with a single instance. InitializeModules bumps a counter and then calls
 * Initialize on a long run of static members in written order. Start stores an unlocked integer
 * array in AudioChunk, and Shutdown clears several pools and caches and sets that array back to
 * null. WriteDiagnostics reports two cache sizes, then walks the image-format and shape-format
 * chains that InitializeModules set up. GetCacheSizeMb sizes caches from platform memory.
 */
using System;

/// <summary>
/// Module that registers the terrain, imaging, geodesy and shape types and manages the related caches.
/// </summary>
internal sealed class TerrainCacheConfig : TinmanModule {
#pragma warning disable 1591
    /// <summary>
    /// The only instance, because the constructor is private; the attribute marks it as the
    /// module's singleton.
    /// </summary>
    [Singleton]
    public static readonly TerrainCacheConfig Instance = new TerrainCacheConfig();
#pragma warning restore 1591

    /// <summary>
    /// Creates the default configuration object.
    /// </summary>
    [Configure]
    public static WebClient CreateDefault() => new WebClient(null, ImageDefaults.Default, TextEncoding.Fallback);

    ///<inheritdoc />
    public override ModuleVersion ModuleInfo => TerrainModuleInfo.Instance;

    /// <summary>
    /// Passes a fixed identifier string to the base module; keep it unchanged so the module keeps
    /// the same identity.
    /// </summary>
    private TerrainCacheConfig() : base("58BF1A90-C80F-4E36-A4CB-7F784379A454") {
    }

    ///<inheritdoc />
    public override void InitializeModules() {
        // Increments the inherited counter on each call, before any registration runs.
        activeCount++;
        // The Initialize calls below run strictly in the order written, so reordering them changes
        // which static members are set up first.
        ColorBuffer.Cache.Initialize();
        // Dataset identifier and dataset info serializers and type information.
        DatasetId.Serializer.Initialize();
        DatasetInfo.Serializer.Initialize();
        DatasetInfo.TypeInfo.Initialize();
        // Mode catalog serializer and mode list.
        ModeCatalog.Serializer.Initialize();
        ModeCatalog.Modes.Initialize();
        // Coordinate operation types, followed by one descriptor for each projection method.
        CoordinateOperation.TypeInfo.Initialize();
        CoordinateOperation.CoordinateOperationDescriptor.Initialize();
        CoordinateOperationMethod.Registry.Initialize();
        AlbersMethod.AlbersDescriptor.Initialize();
        CassiniMethod.CassiniDescriptor.Initialize();
        CubemapFaceMethod.CubemapFaceDescriptor.Initialize();
        EquirectangularMethod.EquirectangularDescriptor.Initialize();
        LambertAzimuthalMethod.LambertAzimuthalDescriptor.Initialize();
        LambertConicMethod.LambertConicDescriptor.Initialize();
        LambertCylindricalMethod.LambertCylindricalDescriptor.Initialize();
        MercatorMethod.MercatorDescriptor.Initialize();
        ObliqueMercatorMethod.ObliqueMercatorDescriptor.Initialize();
        ObliqueStereographicMethod.ObliqueStereographicDescriptor.Initialize();
        PolarStereographicMethod.PolarStereographicDescriptor.Initialize();
        PopularMercatorMethod.PopularMercatorDescriptor.Initialize();
        SinusoidalMethod.SinusoidalDescriptor.Initialize();
        ToastMethod.ToastDescriptor.Initialize();
        TransverseMercatorMethod.TransverseMercatorDescriptor.Initialize();
        // Coordinate system factories and descriptor, then the WGS84 transform types.
        CoordinateSystem.Factory.Initialize();
        CoordinateSystem.FlagsFactory.Initialize();
        CoordinateSystem.Descriptor.Initialize();
        ToWgs84Transform.TypeInfo.Initialize();
        ToWgs84Transform.Descriptor.Initialize();
        // Projection registry and the compound, Helmert and identity transform descriptors.
        ProjectionFactory.Registry.Initialize();
        CompoundTransform.Descriptor.Initialize();
        HelmertTransform.Descriptor.Initialize();
        IdentityTransform.Descriptor.Initialize();
        // Ellipsoid, authority, datum, geo object and meridian definitions.
        Ellipsoid.Provider.Initialize();
        Ellipsoid.EllipsoidTypeDescriptor.Initialize();
        Authority.AuthorityDescriptor.Initialize();
        Datum.Definition.Initialize();
        Datum.DatumDescriptor.Initialize();
        GeoObjectRef.Repository.Initialize();
        GeoObjectRef.Descriptor.Initialize();
        GeoRegistry.Descriptor.Initialize();
        Meridian.Catalog.Initialize();
        Meridian.Definition.Initialize();
        // Raster types, followed by the affine, barycentric, cube, face, offset, scale and matrix
        // raster transforms.
        Raster.TypeInfo.Initialize();
        Raster.TypeId.Initialize();
        RasterProjectionFactory.ConfigType.Initialize();
        RasterTransform.Registry.Initialize();
        RasterTransformAffine.TypeId.Initialize();
        RasterTransformBarycentric.TypeId.Initialize();
        RasterTransformCube.TypeId.Initialize();
        RasterTransformFace.TypeKey.Initialize();
        RasterTransformOffset.TypeKey.Initialize();
        RasterTransformScale.TypeKey.Initialize();
        RasterTransformMatrix.TypeId.Initialize();
        // Unit-of-measure and vertical datum descriptors and type keys.
        UnitOfMeasure.Descriptor.Initialize();
        UnitOfMeasure.UnitTypeDescriptor.Initialize();
        UnitOfMeasure.TypeKey.Initialize();
        VerticalDatum.Descriptor.Initialize();
        VerticalDatum.TypeKey.Initialize();
        ColorChannel.Descriptor.Initialize();
        // Heightmap format registry, followed by one descriptor for each coverage, elevation,
        // group, material, reserved and texture format.
        HeightmapFormat.Registry.Initialize();
        CoverageFormat.CoverageDescriptor.Initialize();
        ElevationFormat.ElevationDescriptor.Initialize();
        GroupFormat.GroupDescriptor.Initialize();
        MaterialFormat.MaterialDescriptor.Initialize();
        ReservedFormat.ReservedDescriptor.Initialize();
        TextureAlphaFormat.TextureAlphaDescriptor.Initialize();
        TextureGrayscaleFormat.TextureGrayscaleDescriptor.Initialize();
        TextureGrayscaleAlphaFormat.TextureGrayscaleAlphaDescriptor.Initialize();
        TextureTruecolorFormat.TextureTruecolorDescriptor.Initialize();
        TextureTruecolorAlphaFormat.TextureTruecolorAlphaDescriptor.Initialize();
        // Layer, sample-copy, dataset state and pixel-import operation registrations.
        BaseLayer.Descriptor.Initialize();
        CopySamplesOperation.Factory.Initialize();
        HeightmapDataset.Log.Initialize();
        DatasetState.Descriptor.Initialize();
        ImportPixelsOperation.Factory.Initialize();
        ImportPixelsOperation.Log.Initialize();
        LayerOperation.Factory.Initialize();
        // Sample serializer, shape types and layer set serializer, configurator and descriptor.
        Sample.Serializer.Initialize();
        Shape.Type.Initialize();
        Shape.TypeInfo.Initialize();
        LayerSet.Serializer.Initialize();
        LayerSet.Configurator.Initialize();
        LayerSet.Descriptor.Initialize();
        // Brush, contour range, pixel node and vertical range descriptors.
        Brush.Descriptor.Initialize();
        ContourRange.Descriptor.Initialize();
        ContourRange.EnumDescriptor.Initialize();
        PixelNodeBase.Catalog.Initialize();
        VerticalRange.Descriptor.Initialize();
        // Image value registry and the image import, project and stream sources.
        ImageValue.Registry.Initialize();
        ImageImportOperation.Provider.Initialize();
        ImageProjectOperation.Provider.Initialize();
        ImageStreamSource.LogKey.Initialize();
        // Image format chain; WriteDiagnostics later walks the list that starts at Formats.
        ImageDefaults.Formats.Initialize();
        ImageDefaults.Format1.Initialize();
        ImageDefaults.Format2.Initialize();
        ImageDefaults.Format3.Initialize();
        ImageDefaults.Format4.Initialize();
        ImageDefaults.Format5.Initialize();
        ImageDefaults.Format6.Initialize();
        ImageDefaults.Format7.Initialize();
        ImageDefaults.Format8.Initialize();
        ImageDefaults.Format9.Initialize();
        ImageDefaults.Format10.Initialize();
        // Image settings, codec, node and writer registrations.
        ImageSettings.Descriptor.Initialize();
        ImageCodec.Descriptor.Initialize();
        ImageNodeBase.Registry.Initialize();
        ImageWriterBase.Registry.Initialize();
        ImageWriteTask.Factory.Initialize();
        // Error factory type tables for channel, coverage, format and scale mode.
        ErrorFactory.ChannelType.Initialize();
        ErrorFactory.CoverageType.Initialize();
        ErrorFactory.FormatType.Initialize();
        ErrorFactory.ScaleModeType.Initialize();
        // Color mapping and color space registrations.
        ColorMapping.Descriptor.Initialize();
        ColorSpace.Descriptor.Initialize();
        ColorSpace.Registry.Initialize();
        // Mesh, compute kernel, cubemap and map projection support types.
        MeshBase.Log.Initialize();
        CommandQueue.ComputeChunkKernel.Initialize();
        CubemapMath.FaceEnum.Initialize();
        CubeCoord.CoordsType.Initialize();
        CubemapRect.Descriptor.Initialize();
        MapProjectionBase.Descriptor.Initialize();
        RegionMesher.Logger.Initialize();
        // Color function schema and the ramp, linear, operator and transform color functions.
        ColorFunctionBase.Schema2.Initialize();
        ColorRampFunction.Descriptor.Initialize();
        LinearColorFunction.Descriptor.Initialize();
        ColorOpFunction.Descriptor.Initialize();
        ColorTransformFunction.Descriptor.Initialize();
        // Scalar node registry and the noise types.
        ScalarNodeBase.NodeRegistry.Initialize();
        CellularNoise.CellularTypeInfo.Initialize();
        ClampNoise.ClampTypeInfo.Initialize();
        LinearNoise.LinearTypeInfo.Initialize();
        RidgedMultiNoise.MultiRidgedTypeInfo.Initialize();
        SummedOctaveNoise.MultiSumTypeInfo.Initialize();
        // Scalar function kinds for NaN, operator, Perlin, select, spline and transform.
        NanFunction.NanKind.Initialize();
        ScalarOpFunction.OpKind.Initialize();
        PerlinFunction.PerlinKind.Initialize();
        SelectFunction.SelectKind.Initialize();
        SplineFunction.SplineKind.Initialize();
        TransformFunction.TransformKind.Initialize();
        // Vector function registry and the gradient, input, linear, multi-sum, operator, transform
        // and whirl vector functions.
        VectorFunction.Registry.Initialize();
        GradientFunction.GradientKind.Initialize();
        InputFunction.InputKind.Initialize();
        LinearVectorFunction.LinearTypeId.Initialize();
        MultiSumVectorFunction.MultiSumTypeId.Initialize();
        OpVectorFunction.OpTypeId.Initialize();
        TransformVectorFunction.TransformTypeId.Initialize();
        WhirlVectorFunction.WhirlTypeId.Initialize();
        // Tile pyramid sources, tasks, downsampling and loggers.
        HttpTilePyramid.Logger.Initialize();
        PixelPyramidBase.SharedCache.Initialize();
        CopyTilesTask.Factory.Initialize();
        CopyTilesTask.Log.Initialize();
        PixelPyramidDataset.Log.Initialize();
        PixelPyramidDownsample.Descriptor.Initialize();
        PixelPyramidDownsample.Log.Initialize();
        HeightmapPyramidLevel.PyramidLogger.Initialize();
        // Map shape, pyramid readers and writers.
        MapShape.Instance.Initialize();
        PyramidTileSource.Log.Initialize();
        PyramidReader.Factory.Initialize();
        PyramidReader.Log.Initialize();
        PyramidWriter.Factory.Initialize();
        // Pyramid cache serializer, factory and entries, plus the cache log source.
        PyramidCache.Serializer.Initialize();
        PyramidCache.Factory.Initialize();
        CacheUtil.LogSource.Initialize();
        PyramidCacheEntry.Descriptor.Initialize();
        // Resource, sample level and resource catalog registrations.
        ResourceBase.ResourceTypeName.Initialize();
        SampleLevel.Factory.Initialize();
        ResourceCatalog.Registry.Initialize();
        // Tree node, tree and tree builder descriptors.
        TreeNode.Descriptor.Initialize();
        ITree.Descriptor.Initialize();
        TreeBuilder.Descriptor.Initialize();
        // Pixel format registry, followed by one descriptor for each pixel layout.
        PixelFormat.Registry.Initialize();
        PixelFormat.Dxt1.Descriptor.Initialize();
        PixelFormat.Dxt5.Descriptor.Initialize();
        PixelFormat.Bc4.Descriptor.Initialize();
        PixelFormat.Rg88.Descriptor.Initialize();
        PixelFormat.Rgb565.Descriptor.Initialize();
        PixelFormat.Rgba8888.Descriptor.Initialize();
        PixelFormat.Abgr1555.Descriptor.Initialize();
        PixelFormat.Argb1555.Descriptor.Initialize();
        PixelFormat.Argb4444.Descriptor.Initialize();
        PixelFormat.Abgr4444.Descriptor.Initialize();
        PixelFormat.Abgr8888.Descriptor.Initialize();
        PixelFormat.Argb2101010.Descriptor.Initialize();
        PixelFormat.Rgb2101010.Descriptor.Initialize();
        PixelFormat.Rgba64.Descriptor.Initialize();
        PixelFormat.Rgba64Linear.Descriptor.Initialize();
        PixelFormat.Bgr565.Descriptor.Initialize();
        PixelFormat.Luminance8.Descriptor.Initialize();
        PixelFormat.R8.Descriptor.Initialize();
        PixelFormat.R16.Descriptor.Initialize();
        PixelFormat.Bgra5551.Descriptor.Initialize();
        PixelFormat.Bgra4444.Descriptor.Initialize();
        PixelFormat.Bgra8888.Descriptor.Initialize();
        PixelFormat.LuminanceAlpha8.Descriptor.Initialize();
        // Shape collection, followed by one descriptor for each shape and mesh result type.
        ShapeBase.AllShapes.Initialize();
        AbsoluteShape.Descriptor.Initialize();
        BoxShape.Descriptor.Initialize();
        CheckerBoardShape.Descriptor.Initialize();
        CircleShape.Descriptor.Initialize();
        CubeShape.Log.Initialize();
        CubeShape.Descriptor.Initialize();
        ExtrudeShape.Log.Initialize();
        ExtrudeShape.Descriptor.Initialize();
        ChangeSpaceShape.Log.Initialize();
        ChangeSpaceShape.Descriptor.Initialize();
        EdgeMeshResult.Descriptor.Initialize();
        LineShape.Descriptor.Initialize();
        OutlineShape.Factory.Initialize();
        OutlineShape2.Descriptor.Initialize();
        TransformShape.Descriptor.Initialize();
        UnionShape.Descriptor.Initialize();
        FaceMeshResult.Descriptor.Initialize();
        IntersectShape.Descriptor.Initialize();
        OffsetShape.Descriptor.Initialize();
        PointCloudResult.Descriptor.Initialize();
        FlippedMeshResult.Descriptor.Initialize();
        LargeMeshResult.Descriptor.Initialize();
        PolygonShape.PolygonSimpleDescriptor.Initialize();
        // Shape file format chain; WriteDiagnostics walks the list that starts at AnyFormat.
        ShapeFileFormat.AnyFormat.Initialize();
        ShapeFileFormat.CshFormat.Initialize();
        ShapeFileFormat.JsonFormat.Initialize();
        ShapeFileFormat.ShpFormat.Initialize();
        // Shape format log and the feature cache and sets.
        AnyShapeFormat.Log.Initialize();
        ShapeFeature.FeatureCache.Initialize();
        ShapeFeature.GeometryTypeSet.Initialize();
        ShapeFeature.DimensionSet.Initialize();
        // Read filters, modifiers, canvas and map view registrations.
        ReadSkipFilter.Instances.Initialize();
        ModifierBase.ModifierInstances.Initialize();
        CanvasBase.Logger.Initialize();
        CanvasSource.SchemaRegistry.Initialize();
        MapView.MapViewId.Initialize();
        // Color ramp descriptors, followed by the curve registry and one descriptor for each curve
        // kind.
        ColorRamp.Descriptor.Initialize();
        ColorRamp.TypeInfo.Initialize();
        ColorRampModulate.Descriptor.Initialize();
        ColorRampOne.Descriptor.Initialize();
        ColorRampTransform.Descriptor.Initialize();
        ColorRampTwo.Descriptor.Initialize();
        CurveBase.Registry.Initialize();
        CatmullRomCurve.Descriptor.Initialize();
        HermiteCurve.Descriptor.Initialize();
        LinearCurve.Descriptor.Initialize();
        UniformBSplineCurve.Descriptor.Initialize();
        // Data source schema and the material key, palette and material tables.
        DataSource.Schema.Initialize();
        MaterialKey.Descriptor.Initialize();
        MaterialPalette.Descriptor.Initialize();
        MaterialMath.Materials.Initialize();
        // Resolution registry, the last registration in the sequence.
        ResolutionUtil.Registry.Initialize();
    }

    ///<inheritdoc />
    protected override void Shutdown() {

        // Release the cache
        HeightmapDataset.ClearPool();
        // Resets the geo registry after the heightmap pool has been cleared.
        GeoRegistry.Reset();
        // Drops the cached layer set data reported as Heightmap.Cache in WriteDiagnostics.
        LayerSet.ClearCache();
        // Drops the pyramid cache reported as Pyramid.Cache in WriteDiagnostics.
        PyramidCache.ClearCache();
        // Resets the range coder table.
        RangeCoder.ResetTable();
        // Clears the vertex attribute cache.
        VertexAttribute.ClearCache();

        // Release global instance references
        AudioChunk.UnlockedValues = null;
    }

    ///<inheritdoc />
    protected override void CollectDependencies(IMutableList<TinmanModule> modules) {
        // Adds the diagnostics module as the only dependency this module declares.
        modules.Add(DiagnosticsModule.Instance);
    }

    ///<inheritdoc />
    protected override void WriteDiagnostics(CodeWriter writer) {

        // Write cache size information
        writer.WriteLine(TextBuilder.CreateParser("Heightmap.Cache : # MB").Format(LayerSet.CacheSizeMb, NumberStyle.Default));
        // Both labels are padded to 15 characters, so the colons of the two size lines line up.
        writer.WriteLine(TextBuilder.CreateParser("Pyramid.Cache   : # MB").Format(PyramidCache.CacheSizeMb, NumberStyle.Default));
        // Blank line that separates the cache sizes from the format list.
        writer.NewLine(1);

        // Write the registered image formats
        writer.Write("ImageFormat", false).Indent(1).NewLine(2);
        // Walks a linked chain that starts at ImageDefaults.Formats and follows Empty until it
        // returns null; an empty chain writes only the heading.
        for (IStringLike format = ImageDefaults.Formats; format != null; format = format.Empty) {
            // Writes one line per format: a format whose Suffix is x and Text is y prints as 'x' :
            // y.
            writer.Write("'", false).Write(format.Suffix, false).Write("' : ", false).WriteLine(format.Text);
        }
        // Unindent balances the earlier Indent(1), and Flush writes out the section before the
        // next one starts.
        writer.Unindent(1).Flush();
        // Blank line that separates the image formats from the shape formats.
        writer.NewLine(1);

        // Write the registered shape formats
        writer.Write("ShapeFormat", false).Indent(1).NewLine(2);
        // Uses the same walk as the image list, starting at ShapeFileFormat.AnyFormat.
        for (IStringLike format = ShapeFileFormat.AnyFormat; format != null; format = format.Empty) {
            // Uses the same 'suffix' : text line layout as the image formats.
            writer.Write("'", false).Write(format.Suffix, false).Write("' : ", false).WriteLine(format.Text);
        }
        // Closes the last section without a trailing blank line.
        writer.Unindent(1).Flush();
    }

    /// <inheritdoc />
    protected override void Start() {
        // Stores the returned array in a static field; Shutdown sets it back to null, so the
        // reference lasts only from Start to Shutdown.
        AudioChunk.UnlockedValues = LicenceDomain.Instance.UnlockInt32s(160);
    }

    /// <summary>
    /// Returns the cache size in megabytes: an eighth of the total memory, clamped to the range 128 to 1024.
    /// </summary>
    internal static int GetCacheSizeMb() => (int)MathUtil.Clamp(PlatformInfo.TotalMemory / 8L >> 20, 128L, 1024L);
}
