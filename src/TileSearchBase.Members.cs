using System;

internal abstract partial class TileSearchBase
{
    MeshMarks IScatterTarget.Source3
    {
        get { return this.StartLayer; }
        set { this.StartLayer = value; }
    }

    MeshMarks IProgressReporter.Target
    {
        set { this.StartLayer = value; }
    }

    MeshTree IScatterTarget.Sink
    {
        get { return this.Result; }
    }
}
