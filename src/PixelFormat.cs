using System;

internal sealed class PixelFormat
{
}
