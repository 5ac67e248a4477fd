using System;

internal sealed partial class PixelFormat
{
}
