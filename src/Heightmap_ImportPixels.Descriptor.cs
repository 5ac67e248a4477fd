/*
 * Describes and reads the configuration of the pixel import operation. The constructor builds a
 * schema with required `image` and `dataset`, and defaults: `validate` true, an invalid `topLeft`,
 * no `transform`, and materials (0, 1, 2, 3). `Deserialize` handles values of that schema by
 * reading each field and clamping the materials. It then calls the import overload that matches
 * whether `topLeft` was given; values of other types go to the base class.
 */
using System;

/// <summary>
/// Configuration factory for the pixel import operation.
/// </summary>
internal sealed class HeightmapImportFactory : ConfiguratorObject<Drawing> {
    internal readonly ClassType schema;

    public override ConfigType Schema {
        get {
            return schema;
        }
    }

    protected override Drawing Deserialize(ConfigValue value) {
        if (value.ValueType == schema) {
            IUnitValue image = ImageValue.Registry.Get(value, "image");
            ILayerCanvas dataset;
            CubeCoord topLeft = CubeCoord.CoordsType.Get(value, "topLeft");
            ErrorCode transform = ResolutionUtil.Registry.Get(value, "transform");
            Boolean validate = value.GetBool("validate");
            IntVector4 materials;
            IntVector4 raw = Converter.ToIntVector4(Converter.Vector4Type.Get(value, "materials"));
            // Each material component is clamped to [-1, 255], so (2, 300, -5, 7) becomes (2, 255,
            // -1, 7).
            raw = raw.Max(-1, -1, -1, -1);
            materials = raw.Min(255, 255, 255, 255);
            dataset = BaseLayer.LayerType.Get(value, "dataset");
            // The dataset is disposed in the finally block whether the import returns or throws.
            try {
                // Without a valid `topLeft`, the import overload that takes neither position nor
                // transform is used, and the `transform` read above goes unused.
                if (topLeft.IsInvalid) {
                    return CellInfoFactory.Import(dataset, image, validate, materials);
                }
                return CellInfoFactory.Import(dataset, image, validate, topLeft, transform, materials);
            } finally {
                dataset.Dispose();
            }
        } else {
            return base.Deserialize(value);
        }
    }

    [Constructor]
    public HeightmapImportFactory() {
        schema = ClassType.NewBuilder("Solvedex.Heightmap.Import", (TinmanModule)TerrainCacheConfig.Instance)
            .Add(this)
            .Add(Operation.Registry)
            .Add("image", ImageValue.Registry, "# != null")
            .Add("dataset", BaseLayer.LayerType, "# != null")
            .Add("validate", ConfigType.BoolType, ConfigValue.TrueValue, null)
            .Add("topLeft", CubeCoord.CoordsType, CubeCoord.CoordsType.ToValue(CubeCoord.Invalid), null)
            .Add("transform", ResolutionUtil.Registry, null, null)
            .Add("materials", Converter.Vector4Type, Converter.Vector4Type.ToValue(new DoubleVector4(0.0, 1.0, 2.0, 3.0)), null)
            .Build();
    }

    internal static readonly SingletonBase<HeightmapImportFactory> Instance = new DefaultSingleton<HeightmapImportFactory>();
}
