using System;

/// <summary>Pixel sizes of the image traits.</summary>
internal static partial class ErrorFactory
{
    /// <summary>
    /// Bytes a pixel of the given traits needs: one channel for gray or three for RGB, plus one
    /// for alpha, each of one byte, or two bytes when the traits are Wide.
    /// </summary>
    public static int GetByteSize(RenderFlags2 format)
    {
        int channels = ((format & RenderFlags2.Rgb) != 0 ? 3 : 1) + ((format & RenderFlags2.Alpha) != 0 ? 1 : 0);
        return (format & RenderFlags2.Wide) != 0 ? channels * 2 : channels;
    }

    /// <summary>Traits of an image combining two: the channels and flags of both.</summary>
    public static RenderFlags2 Combine(RenderFlags2 first, RenderFlags2 second) => first | second;

    /// <summary>Number of channels of the traits: one for gray or three for RGB, plus one for alpha.</summary>
    public static int ChannelCount(RenderFlags2 format) => ((format & RenderFlags2.Rgb) != 0 ? 3 : 1) + ((format & RenderFlags2.Alpha) != 0 ? 1 : 0);
}
