using System;

internal struct Bounds
{
}
