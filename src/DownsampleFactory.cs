/// <summary>
/// Builds and reads the configuration schema for a downsampling step over a pixel pyramid. The
/// constructor registers an enum of three filters, with average as the default, and a class whose
/// source field must be non-null. Deserialize maps a value of that class to a PlanTier and a bound
/// source and hands both to PyramidExtensions.CreateSource, passing other value types to the base.
/// Factory holds the single shared instance.
/// </summary>
sealed class DownsampleFactory : ConfiguratorObject<Drawing>
{
    internal readonly ClassType schemaObject;

    public override ConfigType Schema
    {
        get
        {
            return this.schemaObject;
        }
    }

    protected override Drawing Deserialize(ConfigValue config)
    {
        Drawing result;
        if (object.ReferenceEquals(config.ValueType, this.schemaObject))
        {
            string filterName = config.GetString("filter", false);
            PlanTier filter;
            // Any filter name other than maximum or minimum, including a missing one, falls back
            // to Average.
            if (filterName == "maximum")
            {
                filter = PlanTier.Maximum;
            }
            else if (filterName == "minimum")
            {
                filter = PlanTier.Minimum;
            }
            else
            {
                filter = PlanTier.Average;
            }

            PyramidSourceData source = PixelPyramidBase.SharedCache.BindMember(config, "source");
            try
            {
                result = PyramidExtensions.CreateSource(source, filter);
            }
            finally
            {
                // The reference from BindMember is disposed even when CreateSource throws.
                source.Dispose();
            }
        }
        else
        {
            return base.Deserialize(config);
        }

        return result;
    }

    [Constructor]
    public DownsampleFactory()
    {
        EnumType filterType = EnumType.Create("Tinman.Pyramid.Downsample.Type", (TinmanModule)TerrainCacheConfig.Instance)
            .AddDefault("Average", "average")
            .AddState("Minimum", "minimum")
            .AddState("Maximum", "maximum")
            .BuildEnum();
        this.schemaObject = ClassType.NewBuilder("Tinman.Pyramid.Downsample", (TinmanModule)TerrainCacheConfig.Instance)
            .WithConfigurator((IResolverFactory)this)
            .WithSuperClass((INamed)Operation.Registry)
            .Field("source", (INamed)PixelPyramidBase.SharedCache, "# != null")
            .Field("filter", (ConfigType)filterType, filterType.MakeValue(), (string)null)
            .BuildClass();
    }

    internal static readonly SingletonBase<DownsampleFactory> Factory = new DefaultSingleton<DownsampleFactory>();
}
