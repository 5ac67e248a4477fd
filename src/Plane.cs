using System;

internal struct Plane
{
}
