/// <summary>
/// Declares the configuration schema named Tinman.Heightmap.Copy and turns records of that schema
/// into a copy operation through CellInfoFactory.CopySamples. The constructor builds the schema
/// with required source and target fields and defaults for format and create, and Deserialize
/// decodes those same fields by name. Records of any other type fall through to the base
/// deserializer, and a single shared instance is exposed through DefaultSingleton.
/// </summary>
internal sealed class CopySamplesFactory : ConfiguratorObject<Drawing>
{
    internal readonly ClassType definition;

    public override ConfigType Schema
    {
        get
        {
            return definition;
        }
    }

    protected override Drawing Deserialize(ConfigValue record)
    {
        // A reference comparison: only records built from this exact schema object are decoded
        // here.
        if ((object) record.ValueType == (object) definition)
        {
            ILayerCanvas source = BaseLayer.Serializer.Decode(record, "source");
            FilePath target = record.GetPath("target", false);
            INameLookup info = DatasetInfo.Serializer.Decode(record, "info");
            RenderFlags2 options = ErrorFactory.RenderFlagsType.Decode(record, "format");
            ICubemapRenderOp op = RenderOps.Serializer.Decode(record, "op");
            bool create = record.GetBool("create");

            return CellInfoFactory.CopySamples(source, target, info, op, options, create);
        }

        return base.Deserialize(record);
    }

    [Constructor]
    public CopySamplesFactory()
    {
        // Source and target carry a non-null constraint; format defaults to RenderFlags2.Default
        // and create to true, while info and op have no default value.
        definition = ClassType.NewBuilder("Tinman.Heightmap.Copy", (TinmanModule) TerrainCacheConfig.Instance)
            .Add(this)
            .Add(Operation.Registry)
            .Add("source", BaseLayer.Serializer, "# != null")
            .Add("target", ConfigType.Path, "# != null")
            .Add("format", ErrorFactory.RenderFlagsType,
                ErrorFactory.RenderFlagsType.ToValue(RenderFlags2.Default), null)
            .Add("info", DatasetInfo.Serializer, null, null)
            .Add("op", RenderOps.Serializer, null, null)
            .Add("create", ConfigType.Bool, ConfigValue.TrueValue, null)
            .Build();
    }

    internal static readonly SingletonBase<CopySamplesFactory> Instance = new DefaultSingleton<CopySamplesFactory>();
}
