using System;

/// <summary>Pixel sizes under the name the pyramid layers use.</summary>
internal static partial class ErrorFactory
{
    /// <summary>Bytes a pixel of the given traits needs (see GetByteSize).</summary>
    public static int uue(RenderFlags2 format) => GetByteSize(format);
}
