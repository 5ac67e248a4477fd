using System;

internal enum SurfaceChange
{
}
