using System;

internal partial struct Bounds
{
}
