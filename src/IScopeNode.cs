/// <summary>
/// A texture: its pixels (<see cref="Enter"/>), the sample level made from them, and the textures
/// derived from it by channel inversion or swizzling.
/// </summary>
internal interface IScopeNode : IStyleRef, IComparableKey, System.IEquatable<IComparableKey>, IFactory
{
    /// <summary>The texel format; null when it follows the pixels.</summary>
    PixelFormat Format { get; }

    /// <summary>Same as <see cref="Format"/>.</summary>
    PixelFormat Children => Format;

    /// <summary>The pixels of the texture.</summary>
    ColorBuffer Enter();

    /// <summary>The texture with the channels of the mask inverted (red 1, green 2, blue 4, alpha 8).</summary>
    IScopeNode GetChild(int channels);

    /// <summary>The texture with its channels reordered (1 to 4 pick red to alpha).</summary>
    IScopeNode SwizzleChannels(int red, int green, int blue, int alpha);

    SignedIntRaster Resolve(ColorMapping mapping);

    SampleLevel CreateTextureBuffer();

    ConfigValue ToConfigValue() => ToConfig();
}
