using System;

internal sealed partial class LodSelector
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.ViewSource; }
        set { this.ViewSource = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.Filter; }
        set { this.Filter = value; }
    }

    double RangeTarget.Scalar
    {
        get { return this.Zoom; }
        set { this.Zoom = value; }
    }

    bool IFlagB.IsLatched
    {
        get { return this.Detailed; }
        set { this.Detailed = value; }
    }

    ITree IGridView.Source6
    {
        get { return this.Tree; }
    }

    int IGridView.Index
    {
        get { return this.LodLevel; }
    }
}

internal sealed partial class LodSelector
{
    private int vertexSize = 4;

    /// <summary>The components per terrain vertex the patches are written for: 3 or 4.</summary>
    public int VertexSize
    {
        get { return this.vertexSize; }
        set { this.vertexSize = value; }
    }
}
