using System;

internal partial struct Plane
{
}
