/// <summary>The configuration binder of colour mappings.</summary>
internal partial struct ColorMapping
{
    public static IBinder<ColorMapping> Descriptor => ColorMappingSerializer.Instance.GetInstance();
}
