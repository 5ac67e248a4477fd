using System;

internal sealed partial class RayIntersector
{
    float IFilter.Single
    {
        get { return this.Tolerance; }
        set { this.Tolerance = value; }
    }
}
