/*
 * Defines a configuration class that describes a shape, and turns values of that class back into
 * ShapeFeature objects. The constructor builds the two enum binders first and then the class,
 * because the class's type and values fields read and default through those binders. Every other
 * field handler casts the source to ILayoutInfo and copies one property into the config value. A
 * single shared instance is exposed through Instance.
 */
using System;

internal sealed class ShapeInfoDescriptor :  ConfiguratorObject<ShapeFeature>
{
    /* member declarations */
    internal readonly IBinder<Alignment> ShapeTypes;
    internal readonly IBinder<StyleFlags2> ValueKinds;
    internal readonly ClassType ShapeInfo;

    /* getters and setters */
    public override ConfigType Schema {get{return ShapeInfo;}}

    protected override ShapeFeature Deserialize(ConfigValue value)
    {
        // Casting both sides to object forces a reference comparison, so only values whose type is
        // exactly ShapeInfo are handled here and all others go to the base deserializer.
        if ((object)value.ValueType == (object)ShapeInfo) {
            // Only the "shape" member feeds the new ShapeFeature.
            return new ShapeFeature(ShapeBase.AllShapes.BindMember(value, "shape"));
        }
        
        return base.Deserialize(value);
    }

    /* constructors */
    [Constructor]public  ShapeInfoDescriptor()
    {
        // Order matters: ReadType, ReadValues and the field defaults below use ShapeTypes and
        // ValueKinds.
        ShapeTypes = CreateShapeTypes();
        ValueKinds = CreateValueKinds();
        // Count fields default to zero, metadata to the null value, georef to a null ConfigValue,
        // type to Implicit and values to None.
        ShapeInfo = ClassType.NewBuilder("Tinman.Shape.Info", (TinmanModule)TerrainCacheConfig.Instance).WithConfigurator((IResolverFactory)this)
                    .Field("shape", ConfigType.CreateDeferred("Tinman.Shape"), "# != null")
                    .Field("type", ShapeTypes.Name, new Handler(ReadType), 
                        ShapeTypes.ToValue(Alignment.Implicit))
                    .Field("georef", CoordinateSystem.Factory.Name, new Handler(ReadGeoref), (ConfigValue)null)
                    .Field("metadata", ConfigType.NameType, new Handler(ReadMetadata), ConfigValue.NullValue)
                    .Field("vertices", ConfigType.CountType, new Handler(ReadVertices), ConfigValue.ZeroValue)
                    .Field("edges", ConfigType.CountType, new Handler(ReadEdges), ConfigValue.ZeroValue)
                    .Field("parity", ConfigType.CountType, new Handler(ReadParity), ConfigValue.ZeroValue)
                    .Field("triangles", ConfigType.CountType, new Handler(ReadTriangles), ConfigValue.ZeroValue)
                    .Field("values", ValueKinds.Name, new Handler(ReadValues), 
                        ValueKinds.ToValue(StyleFlags2.None))
                    .BuildClass();
    }

    /* static declarations */
    internal static readonly SingletonBase<ShapeInfoDescriptor> Instance = new DefaultSingleton<ShapeInfoDescriptor>();


    private static IBinder<Alignment> CreateShapeTypes()
    {
        // One name per Alignment value listed below, seven in all.
        IBuilder<Alignment> builder = EnumFactory<Alignment>.Create("Tinman.Shape.Type", 
                    (TinmanModule)TerrainCacheConfig.Instance);
        builder.Define("Implicit", Alignment.Implicit, null);
        builder.Define("Group", Alignment.Group, null);
        builder.Define("Cube", Alignment.Cube, null);
        builder.Define("Points", Alignment.Points, null);
        builder.Define("Graph", Alignment.Graph, null);
        builder.Define("Polygon", Alignment.Polygon, null);
        builder.Define("Mesh", Alignment.Mesh, null);
        return builder.__n30c3185ea1a1cf4601c9e0d3(false, false);
    }

    private static IBinder<StyleFlags2> CreateValueKinds()
    {
        IBuilder<StyleFlags2> builder = EnumFactory<StyleFlags2>.Create("Tinman.Shape.Value", 
                    (TinmanModule)TerrainCacheConfig.Instance);
        builder.Define("Custom", StyleFlags2.Custom, null);
        builder.Define("Vertical", StyleFlags2.Vertical, null);
        // Unlike the shape types, the value kinds are sorted by name.
        return builder.__n30c3185ea1a1cf4601c9e0d3(false, false)
                    .SortedBy(new EnumNameComparer<StyleFlags2>());
    }

    /// <summary>
    /// Each ReadX handler casts source to ILayoutInfo, which throws InvalidCastException for any
    /// other IFactory; edges takes Width.
    /// </summary>
    private static void ReadEdges(IFactory source, string key, ConfigValue value)
    {
        value.AsNumber = ((ILayoutInfo)source).Width;
    }

    private static void ReadGeoref(IFactory source, string key, ConfigValue value)
    {
        value.CopyFrom(((ILayoutInfo)source).Anchor.__nc52c5cb159fd21bc7eede5ba());
    }

    private static void ReadMetadata(IFactory source, string key, ConfigValue value)
    {
        ArrayReader metadata = ((ILayoutInfo)source).Alignment;
        // Missing metadata becomes the null value rather than a string.
        value.CopyFrom(metadata == null ? ConfigValue.NullValue : 
                    ConfigValue.NewString(metadata.ToString(true)));
    }

    /// <summary>
    /// Parity takes Height.
    /// </summary>
    private static void ReadParity(IFactory source, string key, ConfigValue value)
    {
        value.AsNumber = ((ILayoutInfo)source).Height;
    }

    /// <summary>
    /// Triangles takes Layer.
    /// </summary>
    private static void ReadTriangles(IFactory source, string key, ConfigValue value)
    {
        value.AsNumber = ((ILayoutInfo)source).Layer;
    }

    /// <summary>
    /// Vertices takes Rank.
    /// </summary>
    private static void ReadVertices(IFactory source, string key, ConfigValue value)
    {
        value.AsNumber = ((ILayoutInfo)source).Rank;
    }

    /// <summary>
    /// Instance methods, unlike the other handlers, because they need the ShapeTypes and ValueKinds
    /// binders.
    /// </summary>
    private void ReadType(IFactory source, string key, ConfigValue value)
    {
        value.CopyFrom(ShapeTypes.ToValue(
                    ((ILayoutInfo)source).Mode));
    }

    private void ReadValues(IFactory source, string key, ConfigValue value)
    {
        value.CopyFrom(ValueKinds.ToValue(
                    ((ILayoutInfo)source).Style));
    }

}
