using System;

/// <summary>The configuration enums of the image operations.</summary>
internal static partial class ErrorFactory
{
    /// <summary>Image channels: intensity, red, green, blue, alpha and void.</summary>
    public static IBinder<ElementKind> ChannelType => channelType.GetInstance();
    public static IBinder<ElementKind> ChannelNames => ChannelType;
    public static IBinder<ElementKind> Instance => ChannelType;
    public static IBinder<ElementKind> KindConfig => ChannelType;

    /// <summary>Pixel coverage: area (a pixel covers a cell) or point (a pixel is a sample).</summary>
    public static IBinder<Visibility> CoverageType => coverageType.GetInstance();

    /// <summary>Pixel formats of image layers.</summary>
    public static IBinder<RenderFlags2> FormatType => formatType.GetInstance();

    /// <summary>Resampling modes of image scaling.</summary>
    public static IBinder<Alignment2> ScaleModeType => scaleModeType.GetInstance();

    /// <summary>Traits of an image of one colour: gray when red, green and blue agree, plus alpha unless opaque.</summary>
    public static RenderFlags2 FormatOf(long color)
    {
        int red = PackedColor.GetRed16(color);
        RenderFlags2 traits = red == PackedColor.GetGreen16(color) && red == PackedColor.GetBlue16(color) ? RenderFlags2.Gray : RenderFlags2.Rgb;
        return PackedColor.GetAlpha16(color) == 0xFFFF ? traits : traits | RenderFlags2.Alpha;
    }

    private static IBinder<ElementKind> CreateChannelType()
    {
        IBuilder<ElementKind> builder = EnumFactory<ElementKind>.Create("Tinman.Image.Channel", (TinmanModule)TerrainCacheConfig.Instance, (Equality<ElementKind>)null, (ItemAction<ElementKind>)null, false);
        builder.Add("intensity", ElementKind.Intensity, null);
        builder.Add("red", ElementKind.Red, null);
        builder.Add("green", ElementKind.Green, null);
        builder.Add("blue", ElementKind.Blue, null);
        builder.Add("alpha", ElementKind.Alpha, null);
        builder.Add("void", ElementKind.Void, null);
        return builder.Build(false, false);
    }

    private static IBinder<Visibility> CreateCoverageType()
    {
        IBuilder<Visibility> builder = EnumFactory<Visibility>.Create("Tinman.Image.Coverage", (TinmanModule)TerrainCacheConfig.Instance, (Equality<Visibility>)null, (ItemAction<Visibility>)null, false);
        builder.Add("area", Visibility.Area, null);
        builder.Add("point", Visibility.Point, null);
        return builder.Build(false, false);
    }

    private static IBinder<RenderFlags2> CreateFormatType()
    {
        IBuilder<RenderFlags2> builder = EnumFactory<RenderFlags2>.Create("Tinman.Image.Format", (TinmanModule)TerrainCacheConfig.Instance, (Equality<RenderFlags2>)null, (ItemAction<RenderFlags2>)null, false);
        builder.Add("default", RenderFlags2.None, null);
        builder.Add("gray", RenderFlags2.Gray, null);
        builder.Add("rgb", RenderFlags2.Rgb, null);
        builder.Add("rgba", RenderFlags2.Rgba, null);
        builder.Add("scalar", RenderFlags2.Scalar, null);
        builder.Add("vector3", RenderFlags2.Vector3Float, null);
        return builder.Build(false, false);
    }

    private static IBinder<Alignment2> CreateScaleModeType()
    {
        IBuilder<Alignment2> builder = EnumFactory<Alignment2>.Create("Tinman.Image.ScaleMode", (TinmanModule)TerrainCacheConfig.Instance, (Equality<Alignment2>)null, (ItemAction<Alignment2>)null, false);
        builder.Add("spline", Alignment2.Start, null);
        builder.Add("cubic", Alignment2.Center, null);
        builder.Add("linear", Alignment2.End, null);
        builder.Add("nearest", Alignment2.Justify, null);
        return builder.Build(false, false);
    }

    private static readonly SingletonBase<IBinder<ElementKind>> channelType = new FactorySingleton<IBinder<ElementKind>>(new FactoryMethod<IBinder<ElementKind>>(CreateChannelType));
    private static readonly SingletonBase<IBinder<Visibility>> coverageType = new FactorySingleton<IBinder<Visibility>>(new FactoryMethod<IBinder<Visibility>>(CreateCoverageType));
    private static readonly SingletonBase<IBinder<RenderFlags2>> formatType = new FactorySingleton<IBinder<RenderFlags2>>(new FactoryMethod<IBinder<RenderFlags2>>(CreateFormatType));
    private static readonly SingletonBase<IBinder<Alignment2>> scaleModeType = new FactorySingleton<IBinder<Alignment2>>(new FactoryMethod<IBinder<Alignment2>>(CreateScaleModeType));
}
