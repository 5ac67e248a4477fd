using System;

internal sealed partial class DistanceField
{
    MeshMarks IProgressReporter.Target
    {
        set { this.Sampler = value; }
    }
}
