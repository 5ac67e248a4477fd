/*
 * Registers the "Tinman.Pyramid.Copy" configuration schema under the operation registry. Config
 * values of that type become a mosaic operation built from a source pyramid, an optional target
 * pyramid and a numeric mode.
 */
using System;

internal sealed class CopyNodeFactory : ConfiguratorObject<Drawing>
{
    internal readonly ClassType CopySchema;

    public override ConfigType Schema
    {
        get { return CopySchema; }
    }

    protected override Drawing Deserialize(ConfigValue v)
    {
        if (v.ValueType == CopySchema)
        {
            PyramidSourceData source;
            var mode = v.GetInt("mode");

            // The source and target read here are disposed when Deserialize leaves, whether
            // CreateMosaic returns or throws. The early return for a null target still passes
            // through the outer finally that disposes the source.
            source = PixelPyramidBase.SharedCache.Read(v, "source");

            try
            {
                PyramidSourceData target;

                if ((target = PixelPyramidBase.SharedCache.Read(v, "target")) == null)
                    return PyramidExtensions.CreateMosaic(source, null, mode, null, null);

                try
                {
                    return PyramidExtensions.CreateMosaic(source, target, mode, null, null);
                }
                finally
                {
                    target.Dispose();
                }
            }
            finally
            {
                source.Dispose();
            }
        }

        return base.Deserialize(v);
    }

    [Constructor]
    public CopyNodeFactory()
    {
        // Only "source" has a non-null condition; "target" defaults to null and "mode" to zero,
        // and Deserialize passes both straight to CreateMosaic.
        CopySchema = ClassType.NewBuilder("Tinman.Pyramid.Copy", TerrainCacheConfig.Instance)
            .Factory(this)
            .Base((INamed) Operation.Registry)
            .Field("source", (INamed) PixelPyramidBase.SharedCache, "# != null")
            .Field("target", (INamed) PixelPyramidBase.SharedCache, (ConfigValue) null, (string) null)
            .Field("mode", ConfigType.Number, ConfigValue.ZeroValue, (string) null)
            .Build();
    }

    internal static readonly SingletonBase<CopyNodeFactory> Instance = new DefaultSingleton<CopyNodeFactory>();
}
