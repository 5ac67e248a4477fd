using System;

internal abstract partial class RenderSurfaceBase
{
    FloatVector4 IHasSecondary.Secondary
    {
        get { return this.Tint; }
        set { this.Tint = value; }
    }
}
