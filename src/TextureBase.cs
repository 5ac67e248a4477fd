using System;

/// <summary>
/// Reads texture pyramids from "Tinman.Pyramid.Texture" values. The abstract schema is extended by
/// "Tinman.Pyramid.Texture.Adapter": a pyramid encoded in a pixel format.
/// </summary>
internal static class TextureBase
{
    public static IBinder<IPixelAdapter> Configurator => TextureConfigurator.Instance.GetInstance();

    public static ClassType AdapterSchema => TextureConfigurator.Instance.GetInstance().AdapterSchema;

    private sealed class TextureConfigurator : ConfiguratorObject<IPixelAdapter>
    {
        private readonly ClassType textureSchema;
        internal readonly ClassType AdapterSchema;

        public override ConfigType Schema
        {
            get { return textureSchema; }
        }

        protected override IPixelAdapter Deserialize(ConfigValue value)
        {
            if ((object)value.ValueType == (object)AdapterSchema)
            {
                var source = PyramidNodeSchema.Instance.GetInstance().Read(value, "source");
                var format = PixelFormat.Configurator.Read(value, "format");

                return PyramidExtensions.CreateAdapter(source.AsPyramid(), format);
            }

            return base.Deserialize(value);
        }

        [Constructor]
        public TextureConfigurator()
        {
            textureSchema = ClassType.NewBuilder("Tinman.Pyramid.Texture", TerrainCacheConfig.Instance)
                .Abstract()
                .Factory(this)
                .Build();

            AdapterSchema = ClassType.NewBuilder("Tinman.Pyramid.Texture.Adapter", TerrainCacheConfig.Instance)
                .Base(textureSchema)
                .Field("source", PyramidNodeSchema.Instance.GetInstance().Schema, "# != null")
                .Field("format", (INamed) PixelFormat.Configurator, (string) null)
                .Build();
        }

        internal static readonly SingletonBase<TextureConfigurator> Instance = new DefaultSingleton<TextureConfigurator>();
    }
}
